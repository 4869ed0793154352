/*
 * Drives one car model in the garage and during a run; myId tells the copies apart, while the
 * static carSelected, carSkinId and brakingPercent are shared by all of them. Before driving, each
 * copy slides to z 0 if selected or -15 otherwise, then shows its children only if selected. While
 * driving, it rolls carBody by the change in world z each frame and pitches it by braking. In
 * every frame it fades the body material with the pedal state, starts or stops wheel particles on
 * pedal changes, and shows the braking object. NitroChange switches shields and turbo particles
 * according to bonus gates.
 */
using UnityEngine;

public class PlayerCarModelScript : MonoBehaviour {
	public int myId;

	/// <summary>
	/// Static, so one assignment, for example from the shop, is seen by every instance, and each
	/// one reacts in its next Update.
	/// </summary>
	public static int carSelected = 0;
	int lastCarSelected;

	float myLocalZ;
	
	bool nowChanged;

	public ParticleSystem nitroParticles;

	float lastX;
	float lastXChange;

	public float tiltMultiplier;

	public static float brakingPercent;
	public float maxBrakingTilt = 15;
	Vector3 defRot;
	public Transform carBody;
	float lastTiltMultiplier = 1;
	bool lastTiltGoingDown;

	public static int carSkinId;

	public GameObject smallTurboParticles;
	public GameObject bigTurboParticles;

	public float colorChangeTime = 0.5f;
	public bool changeColorOnLine;
	public Color colorOnLine = Color.white;
	float nowColorPercent;

	public MeshRenderer mainBodyMeshRenderer;
	Material mainBodyMat;
	Color mainBodyMatDefColor;

	bool lastPedalUp;
	bool lastInstantPedal;

	public GameObject breakingObject;

	/// <summary>
	/// Starts at -1 so the first Update runs CarsChanged once more for the current skin.
	/// </summary>
	int lastCarSkinId = -1;

	[HideInInspector]
	public bool unlimitedShield;
	
	void Start () {
		smallTurboParticleSystems = smallTurboParticles.GetComponentsInChildren<ParticleSystem>();
		bigTurboParticleSystems = bigTurboParticles.GetComponentsInChildren<ParticleSystem>();
		defRot = carBody.localEulerAngles;
		lastX = carBody.position.z;
		lastTiltMultiplier = 1;
		NitroChange(false);
		
		carSelected = PlayerPrefs.GetInt("ShopCarSelected");
		// Set one above carSelected so the first Update also sees a change and brings
		// lastCarSelected into line.
		lastCarSelected = carSelected + 1;
		CarsChanged();

		if(mainBodyMeshRenderer) {
			mainBodyMeshRenderer.material = ShopManagerScript.instance.carLastMaterials[myId];
			mainBodyMat = mainBodyMeshRenderer.material;
			mainBodyMatDefColor = mainBodyMat.color;
		}

		steerlights = new System.Collections.Generic.List<MeshRenderer>();
		foreach(MeshRenderer r in GetComponentsInChildren<MeshRenderer>()) {
			if(r.CompareTag("Steerlight")) {
				steerlights.Add(r);
			}
		}
		myWheels = GetComponentsInChildren<WheelSpinScript>(true);
	}

	System.Collections.Generic.List<MeshRenderer> steerlights;
	WheelSpinScript[] myWheels;

	ParticleSystem[] smallTurboParticleSystems;
	ParticleSystem[] bigTurboParticleSystems;

	void Update () {
		if(DriveScript.instance.startedDriving) {
			Vector3 pos = carBody.position;
			float xChange = pos.z - lastX;

			// A jump of more than 0.1 in per-frame z movement sets the multiplier to 2. It then
			// falls by 10 per second until it is below 0.5, and rises by 5 per second back to 1,
			// where it stays.
			if(Mathf.Abs(xChange - lastXChange) > 0.1f) {
				lastTiltMultiplier = 2;
				lastTiltGoingDown = true;
			}

			if(lastTiltGoingDown && lastTiltMultiplier != 1) {
				lastTiltMultiplier -= Time.deltaTime * 10;
				if(lastTiltMultiplier < 0.5f) {
					lastTiltGoingDown = false;
				}
			} else {
				lastTiltMultiplier += Time.deltaTime * 5;
				if(lastTiltMultiplier >= 1) {
					lastTiltMultiplier = 1;
					lastTiltGoingDown = true;
				}
			}

			Vector3 rot = carBody.localEulerAngles;
			rot.y = defRot.y;
			rot.x = defRot.x;
			// rot.x was reset to defRot.x above, so this pitches by 12 * deltaTime of the full
			// offset each frame. For example, with maxBrakingTilt 15, brakingPercent 1 and 60 fps,
			// that is 0.2 * 15 = 3 degrees.
			if(brakingPercent != 0 && !DriveScript.instance.pedalUp && !DriveScript.instance.instantPedal) {
				rot.x = Mathf.Lerp(rot.x, rot.x + (maxBrakingTilt * brakingPercent), 12 * Time.deltaTime);
			}
			if(DriveScript.instance.gameOver || DriveScript.instance.gameWon) {
				rot.x = Mathf.Lerp(rot.x, defRot.x, 12 * Time.deltaTime);
			}
			
			// Euler z comes back as 0 to 360. Mapping values above 180 to negative ones, such as
			// 350 to -10, makes the lerp move toward small targets instead of swinging round.
			if(rot.z > 180) {
				rot.z -= 360;
			}
			// The target is xChange * tiltMultiplier + (lastTiltMultiplier - 1) * tiltMultiplier *
			// sign(xChange). For example, xChange 0.2, tiltMultiplier 10 and lastTiltMultiplier 2
			// give 2 + 10 = 12. A zero xChange divides by 1 instead of 0.
			double rotAdec = Mathf.Lerp(rot.z, xChange * tiltMultiplier + ((lastTiltMultiplier - 1) * tiltMultiplier * xChange) / (Mathf.Abs(xChange) == 0 ? 1 : Mathf.Abs(xChange)), Time.deltaTime * 10);
			if(float.IsNaN((float)rotAdec) == false) {
				rot.z = (float)rotAdec;
			}
			carBody.localEulerAngles = rot;

			lastX = pos.z;
			lastXChange = xChange;
		}
		
		if(lastCarSelected != carSelected) {
			CarsChanged();
			lastCarSelected = carSelected;
		}
		if(lastCarSkinId != carSkinId) {
			CarsChanged();
			lastCarSkinId = carSkinId;
		}

		if(!mainBodyMat && mainBodyMeshRenderer) {
			mainBodyMat = mainBodyMeshRenderer.material;
		}
		if(mainBodyMat) {
			// On the line or on instant pedal, nowColorPercent rises toward 1 over colorChangeTime
			// seconds, for example a full change in 0.5 s. Otherwise it falls toward 0. The
			// clamped value feeds the shader's _SecondTexChange.
			if(DriveScript.instance.pedalUp || DriveScript.instance.instantPedal) {
				if(changeColorOnLine) {
					mainBodyMat.color = Color.Lerp(mainBodyMat.color, colorOnLine, 5 * Time.deltaTime);
				}
				nowColorPercent += Time.deltaTime / colorChangeTime;
			} else {
				if(changeColorOnLine) {
					mainBodyMat.color = Color.Lerp(mainBodyMat.color, mainBodyMatDefColor, 5 * Time.deltaTime);
				}
				nowColorPercent -= Time.deltaTime / colorChangeTime;
			}
			nowColorPercent = Mathf.Clamp01(nowColorPercent);
			mainBodyMat.SetFloat("_SecondTexChange", nowColorPercent);
		}

		// Only the frame where pedalUp changes plays or stops the particles under each wheel's
		// parent; frames with no change leave them alone.
		if(DriveScript.instance.pedalUp && DriveScript.instance.pedalUp != lastPedalUp) {
			foreach(WheelSpinScript script in myWheels) {
				foreach(ParticleSystem system in script.transform.parent.gameObject.GetComponentsInChildren<ParticleSystem>()) {
					if(system.isPlaying == false) {
						system.Play();
					}
				}
			}
		} else if(DriveScript.instance.pedalUp != lastPedalUp) {
			foreach(WheelSpinScript script in myWheels) {
				foreach(ParticleSystem system in script.transform.parent.gameObject.GetComponentsInChildren<ParticleSystem>()) {
					if(system.isPlaying) {
						system.Stop();
					}
				}
			}
		}

		if(breakingObject) {
			// The braking object shows only when the pedal is down, the speed differs from
			// carNotOnLineSpeed and no instant pedal is active.
			bool bo = !(DriveScript.instance.pedalUp || DriveScript.instance.nowSpeed == DriveScript.instance.carNotOnLineSpeed);
			bo = bo && !DriveScript.instance.instantPedal;
			breakingObject.SetActive(bo);
		}

		lastPedalUp = DriveScript.instance.pedalUp;
		lastInstantPedal = DriveScript.instance.instantPedal;

		if(DriveScript.instance.startedDriving) {
			return;
		}
		// The rest runs only before driving starts. It eases the model toward myLocalZ and gives
		// each wheel a spin speed from this frame's z velocity.
		Vector3 vec = transform.localPosition;
		float lastZ = vec.z;
		vec.z = Mathf.Lerp(vec.z, myLocalZ, 5 * Time.deltaTime);
		transform.localPosition = vec;
		foreach(WheelSpinScript script in myWheels) {
			script.mySpeed = (vec.z - lastZ) / Time.deltaTime;
		}
		// The selected car has myLocalZ 0, so it shows at once. The others wait until they are
		// within 0.1 of -15, and nowChanged limits this to once per CarsChanged.
		if(Mathf.Abs(vec.z - myLocalZ) < 0.1f || myLocalZ == 0) {
			if(!nowChanged) {
				EnableChildren(carSelected == myId);
				nowChanged = true;
			}
		}
	}

	public void EndNitroShieldParticles() {
		foreach(ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>()) {
			if(p.CompareTag("CarTurboParticleShield") && !unlimitedShield) {
				p.Stop();
			}
		}
	}

	public void NitroChange(bool enabled) {
		if(enabled) {
			int bonuses = ScoreScript.instance.bonusGateCount;
			// Below 3 bonus gates the small shield fades in. At exactly 3 the big shield replaces
			// it instantly. Above 3 neither shield nor any particles change.
			if(bonuses < 3) {
				smallShield.EnableShield(true);
			} else if(bonuses == 3) {
				smallShield.InstantlyEnableShield(false);
				bigShield.InstantlyEnableShield(true);
			}
			foreach(ParticleSystem p in bonuses < 3 ? smallTurboParticleSystems : (bonuses == 3 ? bigTurboParticleSystems : new ParticleSystem[0])) {
				p.Play();
			}
		} else {
			// Turning nitro off hides both shields. It stops turbo particles and shield particles,
			// except the shield ones while unlimitedShield is set.
			smallShield.EnableShield(false);
			bigShield.EnableShield(false);
			foreach(ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>()) {
				if(p.CompareTag("CarTurboParticle") || (p.CompareTag("CarTurboParticleShield") && !unlimitedShield)) {
					p.Stop();
				}
			}
			EndNitroShieldParticles();
		}
	}
	public ShieldMeshScript smallShield;
	public ShieldMeshScript bigShield;
	
	/// <summary>
	/// Skips the slide: it snaps z to its target and sets visibility right away.
	/// </summary>
	public void GameStarted() {
		EnableChildren(carSelected == myId);
		Vector3 vec = transform.localPosition;
		vec.z = myLocalZ;
		transform.localPosition = vec;
	}
	
	void EnableChildren(bool enable) {
		foreach(Transform t in transform) {
			t.gameObject.SetActive(enable);
		}
	}
	
	void CarsChanged() {
		// Only the selected car sits at z 0; all others move back to -15. The nitro state is
		// re-applied and the body material is reloaded from the shop's per-car list.
		myLocalZ = (carSelected == myId ? 0f : -15f);
		nowChanged = false;
		NitroChange(DriveScript.instance.instantPedal);
		if(mainBodyMeshRenderer) {
			mainBodyMeshRenderer.material = ShopManagerScript.instance.carLastMaterials[myId];
			mainBodyMat = mainBodyMeshRenderer.material;
			mainBodyMatDefColor = mainBodyMat.color;
		}
	}
}
