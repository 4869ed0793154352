/*
 * Drives the player's car in a lane-based road game. Each frame, input and the ground under the
 * car set a pedal state, which becomes speed, a lane position and a road-following height. It also
 * drains or recharges battery energy and reacts to collisions and trigger zones. Update runs the
 * steps in a fixed order: velocity, position, rotation, then score UI, energy and the not-driving
 * check. The velocity computed there is applied to the Rigidbody in FixedUpdate. StartGame must be
 * called first, because startedDriving gates the pedal, touch steering, wheel spin and applying
 * velocity. The static instance, PlayerPrefs keys and several singletons form the state shared
 * with other scripts, and GameOver, RevivePlayer and LevelComplete end or resume a run.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DriveScript : MonoBehaviour
{
    /// <summary>
    /// When set, Awake replaces the car stats with values from PlayerPrefs. A missing recuperation
    /// or insane-mode key reads as -1, which turns that feature off.
    /// </summary>
    public bool loadFromShop;
    [Tooltip("The higher the value, the faster the car accelerates.")]
    public float accelerationSpeed = 0.05f;
    [Header("Car movement")]
    [Tooltip("Car's max speed in km/h")]
    public float carMaxSpeed;
    public float carNotOnLineKmhSpeed;
    public float carNotOnLineSpeed;
    /// <summary>
    /// Top speed in metres per second, derived in Start from carMaxSpeed in km/h by dividing by
    /// 3.6. Speed checks and energy ratios compare nowSpeed against it.
    /// </summary>
    [HideInInspector]
    public float totalMaxSpeed;
    /// <summary>
    /// Half of totalMaxSpeed. It is the ceiling for the pedal-driven speed target and for
    /// accelerationNow, so the two together reach roughly totalMaxSpeed.
    /// </summary>
    float maxSpeed;
    float nowMaxSpeed;
    /// <summary>
    /// Scales the velocity given to the Rigidbody, the wheel spin, and both energy gain and drain,
    /// so other scripts can slow the whole car down.
    /// </summary>
    [HideInInspector]
    public float outsideSpeedMultiplier = 1f;
    public float nowSpeed;
    float nowSpeedLast;
    float maxSpeedMultiplier;
    float accelerationNow;
    public float slowingSpeed;
    public float slowingUphill = 1f;
    public float slowingAtRecuperation;
    public float brakingStrength = 15f;

    public bool harderBrakingType;

    public Vector3 vel;

    public bool allowCrashCar;

    /// <summary>
    /// pedalPercent rises over pedalToMaxSec while the pedal is held and falls over pedalToZeroSec
    /// when released. It stays clamped to 0..1 and also sets the engine pitch.
    /// </summary>
    [Space]
    [Range(0f, 1f)]
    public float pedalPercent;
    public float pedalToMaxSec;
    public float pedalToZeroSec;
    [HideInInspector]
    public bool pedalUp;

    public bool instantPedal;
    [HideInInspector]
    public bool instantPedalLast;
    public bool allowInstantPedal = true;
    /// <summary>
    /// Seconds for the pedal to reach full while instantPedal (nitro) is on. A value of zero or
    /// less from the shop also clears allowInstantPedal in Awake.
    /// </summary>
    float timeToInsane = 0.5f;

    [Space]
    public bool allowRecuperation = true;
    [Range(0f, 1f)]
    public float recuperationPercent;
    public float recuperationToMaxSec;
    [Tooltip("Recuperated energy per second at full recuperation")]
    public float recuperationPerSecond;

    [Space]

    public GameObject crashCar;
    public float notDrivingCautionTime;
    public float notDrivingCrashTime;
    float notDrivingTimeNow;
    public bool startedDriving;
    public bool hasUsedTurbo;
    bool hasUsedBraking;
    bool isAtCrossroad;
    GameObject myCrashCar;
    bool slowingDown;
    bool slowingDownLast;

    [Space]
    public float oilSideSpeed;
    [HideInInspector]
    public bool onOil;
    bool lastOnOil;
    float sideZMove;

    [Space]
    public float constructionCarPerformance;
    public float constructionEnergyLoss;
    public bool isInConstruction;

    [Header("Offsetting Y")]
    public float offsetFromRay;
    [Tooltip("Speed of adjusting the car's Y to the road.")]
    public float offsettingYSpeed = 0.05f;

    [Header("Adjusting degrees")]
    public bool setDeg;
    public float maxDeg;

    Vector3 defRot;

    public float touchLine;
    [Header("Line changing")]
    public float touchLineMultiplier = 1f;
    /// <summary>
    /// -1 means no previous pointer x is known yet, so the next touch or mouse sample only records
    /// its position instead of moving the lane.
    /// </summary>
    float lastTPos = -1f;
    /// <summary>
    /// line is the integer lane set by arrow keys and swipes; touchLine is the continuous lane
    /// position that dragging adjusts. Both range from 0 to lineCount - 1.
    /// </summary>
    public int line;
    public int lineCount;
    public float lineSize = 1.5f;
    [HideInInspector]
    public bool changingLine;
    [Tooltip("The speed of changing the line.")]
    public float changeLineSpeed = 0.05f;
    [Tooltip("How fast should the car's rotation be adjusted to the road's rotation.")]
    public float adjustingSpeed = 0.05f;

    public float maxZ;

    /// <summary>
    /// checkpointMeters is the distance to the next checkpoint message and grows by 100 every time
    /// one is shown.
    /// </summary>
    [Header("Score")]
    public int checkpointMeters;
    [HideInInspector]
    public int lastCheckpoint;
    float overallMetersCheckpoint;

    float metersPassed;

    public float scoreMultiplier;

    public GameObject lostMenu;

    [Space]
    public bool showOverallCoins;
    int coins;

    public bool allowCoinPickupEffect;
    public GameObject coinPickupParticle;

    [HideInInspector]
    public bool isFirstOnCrossroad;
    [HideInInspector]
    public bool checkedForPerfectStop;
    [HideInInspector]
    public bool perfectStopValid;

    [HideInInspector]
    public bool fullSpeedValid;
    [HideInInspector]
    public float lastFullSpeed;

    [HideInInspector]
    public string causeOfDeath;

    float timeOfDeath;

    int notifiedLevel;

    [Header("UI")]

    // Texts
    public GameObject metersPassedObject;
    public GameObject coinsTextObject;
    public GameObject energyTextObject;
    public GameObject energySliderObject;
    public GameObject energySliderFillObject;
    public Sprite energySprite;
    Sprite defEnergySprite;
    Color defEnergyColor;

    public Text lostScreenMainText;
    public Text lostCauseOfDeathText;

    public Animator turboImageAnimator;

    public GameObject lostScoreObject;
    public GameObject lostHighScoreObject;
    public GameObject lostNewBestObject;

    public GameObject speedTextAboveCar;
    bool disablingTextAboveCar;
    bool enablingTextAboveCar;
    public GameObject carSpeedTextObject;
    public GameObject carSpeedBar;
    public float maxPedalBarValue;
    public GameObject carRecupBar;
    public float maxRecupBarValue;
    public GameObject carPedalUI;

    public GameObject checkpointPanel;
    public float checkpointTimeIn;
    public float checkpointTime;

    public GameObject notDrivingPanel;

    // Tutorials
    public GameObject tutorialPanelObject;
    bool tutorialsDisabled;
    bool canDisableTutorials;
    int activeTut;

    public MeshRenderer leftLightMesh;
    public MeshRenderer rightLightMesh;

    [Header("Energy")]
    public float maxEnergy;
    public float myEnergy;
    public float energyLossAtFullSpeed;
    Color finalEnergyColor;
    float lastEnergyTurnOffColor;
    public float greenAreaAdd;
    [HideInInspector]
    public bool gameOver;

    EnemyCarScript crashedCarScript;
    CrossroadCarScript crashedCrossroadCarScript;

    public ParticleSystem energyAddParticle;

    [HideInInspector]
    public bool validPerfectCharge;
    public bool testingEnergyMode;

    [HideInInspector]
    public float totalAddedEnergy;

    GameObject closestRoad;

    GameManagerScript gameManagerInstance;

    float recupTimeCheckpoint;

    bool lastContainsEnergyPwr;

    [HideInInspector]
    public bool crossroadRedOnStart;

    WheelSpinScript[] myWheelScripts;

    /// <summary>
    /// Set only by the first instance to run Awake, so later copies leave the existing reference in
    /// place.
    /// </summary>
    public static DriveScript instance;

    Rigidbody rb;

    Text metersPassedText;

    Text coinsText;

    Text energyText;

    Slider energySlider;
    Image energySliderFill;

    Text carSpeedText;
    TextMesh carEnergyText;

    TextMesh speedTextAboveCarText;
    Image carSpeedBarImg;
    Image carRecupBarImg;
    Image carPedalImg;

    SwipeScript swipeScript;

    Animator anim;
    Animator notDrivingAnim;

    /// <summary>
    /// While instantPedal is on, the speed target is multiplied by nitroMultiplier times
    /// nitroAmountMultiplier, and nitroAddShopMps (the shop car's boost, in m/s) is added on top.
    /// </summary>
    public float nitroMultiplier = 1.4f;
    float nitroAmountMultiplier = 1f;
    float nitroAddShopMps;
    public float nitroTime = 6f;

    void Awake()
    {
        // The first DriveScript to run Awake becomes the shared instance that other scripts reach
        // through DriveScript.instance.
        if (!instance)
        {
            instance = this;
        }
        if (loadFromShop)
        {
            carMaxSpeed = PlayerPrefs.GetFloat("CarStatsMaxSpeed", 70f);
            maxEnergy = PlayerPrefs.GetFloat("CarStatsBattery", 30f);
            recuperationPerSecond = PlayerPrefs.GetFloat("CarStatsRecuperation", -1f);
            // Zero or negative recuperation from the shop, including the -1 default for a missing
            // key, disables energy recovery entirely.
            if (recuperationPerSecond <= 0f)
            {
                allowRecuperation = false;
            }
            timeToInsane = PlayerPrefs.GetFloat("CarStatsInsaneMode", -1f);
            if (timeToInsane <= 0)
            {
                allowInstantPedal = false;
            }
            changeLineSpeed = PlayerPrefs.GetFloat("CarStatsLineChangeSpeed", 5f);
        }
    }

    void Start()
    {
        // A non-zero level value overrides the shop or inspector top speed, and a non-zero
        // PerfectTotalTime replaces the nitro duration.
        if (LevelFillScript.instance.NowLevel().PlayerMaxSpeed != 0f)
        {
            carMaxSpeed = LevelFillScript.instance.NowLevel().PlayerMaxSpeed;
        }
        if (LevelFillScript.instance.NowLevel().PerfectTotalTime != 0f)
        {
            nitroTime = LevelFillScript.instance.NowLevel().PerfectTotalTime;
        }
        killedCars = new List<string>();
        notifiedLevel = PlayerPrefs.GetInt("Level");
        overallMetersCheckpoint = PlayerPrefs.GetFloat("OverallMetersCheckpoint");
        // Worked example: 70 km/h / 3.6 gives 19.44 m/s for totalMaxSpeed and 9.72 m/s for
        // maxSpeed.
        totalMaxSpeed = carMaxSpeed / 3.6f;
        maxSpeed = totalMaxSpeed / 2;
        defRot = transform.rotation.eulerAngles;
        Time.timeScale = 1f;
        rb = GetComponent<Rigidbody>();
        // Lowering the centre of mass below the body makes the Rigidbody less likely to tip when
        // it is released to physics after a crash.
        rb.centerOfMass = new Vector3(0f, -0.5f, 0f);
        if (showOverallCoins)
        {
            // The session coin counter starts from the stored total only when showOverallCoins is
            // set; otherwise it counts from 0.
            coins = PlayerPrefs.GetInt("Coins", 50);
        }

        metersPassedText = metersPassedObject.GetComponent<Text>();
        coinsText = coinsTextObject.GetComponent<Text>();
        coinsText.text = coins.ToString();
        energyText = energyTextObject.GetComponent<Text>();
        energySlider = energySliderObject.GetComponent<Slider>();
        energySliderFill = energySliderFillObject.GetComponent<Image>();
        defEnergySprite = energySliderFill.sprite;
        defEnergyColor = energyText.color;
        carSpeedText = carSpeedTextObject.GetComponent<Text>();
        speedTextAboveCarText = speedTextAboveCar.GetComponent<TextMesh>();
        carSpeedBarImg = carSpeedBar.GetComponent<Image>();
        carRecupBarImg = carRecupBar.GetComponent<Image>();
        carPedalImg = carPedalUI.GetComponent<Image>();

        swipeScript = GetComponent<SwipeScript>();
        anim = GetComponent<Animator>();
        notDrivingAnim = notDrivingPanel.GetComponent<Animator>();
        gameManagerInstance = GameManagerScript.instance; 
        vel = Vector3.zero;
        closestRoad = gameManagerInstance.GetClosestRoad(transform.position);
        finalEnergyColor = defEnergyColor;
        outsideSpeedMultiplier = 1f;
        touchLine = line;
        carNotOnLineSpeed = carNotOnLineKmhSpeed / 3.6f;
        myWheelScripts = gameObject.GetComponentsInChildren<WheelSpinScript>();
        mySpeedAudioSource.clip = SoundsScript.instance.playerCarSound;
        myBrakingAudioSource.clip = SoundsScript.instance.playerBrakeSound;
        // The inspector volumes are saved as targets, then both sources start playing muted so the
        // per-frame lerps can fade them in and out.
        defBrakingVolume = myBrakingAudioSource.volume;
        defSpeedVolume = mySpeedAudioSource.volume;
        myBrakingAudioSource.volume = 0f;
        mySpeedAudioSource.volume = 0f;
        myBrakingAudioSource.Play();
        mySpeedAudioSource.Play();
        // Seeds the previous x position that the engine-sound check uses to estimate real forward
        // motion.
        lastCarPosX = transform.position.x;
    }

    public AudioSource mySpeedAudioSource;
    public AudioSource myBrakingAudioSource;
    public float startingSpeedPitch = 0.5f;
    public float endingSpeedPitch = 1.2f;
    float defBrakingVolume;
    public AudioSource otherAudioSource;
    float lastCarPosX;
    float defSpeedVolume;

    [HideInInspector]
    public bool reviveVideoAvailable = true;
    /// <summary>
    /// Countdown for the revive offer, from 1 to 0. ManageReviveVideo decreases it with unscaled
    /// time because the game is paused while the offer is shown.
    /// </summary>
    float timeToPlayRevive = 1f;

    /// <summary>
    /// Overwritten in StartGame from the selected shop car. When true, collisions with destroyable
    /// cars do not end the run.
    /// </summary>
    bool unlimitedShield = true;

    bool winMenuEnabled = false;

    void Update()
    {
        if (closestRoad)
        {
            isAtCrossroad = false;
        }
        if (!gameOver)
        {
            // Order matters: velocity is computed before position and rotation, and FixedUpdate
            // then applies the vel it produced.
            ManageVelocity();
            ManagePosition();
            ManageRotation();

        } else
        {
            myBrakingAudioSource.volume = Mathf.Lerp(myBrakingAudioSource.volume, 0f, 10f * Time.deltaTime);
            // The x distance moved per second stands in for speed here. Under 1 m/s the engine
            // loop fades out quickly; a lerp factor of 30 × deltaTime at 60 fps gives 0.5 per
            // frame.
            if (Mathf.Abs(transform.position.x - lastCarPosX) / Time.deltaTime < 1f)
            {
                mySpeedAudioSource.volume = Mathf.Lerp(mySpeedAudioSource.volume, 0f, Time.deltaTime * 30);
            }
            foreach(WheelSpinScript scr in myWheelScripts)
            {
                scr.mySpeed = 0f;
            }
        }
        // Stored after both branches so that, on the next frame, ManageVelocity compares against
        // this frame's x.
        lastCarPosX = transform.position.x;
        ManageScore();
        ManageOtherUI();
        ManageEnergy();
        ManageNotDriving();

        // Escape leaves the run at once by loading the "default" level through the camera's
        // LostMenuScript.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Camera.main.GetComponent<LostMenuScript>().LoadLevel("default");
        }

        if (gameOver)
        {
            ManageAfterGameOver();
        }

        if (showReviveVideo)
        {
            ManageReviveVideo();
        }

        // Kept for ManagePosition on the next frame, which resets the drag origin when the car was
        // on oil, so steering does not jump.
        lastOnOil = onOil;
    }

    void ManageAfterGameOver()
    {
        // One second after the end, with a lost menu still assigned, the win menu opens once in
        // its "lost" mode. LevelComplete sets lostMenu to null, so a finished level never takes
        // this path.
        if (Time.time-timeOfDeath>1f && lostMenu != null && !winMenuEnabled)
        {
            PlayerPrefs.SetString("WinMenuShowOption", "lost");
            TapToPlayScript.instance.EnableWinMenu(true);
            winMenuEnabled = true;
        } else
        {
            // Changing speed to zero, because the time is frozen.
            if (crashedCarScript)
            {
                crashedCarScript.maxSpeed = 0f;
                crashedCarScript.minSpeed = 0f;
            } else if (crashedCrossroadCarScript)
            {
                crashedCrossroadCarScript.maxSpeed = 0f;
                crashedCrossroadCarScript.minSpeed = 0f;
            } else if (myCrashCar)
            {
                myCrashCar.GetComponent<CrashCarScript>().speed = 0f;
                myCrashCar.GetComponent<Animator>().SetBool("dead", true);
            }

        }
    }

    void ManageVelocity()
    {
        if (startedDriving)
        {
            if (!gameManagerInstance)
            {
                gameManagerInstance = GameManagerScript.instance;
            }
            // While driving, the ground type under the car presses or releases the pedal every
            // frame. A key press below therefore lasts only until the next frame's ground check.
            if (gameManagerInstance.GetGroundType(transform.position) == "GreenArea")
            {
                Tap();
            }
            else
            {
                TapRelease();
            }
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            SwipedDown();
        }
        if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.RightShift))
        {
            SwipedUp();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Tap();
        }
        if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.Keypad0) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.RightShift))
        {
            TapRelease();
        }
        carNotOnLineSpeed = carNotOnLineKmhSpeed / 3.6f;


        // The speed target is maxSpeed × √pedalPercent. For example, pedal 0.25 with maxSpeed 9.72
        // gives 4.86 m/s. The lerp factor 20 × deltaTime makes the target follow the pedal within
        // a few frames.
        nowMaxSpeed = Mathf.Lerp(nowMaxSpeed, Mathf.Sqrt(maxSpeed * maxSpeed * pedalPercent), 20f * Time.deltaTime);


        // Throttle branch: it runs while the pedal is held or nitro is active, and only off oil.
        // Holding the pedal also resets the not-driving timer and winds recuperation down.
        if ((pedalUp || instantPedal) && !onOil)
        {
            if (!gameOver)
            {
                myBrakingAudioSource.volume = Mathf.Lerp(myBrakingAudioSource.volume, 0f, 10f * Time.deltaTime);
            }
            notDrivingTimeNow = 0f;
            recuperationPercent = Mathf.Lerp(recuperationPercent, 0f, Time.deltaTime * 12);
            if (recuperationPercent < .05f)
            {
                recuperationPercent = 0f;
            }
            if (!onOil)
            {
                // Example: with pedalToMaxSec 2 at 60 fps, each frame adds 1/120, so the pedal is
                // full after 2 seconds; under nitro it takes timeToInsane seconds instead.
                pedalPercent += Time.deltaTime / (instantPedal ? timeToInsane : pedalToMaxSec);
            }
            if (pedalPercent > 1f)
            {
                pedalPercent = 1f;
            }
            // Lerping toward current plus an increment adds a fraction of that increment each
            // frame. The increment is multiplied by 10 under nitro and by 5 below 10 m/s so starts
            // feel quick. The result is capped at maxSpeed.
            accelerationNow = Mathf.Lerp(accelerationNow, accelerationNow + maxSpeed * Time.deltaTime * accelerationSpeed * (instantPedal ? 10 : 1) * (nowSpeed < 10f ? 5 : 1), Time.deltaTime * 12f);
            if (accelerationNow > maxSpeed)
            {
                accelerationNow = maxSpeed;
            }
        }
        else
        {
            if (!onOil)
            {
                // Releasing lets the pedal fall over pedalToZeroSec, twice as fast while
                // slowingDown is set. The subtraction is skipped on oil, so the pedal holds its
                // value there.
                pedalPercent -= Time.deltaTime / (pedalToZeroSec) * (slowingDown ? 2 : 1);
            }
            if (pedalPercent < 0f)
            {
                pedalPercent = 0f;
            }
            if (!onOil)
            {
                accelerationNow = Mathf.Lerp(accelerationNow, accelerationNow - maxSpeed * Time.deltaTime * 2.5f, 3f * slowingSpeed * Time.deltaTime);
                // Passes 0 at full acceleration and 1 when acceleration has run out, for the
                // camera's braking effect.
                CameraEffectsScript.instance.brakingPercent = 1f - (accelerationNow / maxSpeed);
            }
            if ((pedalPercent > 0f && !gameOver) || onOil)
            {
                myBrakingAudioSource.volume = Mathf.Lerp(myBrakingAudioSource.volume, 1f * defBrakingVolume, 10f * Time.deltaTime);
            }
            else
            {
                myBrakingAudioSource.volume = Mathf.Lerp(myBrakingAudioSource.volume, 0f, 10f * Time.deltaTime);
            }
            // Recuperation builds only once the pedal is fully released and the car still moves
            // faster than 0.5 m/s. ManageEnergy clamps it to 1.
            if (pedalPercent == 0f && nowSpeed > 0.5f && allowRecuperation)
            {
                recuperationPercent += Time.deltaTime / (recuperationToMaxSec);
            }
        }

        if (Mathf.Abs(transform.position.x - lastCarPosX) / Time.deltaTime < 1f || gameOver)
        {
            mySpeedAudioSource.volume = Mathf.Lerp(mySpeedAudioSource.volume, 0f, Time.deltaTime*30);
        } else
        {
            mySpeedAudioSource.volume = Mathf.Lerp(mySpeedAudioSource.volume, defSpeedVolume, Time.deltaTime * 30);
        }

        if (accelerationNow < 0f)
        {
            accelerationNow = 0f;
        }

        slowingDownLast = slowingDown;
        // When speed rises again without slowing down and outside construction zones, path drawing
        // is switched off and the brake light meshes are hidden.
        if (nowSpeed > nowSpeedLast && !slowingDown && !isInConstruction)
        {
            GetComponent<PathDrawerScript>().drawPath = slowingDown;
            if (leftLightMesh)
            {
                leftLightMesh.enabled = false;
            }
            if (rightLightMesh)
            {
                rightLightMesh.enabled = false;
            }
        }
        nowSpeedLast = nowSpeed;
        instantPedalLast = instantPedal;

        if (isInConstruction)
        {
            CameraEffectsScript.instance.StartShake(0.2f);
        }


        float roadAdd = 1;
        maxSpeedMultiplier = Mathf.Lerp(maxSpeedMultiplier, roadAdd, Time.deltaTime * 3);
        float nitroMp = instantPedal ? nitroMultiplier * nitroAmountMultiplier : 1f;
        float nitroAdd = instantPedal ? nitroAddShopMps : 0f;
        if (!onOil)
        {
            // The speed eases toward the target at accelerationSpeed while the pedal is held (×5
            // below 10 m/s), otherwise at slowingSpeed. accelerationNow is then added on top.
            nowSpeed = Mathf.Lerp(nowSpeed, nowMaxSpeed * roadAdd * nitroMp + (nitroAdd), (pedalUp ? accelerationSpeed * (nowSpeed < 10f ? 5 : 1) : slowingSpeed) * Time.deltaTime);

            nowSpeed += accelerationNow * Time.deltaTime * 3.0f;

            // Upper bound: maxSpeed + accelerationNow + carNotOnLineSpeed + nitroAdd. Lower bound:
            // carNotOnLineSpeed, so off oil the car never drops below that crawl. Example: 9.72 +
            // 9.72 + 0 + 0 caps speed at 19.44 m/s.
            nowSpeed = nowSpeed > maxSpeed + accelerationNow + carNotOnLineSpeed + nitroAdd ? maxSpeed + accelerationNow + carNotOnLineSpeed + nitroAdd : nowSpeed;
            nowSpeed = nowSpeed < carNotOnLineSpeed ? carNotOnLineSpeed : nowSpeed;
        }
        if (onOil)
        {
            vel = Vector3.zero;
        }

        // Each frame within 1 m/s of top speed asks the score system to check for a full-speed
        // bonus. Dropping to 20 km/h (about 5.56 m/s) or below sets fullSpeedValid again.
        if (nowSpeed >= totalMaxSpeed - 1f)
        {
            ScoreScript.instance.CheckForFullSpeed();
        }
        if(nowSpeed <= (20f/3.6f))
        {
            fullSpeedValid = true;
        }
        foreach(WheelSpinScript wScr in myWheelScripts)
        { 
            if (startedDriving)
            {
                wScr.mySpeed = nowSpeed * 1f * this.outsideSpeedMultiplier;
            }
        }
        // Engine pitch is a straight blend by pedal: with the defaults 0.5 and 1.2, half pedal
        // gives 0.85.
        mySpeedAudioSource.pitch = startingSpeedPitch * (1f - pedalPercent) + endingSpeedPitch * pedalPercent;
        // A lerp factor of 1 returns the target directly, so vel becomes the car's forward axis
        // times nowSpeed.
        vel = Vector3.Lerp(vel, transform.forward * nowSpeed, 1f);
    }

    public void StartNitro(float amount)
    {
        // Example: amount 0.5 with nitroMultiplier 1.4 scales the speed target by 1.4 × 1.5 = 2.1.
        nitroAmountMultiplier = 1f + amount;
        instantPedal = true;
        // Pending end calls from an earlier nitro are cancelled, so a new pickup restarts the
        // timer instead of being cut short.
        CancelInvoke("EndNitro");
        CancelInvoke("EndNitroParticles");
        CameraEffectsScript.instance.NitroChanged();
        foreach (PlayerCarModelScript script in this.GetComponentsInChildren<PlayerCarModelScript>())
        {
            script.NitroChange(instantPedal);
        }
        // For any amount other than 1, nitro ends after amount × nitroTime seconds and its
        // particles stop 0.3 s earlier. Example: 0.5 × 6 gives 3 s and 2.7 s. With amount 1 no end
        // is scheduled, and nitro lasts until EndNitro is called, for example by RevivePlayer.
        if (amount != 1f)
        {
            Invoke("EndNitro", amount * nitroTime);
            Invoke("EndNitroParticles", amount * nitroTime - 0.3f);
            BonusFillScript.instance.NewNitro(amount * nitroTime);
            nitroEnabled = true;
        }
        else
        {
            BonusFillScript.instance.NewNitro(0f);
        }
    }

    void EndNitroParticles()
    {
        foreach (PlayerCarModelScript script in this.GetComponentsInChildren<PlayerCarModelScript>())
        {
            script.EndNitroShieldParticles();
        }
    }

    bool nitroEnabled = false;
    
    /// <summary>
    /// Clears nitro and tells the bonus bar, camera effects and every child car model about it. The
    /// bonus bar is null-checked because this can also run from RevivePlayer.
    /// </summary>
    public void EndNitro()
    {
        nitroEnabled=false;
        if (BonusFillScript.instance)
        {
            BonusFillScript.instance.EndNitro();
        }
        instantPedal = false;
        CameraEffectsScript.instance.NitroChanged();
        foreach (PlayerCarModelScript script in this.GetComponentsInChildren<PlayerCarModelScript>())
        {
            script.NitroChange(instantPedal);
        }
    }

    void FixedUpdate()
    {
        // Velocity is pushed only while alive and driving. After game over or level complete the
        // Rigidbody is left to gravity and explosion forces.
        if (!gameOver && rb && startedDriving)
        {
            rb.velocity = vel * this.outsideSpeedMultiplier;
        }
    }

    /// <summary>
    /// Called through Invoke 0.1 s after an arrow press on oil, so the turn animation flickers
    /// without any lane change.
    /// </summary>
    void TurnOffAnimations()
    { 
        anim.SetBool("turnLeft", false);
        anim.SetBool("turnRight", false);
    }

    void ManagePosition()
    {
        Vector3 pos = transform.position;
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Arrow keys change lanes only within 0..lineCount-1 and never on oil, although the
            // turn animation still starts on oil.
            if (line > 0)
            {
                if (!onOil)
                {
                    SwipedLeft();
                    changingLine = true;
                }
                anim.SetBool("turnLeft", true);
                if (onOil)
                {
                    Invoke("TurnOffAnimations", .1f);
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (line < lineCount - 1)
            {
                if (!onOil)
                {
                    SwipedRight();
                    changingLine = true;
                }
                anim.SetBool("turnRight", true);
                if (onOil)
                {
                    Invoke("TurnOffAnimations", .1f);
                }
            }
        }
        if (Input.touches.Length > 0 && !onOil && startedDriving)
        {
            Touch t = Input.GetTouch(0);
            float tPos = t.position.x;
            // The drag origin resets when a touch starts, when no origin exists yet, or right
            // after oil, so these frames move nothing.
            if (t.phase == TouchPhase.Began || lastTPos == -1f || lastOnOil)
            {
                lastTPos = tPos;
            }
            else if (t.phase == TouchPhase.Moved)
            {
                float diff = tPos - lastTPos;
                // A horizontal drag moves the lane by 4 × multiplier lanes per full screen width.
                // Example: on a 1080-pixel screen, a 270-pixel drag moves one lane at multiplier
                // 1.
                touchLine += diff / Screen.width * 4 * touchLineMultiplier;
            }
            lastTPos = tPos;
        }
        if (Input.GetMouseButton(0) && !onOil && startedDriving)
        {
            float tPos = Input.mousePosition.x;
            if (Input.GetMouseButtonDown(0) || lastTPos == -1f || lastOnOil)
            {
                lastTPos = tPos;
            }
            else
            {
                float diff = tPos - lastTPos;
                touchLine += diff / Screen.width * 4 * touchLineMultiplier;
            }
            lastTPos = tPos;
        }
        // The continuous lane is clamped to the valid range before it is turned into a z offset.
        if (touchLine > lineCount - 1)
        {
            touchLine = (lineCount - 1);
        }
        if (touchLine < 0)
        {
            touchLine = 0;
        }

        float lastZ = pos.z;
        // Lanes are centred on z = 0. Example: with 3 lanes, touchLine 0 gives -1, which times
        // lineSize 1.5 places the car at z = -1.5.
        float wantedPos = touchLine - lineCount / 2f + 0.5f;
        float chosenLinePos = wantedPos * lineSize;

        // z eases toward the lane centre at changeLineSpeed × deltaTime and stays fixed once the
        // game is over.
        pos.z = !gameOver ? Mathf.Lerp(pos.z, chosenLinePos, changeLineSpeed * Time.deltaTime) : pos.z;
        sideZMove = pos.z - lastZ;


        // Within 1 unit of the target lane the lane change counts as finished, and both turn
        // animations are cleared.
        if (Mathf.Abs(pos.z - chosenLinePos) < 1f)
        {
            anim.SetBool("turnRight", false);
            anim.SetBool("turnLeft", false);
            changingLine = false;
        }

        // Leaving ±maxZ ends the run with a road-exit cause. The gameOver check keeps this from
        // firing on every frame afterwards.
        if (pos.z < -maxZ || pos.z > maxZ)
        {
            if (!gameOver)
            {
                causeOfDeath = "Stay on the road.";
                GameOver();
                Debug.Log("Vyjel ven");
            }
        }

        float desirableYPos = transform.position.y;
        desirableYPos = gameManagerInstance.GetPointOnRoad(transform.position).y + offsetFromRay;

        // Height follows the road surface point under the car plus offsetFromRay, smoothed by
        // offsettingYSpeed so slopes do not jerk the car.
        pos.y = Mathf.Lerp(pos.y, desirableYPos, offsettingYSpeed * Time.deltaTime);

        transform.position = pos;
    }


    void ManageRotation()
    {
        // Only the pitch deviation from the starting rotation is kept. Yaw and roll are forced
        // back to defRot every frame.
        Vector3 rot = transform.rotation.eulerAngles - defRot;
        rot.y = 0;
        rot.z = 0;
        if (setDeg)
        {
            float wantedXRot = 0;
            
            if (wantedXRot > 180)
            {
                wantedXRot = wantedXRot - 360;
            }
            // Euler angles range over 0..360, so values above 180 are shifted to negative: 350°
            // becomes -10° before comparing with maxDeg.
            if (rot.x > 180)
            {
                rot.x = rot.x - 360;
            }
            // Pitch inside ±maxDeg is left alone; outside it, pitch eases back toward level at
            // adjustingSpeed.
            if (rot.x > wantedXRot + maxDeg || rot.x < wantedXRot - maxDeg)
            {
                rot.x = Mathf.Lerp(rot.x, wantedXRot, adjustingSpeed * Time.deltaTime);
            }
        }
        transform.eulerAngles = rot + defRot;
    }

    void ManageScore()
    {
        int displayedSpeed;
        if (gameOver)
        {
            // After the run ends, the speed, pedal and recuperation bars drain to zero at 8 ×
            // deltaTime, and the last speed stays shown in km/h.
            carSpeedBarImg.fillAmount = Mathf.Lerp(carSpeedBarImg.fillAmount, 0f, 8f * Time.deltaTime);
            carPedalImg.fillAmount = Mathf.Lerp(carPedalImg.fillAmount, 0, 8f * Time.deltaTime);
            carRecupBarImg.fillAmount = Mathf.Lerp(carRecupBarImg.fillAmount, 0, 8f * Time.deltaTime);
            displayedSpeed = (int)(nowSpeed * 3.6f * scoreMultiplier);
            if (carSpeedText)
            {
                carSpeedText.text = displayedSpeed + "\nkm/h";
            }
            if (speedTextAboveCar)
            {
                speedTextAboveCarText.text = displayedSpeed + "\nkm/h";
            }

            return;
        }
        // The car travels toward negative x, so distance is the negated x position. This value
        // also decides whether checkpoint text may appear.
        metersPassed = -transform.position.x;
        if (metersPassedText)
        {
            metersPassedText.text = ((int)metersPassed) + " m";
        }
        displayedSpeed = (int)(nowSpeed * 3.6f * scoreMultiplier);
    }
    
    void StartCheckpointText()
    {
        // Example: with checkpointMeters 500, the first checkpoint is 500 m and the next interval
        // becomes 600 m. The shown total adds the stored overall checkpoint distance.
        lastCheckpoint += checkpointMeters;
        checkpointMeters += 100;
        checkpointPanel.transform.GetChild(0).GetComponent<Text>().text = "Checkpoint: " + (lastCheckpoint + overallMetersCheckpoint) + " m";
        checkpointPanel.GetComponent<Animator>().SetBool("checkpoint", true);
        Invoke("EndCheckpointText", (checkpointTimeIn + checkpointTime));
    }

    void EndCheckpointText()
    {
        checkpointPanel.GetComponent<Animator>().SetBool("checkpoint", false);
        // If the next rank has a score, a rank-unlocked message follows after checkpointTimeIn.
        // That message calls this method again, so several ranks can be announced one after
        // another.
        if (LevelManagerScript.instance.HasScoreForLevel(notifiedLevel + 1))
        {
            Invoke("StartCheckpointRankText", checkpointTimeIn);
        }
    }

    void StartCheckpointRankText()
    {
        // Increments the rank counter that was loaded from the stored "Level", so each rank is
        // announced only once per run.
        notifiedLevel += 1;
        checkpointPanel.transform.GetChild(0).GetComponent<Text>().text = "Rank " + notifiedLevel + " unlocked!";
        checkpointPanel.GetComponent<Animator>().SetBool("checkpoint", true);
        Invoke("EndCheckpointText", (checkpointTimeIn + checkpointTime));
    }

    void ManageEnergy()
    {
        // energy
        float energyPercent = myEnergy / maxEnergy;

        bool containsEnergyPwr = PowerupsScript.instance.pwrNames.Contains("energy");
        
        // On the frame the energy power-up appears, the slider switches to the tiled energy sprite
        // and the method returns early, skipping drain and recuperation for that frame.
        if (lastContainsEnergyPwr != containsEnergyPwr && containsEnergyPwr)
        {
            energySliderFill.sprite = energySprite;
            energySliderFill.type = Image.Type.Tiled;
            energyText.color = Color.Lerp(energyText.color, finalEnergyColor, 5 * Time.deltaTime);
            energySliderFill.color = Color.Lerp(energySliderFill.color, finalEnergyColor, 5 * Time.deltaTime);
            lastContainsEnergyPwr = containsEnergyPwr;
            return;
        } else if (lastContainsEnergyPwr != containsEnergyPwr)
        {
            Debug.Log("Menim zpatky!");
            energySliderFill.sprite = defEnergySprite;
            energySliderFill.type = Image.Type.Sliced;
        }
        lastContainsEnergyPwr = containsEnergyPwr;
        // Colour priority: orange during nitro; red with blinking text at 20% or less; green while
        // gaining energy (set further down). Each is reset to the default when its condition ends.
        if (instantPedal)
        {
            finalEnergyColor = new Color(1f, 0.5f, 0f);
        } else if (finalEnergyColor == new Color(1f, .5f, 0))
        {
            finalEnergyColor = defEnergyColor;
        }
        if (energyPercent <= 0.2f)
        {
            finalEnergyColor = Color.red;
            // Toggles the energy text every 0.3 s to make it blink while the battery is low.
            if (Time.time - lastEnergyTurnOffColor > 0.3f)
            {
                energyText.enabled = !energyText.enabled;
                lastEnergyTurnOffColor = Time.time;
            }
        }
        else if (finalEnergyColor == Color.red)
        {
            energyText.enabled = true;
            finalEnergyColor = defEnergyColor;
        }
        else if (!energyText.enabled)
        {
            energyText.enabled = true;
        }
        energyText.color = Color.Lerp(energyText.color, finalEnergyColor, 5 * Time.deltaTime);
        energySliderFill.color = Color.Lerp(energySliderFill.color, finalEnergyColor, 5 * Time.deltaTime);

        // After the run ends only the colours keep updating; energy no longer changes.
        if (gameOver)
            return;

        if (nowSpeed < .5f)
        {
            recuperationPercent = Mathf.Lerp(recuperationPercent, 0f, 5 * Time.deltaTime);
            if (recuperationPercent < .05f)
            {
                recuperationPercent = 0;
            }
        }
        if (recuperationPercent > 1f)
        {
            recuperationPercent = 1f;
        }

        // Gain per second is r × (1 − √(1 − p)) × speed / top speed. Example: r 2, p 0.75 gives 2
        // × 0.5 = 1; at half of top speed that is 0.5 per second.
        float recupeAmount = (recuperationPerSecond - (Mathf.Sqrt(recuperationPerSecond * recuperationPerSecond * (1f - recuperationPercent))))*(nowSpeed)/(totalMaxSpeed);

        // totalAddedEnergy counts recovered energy even when recuperation is disabled and nothing
        // is actually added to the battery.
        totalAddedEnergy += recupeAmount * Time.deltaTime;
        if (allowRecuperation)
        {
            myEnergy += recupeAmount * Time.deltaTime * this.outsideSpeedMultiplier;
        }

        float subtractAmount = 0f;
        // Pitch is wrapped to ±180 and its sign flipped, then used as a drain factor of 1 + xRot /
        // 50. Example: a stored 350° becomes +10, which gives ×1.2.
        float xRot = transform.rotation.eulerAngles.x;
        if (xRot>180)
        {
            xRot = xRot - 360;
        }
        xRot = -xRot;
        if (pedalUp || instantPedal || (onOil && pedalPercent>=0))
        {
            // Drain scales with the speed ratio, triples under nitro, and is multiplied by
            // constructionEnergyLoss in construction zones.
            subtractAmount = (nowSpeed / (totalMaxSpeed)) * energyLossAtFullSpeed * (instantPedal? 3 : 1) * (1f+xRot/50)*(isInConstruction? constructionEnergyLoss : 1f);
        }
        if (!containsEnergyPwr)
        {
            myEnergy -= subtractAmount * Time.deltaTime * this.outsideSpeedMultiplier;
        }
        if (testingEnergyMode)
            myEnergy = maxEnergy;

        // Empty energy ends the run. GameOver may first pause for the revive offer instead of
        // finishing.
        if (myEnergy <= 0)
        {
            causeOfDeath = "Out of energy.";
            GameOver();
            Debug.Log("Dosla energie");
        }

        // A net gain above 0.1 per second starts the charge particles and the green colour. While
        // it lasts, 10 recuperation points are awarded every 2 seconds; below the threshold the
        // effect stops.
        if (recupeAmount - subtractAmount > .1f && !energyAddParticle.isPlaying)
        {
            energyAddParticle.Play();
            recupTimeCheckpoint = Time.time;
            finalEnergyColor = new Color(0f, 1f, .5f);
        } else if (recupeAmount - subtractAmount > .1f && energyAddParticle.isPlaying)
        {
            if (Time.time - recupTimeCheckpoint > 2f)
            {
                ScoreScript.instance.AddScore("Recuperation", 10f);
                recupTimeCheckpoint = Time.time;
            }
        }
        else if (recupeAmount - subtractAmount <= .1f && energyAddParticle.isPlaying)
        {
            energyAddParticle.Stop();
            finalEnergyColor = defEnergyColor;
        }

        if (myEnergy > maxEnergy)
        {
            myEnergy = maxEnergy;
        }

        energyText.text = (int)(energyPercent * 100) + "%";
        energySlider.value = energyPercent;
        carRecupBarImg.fillAmount = Mathf.Lerp(0, maxRecupBarValue, recuperationPercent);
    }

    public void ManageOtherUI() { }

    public void ManageNotDriving()
    {
        // The whole idle penalty applies only when allowCrashCar is set.
        if (!allowCrashCar) { return; }
        // not driving fail
        if (!isAtCrossroad && startedDriving && nowSpeed <= 0.2f && !gameOver)
        {
            notDrivingTimeNow += Time.deltaTime;
        }
        else
        {
            notDrivingTimeNow = 0f;
            notDrivingAnim.SetBool("notDriving", false);
            if (myCrashCar && !gameOver)
            {
                Destroy(myCrashCar);
            }
        }
        if (notDrivingTimeNow >= notDrivingCautionTime)
        {
            notDrivingAnim.SetBool("notDriving", true);
        }

        // Past the caution time a warning is shown. Past the crash time a crash car is spawned,
        // unless the shield power-up is active.
        if (notDrivingTimeNow >= notDrivingCrashTime && !PowerupsScript.instance.pwrNames.Contains("shield") && allowCrashCar)
        {
            SpawnCrashCar();
        }
    }

    void SpawnCrashCar()
    {
        // Only one crash car exists at a time; later calls return until it is destroyed.
        if (myCrashCar)
            return;

        // +10 along x is behind the player, because progress runs toward negative x. The crash car
        // copies the terrain pitch and the player's lane z.
        Vector3 spawnPos = gameManagerInstance.GetPointOnRoad(transform.position + new Vector3(10f,0f,0f));
        Vector3 rot = new Vector3(gameManagerInstance.GetAngleOfTerrainAtPoint(transform.position),0f,0f) + crashCar.GetComponent<CrashCarScript>().defRot;
        GameObject spawned = Instantiate(crashCar, spawnPos, Quaternion.identity);
        spawned.transform.eulerAngles = rot;
        spawned.GetComponent<CrashCarScript>().defZ = transform.position.z;
        myCrashCar = spawned;
    }

    /// <summary>
    /// Instance IDs of the root objects of cars already hit, stored as strings, so each car is
    /// scored once and a repeated hit does not kill.
    /// </summary>
    [HideInInspector]
    public List<string> killedCars;
    public GameObject killerExplosionParticles;

    public ParticleSystem finishParticles;

    public bool gameWon;

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("EnemyCar") || collision.gameObject.CompareTag("CrossroadCar")
            || collision.gameObject.CompareTag("OpposingCar"))
        {
            CameraEffectsScript.instance.StartShake(.1f);
            EnemyCarScript ecs = collision.gameObject.GetComponent<EnemyCarScript>();
            // Read before this hit marks the car as touched by the player.
            bool touchedBefore = ecs && ecs.collidedWithPlayer;

            // The car script is looked up on the parent chain so that hitting a child collider
            // still marks the whole car as crashed.
            EnemyCarScript crs = collision.transform.gameObject.GetComponentInParent<EnemyCarScript>();
            if (crs)
            {
                crashedCarScript = crs;
                crashedCarScript.collided = true;
                crashedCarScript.collidedWithPlayer = true;
            }
            // Despite its name, true means the enemy car is destroyed and the player survives.
            bool diesOnCollision = instantPedal || unlimitedShield;
            if (ecs)
            {
                EnemyCarScript kCar = ecs;
                // The player survives when nitro or unlimited shield is active against a
                // destroyable car, when the car was already hit, or when the car is already being
                // destroyed and had not touched the player before this hit.
                diesOnCollision = (diesOnCollision && !(kCar.undestroyableCar)) || killedCars.Contains(collision.transform.root.gameObject.GetInstanceID().ToString()) || kCar.beingDestroyed && !touchedBefore;

            }
            if (!diesOnCollision)
            {
                // The fatal car and its position are kept so a revive can remove it and GameOver
                // can centre the crash explosion there.
                reviveEnemyCarToDestroy = collision.gameObject;
                reviveEnemyCarToDestroyPos = reviveEnemyCarToDestroy.transform.position;
                causeOfDeath = "You had a crash.";
                GameOver();
            }
            else
            {
                // Only the first hit on a car awards the destroyed-car score.
                if (!killedCars.Contains(collision.transform.root.gameObject.GetInstanceID().ToString()))
                {
                    ScoreScript.instance.CarDestroyed(collision.transform.position);
                }
            }
            if (!killedCars.Contains(collision.transform.root.gameObject.GetInstanceID().ToString()))
            {
                killedCars.Add(collision.transform.root.gameObject.GetInstanceID().ToString());
            }
            AudioSource crash = collision.gameObject.GetComponent<AudioSource>();
            if (crash)
            {
                if (ecs.undestroyableCar)
                {
                    // The volume is divided by the source's own volume because PlayOneShot
                    // multiplies by it, so the heard level equals the configured sound volume.
                    crash.PlayOneShot(SoundsScript.instance.killerCrashSound, SoundsScript.instance.killerCrashSoundVolume / crash.volume);
                }
                else
                {
                    crash.PlayOneShot(SoundsScript.instance.crashSound[UnityEngine.Random.Range(0, SoundsScript.instance.crashSound.Length)], SoundsScript.instance.crashSoundVolume / crash.volume);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Coin"))
        {
            coins += 1;
            // The stored total is incremented from its own saved value, default 50, independently
            // of the session counter shown on screen.
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + 1);
            coinsText.text = coins.ToString();
            if (coinPickupParticle && allowCoinPickupEffect)
            {
                Instantiate(coinPickupParticle, other.transform.position, Quaternion.identity);
            }
            CoinsPickedDuringGameplayScript.instance.pickedYet++;
            Destroy(other.gameObject);
            CanvasSoundsScript.instance.CoinPickup();
        }
        else if (other.CompareTag("GreenArea"))
        {
            enablingTextAboveCar = true;
            disablingTextAboveCar = false;
        }
        else if (other.CompareTag("GreenTriggerEnter"))
        {
            // Entering the charge gate arms a perfect charge. Leaving the speed band or the green
            // area clears it before ScoreScript checks it at the exit gate.
            validPerfectCharge = true;
        }
        else if (other.CompareTag("ConstructionArea"))
        {
            isInConstruction = true;
            anim.SetBool("construction", true);
            leftLightMesh.enabled = true;
            rightLightMesh.enabled = true;
        }
        else if (other.CompareTag("CrossroadTrigger"))
        {
            // The flag is set when the crossroad at the trigger's root reports trafficGreen, or
            // when carsCanGo is false.
            crossroadRedOnStart = false;
            CrossroadScript trssr = other.transform.root.GetComponent<CrossroadScript>();
            if (trssr)
            {
                if (trssr.trafficGreen || !(trssr.carsCanGo))
                {
                    crossroadRedOnStart = true;
                }
            }
            // Arriving faster than 1 m/s arms the perfect-stop check, which OnTriggerStay
            // completes once the car has slowed down.
            if (nowSpeed > 1f)
            {
                perfectStopValid = true;
                checkedForPerfectStop = false;
            }
        }
        else if (other.CompareTag("Checkpoint"))
        {
            // Checkpoints passed before 5 m show no message but are still activated.
            if (this.metersPassed > 5)
            {
                StartCheckpointText();
            }
            other.transform.root.GetComponent<CheckpointScript>().ActivateCheckpoint();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.transform.CompareTag("GreenArea"))
        {
            speedTextAboveCar.SetActive(true);

            GreenLineScript chScr = other.GetComponent<GreenLineScript>();
            float carsMinKmS = chScr.min;
            float carsMax = chScr.max;
            // Charging requires a speed within the green line's min and max, inclusive, in km/h.
            // Gain per second is 100 × chargePower / totalMaxSpeed × greenAreaAdd. Example:
            // chargePower 1, top speed 19.44, greenAreaAdd 0.2 gives about 1.03.
            if (nowSpeed * 3.6f >= carsMinKmS && nowSpeed * 3.6f <= carsMax)
            {
                
                float gain = 100f * chScr.chargePower;
                myEnergy += Time.deltaTime * gain / totalMaxSpeed * greenAreaAdd;
                if (myEnergy > maxEnergy)
                {
                    myEnergy = maxEnergy;
                }
                finalEnergyColor = new Color(0, 1, .5f);
            }
            else
            {
                validPerfectCharge = false;
                // Outside the band, the colour returns to default only if it was the charging
                // green, so red or orange stay as they are.
                finalEnergyColor = finalEnergyColor == new Color(0, 1, .5f) ? defEnergyColor : finalEnergyColor;
            }
        } else if (other.transform.CompareTag("CrossroadTrigger"))
        {
            isFirstOnCrossroad = true;
            // The perfect stop is awarded once per arming, when speed falls to 1 m/s or less
            // inside the crossroad.
            if (nowSpeed <= 1f && !checkedForPerfectStop && perfectStopValid)
            {
                ScoreScript.instance.PerfectStop();
                checkedForPerfectStop = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.CompareTag("GreenArea"))
        {
            disablingTextAboveCar = true;
            enablingTextAboveCar = false;
            validPerfectCharge = false;
        }
        else if (other.CompareTag("ConstructionArea"))
        {
            isInConstruction = false;
            anim.SetBool("construction", false);
            leftLightMesh.enabled = false;
            rightLightMesh.enabled = false;
        }
        else if (other.CompareTag("CrossroadTriggerExit"))
        {
            ScoreScript.instance.CheckForDangerousRide();
        }
        else if (other.CompareTag("GreenTriggerLeave"))
        {
            ScoreScript.instance.CheckForPerfectCharge();
            finalEnergyColor = finalEnergyColor == new Color(0, 1, .5f) ? defEnergyColor : finalEnergyColor;
        }
        else if (other.transform.CompareTag("CrossroadTrigger"))
        {
            isFirstOnCrossroad = false;
        }
        else if (other.transform.CompareTag("Oil"))
        {
            // Leaving an oil trigger sets onOil, which freezes pedal and speed changes and lane
            // steering, and starts path drawing.
            onOil = true;
            GetComponent<PathDrawerScript>().StartDrawing();
        }
        else if (other.transform.CompareTag("RoadEnterTrigger"))
        {
            // Each road-entry trigger replaces closestRoad with the road found at the car's
            // position.
            closestRoad = gameManagerInstance.GetRoadAtPosition(transform.position);
        }
    }
    public void LevelComplete()
    {
        // Ignored after the run has ended or before it starts, so a finish cannot override a
        // crash.
        if (gameOver || !startedDriving)
        {
            return;
        }
        // After level 24 every finished run increments a persistent counter, and at 4 or more the
        // short-ad flag is set.
        if (LevelFillScript.instance.nowLevel > 24)
        {
            PlayerPrefs.SetInt("levelsWithoutAd", PlayerPrefs.GetInt("levelsWithoutAd") + 1);
            Debug.Log(PlayerPrefs.GetInt("levelsWithoutAd"));
            if (PlayerPrefs.GetInt("levelsWithoutAd") >= 4)
            {
                PlayerPrefs.SetInt("showShortAd", 1);
            }
        }
        rb.useGravity = true;
        gameWon = true;
        lostScreenMainText.text = "Level complete!";

        gameManagerInstance.GameOver();

        // Scripts that disable objects behind the player are switched off so the scene stays
        // intact around the finish.
        DisableBehindPlayerScript[] scripts = FindObjectsOfType<DisableBehindPlayerScript>();
        foreach (DisableBehindPlayerScript scr in scripts)
        {
            scr.enabled = false;
        }

        // Clearing lostMenu keeps ManageAfterGameOver from opening the lost menu and blocks the
        // revive offer in GameOver.
        lostMenu = null;
        lostCauseOfDeathText.text = causeOfDeath;
        int displayScore = ScoreScript.instance.displayScore;
        lostScoreObject.GetComponent<Text>().text = "Score: " + displayScore;
        int highScore = PlayerPrefs.GetInt("HighScore");
        if (highScore < displayScore)
        {
            PlayerPrefs.SetInt("HighScore", displayScore);
            highScore = displayScore;
            lostNewBestObject.SetActive(true);
        }
        lostHighScoreObject.GetComponent<Text>().text = "Best: " + highScore;

        // Setting gameOver stops movement control, and FixedUpdate leaves the Rigidbody under the
        // gravity enabled above.
        gameOver = true;

        timeOfDeath = Time.time;
    }

    public void StartGame()
    {
        // The shop car's speed boost is converted from km/h to m/s and added to the speed target
        // during nitro.
        nitroAddShopMps = ShopManagerScript.instance.cars[PlayerPrefs.GetInt("ShopCarSelected")].speedBoost / 3.6f;
        unlimitedShield = ShopManagerScript.instance.cars[PlayerPrefs.GetInt("ShopCarSelected")].unlimitedShield;
        foreach (PlayerCarModelScript script in this.GetComponentsInChildren<PlayerCarModelScript>())
        {
            script.unlimitedShield = unlimitedShield;
            script.GameStarted();
            if (unlimitedShield)
            {
                script.NitroChange(true);
            }
        }
        startedDriving = true;
        // The second pass leaves each model's nitro visuals matching the actual instantPedal
        // state, overriding the NitroChange(true) above.
        if (unlimitedShield)
        {
            foreach (PlayerCarModelScript script in this.GetComponentsInChildren<PlayerCarModelScript>())
            {
                script.NitroChange(instantPedal);
            }
        }
    }

    GameObject reviveEnemyCarToDestroy;
    Vector3 reviveEnemyCarToDestroyPos;
    public void RevivePlayer()
    {
        // Speed, pedal and acceleration restart from zero after a revive. gameOver needs no reset
        // because the revive path in GameOver never sets it.
        nowSpeed = 0f;
        pedalPercent = 0f;
        accelerationNow = 0f;
        if (reviveEnemyCarToDestroy)
        {
            Destroy(reviveEnemyCarToDestroy);
        }
        ScoreScript.instance.bonusGateCount = 0;
        ScoreScript.instance.myPerfectMultiplier = 1f;
        EndNitro();
    }

    public GameObject reviveBtnObject;
    public Text noThanksText;

    void ManageReviveVideo()
    {
        // Unscaled time is used because timeScale is 0 while the offer is shown; the countdown
        // runs from 1 to 0 over 5 seconds.
        timeToPlayRevive -= Time.unscaledDeltaTime / 5f;
        // "No thanks" appears after the first second, and the button's child image fills as the
        // countdown runs.
        if (timeToPlayRevive < 0.8f)
        {
            noThanksText.enabled = true;
        }
        reviveBtnObject.transform.GetChild(0).GetComponent<Image>().fillAmount = 1f - timeToPlayRevive;
        // When the countdown ends the offer is dismissed, and that runs the real game over.
        if (timeToPlayRevive <= 0)
        {
            ReviveVideoDismiss();
            return;
        }
        if (!reviveVideoAvailable)
        {
            reviveBtnObject.SetActive(false);
            showReviveVideo = false;
        }
    }

    public void ReviveVideoDismiss()
    {
        // Resumes time and disables the revive before calling GameOver, so the second call takes
        // the final game-over path.
        Time.timeScale = 1;
        reviveVideoAvailable = false;
        reviveBtnObject.SetActive(false);
        GameOver();
    }

    bool showReviveVideo;

    public void GameOver()
    {
        // With a revive possible, the game pauses, the black-and-white effect is set to 0 and the
        // offer appears. gameOver stays false, so RevivePlayer can continue the same run.
        if (reviveVideoAvailable && UnityAdsScript.instance.adAvailable && lostMenu != null && startedDriving)
        {
            CameraEffectsScript.instance.blackAndWhiteMat.SetFloat("_EffectAmount", 0f);
            Time.timeScale = 0;
            showReviveVideo = true;
            reviveBtnObject.SetActive(true);
        } else
        {
            if (gameOver || !startedDriving)
            {
                return;
            }
            // Same ad counter as in LevelComplete: after level 24 every finished run counts, and 4
            // or more sets the short-ad flag.
            if (LevelFillScript.instance.nowLevel > 24)
            {
                PlayerPrefs.SetInt("levelsWithoutAd", PlayerPrefs.GetInt("levelsWithoutAd") + 1);
                Debug.Log(PlayerPrefs.GetInt("levelsWithoutAd"));
                if (PlayerPrefs.GetInt("levelsWithoutAd") >= 4)
                {
                    PlayerPrefs.SetInt("showShortAd", 1);
                }
            }
            otherAudioSource.PlayOneShot(SoundsScript.instance.crashSound[UnityEngine.Random.Range(0, SoundsScript.instance.crashSound.Length)], SoundsScript.instance.crashSoundVolume);
            CoinsPickedDuringGameplayScript.instance.UpdateStats();
            gameManagerInstance.GameOver();

            if (LevelManagerScript.instance != null)
            {
                LevelManagerScript.instance.CheckForNewLevelAndLevelUp();
            }
            if (causeOfDeath != "Level complete.")
            {
                // Reports a failed progression to GameAnalytics for the current level, then turns
                // the car into a free physics body.
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level" + LevelFillScript.instance.nowLevel);
                rb.freezeRotation = false;
                rb.useGravity = true;
                // Impulse is 1000 × (1 + speed ratio), so 2000 at top speed. It comes from a
                // random point near the stored crash position, which is the zero vector if no car
                // caused the end.
                rb.AddExplosionForce(1000f * (1 + nowSpeed / totalMaxSpeed), gameManagerInstance.GetPointOnRoad(reviveEnemyCarToDestroyPos + UnityEngine.Random.insideUnitSphere), 10f, 0.2f, ForceMode.Impulse);
                foreach (ParticleSystem vfx in this.GetComponentsInChildren<ParticleSystem>())
                {
                    if (vfx.gameObject.CompareTag("CarCrashSmoke"))
                    {
                        vfx.Play();
                    }
                }
                Camera.main.GetComponent<CameraMoveScript>().enabled = false;
                anim.SetBool("dead", true);
                // When the fatal car is marked undestroyable, every Rigidbody in the scene is made
                // dynamic and blasted from that point, and enemy cars begin their destruction.
                if (reviveEnemyCarToDestroy && reviveEnemyCarToDestroy.GetComponent<EnemyCarScript>() && reviveEnemyCarToDestroy.GetComponent<EnemyCarScript>().undestroyableCar)
                {
                    Instantiate(killerExplosionParticles, reviveEnemyCarToDestroyPos, Quaternion.identity);
                    Rigidbody[] crashCarsRBs = FindObjectsOfType<Rigidbody>();
                    foreach (Rigidbody crashRB in crashCarsRBs)
                    {
                        if (crashRB.GetComponent<EnemyCarScript>())
                        {
                            crashRB.GetComponent<EnemyCarScript>().StartDestroyingCar();
                        }
                        crashRB.isKinematic = false;
                        crashRB.AddExplosionForce(100000f, reviveEnemyCarToDestroyPos + UnityEngine.Random.insideUnitSphere, 50f, 0.2f, ForceMode.Impulse);
                        crashRB.useGravity = true;
                    }
                }
            }

            // activate scorePanel
            lostMenu.SetActive(true);
            // The score panel shows the cause and score, and a new high score is saved and marked
            // as a new best.
            lostCauseOfDeathText.text = causeOfDeath;
            int displayScore = ScoreScript.instance.displayScore;
            lostScoreObject.GetComponent<Text>().text = "Score: " + displayScore;
            int highScore = PlayerPrefs.GetInt("HighScore");
            if (highScore < displayScore)
            {
                PlayerPrefs.SetInt("HighScore", displayScore);
                highScore = displayScore;
                lostNewBestObject.SetActive(true);
            }
            lostHighScoreObject.GetComponent<Text>().text = "Best: " + highScore;

            gameOver = true;

            timeOfDeath = Time.time;
        }
    }

    // Control scripts.
    public void SwipedRight()
    {
        // No bounds check here: the arrow-key caller checks the lane range before calling, and
        // touchLine snaps to the new lane.
        line += 1;
        touchLine = line;
    }
    public void SwipedLeft()
    {
        line -= 1;
        touchLine = line;
    }
    public void SwipedUp()
    {


    }
    public void SwipedDown()
    {

    }
    public void Tap()
    {
        // The pedal can be pressed only after StartGame. Pressing it also clears slowingDown,
        // which halves how fast the pedal falls.
        if (startedDriving)
        {
            pedalUp = true;
            slowingDown = false;
        }
    }
    public void TapRelease()
    {
        pedalUp = false;
    }
}
