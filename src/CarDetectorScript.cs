/*
 * A trigger volume that counts cars (layer 9) and obstacles (layer 12) inside it and exposes
 * whether any are present. A detector that is not a side detector places and sizes itself at Start
 * from its parent EnemyCarScript's avoidance offset and distance.
 */
using UnityEngine;

public class CarDetectorScript : MonoBehaviour
{
    public bool sideDetector;
    public bool rightSideDetector;
    public bool hasCarInFront;
    public bool hasObstacleInFront;
    private int nOfCars;
    private int nOfObstacles;

    private void Start()
    {
        gameObject.tag = "CarDetector";
        if (sideDetector)
        {
            return;
        }


        float offset = -1;
        float distance = -1;

        EnemyCarScript ecs = gameObject.GetComponentInParent<EnemyCarScript>();
        if (ecs)
        {
            offset = ecs.avoidCarsOffset;
            distance = ecs.avoidCarsDistance;
        }
        // Without an EnemyCarScript parent both values stay -1 and the detector is destroyed.
        // Destroy takes effect after the frame, so the lines below still run.
        if(offset<0 || distance<0)
        {
            Destroy(gameObject);
        }

        Vector3 pos = transform.localPosition;
        Vector3 scale = transform.localScale;

        // Centres the box at offset plus half the distance ahead and 1 up, e.g. offset 2 and
        // distance 6 put the centre at 5, with z scale 6.
        pos = Vector3.zero + Vector3.forward * (offset + distance / 2f) + Vector3.up * 1f;
        transform.localPosition = pos;
        
        scale.z = distance;
        transform.localScale = scale;
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == 9)
        {
            nOfCars += 1;
            hasCarInFront = true;
        }
        else if (other.gameObject.layer == 12)
        {
            nOfObstacles += 1;
            hasObstacleInFront = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 9)
        {
            // Counting instead of a single flag keeps the flag set while a second car is still
            // inside. <= 0 also covers an exit without a matching enter.
            nOfCars -= 1;
            if (nOfCars <= 0)
            {
                hasCarInFront = false;
            }
        }
        else if (other.gameObject.layer == 12)
        {
            nOfObstacles -= 1;
            if (nOfObstacles <= 0)
            {
                hasObstacleInFront = false;
            }
        }
    }
}
