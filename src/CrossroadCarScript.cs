using UnityEngine;

public class CrossroadCarScript : MonoBehaviour {

	[Header("Basic")]
	public float maxSpeed;
	public float minSpeed;
	public float changeLineSpeed;
	public float avoidCarsDistance;

	[Header("Advanced")]
	public float mySpeed;
	public bool slowDownNearPlayer;
	public bool avoidOtherCars;
	private bool avoiding;
	public float carDetectionLength;
	public float avoidCarsOffset;
	public string carLog;

	public Vector3 veloc;

	public int line;
	public float lineSize;
	public int lineCount;
	private float myX;
	[HideInInspector]
	public float defX;
	[HideInInspector]
	public float minZ;
	[HideInInspector]
	public float maxZ;
	public float offsetY;
	private float supposedX;

	public Vector3 defRot;

	private CrossroadScript myCrossroad;
	[SerializeField]
	private bool isAtCrossroad;
	private bool goingThroughCrossroad;
	[HideInInspector]
	public bool stopCar;
	private float lastChangedLine;

	private Rigidbody rb;
	private GameObject car;
	private Animator anim;
	private GameManagerScript gameManagerInstance;

	public bool opposing;
	private int opMultiplier;

	private WheelSpinScript[] myWheels;

	// Use this for initialization
	void Start () {
		myWheels = GetComponentsInChildren<WheelSpinScript>(true);
		gameManagerInstance = GameManagerScript.instance;
		car = GameObject.FindGameObjectWithTag("Car");
		anim = this.GetComponent<Animator>();
		rb = GetComponent<Rigidbody>();
		rb.centerOfMass = new Vector3(0, -0.5f, 0);
	}

	public void MyStart() {
		gameManagerInstance = GameManagerScript.instance;
		Vector3 vec = this.transform.position;
		defX = vec.x - lineSize * (line - (lineCount / 2f) + 0.5f);
		LineChanged();
		mySpeed = Random.Range(minSpeed, maxSpeed);
		isAtCrossroad = false;
		goingThroughCrossroad = false;
	}

	// Update is called once per frame
	void Update () {
		// The sign is read here and reused below to force the z direction of travel and to flip
		// line changes for opposing cars.
		opMultiplier = opposing ? -1 : 1;

		// The crossroad is looked up once from the road under the car and kept, because its safe
		// zone count is read every frame.
		if (!myCrossroad) {
			myCrossroad = gameManagerInstance.GetRoadAtPosition(transform.position).GetComponent<CrossroadScript>();
		}

		Vector3 rotVector = this.transform.rotation.eulerAngles - defRot;
		if (rotVector.x > 180) {
			rotVector.x -= 360;
		}
		if (Mathf.Abs(rotVector.x) > 5) {
			rotVector.x = Mathf.Lerp(rotVector.x, 0, 10f * Time.deltaTime);
		}
		rotVector.x = 0;
		// Pitch and roll are zeroed and yaw is fixed at 0 or 180 relative to defRot, and angular
		// velocity is cleared so that collisions cannot turn the car.
		rotVector.y = opposing ? 180 : 0;
		rotVector.z = 0;
		this.transform.eulerAngles = rotVector + defRot;
		rb.angularVelocity = Vector3.zero;

		// Speed is held in [minSpeed, maxSpeed], except that exactly 0 is left alone because it
		// means the car is stopped.
		if (mySpeed > maxSpeed) {
			mySpeed = maxSpeed;
		}
		if ((mySpeed < minSpeed) && (mySpeed != 0)) {
			mySpeed = minSpeed;
		}
		Vector3 vec = this.transform.forward * mySpeed;
		if ((mySpeed == 0) || stopCar) {
			vec = Vector3.zero;
		}

		// The z part of the velocity is forced to be positive for normal cars and negative for
		// opposing ones.
		if ((opMultiplier * vec.z) < 0) {
			vec.z = -vec.z;
		}
		// veloc eases toward the target, so stops and starts ramp over a few frames; the rigidbody
		// velocity is zeroed because the transform does the moving.
		veloc = Vector3.Lerp(veloc, vec, 15 * Time.deltaTime);
		this.transform.position += veloc * Time.deltaTime;
		rb.velocity = Vector3.zero;

		if (stopCar) {
			anim.SetBool("dead", true);
		}

		Vector3 posToChange = transform.position;
		// x moves a fraction changeLineSpeed * deltaTime of the way to supposedX each frame; once
		// it is within 1 unit, the turn animations end and avoiding clears, so another change is
		// allowed.
		myX = Mathf.Lerp(posToChange.x, supposedX, changeLineSpeed * Time.deltaTime);
		posToChange.x = myX;
		if (Mathf.Abs(posToChange.x - supposedX) < 1f) {
			this.anim.SetBool("turnRight", false);
			this.anim.SetBool("turnLeft", false);
			avoiding = false;
		}
		float supposedYpos = offsetY;
		// A lerp factor of 1 returns supposedYpos, so y snaps to offsetY.
		posToChange.y = Mathf.Lerp(posToChange.y, supposedYpos, 1f);

		// Opposing cars that carry OpposingCarScript are destroyed past minZ; other cars wrap from
		// above maxZ to minZ and from below minZ to maxZ.
		if (posToChange.z < minZ && opposing && GetComponent<OpposingCarScript>()) {
			Destroy(this.gameObject);
		}
		if (posToChange.z > maxZ) {
			posToChange.z = minZ;
		}
		if (posToChange.z < minZ) {
			posToChange.z = maxZ;
		}
		this.transform.position = posToChange;

		foreach(WheelSpinScript wss in myWheels) {
			wss.mySpeed = mySpeed;
		}

		int carsNow = myCrossroad.mySafeZone.nOfCars;
		// The crossroad counts as clear when its safe zone holds no cars.
		bool isEmpty = carsNow <= 0;

		int layerMask = 1 << 9;

		RaycastHit hit;
		// The ray starts 1 unit up and avoidCarsOffset ahead. Hitting a CrossroadCar forces a line
		// change, which stops the car if neither side is free. With the way clear, a car stopped
		// away from the crossroad restarts once the safe zone is empty.
		if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z) + transform.forward * avoidCarsOffset, transform.forward, out hit, avoidCarsDistance, layerMask)) {
			if (hit.transform.CompareTag("CrossroadCar")) {
				ChangeLine(true);
				carLog += "change(traffic);";
			}
		} else {
			if ((mySpeed == 0) && (isEmpty) && (!isAtCrossroad)) {
				mySpeed = Random.Range(minSpeed, maxSpeed);
			}
			if (goingThroughCrossroad) {
				goingThroughCrossroad = false;
			}
		}

		// At the crossroad the car waits at speed 0 while the safe zone holds cars; once it is
		// empty, the car resumes (at a new random speed if it was stopped) and leaves the waiting
		// state.
		if (isAtCrossroad) {
			if (isEmpty) {
				mySpeed = (mySpeed == 0) ? Random.Range(minSpeed, maxSpeed) : mySpeed;
				isAtCrossroad = false;
			} else {
				mySpeed = 0;
			}
		}

		// The log is cleared past 100 characters to keep it short.
		if (carLog.Length > 100) {
			carLog = string.Empty;
		}

		// Every 30 frames, a car more than 80 units ahead of the player car in x is deactivated.
		if (car && (Time.frameCount % 30 == 0)) {
			if (transform.position.x > (car.transform.position.x + 80)) {
				gameObject.SetActive(false);
			}
		}

		// The car is destroyed once the road under it exists but is not a crossroad.
		GameObject roadAtPos = gameManagerInstance.GetRoadAtPosition(transform.position);
		if (roadAtPos && !gameManagerInstance.GetRoadAtPosition(transform.position).GetComponent<CrossroadScript>()) {
			Destroy(this.gameObject);
		}
	}

	private void LineChanged() {
		if (opposing) {
			line = (line < 0) ? 0 : ((line > 1) ? 1 : line);
		} else {
			line = (line < 2) ? 2 : ((line > lineCount - 1) ? (lineCount - 1) : line);
		}
		float lineExpr = line - (lineCount / 2f) + 0.5f;
		supposedX = (lineExpr * lineSize) + defX;
	}

	private void ChangeLine() {
		ChangeLine(false);
	}

	/// <summary>
	/// The method does nothing while a change is under way, and it stops the car instead when it
	/// runs within 0.5 s of the last change or below speed 1. A side is blocked at the edge of the
	/// car's allowed lines, or when a backward ray hits layer 9; that ray starts one lineSize to
	/// that side and carDetectionLength ahead and spans twice that length. With both sides free it
	/// picks ±1 at random, and with neither free and mustChange set the car stops.
	/// </summary>
	private void ChangeLine(bool mustChange) {
		if (avoiding) {
			return;
		}
		if ((Time.time - lastChangedLine < 0.5f) || (mySpeed < 1)) {
			mySpeed = 0;
			return;
		}
		bool canChangeLeft = true, canChangeRight = true;
		int toChange = 0;

		int layerMask = 1 << 9;

		RaycastHit rightRayHit = new RaycastHit();
		if (line == (lineCount - 1)) {
			canChangeRight = false;
		}
		if (opposing && (line == 1)) {
			canChangeRight = false;
		} else {
			if (Physics.Raycast(new Vector3 (transform.position.x, transform.position.y, transform.position.z) + transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1f, -transform.forward, out rightRayHit, carDetectionLength * 2, layerMask)) {
				canChangeRight = false;
			}
		}

		RaycastHit leftRayHit = new RaycastHit();
		if (line == 0) {
			canChangeLeft = false;
		}
		if (!opposing && (line == 2)) {
			canChangeLeft = false;
		} else {
			if (Physics.Raycast(new Vector3 (transform.position.x, transform.position.y, transform.position.z) - transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1f, -transform.forward, out leftRayHit, carDetectionLength * 2, layerMask)) {
				canChangeLeft = false;
			}
		}

		if ((canChangeLeft) && (canChangeRight) && (toChange == 0)) {
			toChange = (1 - (Random.Range(0, 2) * 2));
			carLog += "both;";
		} else if ((canChangeLeft) && (toChange == 0)) {
			toChange = -1;
			carLog += "left;";
		} else if ((canChangeRight) && (toChange == 0)) {
			toChange = 1;
			carLog += "right;";
		} else if ((!canChangeRight) && (!canChangeLeft) && (mustChange)) {
			mySpeed = 0;
			carLog += "stop;";
		}

		if (toChange != 0) {
			// Opposing cars face the other way, so a side in the car's own frame maps to the
			// opposite change in line index.
			toChange *= opMultiplier;
			avoiding = true;
			line += toChange;
			LineChanged();
			lastChangedLine = Time.time;
			if (anim) {
				if (toChange == -1) {
					anim.SetBool("turnLeft", true);
				} else if (toChange == 1){
					anim.SetBool("turnRight", true);
				}
			}
		}
	}

	/// <summary>
	/// Normal cars enter the crossroad state at CrossroadTrigger and leave it at
	/// CrossroadTriggerExit; opposing cars use the reverse pair because they travel the other way.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if ((!opposing) && (other.gameObject.CompareTag("CrossroadTrigger"))) {
			isAtCrossroad = true;
			goingThroughCrossroad = false;
		}
		if (opposing && (other.gameObject.CompareTag("CrossroadTriggerExit"))) {
		isAtCrossroad = true;
		goingThroughCrossroad = false;
		}
	}
	void OnTriggerExit(Collider other) {
		if ((!opposing) && (other.gameObject.CompareTag("CrossroadTriggerExit"))) {
			isAtCrossroad = false;
		}
		if (opposing && (other.gameObject.CompareTag("CrossroadTrigger"))) {
			isAtCrossroad = false;
		}
		// Leaving a CarTrigger asks the score script to check for a near miss.
		if (other.gameObject.CompareTag("CarTrigger")) {
			ScoreScript.instance.CheckForNearMiss();
		}
	}
	void OnCollisionEnter(Collision collision) {
	}

	/// <summary>
	/// Red shows the forward avoidance ray, drawn 4 lines longer while waiting at the crossroad,
	/// and yellow shows the two side rays used by ChangeLine.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z) + transform.forward * avoidCarsOffset, new Vector3(transform.position.x, transform.position.y + 1, transform.position.z) + transform.forward * ((isAtCrossroad && !goingThroughCrossroad) ? (lineSize * 4) : 0) + transform.forward * (avoidCarsOffset + avoidCarsDistance));
		Gizmos.color = Color.yellow;
		Vector3 vec1 = new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.right * lineSize + transform.forward * carDetectionLength + transform.up*1f;
		Gizmos.DrawLine(vec1, vec1 - transform.forward * carDetectionLength * 2);
		Vector3 vec2 = new Vector3(transform.position.x, transform.position.y, transform.position.z) - transform.right * lineSize + transform.forward * carDetectionLength + transform.up*1f;
		Gizmos.DrawLine(vec2, vec2 - transform.forward * carDetectionLength * 2);
	}
}
