/*
 * Spawns a random number of crossroad cars once at start, each on a random line at a random z
 * offset, kept carsDistance away from the nearest existing car. Each car gets its line, z limits
 * and direction before MyStart runs. Awake collects the scene pools whose name contains
 * CrossroadTraffic.
 */
using UnityEngine;
using System.Collections.Generic;
using EZObjectPools;

public class CrossroadScript : MonoBehaviour {

	[Header("Basic")]
	public bool spawnCars;
	public int minCarsCount;
	public int maxCarsCount;

	[Header("Advanced")]
	public GameObject[] enemies;
	public List<EZObjectPool> objectPools;
	public CrossroadSafePassZoneScript mySafeZone;
	public float offsetY;
	private int carsCount;
	public float minZ;
	public float maxZ;
	public float carsDistance;
	private float myLightTime;
	private float nowLightTime;
	public bool trafficGreen;
	public float overallStopTime;
	private float nowStopTime;
	public bool carsCanGo;
	public int lineCount;
	public float lineSize;
	public GameObject[] greenLights, redLights;
	private bool allCarsSpawned;
	private bool hackActive;

	void Awake() {
		objectPools = new List<EZObjectPool>();
		EZObjectPool[] eozpArray = FindObjectsOfType(typeof(EZObjectPool)) as EZObjectPool[];
		foreach (EZObjectPool ezop in eozpArray) {
			if (ezop.PoolName.Contains("CrossroadTraffic")) {
				objectPools.Add(ezop);
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Integer Random.Range excludes its upper bound, so the +1 makes maxCarsCount reachable; 2
		// and 4 give 2, 3 or 4 cars.
		carsCount = Random.Range(minCarsCount, maxCarsCount + 1);
		if (spawnCars) {
			SpawnAllCars();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void SpawnAllCars() {
		if (allCarsSpawned) {
			return;
		}
		for (int i = 0; i < carsCount; i++) {
			Vector3 vec = this.transform.position;
			int randomLine = Random.Range(0, lineCount);
			vec = GetRandomPos(randomLine);
			// A world z strictly between -15 and 15 is pushed to 15, so no car starts in the
			// middle band; z 6 becomes 15, while -20 stays.
			vec.z = (vec.z < 15 && vec.z > -15) ? 15 : vec.z;
			if (GameManagerScript.instance.GetClosestCrossroadCar(vec)) {
				// Rerolls on the same line until the nearest car is at least carsDistance away; after
				// 100 rolls the line is taken as full, and this car is not spawned.
				int rolls = 0;
				while (Vector3.Distance(GameManagerScript.instance.GetClosestCrossroadCar(vec).transform.position, vec) < carsDistance && rolls++ < 100) {
					vec = GetRandomPos(randomLine);
					vec.z = (vec.z < 15 && vec.z > -15) ? 15 : vec.z;
				}
				if (Vector3.Distance(GameManagerScript.instance.GetClosestCrossroadCar(vec).transform.position, vec) < carsDistance) {
					continue;
				}
			}
			SpawnCar(vec, randomLine, Random.Range(0, enemies.Length));
		}
		allCarsSpawned = true;
	}

	void SpawnCar(Vector3 pos, int line, int carType) {
		GameObject gm = Instantiate(enemies[carType], pos, Quaternion.identity);
		gm.GetComponent<CrossroadCarScript>().line = line;
		gm.GetComponent<CrossroadCarScript>().minZ = minZ;
		gm.GetComponent<CrossroadCarScript>().maxZ = maxZ;
		// About one car in three is opposing, since Range(0, 3) yields 0, 1 or 2.
		gm.GetComponent<CrossroadCarScript>().opposing = (Random.Range(0, 3) == 0);
		gm.GetComponent<CrossroadCarScript>().MyStart();
	}

	Vector3 GetRandomPos(int line) {
		Vector3 vec = this.transform.position;
		// Out-of-range lines are clamped into 0 through lineCount - 1.
		if (line >= lineCount) {
			line = lineCount - 1;
		}
		if (line < 0) {
			line = 0;
		}
		float lineExpr = line - (lineCount / 2f) + 0.5f;
		float lineZ = (lineExpr) * lineSize - GetComponent<BlokInfoScript>().length / 2f;
		vec.x += lineZ;
		vec.y = GameManagerScript.instance.GetPointOnRoad(vec).y + offsetY;
		vec.z += Random.Range(minZ, maxZ);
		return vec;
	}
}
