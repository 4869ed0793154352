/*
 * Spawns one further object of prefab ahead of this one along -x once the player's x comes within
 * 20 units of it. Start sets the gap from density: 2 / density, scaled by a random 0.5–1.5,
 * rounded, times 10, plus orderInSpawn. For density 0.2, that gives 10, then 5–15, then 50–150
 * plus the order. The new object goes on a random lane, with optional re-rolls away from green
 * ground.
 */
using UnityEngine;

public class OnroadObjectsScript : MonoBehaviour
{
    public GameObject prefab;
    public string myName;
    [Range(0, 1f)]
    public float densityStart;
    [Range(0, 1f)]
    public float densityFinal;
    [SerializeField]
    private float density;
    public Vector3 offset;
    public Vector3 defRot;
    [Range(0, 9)]
    public int orderInSpawn;
    float distance;
    public bool banOnGreenArea;
    [HideInInspector]
    public bool spawnedNext;
    public bool noCrossroad;

    void Start()
    {
        density = densityStart;

        if (density <= 0)
        {
            enabled = false;
            return;
        }

        // This compares the GameObject's name, not myName.
        if (name == "Oil")
        {
            int lvl = LevelFillScript.instance.nowLevel;
            if (lvl < 20)
            {
                // Blends density from start to final across levels 10 to 19; level 15 gives perc
                // 0.5, and levels below 10 keep densityStart.
                float perc = Mathf.Clamp01((lvl - 10) / 10f);
                density = densityFinal * perc + densityStart * (1 - perc);
            }
            else
            {
                density = densityFinal;
            }
        }

        distance = 2 / density;
        distance *= Random.Range(0.5f, 1.5f);
        distance = Mathf.RoundToInt(distance);
        distance *= 10;

        distance += orderInSpawn;

        if (banOnGreenArea)
        {
            // The green-area check runs one second after Start.
            Invoke("CheckGreenArea", 1);
        }
    }

    void Update()
    {
        // spawnedNext makes each instance spawn at most once.
        if (!spawnedNext && DriveScript.instance.transform.position.x < transform.position.x + 20)
        {
            SpawnNextObject();
        }

        if (noCrossroad)
        {
            if (spawnedNext)
            {
                noCrossroad = false;
            }
        }
    }

    void SpawnNextObject()
    {
        BlokInfoScript blokInfo = GameManagerScript.instance.GetClosestRoad(transform.position).GetComponent<BlokInfoScript>();
        if (blokInfo)
        {
            // The object lies past half the length of the closest road block, so nothing spawns;
            // spawnedNext stays false and this is retried every frame.
            if (blokInfo.length / 2 < Mathf.Abs(transform.position.x - blokInfo.transform.position.x))//if myroad is shorter then you
            {
                return;
            }
        }

        Vector3 point = transform.position + new Vector3(-distance, 0, 0);

        // Random.Range with ints excludes the upper bound, so the lane index is 0 to 3.
        point.z = GameManagerScript.instance.GetLineZ(Random.Range(0, 4));
        point.y = GameManagerScript.instance.GetPointOnRoad(point).y;

        if (banOnGreenArea)
        {
            // The offset position is tested, but it is added only after the loop; the lane is
            // re-rolled until the ground is not GreenArea.
            while (GameManagerScript.instance.GetGroundType(point + offset) == "GreenArea")
            {
                point.z = GameManagerScript.instance.GetLineZ(Random.Range(0, 4));
                point.y = GameManagerScript.instance.GetPointOnRoad(point).y;
            }
        }

        point += offset;

        GameObject nextP = Instantiate(prefab, point, Quaternion.identity) as GameObject;
        nextP.name = this.myName;
        spawnedNext = true;
    }

    void CheckGreenArea()
    {
        if (GameManagerScript.instance.GetGroundType(transform.position) == "GreenArea")
        {
            Vector3 point = transform.position;

            while (GameManagerScript.instance.GetGroundType(point) == "GreenArea")
            {
                // Only z is re-rolled here, and the height is left unchanged.
                point.z = GameManagerScript.instance.GetLineZ(Random.Range(0, 4));
            }

            transform.position = point;
        }
    }
}
