/*
 * Drives an enemy car through a crossroad by handing control between CrossroadCarScript, for the
 * straight run along z, and EnemyCarScript, for the run along x. Between the two, this script
 * steers a circular arc around crossroadCenter plus the crossroad's position. Update watches the
 * car's z and x against that centre. EnteredCrossroad starts the arc, LeftCrossroad hands the car
 * to EnemyCarScript and switches to the second centre, BackToCrossroad resumes arcing, and
 * FinalCrossroad returns control to CrossroadCarScript and disables this script.
 */
using UnityEngine;

[RequireComponent(typeof(CrossroadCarScript), typeof(EnemyCarScript))]
/// <summary>
/// Enemy car, driving on opposite lane. 
/// </summary>
public class OpposingCarScript : MonoBehaviour
{
    private bool enteredCrossroad;
    private bool leftCrossroad;
    private bool curving;
    public float mySpeed;
    public Vector3 veloc;
    [SerializeField]
    private int line;
    [HideInInspector]
    public bool stopCar;
    public Vector3 crossroadCenter = new Vector3(-26.45f, 0, -11f);
    public Vector3 secondCrossroadCenter = new Vector3(-48.45f, 0, -11f);
    private float lineR = 5.75f;
    Animator anim;
    GameManagerScript gameManagerInstance;
    [HideInInspector]
    public GameObject myCrossroad;
    Rigidbody rb;
    [HideInInspector]
    public Vector3 defaultPos;
    public Vector3 defRot;

    public void Start()
    {
        // The spawner calls Start directly, and Unity calls it again, so it re-enables the script
        // and resets all state.
        enabled = true;

        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        gameManagerInstance = GameManagerScript.instance;

        // The centres are reset here because LeftCrossroad overwrites crossroadCenter with the
        // second centre.
        crossroadCenter = new Vector3(-26.45f, 0, -11f);
        secondCrossroadCenter = new Vector3(-48.45f, 0, -11f);

        myCrossroad = gameManagerInstance.GetRoadAtPosition(transform.position);

        enteredCrossroad = false;
        leftCrossroad = false;
        GetComponent<CrossroadCarScript>().opposing = false;
        GetComponent<CrossroadCarScript>().enabled = true;
        GetComponent<CrossroadCarScript>().MyStart();
        GetComponent<EnemyCarScript>().enabled = false;
    }

    void Update()
    {
        GameObject road = gameManagerInstance.GetRoadAtPosition(transform.position);

        if (road)
        {
            if (!road.GetComponent<BlokInfoScript>().twoSidedRoad)
            {
                // The car is removed as soon as it stands on a road block that is not two-sided.
                Destroy(gameObject);
            }
        }

        if (!enteredCrossroad && !leftCrossroad && myCrossroad)
        {
            if (transform.position.z > crossroadCenter.z + myCrossroad.transform.position.z)
            {
                EnteredCrossroad();
            }
        }

        // LeftCrossroad clears myCrossroad, so this check waits until myCrossroad is assigned
        // again.
        if (enteredCrossroad && leftCrossroad && myCrossroad)
        {
            if (transform.position.x > crossroadCenter.x + myCrossroad.transform.position.x)
            {
                BackToCrossroad();
            }
        }

        if (curving)
        {
            if (mySpeed <= 0)
            {
                // If the speed taken over is zero or less, a fresh one is drawn from
                // CrossroadCarScript's range.
                mySpeed = Random.Range(GetComponent<CrossroadCarScript>().minSpeed, GetComponent<CrossroadCarScript>().maxSpeed);
            }
            Vector3 targetVeloc = transform.forward * mySpeed;

            veloc = Vector3.Lerp(veloc, targetVeloc, 15 * Time.deltaTime);
            transform.position += veloc * Time.deltaTime;
            // Movement is done through the transform, and the rigidbody velocity is zeroed so
            // physics adds none.
            rb.velocity = Vector3.zero;

            Vector3 pos = transform.position;
            Vector3 r = pos - crossroadCenter - myCrossroad.transform.position;
            r = r.normalized * (lineR + ((line == 2 || line == 1) ? 3.5f : 0));
            pos = crossroadCenter + r + myCrossroad.transform.position;

            float height = gameManagerInstance.GetPointOnRoad(transform.position).y;
            // A Lerp with t = 1 returns the road height exactly.
            pos.y = Mathf.Lerp(pos.y, height, 1);
            transform.position = pos;

            // defRot is removed here and added back below, so the model's base rotation is kept
            // while yaw is replaced.
            Vector3 ang = transform.rotation.eulerAngles - defRot;
            ang.x = 0;
            // Atan2 gives the bearing of the radius, and adding 90 turns the car across it, along
            // the arc.
            ang.y = Mathf.Atan2(r.x, r.z) * Mathf.Rad2Deg + 90;
            ang.z = 0;
            transform.eulerAngles = ang + defRot;
            if (myCrossroad)
            {
                if (pos.x > crossroadCenter.x + myCrossroad.transform.position.x && !leftCrossroad)
                {
                    LeftCrossroad();
                }
            }

            if (myCrossroad)
            {
                if (pos.z < crossroadCenter.z + myCrossroad.transform.position.z && leftCrossroad)
                {
                    FinalCrossroad();
                }
            }
        }

        if (stopCar)
        {
            // The "dead" flag is set every frame while stopCar holds; nothing here clears it.
            anim.SetBool("dead", true);
        }
    }

    public void EnteredCrossroad()
    {
        enteredCrossroad = true;
        mySpeed = GetComponent<CrossroadCarScript>().mySpeed;
        line = GetComponent<CrossroadCarScript>().line;
        GetComponent<CrossroadCarScript>().enabled = false;
        curving = true;
    }

    public void LeftCrossroad()
    {
        crossroadCenter = secondCrossroadCenter;
        leftCrossroad = true;
        curving = false;
        GetComponent<EnemyCarScript>().mySpeed = mySpeed;
        // Lane indices are mirrored for the other direction: 3 becomes 0 and 2 becomes 1.
        GetComponent<EnemyCarScript>().line = 3 - line;
        GetComponent<EnemyCarScript>().opposing = true;
        GetComponent<EnemyCarScript>().enabled = true;
        GetComponent<EnemyCarScript>().MyStart();
        // MyStart runs before LineChanged, so the lane is applied after EnemyCarScript's setup.
        GetComponent<EnemyCarScript>().LineChanged();
        myCrossroad = null;
    }

    public void BackToCrossroad()
    {
        GetComponent<EnemyCarScript>().enabled = false;
        mySpeed = GetComponent<EnemyCarScript>().mySpeed;
        line = GetComponent<EnemyCarScript>().line;
        curving = true;
    }

    public void FinalCrossroad()
    {
        curving = false;
        leftCrossroad = false;
        GetComponent<CrossroadCarScript>().opposing = true;
        GetComponent<CrossroadCarScript>().mySpeed = mySpeed;
        GetComponent<CrossroadCarScript>().line = line;
        GetComponent<CrossroadCarScript>().MyStart();
        GetComponent<CrossroadCarScript>().defX = myCrossroad.transform.position.x + crossroadCenter.x + lineR + 3.5f * ((line == 0) ? 1.5f : ((0.5f)));
        GetComponent<CrossroadCarScript>().enabled = true;
        enabled = false;
    }
}
