/*
 * Destroys traffic cars that touch the player's shield trigger, and counts each destroyed car once
 * against the bonus fill. Awake publishes the component as the static instance. OnTriggerEnter
 * disables the hit car's driving scripts and throws it with an explosion impulse.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerShieldScript : MonoBehaviour {
	public static PlayerShieldScript instance;

	MeshRenderer mr;
	CapsuleCollider col;

	public List<string> killedCars;

	public GameObject scoreTextAdd;

	void Awake() {
		instance = this;
	}

	void Start () {
		mr = GetComponent<MeshRenderer>();
		col = GetComponent<CapsuleCollider>();

		ShieldStateChanged();
		killedCars = new List<string>();
	}
	void Update () {
	
	}

	public void ShieldStateChanged() {
		// The collider is always enabled here, whatever the shield state.
		bool enabled = true;
		if(col) col.enabled = enabled;
	}

	void OnTriggerEnter(Collider other) {
		// Hits from colliders named CarDetector or backCollider are ignored before the root tag is
		// checked.
		if(new List<string>(){"CarDetector", "backCollider"}.Contains(other.gameObject.name)) {
			return;
		}
		if(other.transform.root.CompareTag("EnemyCar") || other.transform.root.CompareTag("CrossroadCar") || other.transform.root.CompareTag("OpposingCar")) {
			if(!other.transform.CompareTag("CarDetector")) {
				GameObject car = other.transform.root.gameObject;

				OpposingCarScript enOpp = car.GetComponent<OpposingCarScript>();
				if(enOpp) {
					enOpp.enabled = false;
				}

				EnemyCarScript enEn = car.GetComponent<EnemyCarScript>();
				if(enEn) {
					// A car marked undestroyable leaves the handler after its OpposingCarScript is
					// disabled, and before any physics, shake or counting.
					if(enEn.undestroyableCar) return;
					enEn.StartDestroyingCar();
				}
				CrossroadCarScript enCros = car.GetComponent<CrossroadCarScript>();
				if(enCros) {
					enCros.enabled = false;
				}

				Rigidbody rb = car.GetComponent<Rigidbody>();
				rb.isKinematic = false;
				// The impulse scales with speed: 100000 at rest, and 200000 when nowSpeed equals
				// totalMaxSpeed.
				rb.AddExplosionForce(100000 * (1 + DriveScript.instance.nowSpeed / DriveScript.instance.totalMaxSpeed), transform.position + Random.insideUnitSphere * 1, 10, 0, ForceMode.Impulse);
				rb.useGravity = true;
				CameraEffectsScript.instance.StartShake(0.1f);

				// Instance IDs make each car count once, even though several of its colliders may
				// fire this trigger.
				if(!killedCars.Contains(car.gameObject.GetInstanceID().ToString())) {
					killedCars.Add(car.gameObject.GetInstanceID().ToString());
					BonusFillScript.instance.AddValue(-1);
				}
			}
		}
	}
}
