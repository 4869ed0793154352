/*
 * Raises the object over enemy cars beneath it and lowers it back to its default height once they
 * are gone. Update eases myY toward the target height, writes it as the world Y, and then calls
 * TestForTraffic to pick the next frame's direction. With a BoxCollider, detection uses enemy cars
 * recorded by the trigger callbacks. Without one, it uses two downward raycasts that also set
 * nowHeight.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectAvoidTrafficScript : MonoBehaviour
{
    public float avoidanceSpeed;
    public float defHeightAboveRoad;
    private float myY;
    public bool goingUp;
    public bool goingDown;
    [HideInInspector]
    public float nowHeight = 5;

    private BoxCollider bc;

    private List<GameObject> objectsInCollider = new List<GameObject>();

    void Start()
    {
        myY = defHeightAboveRoad;
        bc = GetComponent<BoxCollider>();
    }

    void Update()
    {

        if (goingUp)
        {
            // The Lerp factor is avoidanceSpeed times frame time and is clamped to 1, so a large
            // speed jumps straight to the target.
            myY = Mathf.Lerp(myY, nowHeight, avoidanceSpeed * Time.deltaTime);
        }
        else if (goingDown)
        {
            myY = Mathf.Lerp(myY, defHeightAboveRoad, avoidanceSpeed * Time.deltaTime);
        }

        if (goingDown || goingUp)
        {
            Vector3 pos = transform.position;
            // Y is replaced outright by myY, not added to the current height.
            pos.y = 0;
            pos.y += myY;
            transform.position = pos;
        }


        if (TestForTraffic())
        {
            goingUp = true;
            goingDown = false;
        }
        else
        {
            goingDown = true;
            goingUp = false;
        }

    }

    void FixedUpdate()
    {
        if (bc)
        {
            // Shifts the box down by myY so it stays put as the object rises: myY 1 gives a centre
            // of 1.5, and myY 3 gives -0.5.
            bc.center = new Vector3(0, 5 - myY - 2.5f, 0);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody.CompareTag("EnemyCar") && !other.isTrigger)
        {
            objectsInCollider.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (objectsInCollider.Contains(other.gameObject))
        {
            objectsInCollider.Remove(other.gameObject);
        }
    }

    bool TestForTraffic()
    {
        if (bc)
        {
            for (int i = 0; i < objectsInCollider.Count; i++)
            {
                // Destroyed cars compare false in Unity and are dropped; i-- keeps the next entry
                // from being skipped.
                if (objectsInCollider[i]) { }
                else
                {
                    objectsInCollider.RemoveAt(i);
                    i--;
                }
            }

            return objectsInCollider.Count > 0;
        }

        RaycastHit hit;
        int mask = 1 << 9;
        // Both rays start 5 - myY above the object, 1 unit to either side, and reach 5 units down
        // on layer 9 only.
        if (Physics.Raycast(transform.position + Vector3.up * (5 - myY) + Vector3.right * 1f, Vector3.down, out hit, 5f, mask) ||
            Physics.Raycast(transform.position + Vector3.up * (5 - myY) + Vector3.left * 1f, Vector3.down, out hit, 5f, mask))
        {
            if (hit.transform.CompareTag("Car"))
            {
                return false;
            }

            // The lift height is the hit collider's z size plus its z centre plus 1.
            nowHeight = hit.transform.GetComponentInChildren<BoxCollider>().size.z +
                hit.transform.GetComponentInChildren<BoxCollider>().center.z + 1;
            return true;
        }

        return false;
    }
}
