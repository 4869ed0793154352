/*
 * Makes the camera follow the object tagged "Car". Its offset and rotation are blended between
 * straight, uphill and downhill presets by the terrain angle under the car, plus the effectsOffset
 * that CameraEffectsScript writes each frame. Update and FixedUpdate both pull x, y and rotation
 * toward the target, one per frame and one per physics step. Only Update handles z, keeping it
 * near the car while the car's z is within ±1.5 and at that boundary beyond it.
 * timeSinceComponentEnabled ramps all follow speeds up from zero, so the camera eases in.
 */
using UnityEngine;

public class CameraMoveScript : MonoBehaviour
{
    public GameObject car;
    private Vector3 defPos;

    public float adjustSpeed = 1f;
    public Vector3 posStraight, rotStraight;
    public Vector3 posDown, rotDown;
    public Vector3 posUp, rotUp;

    public float minDeg, maxDeg;

    public Vector3 effectsOffset;
    /// <summary>
    /// Grows from 0 at half of deltaTime per frame and stops once it reaches 1, after about 2
    /// seconds. It multiplies every follow speed below.
    /// </summary>
    private float timeSinceComponentEnabled = 0f;

    // Use this for initialization
    void Start()
    {
        defPos = transform.position;
        car = GameObject.FindGameObjectWithTag("Car");

    }

    // Update is called once per frame
    void Update()
    {
        // Turns on every child holding a Camera, on each frame.
        foreach(Transform child in transform)
        {
            if (child.GetComponent<Camera>())
            {
                child.gameObject.SetActive(true);
            }
        }

        if (timeSinceComponentEnabled < 1f) timeSinceComponentEnabled += Time.deltaTime*0.5f;


        Vector3 pos = transform.position;
        Vector3 rot = transform.rotation.eulerAngles;

        // Euler angles come back in 0..360. Shifting values above 180 to negative, e.g. 350 to
        // -10, keeps the Lerp toward targetRot from going the long way round.
        if (rot.x > 180) rot.x -= 360;
        if (rot.y > 180) rot.y -= 360;
        if (rot.z > 180) rot.z -= 360;

        // The terrain angle is negated, so positive deg selects the up presets and negative deg
        // selects the down presets.
        float deg = -GameManagerScript.instance.GetAngleOfTerrainAtPoint(car.transform.position);

        Vector3 targetOffset, targetRot;

        if (deg >= 0)
        {
            // Vector3.Lerp clamps its factor to 0..1: with maxDeg 20, deg 10 gives the halfway
            // point and deg 30 gives posUp exactly.
            targetOffset = Vector3.Lerp(posStraight, posUp, deg / maxDeg);
            targetRot = Vector3.Lerp(rotStraight, rotUp, deg / maxDeg);
        }
        else
        {
            targetOffset = Vector3.Lerp(posStraight, posDown, deg / minDeg);
            targetRot = Vector3.Lerp(rotStraight, rotDown, deg / minDeg);
        }

        targetOffset += effectsOffset;

        // This is the camera's current offset from the car. Lerping it toward the target and
        // adding the car position back makes x and y follow the car with a lag.
        Vector3 defOffset = pos - car.transform.position;

        Vector3 currentOffset = Vector3.Lerp(defOffset, targetOffset, adjustSpeed * Time.deltaTime * 3f * timeSinceComponentEnabled);
        pos.x = car.transform.position.x + currentOffset.x;
        pos.y = car.transform.position.y + currentOffset.y;

        // CAMERA Z CORRECTIONS
        float maxZ = 1.5f;
        // Inside ±1.5 the camera tracks the car's z plus the target z. Beyond that it aims at the
        // boundary plus the offset, so further sideways car movement no longer shifts it. The
        // extra 0.1 makes z move ten times slower than x and y.
        if (car.transform.position.z > -maxZ && car.transform.position.z < maxZ)
        {
            pos.z = Mathf.Lerp(pos.z, car.transform.position.z + targetOffset.z, Time.deltaTime * adjustSpeed * 3f * timeSinceComponentEnabled * 0.1f);
        }
        else
        {
            if (car.transform.position.z <= -maxZ)
            {
                pos.z = Mathf.Lerp(pos.z, -maxZ + targetOffset.z, Time.deltaTime * adjustSpeed * 3f * timeSinceComponentEnabled * 0.1f);
            }
            else if (car.transform.position.z >= maxZ)
            {
                pos.z = Mathf.Lerp(pos.z, maxZ + targetOffset.z, Time.deltaTime * adjustSpeed * 3f * timeSinceComponentEnabled * 0.1f);
            }
        }

        // The rotation factor lacks the *3 used for position, so rotation eases three times
        // slower.
        Vector3 currentRot = Vector3.Lerp(rot, targetRot, adjustSpeed * Time.deltaTime * timeSinceComponentEnabled);
        rot = currentRot;

        transform.position = pos;
        transform.eulerAngles = rot;

        
    }

    /// <summary>
    /// Repeats the x/y and rotation follow at physics rate. It has no z correction and does not
    /// advance the ramp-in timer.
    /// </summary>
    private void FixedUpdate()
    {
        Vector3 pos = transform.position;
        Vector3 rot = transform.rotation.eulerAngles;

        if (rot.x > 180) rot.x -= 360;
        if (rot.y > 180) rot.y -= 360;
        if (rot.z > 180) rot.z -= 360;

        float deg = -GameManagerScript.instance.GetAngleOfTerrainAtPoint(car.transform.position);

        Vector3 targetOffset, targetRot;

        if (deg >= 0)
        {
            targetOffset = Vector3.Lerp(posStraight, posUp, deg / maxDeg);
            targetRot = Vector3.Lerp(rotStraight, rotUp, deg / maxDeg);
        }
        else
        {
            targetOffset = Vector3.Lerp(posStraight, posDown, deg / minDeg);
            targetRot = Vector3.Lerp(rotStraight, rotDown, deg / minDeg);
        }

        targetOffset += effectsOffset;

        Vector3 defOffset = pos - car.transform.position;

        Vector3 currentOffset = Vector3.Lerp(defOffset, targetOffset, adjustSpeed * Time.fixedDeltaTime * 3f * timeSinceComponentEnabled);
        pos.x = car.transform.position.x + currentOffset.x;
        pos.y = car.transform.position.y + currentOffset.y;


        Vector3 currentRot = Vector3.Lerp(rot, targetRot, adjustSpeed * Time.fixedDeltaTime * timeSinceComponentEnabled);
        rot = currentRot;

        transform.position = pos;
        transform.eulerAngles = rot;
    }

    public GameObject GetClosestRoad(Vector3 fromPoint)
    {
        // Starts from the first road found and keeps any road that is strictly closer. With no
        // tagged roads the result is null.
        GameObject closestRoad = GameObject.FindGameObjectWithTag("Road");
        GameObject[] roads = GameObject.FindGameObjectsWithTag("Road");

        foreach (GameObject road in roads)
            if (Vector3.Distance(road.transform.position, fromPoint) < Vector3.Distance(closestRoad.transform.position, fromPoint))
                closestRoad = road;

        return closestRoad;
    }
}
