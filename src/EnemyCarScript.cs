/*
 * Drives one traffic car down lanes laid out across z. Update clamps the speed, eases a target
 * velocity and steers z toward the centre of lane `line`, and FixedUpdate pushes the Rigidbody
 * toward that velocity. When its front sensor reports a blocker, ChangeLine picks a free
 * neighbouring lane from side CarDetectorScript sensors or raycasts, or stops the car if none is
 * free. A crash with other traffic turns the car into a falling physics body, which is pooled or
 * destroyed once timeTillDestroyed runs out. Start derives the speed range, and MyStart places a
 * road-spawned car in its lane.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyCarScript : MonoBehaviour {

    [Header("Basic")]
    public float carMaxSpeed;
	public float carMinSpeed;
	/// <summary>
	/// Speed limits in metres per second, derived in Start from the km/h inspector values.
	/// </summary>
	[HideInInspector] public float maxSpeed;
	[HideInInspector] public float minSpeed;
	public float changeLineSpeed;
	public float avoidCarsDistance;
    public float timeTillDestroyed = 2f;
    public bool destroyOnSideCollision;
    public bool undestroyableCar;

    [Header("Advanced")]
    public Vector3 veloc;
	public float mySpeed;
	public float myActualSpeed;
	/// <summary>
	/// True from a lane change until the car is within 1 unit of the new lane centre; while set,
	/// ChangeLine refuses another change unless the car is stopped.
	/// </summary>
	bool avoiding = false;
	public float avoidCarsOffset;
	public float carDetectionLength;
    public float avoidCarsRange = 1f;
    public string carLog;
    /// <summary>
    /// Lane index; LineChanged clamps it to 0..lineCount-1, and raising it by one is a turn to the
    /// right.
    /// </summary>
    public int line;
	public float lineSize;
	public int lineCount;
	public float myZ;
    public float offsetY;
    public Vector3 defRot;
    float lastChangedLine = 0;
    public float minChangeLineTime;
	/// <summary>
	/// Z of the current lane centre, written only by LineChanged and steered toward each frame.
	/// </summary>
	float supposedZ;
	[HideInInspector] public bool collided;
	[HideInInspector] public bool collidedWithPlayer;
    [HideInInspector] public bool beingDestroyed;
    private Rigidbody rb;
	private GameObject car;
	private Animator anim;

	[SerializeField] bool isAtCrossroad;
	[SerializeField] bool goingThroughCrossroad;
	GameObject myCrossroad;
	CrossroadScript myCrossroadScript;
	public GameObject myParentRoad;
	private GameManagerScript gameManagerInstance;
	bool gameOver = false;
	GameObject carInFront;
	CarDetectorScript cds;
    List<CarDetectorScript> sideDetectors;
    bool hasObstacleInFront;
    GameObject closestRoad;
    public bool opposing;
	int opMultiplier;
    int lastLine;
    float nowDestroyingTime;
    public AudioSource myEngineAudioSource;

    //wheels

    List<WheelSpinScript> myWheels;

    // Use this for initialization
    void Start ()
	{
        // For cars carrying OpposingCarScript the rest of Start does not run, so the wheel list,
        // speed limits and side detectors are not set up here.
        if(GetComponent<OpposingCarScript>()){
            return;
        }
        myEngineAudioSource.clip = SoundsScript.instance.trafficSounds[Random.Range(0, SoundsScript.instance.trafficSounds.Length)];
        myEngineAudioSource.Play();

        myWheels = new List<WheelSpinScript>();
        foreach(WheelSpinScript w in GetComponentsInChildren<WheelSpinScript>()){
            myWheels.Add(w);
            // Wheel sphere colliders stay off while driving; StartDestroyingCar turns them back on
            // for the wreck.
            if(w.GetComponent<SphereCollider>()){
                w.GetComponent<SphereCollider>().enabled = false;
            }
        }
        // Converts km/h to m/s, then scales by the player's top speed over 100 and the level
        // multiplier: 72 km/h is 20 m/s, and with a player top speed of 150 and level multiplier 1
        // it becomes 30 m/s.
        maxSpeed = carMaxSpeed / 3.6f;
        minSpeed = carMinSpeed / 3.6f;
        float multiplier = DriveScript.instance.carMaxSpeed / 100f;
        multiplier *= LevelFillScript.instance.NowLevel().EnemySpeedMultiplier;
        maxSpeed *= multiplier;
        minSpeed *= multiplier;
        gameManagerInstance = GameManagerScript.instance;
		car = GameObject.FindGameObjectWithTag("Car");
		anim = GetComponent<Animator>();
		rb = GetComponent<Rigidbody>();


        closestRoad = gameManagerInstance.GetRoadAtPosition(transform.position);
        if(closestRoad && closestRoad.GetComponent<SpawnEnemiesOnRoadScript>()){
            float multiplierMin = 1;
            // Past a distance of trafficDensityMultiplier along negative x the speed range widens:
            // with a multiplier of 100 and x = -300 the ratio is 3, so minSpeed is divided by 3
            // and maxSpeed multiplied by 3.
            float xPos = -transform.position.x;
            if(xPos > closestRoad.GetComponent<SpawnEnemiesOnRoadScript>().trafficDensityMultiplier){
                multiplierMin = xPos/closestRoad.GetComponent<SpawnEnemiesOnRoadScript>().trafficDensityMultiplier; 
            }
            minSpeed /= multiplierMin;
            maxSpeed *= multiplierMin;
        }

		sideDetectors = new List<CarDetectorScript>();
		foreach (CarDetectorScript cd in GetComponentsInChildren<CarDetectorScript>())
		{
			if (cd.sideDetector)
			{
				sideDetectors.Add(cd);
			}
		}
	}

    /// <summary>
    /// The starting speed is drawn from whatever minSpeed and maxSpeed hold at call time; Update
    /// later clamps it into the range Start computed.
    /// </summary>
    public void MyStart(){//call at start only when spawned on roads
        gameManagerInstance = GameManagerScript.instance;
        car = GameObject.FindGameObjectWithTag("Car");
		anim = GetComponent<Animator>();
		rb = GetComponent<Rigidbody>();
        rb.centerOfMass = new Vector3(0, -0.5f, 0);

        Vector3 calculatedPos = transform.position;

		myZ = gameManagerInstance.GetLineZ(line);
        calculatedPos.z = myZ;
        transform.position = calculatedPos;
        mySpeed = Random.Range(minSpeed, maxSpeed);
        // Sets supposedZ so the car keeps to the lane it was placed in.
        LineChanged();

        closestRoad = gameManagerInstance.GetRoadAtPosition(transform.position);

        transform.GetChild(0).gameObject.SetActive(true);
    }

    float destroyTime = 1f;
    bool destroyMeshEnabled = true;
    // Update is called once per frame
    void Update () { 
        // The wreck timer only advances while the game is running, so a game over freezes wrecks
        // in place.
        if(beingDestroyed && !DriveScript.instance.gameOver){
            nowDestroyingTime += Time.deltaTime;
        }
        if(nowDestroyingTime>timeTillDestroyed && !DriveScript.instance.gameOver){
            DestroyCar();
        }
        // Catches outside writes to the public `line` field and recomputes the lane target.
        if(lastLine!=line){
            LineChanged();
        }
        lastLine = line;
        if(!gameManagerInstance){
            gameManagerInstance = GameManagerScript.instance;
        }

        float targetAngle = 0;
        // Yaw is forced to 0 or 180 for opposing cars and roll to 0, while pitch eases back toward
        // level.
        Vector3 rot = transform.rotation.eulerAngles - defRot;
        rot.y = opposing ? 180 : 0;
        rot.z = 0;
        if (targetAngle > 180)
            targetAngle -= 360;
        // Turns 350 into -10 so pitch eases up through 0 instead of swinging down through 180.
        if (rot.x > 180)
            rot.x -= 360;
        rot.x = Mathf.Lerp(rot.x, opMultiplier * targetAngle, Time.deltaTime*3);
        if (!beingDestroyed)
        {
            transform.eulerAngles = rot + defRot;
        }

        if (mySpeed > maxSpeed){
			mySpeed = maxSpeed;
		}
		// Zero is left alone so a car stopped by ChangeLine stays stopped.
		if (mySpeed < minSpeed && mySpeed != 0){
			mySpeed = minSpeed;
		}
        foreach(WheelSpinScript w in myWheels){
            w.mySpeed = mySpeed;
        }
		Vector3 veloci = transform.forward * mySpeed;
		// Eases toward the target velocity at 15 per second; FixedUpdate then applies it to the
		// body.
		veloc = Vector3.Lerp(veloc, veloci, 15 * Time.deltaTime);

		Vector3 calculatedPos = transform.position;

        float howMuchOffsetToApply = offsetY;
        if(!beingDestroyed){
            // A lerp factor of 1 snaps the height straight to offsetY.
            calculatedPos.y = Mathf.Lerp(calculatedPos.y, howMuchOffsetToApply, 1);
        }
        // When the car is closer than one lane width to its target, the factor is scaled by
        // lineSize over the gap, so it speeds up near the end: with lineSize 3 and a 1.5 gap it
        // doubles, and at a zero gap the infinite factor clamps to 1.
        myZ = Mathf.Lerp(calculatedPos.z, supposedZ, changeLineSpeed * Time.deltaTime * (Mathf.Abs(calculatedPos.z - supposedZ) < lineSize ? 1 / (Mathf.Abs(calculatedPos.z - supposedZ) / lineSize) : 1));
		// A collided car no longer steers across lanes.
		if (!collided)
		{
			calculatedPos.z = myZ;
		}

		if (Mathf.Abs(calculatedPos.z - supposedZ) < 1 && avoiding)
		{
			anim.SetBool("turnRight", false);
			anim.SetBool("turnLeft", false);
			avoiding = false;

		}
        // A paused game or a NaN z leaves the position untouched.
        if(Time.timeScale > 0 && ! float.IsNaN(calculatedPos.z)){
		    transform.position = calculatedPos;
        }

        // Before the player starts driving, any car in lane 1 at a greater x than the player is
        // removed.
        if(!DriveScript.instance.startedDriving && line==1){
            if(transform.position.x>DriveScript.instance.transform.position.x){
                DestroyCar();
            }
        }

        if (!isAtCrossroad)
        {
            if (HasCarsInFront()){
                if (carInFront)
                {
                    // An opposing car blocked by a "Car"-rooted object does not change lane.
                    if (opposing && carInFront.transform.root.CompareTag("Car"))//fix for traffic blocking left lane
                    {
                    }
                    else
                    {
                        ChangeLine(true);
                    }
                }
                else
                {
                    ChangeLine(true);
                } 
            }
            else if (mySpeed == 0)
            {
                mySpeed = Random.Range(minSpeed, maxSpeed);
            }
        }
        if(carLog.Length>100){
            carLog = string.Empty;
        }

        if(Time.frameCount%100==0 && !DriveScript.instance.gameOver)
        {//check every 100 frames since this method can be very resource demanding
            // A car that no longer sits on any road is removed.
            if(gameManagerInstance.GetRoadAtPosition(transform.position)==null){
                DestroyCar();
            }
        }
    }

    void FixedUpdate ()
    {
        if (!beingDestroyed){
            
            Vector3 targetVelocity = veloc;
            // Accelerates at ten times the velocity difference a second, so the body
            // reaches the speed set in Update in about a tenth of a second.
            Vector3 velocityChange = (targetVelocity - rb.velocity) * 10;
            rb.AddForce(velocityChange, ForceMode.Acceleration);
            myActualSpeed = rb.velocity.magnitude;
        }
    }

    /// <summary>
    /// Pooled cars are deactivated so OnEnable can reset them for reuse; others are destroyed.
    /// </summary>
    public void DestroyCar(){
        if(GetComponent<EZObjectPools.PooledObject>()){
            gameObject.SetActive(false);
        }else{
            Destroy(gameObject);
        }
    }

    bool HasCarsInFront() {
		// Caches the last non-side detector among the children; the search repeats every call
		// while none exists.
		if (!cds)
		{
			foreach (CarDetectorScript cdscript in GetComponentsInChildren<CarDetectorScript>())
			{
				if (!cdscript.sideDetector)
				{
					cds = cdscript;
				}
			}
		}
		if (cds)
		{
			// With a detector present, carInFront is not updated here and keeps its last value.
			return cds.hasCarInFront;
		}
		Debug.Log("Must do raycast!");
		int mask = 1 << 9;

		RaycastHit hit;
		// Fallback ray on layer 9, starting avoidCarsOffset ahead and 1 unit up, reaching
		// avoidCarsDistance forward.
		if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsOffset + transform.up * 1, transform.forward, out hit, avoidCarsDistance, mask))
		{
            carInFront = hit.transform.gameObject;
			return true;
		}
        else{
            carInFront = null;
        }
		return false;
    }

    /// <summary>
    /// Same detector-or-raycast pattern as HasCarsInFront, but for layer 12, and it records the
    /// result in hasObstacleInFront, which ChangeLine reads.
    /// </summary>
    bool HasObstacleInFront(){
        if (!cds)
        {
            foreach (CarDetectorScript cdscript in GetComponentsInChildren<CarDetectorScript>())
            {
                if (!cdscript.sideDetector)
                {
                    cds = cdscript;
                }
            }
        }
        if (cds)
        {
            return cds.hasObstacleInFront;
        }
        int mask = 1 << 12;

        RaycastHit hit;
        if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsOffset + transform.up * 1, transform.forward, out hit, avoidCarsDistance, mask))
        {
            hasObstacleInFront = true;
            return true;
        }
        else
        {
            hasObstacleInFront = false;
        }
        return false;
    }

	void ChangeLine(){
		ChangeLine(false);
	}

	void ChangeLine(bool mustChange)
	{
		// No new lane change while mid-avoidance and moving, or after a collision.
		if (avoiding && mySpeed != 0 || collided){

            return;
        }
        // When the car is at or under 30% of minSpeed, or changed lane less than minChangeLineTime
        // ago, it stops instead, unless the blocker is tagged "Car" or an obstacle is flagged.
        if(mySpeed<=(0.3f*minSpeed) || Time.time - lastChangedLine < minChangeLineTime){
            bool speedZero = true;
            if(carInFront && carInFront.CompareTag("Car")){
                speedZero = false;
            }
            if(hasObstacleInFront){
                speedZero = false;
            }
            if(speedZero){
                mySpeed = 0;
                return;
            }
        }
		bool checkCarsLeft = true;
		bool checkCarsRight = true;
		bool rightSensorChecked = false;
		bool leftSensorChecked = false;
		// Any right-side detector that sees a car closes the right lane; every other side detector
		// counts as left.
		foreach (CarDetectorScript sd in sideDetectors)
		{
			if (sd.rightSideDetector)
			{
				if (sd.hasCarInFront)
				{
					checkCarsRight = false;
				}
				rightSensorChecked = true;
			}
			else
			{
				if (sd.hasCarInFront)
				{
					checkCarsLeft = false;
				}
				leftSensorChecked = true;
			}
		}
		int mask = 1 << 9;

		int toChange = 0;
		if (!rightSensorChecked)
		{
			RaycastHit hit;
			hit = new RaycastHit();
			if (line == lineCount - 1)
			{
				checkCarsRight = false;
			}
			else if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y, myZ) + transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1, -transform.forward, out hit, carDetectionLength * 2, mask))
			{
				Debug.Log("Raycast!");
				checkCarsRight = false;
			}
		}
        if (!leftSensorChecked)
        {
            RaycastHit hit2;
            hit2 = new RaycastHit();
            if (line == 0)
            {
                checkCarsLeft = false;
            }
            if(opposing && line > 0){
                checkCarsRight = false;
            }
            if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y, myZ) - transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1, -transform.forward, out hit2, carDetectionLength * 2, mask))
            {
                Debug.Log("Raycast!");
                checkCarsLeft = false;
            }
        }
        if (checkCarsLeft && checkCarsRight && toChange == 0){
			// Random.Range(0, 2) gives 0 or 1, so this picks +1 or -1 with equal odds.
			toChange = 1 - Random.Range(0, 2) * 2;
		}else if(checkCarsLeft && toChange == 0){
			toChange = -1;
		}else if (checkCarsRight && toChange == 0){
			toChange = 1;
        }
        else if(!checkCarsLeft && !checkCarsRight && mustChange){
            mySpeed = 0;
        }
		if (toChange != 0)
		{
			// Commits the change: avoiding blocks further changes until Update sees the car near
			// the new lane, and the timestamp feeds the minChangeLineTime check.
			avoiding = true;
            lastChangedLine = Time.time;
			line += toChange;
			LineChanged();

			if (anim)
			{
				if (toChange == -1)
				{
					anim.SetBool("turnLeft", true);
				}
				else if (toChange == 1)
				{
					anim.SetBool("turnRight", true);
				}
			}
		}
	}
    void OnEnable(){
        // A car the pool hands out again starts as a whole car, not as the wreck it was.
        beingDestroyed = collided = collidedWithPlayer = false;
        nowDestroyingTime = 0;
        // Shows the first child again, the same object MyStart enables.
        transform.GetChild(0).gameObject.SetActive(true);
    }

	public void LineChanged(){
		if(line<0){
			line = 0;
		}else if (line > lineCount -1){
			line = lineCount - 1;
		}

		// Centres the lanes on z = 0: with lineCount 4, lane 0 gives -1.5 and lane 3 gives 1.5,
		// each times lineSize.
		float ItoLineCount = ((float)line) - ((float)lineCount) / 2 + 0.5f;
		supposedZ = ItoLineCount * lineSize;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		// Red lines show the forward detection ray and two parallels offset by avoidCarsRange;
		// yellow lines show the side-lane ray windows used by ChangeLine.
		Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsOffset + transform.up * 1, new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsDistance + transform.forward * avoidCarsOffset + transform.up * 1);
        Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsOffset + transform.up * 1 + transform.right * avoidCarsRange, new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsDistance + transform.forward * avoidCarsOffset + transform.up * 1 + transform.right * avoidCarsRange);
        Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsOffset + transform.up * 1 + -transform.right * avoidCarsRange, new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.forward * avoidCarsDistance + transform.forward * avoidCarsOffset + transform.up * 1 + -transform.right * avoidCarsRange);

        Gizmos.color = Color.yellow;
		Vector3 toDraw = new Vector3(transform.position.x, transform.position.y, myZ) + transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1;
		Gizmos.DrawLine(toDraw, toDraw - transform.forward * carDetectionLength * 2);
		toDraw = new Vector3(transform.position.x, transform.position.y, myZ) - transform.right * lineSize + transform.forward * carDetectionLength + transform.up * 1;
		Gizmos.DrawLine(toDraw, toDraw - transform.forward * carDetectionLength * 2);
	}

    /// <summary>
    /// Only collisions with cars tagged "EnemyCar" or "OpposingCar" count.
    /// </summary>
    void OnCollisionEnter(Collision collision){
        GameObject colisionis = collision.gameObject;
        if(colisionis.CompareTag("EnemyCar")||colisionis.CompareTag("OpposingCar")){

            if (!anim)
            {
                anim = GetComponent<Animator>();
            }
            collided = true;
            anim.SetBool("dead", true);
            // A wreck follows from a side hit with destroyOnSideCollision set, from two cars less
            // than 1 unit apart in x, from being on a crossroad or two-sided road, or from being
            // on "GreenArea" ground.
            if ((Mathf.Abs(colisionis.transform.position.z - transform.position.z) > 1 && destroyOnSideCollision) || Mathf.Abs(colisionis.transform.position.x - transform.position.x) < 1)
            {
                beingDestroyed = true;
                StartDestroyingCar();
            }
            if (closestRoad)
            {
                if (closestRoad.GetComponent<CrossroadScript>())
                {
                    beingDestroyed = true;
                    StartDestroyingCar();

                }
                else if (closestRoad.GetComponent<BlokInfoScript>().twoSidedRoad)
                {
                    beingDestroyed = true;
                    StartDestroyingCar();

                }
            }
            if (!gameManagerInstance)
            {
                gameManagerInstance = GameManagerScript.instance;
            }
            string terrain = gameManagerInstance.GetGroundType(transform.position);
            if (terrain != null && terrain == "GreenArea")
            {
                beingDestroyed = true;
                StartDestroyingCar();
            }
            // Any car-to-car collision enables gravity and the wheel colliders, whichever branch
            // ran above; only those branches mark the car as being destroyed.
            bool wrecked = beingDestroyed;
            StartDestroyingCar();
            beingDestroyed = wrecked;
        }
    }

	/// <summary>
	/// Same-direction cars enter a crossroad at its entry trigger and opposing cars at its exit
	/// trigger, only on layer 13; while isAtCrossroad is set, Update skips the blocking check.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (!opposing)
		{
			if (other.gameObject.layer == 13 && other.gameObject.CompareTag("CrossroadTrigger"))
			{
				isAtCrossroad = true;
				goingThroughCrossroad = false;
				myCrossroad = other.transform.root.gameObject;
				myCrossroadScript = myCrossroad.GetComponent<CrossroadScript>();
               
			}

		}
		else
		{
			if (other.gameObject.layer == 13 && other.gameObject.CompareTag("CrossroadTriggerExit"))
			{
				isAtCrossroad = true;
				goingThroughCrossroad = false;
				myCrossroad = other.transform.root.gameObject;
				myCrossroadScript = myCrossroad.GetComponent<CrossroadScript>();
				gameObject.GetComponent<OpposingCarScript>().myCrossroad = myCrossroad;

            }
		}
	}

	/// <summary>
	/// Leaving uses the opposite tag for each direction and, unlike entering, does not check the
	/// layer.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if (!opposing)
		{
			if (other.gameObject.CompareTag("CrossroadTriggerExit"))
			{
				isAtCrossroad = false;
			}
		}
		else
		{
			if (other.gameObject.CompareTag("CrossroadTrigger"))
			{
				isAtCrossroad = false;
			}
		}
		if (other.gameObject.CompareTag("CarTrigger"))
		{
			ScoreScript.instance.CheckForNearMiss();

        }else if(other.CompareTag("RoadEnterTrigger")){
            // Entering a new road refreshes closestRoad, which decides crash handling, and
            // recomputes the lane target.
            closestRoad = gameManagerInstance.GetRoadAtPosition(transform.position);
            LineChanged();
        }
		
	}

    /// <summary>
    /// After this runs, FixedUpdate stops driving the body, Update stops fixing its rotation and
    /// height, and the timer in Update removes the car after timeTillDestroyed.
    /// </summary>
    public void StartDestroyingCar(){
        foreach(WheelSpinScript w in myWheels){
            if(w.GetComponent<SphereCollider>()){
                w.GetComponent<SphereCollider>().enabled = true;
            }
        }
        rb.isKinematic = false;
        rb.useGravity = true;
        beingDestroyed = true;
    }

    /// <summary>
    /// Toggles every mesh renderer whose object has no BoxCollider, and reschedules itself with the
    /// interval times 0.7 each time (0.7, 0.49, 0.343 s), so the blinking speeds up.
    /// </summary>
    void NextDestroy(){
        destroyMeshEnabled = !destroyMeshEnabled;
        foreach (MeshRenderer mesh in GetComponentsInChildren<MeshRenderer>())
        {
            if (!mesh.gameObject.GetComponent<BoxCollider>())
            {
                mesh.enabled = destroyMeshEnabled;
            }
        }
        destroyTime = destroyTime * 0.7f;
        Invoke("NextDestroy", destroyTime);
    }
}
