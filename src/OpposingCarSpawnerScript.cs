/*
 * Spawns opposing cars at spawnZ whenever the car nearest that point has moved more than 30 units
 * past it in z. Each new car is placed on lane 2 or 3 and handed its lane and z limits.
 */
using UnityEngine;

public class OpposingCarSpawnerScript : MonoBehaviour
{
    public GameObject[] prefabs;
    public float spawnZ;

    void Start()
    {
    }

    void Update()
    {
        // The spawn point is offset by spawnZ from the spawner's own position, but the comparison
        // uses spawnZ alone.
        if (GameManagerScript.instance.GetClosestCar(transform.position + new Vector3(0, 0, spawnZ)).transform.position.z > spawnZ + 30)
        {
            SpawnOneCar();
        }
    }

    /// <summary>
    /// Spawn one car on opposing lane.
    /// </summary>
    void SpawnOneCar()
    {
        Vector3 spawnPos = transform.position;
        spawnPos.z = spawnZ;
        spawnPos.y = GameManagerScript.instance.GetPointOnRoad(spawnPos).y;
        int line = Random.Range(2, 4);
        float lineOffset = ((line - 2) + 0.5f);
        // Lane 2 gives 1.75 and lane 3 gives 5.25, each minus half the block length.
        float offsetX = lineOffset * 3.5f - GetComponent<BlokInfoScript>().length / 2;
        spawnPos.x += offsetX;

        GameObject car = Instantiate(prefabs[Random.Range(0, prefabs.Length)], spawnPos, Quaternion.identity) as GameObject;
        car.GetComponent<OpposingCarScript>().defaultPos = spawnPos;
        // Start is called explicitly so the car's scripts are set up before its lane and z limits
        // are written.
        car.GetComponent<OpposingCarScript>().Start();
        car.GetComponent<CrossroadCarScript>().line = line;
        car.GetComponent<CrossroadCarScript>().minZ = spawnZ;
        car.GetComponent<CrossroadCarScript>().maxZ = -spawnZ;
    }
}
