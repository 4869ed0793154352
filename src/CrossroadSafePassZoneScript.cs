using UnityEngine;

/// <summary>
/// Counts car colliders on layer 9 whose parent is tagged EnemyCar that are inside the crossing.
/// </summary>
public class CrossroadSafePassZoneScript : MonoBehaviour {

	public int nOfCars;

	void OnTriggerEnter(Collider other) {
		// Colliders without a parent are not counted; the enter and exit checks match so the
		// count stays balanced.
		if (other.transform.parent && other.transform.parent.CompareTag("EnemyCar") && (other.gameObject.layer == 9)) {
			nOfCars++;
		}
	}
	void OnTriggerExit(Collider other) {
		if (other.transform.parent && other.transform.parent.CompareTag("EnemyCar") && (other.gameObject.layer == 9)) {
			nOfCars--;
		}
	}
}
