/*
 * Turns a pickup into a random unlocked powerup each time it is enabled, and reports the pickup to
 * PowerupsScript when the player's car touches it. prefabs, names and offsets are indexed by the
 * same powerup number.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupScript : MonoBehaviour {
	public GameObject[] prefabs;

	public string[] names;
	public float[] times;
	public Vector3[] offsets;

	List<int> unlockedPwrs;

	int myPowerup;
	
	void Start () {
		
	}
	private void OnEnable() {
		SpawnPrefab();
	}

	bool prefabSpawned;
	void SpawnPrefab() {
		unlockedPwrs = ShopPowerupScript.instance.GetUnlockedPwrs();
		// With nothing unlocked, the pickup object removes itself.
		if(unlockedPwrs.Count <= 0) {
			Destroy(gameObject);
			return;
		}
		myPowerup = unlockedPwrs[Random.Range(0, unlockedPwrs.Count)];
		// Old children are removed so a re-enabled pickup shows only the newly chosen model.
		// Random.Range with ints excludes the top, so a count of 3 picks an index from 0 to 2.
		foreach(Transform t in transform) {
			Destroy(t.gameObject);
		}
		GameObject spawned = Instantiate(prefabs[myPowerup], transform.position + offsets[myPowerup], prefabs[myPowerup].transform.rotation, gameObject.transform) as GameObject;
		spawned.transform.localPosition = offsets[myPowerup];
		prefabSpawned = true;
	}

	private void OnTriggerEnter(Collider other) {
		// Only a collider on layer 9 under a root tagged "Car" collects it. Deactivating it lets a
		// later OnEnable roll a new powerup.
		if(other.gameObject.layer == 9 && other.transform.root.CompareTag("Car")) {
			PowerupsScript.instance.PickedUpPowerup(names[myPowerup], ShopPowerupScript.instance.GetPwrDuration(names[myPowerup]));
			gameObject.SetActive(false);
		}
	}
}
