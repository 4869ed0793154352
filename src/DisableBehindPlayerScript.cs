/*
 * Removes objects that leave play. Enemy cars are checked every 100 frames against the player car,
 * and objects whose OnroadObjectsScript has spawnedNext are removed once x reaches 0; nothing runs
 * after game over.
 */
using UnityEngine;

public class DisableBehindPlayerScript : MonoBehaviour {

	private Transform car;
	public float metersBehindPlayer;
	private bool isEnemy;
	private OnroadObjectsScript oos;
	private DriveScript dsInstance;

	// Use this for initialization
	void Start () {
		car = GameObject.FindGameObjectWithTag("Car").transform;
		if (this.GetComponent<EnemyCarScript>()) {
			isEnemy = true;
		}
		oos = base.gameObject.GetComponent<OnroadObjectsScript>();
		dsInstance = DriveScript.instance;
	}
	
	// Update is called once per frame
	void Update () {
		if (dsInstance.gameOver) {
			return;
		}
		// An enemy is destroyed when its x exceeds the player's by metersBehindPlayer, or its |y|
		// exceeds the player's |y| by that margin.
		if ((Time.frameCount % 100 == 0) && isEnemy) {
			if (transform.position.x > car.position.x + metersBehindPlayer || Mathf.Abs(transform.position.y) > Mathf.Abs(car.position.y) + metersBehindPlayer) {
				Destroy(this.gameObject);
			}
		}
		if (oos && (oos.spawnedNext)) {
			if (transform.position.x >= 0) {
				Destroy(this.gameObject);
			}
		}
	}
}
