/*
 * Builds the playable scene in code. Build puts the manager components and their rank, level,
 * power-up and shop data on one object. It then lays a row of road blocks with traffic spawners
 * and pickups, and creates the canvas, the player car with its HUD, and the camera with the menu
 * scripts. Register hands Build to Host under the name "default", and Make and Box are the helpers
 * the other methods share. Order inside Build matters: the GameManagerScript exists before coins
 * ask it for a lane z, and PlayerCar runs before the energy text reads the car's slider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene "default" as its scene file would: the menu side, the road, the player car,
/// the HUD and the game's manager objects, with blank placeholders for art and sound.
/// </summary>
public static class DefaultScene
{
    /// <summary>
    /// Number of road blocks Build lays. With BlockLength 60, block i sits at x = -60i, so Road0 is
    /// at 0, Road11 at -660, and the row covers 720 m.
    /// </summary>
    public const int Blocks = 12;
    /// <summary>
    /// Serves as the spacing between block origins, each block's collider length and its
    /// BlokInfoScript.length, so the blocks meet end to end with no gap.
    /// </summary>
    public const float BlockLength = 60f;

    /// <summary>
    /// Creates a GameObject that already holds the given component types; with none passed it has
    /// only its Transform.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays false keeps the new object's local values, so a child starts at its
        // parent's origin rather than at world zero.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Adds one component of type T and returns that component rather than the GameObject, so
    /// callers can set its fields straight away.
    /// </summary>
    public static T Make<T>(string name, Transform parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>
    /// Always adds a BoxCollider with the given size, centre and trigger flag, whatever T is. The
    /// result is cast with as, so it is non-null only when T is BoxCollider or one of its base
    /// types.
    /// </summary>
    static T Box<T>(GameObject go, Vector3 size, Vector3 center, bool trigger = false) where T : Collider
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size; box.center = center; box.isTrigger = trigger;
        return box as T;
    }

    /// <summary>
    /// Program calls this before SceneManager.LoadScene("default"), which is how Build gets run for
    /// that name.
    /// </summary>
    public static void Register() => Host.RegisterScene("default", Build);

    public static void Build()
    {
        // Managers: lanes, levels, ranks, score, sounds, power-ups, shop, ads, store, leaderboard.
        var manager = Make("GameManager");
        // Four lanes 1.5 apart; the player's DriveScript and the enemy prefabs are given the same
        // count and size, and each spawner gets linesCount 4.
        var gm = manager.AddComponent<GameManagerScript>();
        gm.lineCount = 4; gm.lineSize = 1.5f;
        var fill = manager.AddComponent<LevelFillScript>();
        // For i = 0, 1, 2 this gives LevelDistance 400, 500 and 600 and ScoreMultiplier 1, 2 and
        // 3. ScoreScript multiplies every award by the current level's multiplier.
        for (int i = 0; i < 3; i++)
            fill.levels.Add(new LevelStats { LevelDistance = 400 + 100 * i, ScoreMultiplier = 1 + i, EnemyCountMultiplier = 1, EnemySpeedMultiplier = 1 });
        var ranks = manager.AddComponent<LevelManagerScript>();
        // Meters = 150·i² gives ranks at 0, 150, 600 and 1350 m, paying 0/100/200/300 coins and
        // 0/1/2/3 gems. Rank 0 needs 0 m and pays nothing, because LevelManagerScript starts
        // checking at the saved rank plus one.
        for (int i = 0; i < 4; i++)
            ranks.levels.Add(new Level { Name = "Rank " + i, Meters = 150 * i * i, Rewards = new List<Reward> { new Reward { Name = "Coins", Amount = 100 * i }, new Reward { Name = "Gems", Amount = i } }, Unlocks = new List<Unlock>() });
        manager.AddComponent<ScoreScript>();
        var sounds = manager.AddComponent<SoundsScript>();
        // The crash and traffic arrays get one blank clip each, so any lookup by index 0 finds an
        // entry.
        sounds.crashSound = new[] { new AudioClip() };
        sounds.trafficSounds = new[] { new AudioClip() };
        // Only these two clips get names; MainMenuScript asks CanvasSoundsScript for the
        // soundtrack "menu".
        sounds.menuLoopMusic = new AudioClip { name = "menu" };
        sounds.gameplayLoopMusic = new AudioClip { name = "gameplay" };
        manager.AddComponent<PowerupsScript>();
        var pwr = manager.AddComponent<ShopPowerupScript>();
        // Each power-up unlocks at one of ranks 0 to 3 and gets two duration entries.
        pwr.Battery.rankUnlocks = new[] { 0 }; pwr.Battery.durationSec = new[] { 5f, 8f };
        pwr.Magnet.rankUnlocks = new[] { 1 }; pwr.Magnet.durationSec = new[] { 5f, 8f };
        pwr.Shield.rankUnlocks = new[] { 2 }; pwr.Shield.durationSec = new[] { 6f, 9f };
        pwr.GreenLights.rankUnlocks = new[] { 3 }; pwr.GreenLights.durationSec = new[] { 4f, 6f };
        // GreenLineScript reads startingSpeed and endingSpeed at index GreenLine.Level. With these
        // one-entry arrays, every green line charges between 20 and 90 km/h.
        pwr.GreenLine.startingSpeed = new[] { 20f }; pwr.GreenLine.endingSpeed = new[] { 90f };
        pwr.GreenLine.chargePower = new[] { 100f }; pwr.GreenLine.length = new[] { 30f };
        var shop = manager.AddComponent<ShopManagerScript>();
        // The upgrade cost arrays start at 0 and are as long as their battery arrays. Only the
        // second car has a carCost and unlimitedShield.
        shop.cars = new[]
        {
            new Car { name = "Starter", carId = 0, material = new Material((Shader)null), battery = new[] { 30, 40, 50 }, batteryCost = new[] { 0, 100, 200 },
                speedBoost = 10, maxSpeedCost = new[] { 0, 150, 300 }, recuperation = 10, recuperationCost = 200, insaneMode = 0.5f, insaneModeCost = 300, lineChangeSpeed = 5 },
            new Car { name = "Shield", carId = 1, carCost = 500, material = new Material((Shader)null), battery = new[] { 40, 60 }, batteryCost = new[] { 0, 300 },
                speedBoost = 20, maxSpeedCost = new[] { 0, 400 }, recuperation = 15, recuperationCost = 300, insaneMode = 0.4f, insaneModeCost = 400, lineChangeSpeed = 6, unlimitedShield = true },
        };
        manager.AddComponent<Purchaser>();
        manager.AddComponent<LeaderboardsScript>();
        // MainMenuScript.Start reaches this object through SingletonScript.instance to start the
        // consent check.
        Make("Singleton", null, typeof(SingletonScript));

        // Road blocks along -x, each with a traffic spawner; the second and later carry their objects.
        var enemy = EnemyPrefab("Sedan", false);
        // Same prefab builder as the sedan, but flagged undestroyable; spawners keep it in a
        // separate array.
        var truck = EnemyPrefab("Truck", true);
        // These prefabs are made once before the loop and shared by every block's spawner.
        var coin = CoinPrefab();
        var greenLine = GreenLinePrefab();
        for (int i = 0; i < Blocks; i++)
        {
            var road = Make("Road" + i);
            // Layer 11 is set here as a bare number; the car and enemy objects use layer 9.
            road.tag = "Road"; road.layer = 11;
            // Block 0 is centred on the car's starting x, and each later block is one BlockLength
            // further along -x.
            road.transform.position = new Vector3(-BlockLength * i, 0, 0);
            // A collider 1 high centred 0.5 below the origin spans y −1 to 0, so its top face is
            // the road surface at y = 0.
            Box<BoxCollider>(road, new Vector3(BlockLength, 1, 8), new Vector3(0, -0.5f, 0));
            var blok = road.AddComponent<BlokInfoScript>();
            blok.length = BlockLength;
            var spawner = road.AddComponent<SpawnEnemiesOnRoadScript>();
            // opposingEnemies gets an empty array, so the spawner sees no oncoming cars rather
            // than a null field.
            spawner.enemies = new[] { enemy }; spawner.undestroyableEnemies = new[] { truck }; spawner.opposingEnemies = new GameObject[0];
            spawner.linesCount = 4; spawner.offsetY = 0.5f; spawner.enemyCarDistance = 30;
            // Block 0 gets no traffic, so the first 30 m ahead of the start are clear; every later
            // block gets exactly one car, since min and max are equal.
            spawner.minEnemiesCount = spawner.maxEnemiesCount = i < 1 ? 0 : 1;
            if (i == 0)
            {
                // Only block 0 carries the coin row, as a child of the road.
                var coins = Make<SpawnMultipleCoinsScript>("Coins", road.transform);
                // This sets the world position: x = −30 is block 0's far edge (its collider spans
                // 30 to −30), and z comes from the manager built above for lane 1.
                coins.transform.position = new Vector3(-30, 0, gm.GetLineZ(1));
                // With min and max both 4, the row always has four coins.
                coins.coinPrefab = coin; coins.min = coins.max = 4; coins.coinsOffsetX = -4; coins.coinsOffsetY = 0.8f;
            }
            if (i == 2)
            {
                // Only block 2 gets a green line spawner.
                var line = road.AddComponent<SpawnGreenLineScript>();
                line.greenLinePrefab = greenLine;
            }
            // Block 3's gate gets its own coin prefab built with fromGate true, not the shared
            // road coin.
            if (i == 3) BonusGate(road.transform, CoinPrefab(true));
        }

        // The player car and what DriveScript.Start looks up.
        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler), typeof(AudioSource));
        // The canvas is built first so PlayerCar can parent its HUD under it. The canvas's own
        // AudioSource later becomes the music source.
        var car = PlayerCar(canvas.transform);

        // Menu side: camera, tap-to-play, end-of-run menu, sounds, options.
        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        // The car starts at x = 0 and drives toward −x, so +8 on x puts the camera behind the car
        // and 4 above it.
        camera.transform.position = new Vector3(8, 4, 0);
        camera.AddComponent<Camera>();
        var move = camera.AddComponent<CameraMoveScript>();
        move.posStraight = move.posUp = move.posDown = new Vector3(8, 4, 0);
        // Yaw −90 turns forward from +z to −x, along the road, and pitch 15 tilts the view down.
        // All three poses get the same values.
        move.rotStraight = move.rotUp = move.rotDown = new Vector3(15, -90, 0);
        move.maxDeg = 10; move.minDeg = -10;
        var effects = camera.AddComponent<CameraEffectsScript>();
        effects.blackAndWhiteMat = new Material((Shader)null);
        effects.allowBlackAndWhite = true;
        effects.shakeTime = 0.3f; effects.shakeStrength = 0.2f;
        effects.brakingFovAdd = -5; effects.nitroFovAdd = 15;
        // Both menu scripts derive from LevelChangerScript, and each one's Awake writes the same
        // static LevelChangerScript.instance.
        camera.AddComponent<MainMenuScript>();
        camera.AddComponent<LostMenuScript>();

        var sound = canvas.AddComponent<CanvasSoundsScript>();
        // Music plays through the canvas's AudioSource, while one-shot UI sounds use a separate
        // child source.
        sound.myMusicSource = canvas.GetComponent<AudioSource>();
        sound.mySource = Make<AudioSource>("UISounds", canvas.transform);
        var ads = canvas.AddComponent<UnityAdsScript>();
        ads.tapToPlayButton = Make<Button>("TapToPlay", canvas.transform);
        var tap = ads.tapToPlayButton.gameObject.AddComponent<TapToPlayScript>();
        // Wires the button to TapToPlayScript.TapToPlay; Program starts the run by invoking this
        // onClick.
        ads.tapToPlayButton.onClick.AddListener(tap.TapToPlay);
        tap.winMenu = Make("WinMenu", canvas.transform, typeof(RectTransform));
        tap.wonObject = Make("Won", tap.winMenu.transform);
        tap.lostObject = Make("Lost", tap.winMenu.transform);
        // The win menu and its Won and Lost children start hidden.
        tap.winMenu.SetActive(false);

        var coinsPicked = Make("CoinsPicked", canvas.transform, typeof(RectTransform), typeof(Animator)).AddComponent<CoinsPickedDuringGameplayScript>();
        coinsPicked.myText = Make<Text>("CoinsPickedText", coinsPicked.transform);
        coinsPicked.collectedCoinsText = Make<Text>("CollectedCoins", coinsPicked.transform);
        coinsPicked.doubleAdButton = Make("DoubleCoins", coinsPicked.transform, typeof(Button));
        coinsPicked.showCoinsTransform = Make("ShowCoins", canvas.transform, typeof(RectTransform)).transform;
        // The popup's transform is cast to RectTransform below; RectTransform is among the types
        // passed to Host.Prefab.
        var popup = Host.Prefab("GateCoinPopup", typeof(RectTransform));
        var pop = popup.AddComponent<GateCoinPopScript>();
        pop.myRectTransform = (RectTransform)popup.transform;
        Make<Text>("Amount", popup.transform);
        coinsPicked.gateCoinsPopup = popup;

        var bonus = canvas.AddComponent<BonusFillScript>();
        bonus.fillImage = Make<Image>("BonusFill", canvas.transform);
        // LevelFillScript was added to the manager before the canvas existed, so its image is only
        // assigned here.
        fill.fillImage = Make<Image>("LevelFill", canvas.transform);
        var energy = Make<EnergyTextScript>("EnergyCharge", canvas.transform);
        energy.chargingTime = 1f;
        // energySliderObject is set inside PlayerCar, so this line must stay after the PlayerCar
        // call.
        energy.energySlider = car.GetComponent<DriveScript>().energySliderObject;
    }

    /// <summary>
    /// Builds the player car: physics body, a larger trigger, the shield, DriveScript tuning, the
    /// crash-car prefab, path drawers, model, hidden power-up models and the HUD under the canvas.
    /// It returns the car so Build can read its DriveScript.
    /// </summary>
    static GameObject PlayerCar(Transform canvas)
    {
        var car = Make("PlayerCar");
        car.tag = "Car"; car.layer = 9;
        car.transform.position = new Vector3(0, 0.5f, -0.75f);
        // Yaw −90 points the car's forward axis along −x, the direction the road blocks are laid.
        car.transform.eulerAngles = new Vector3(0, -90, 0);
        var rb = car.AddComponent<Rigidbody>();
        // Without gravity the body never falls, so its y stays at the 0.5 also given to spawners
        // and enemies as offsetY.
        rb.useGravity = false; rb.mass = 1500;
        Box<BoxCollider>(car, new Vector3(1.2f, 1.2f, 3.6f), new Vector3(0, 0.1f, 0));
        car.AddComponent<Animator>();
        var trigger = Make("CarTrigger", car.transform);
        trigger.tag = "CarTrigger"; trigger.layer = 9;
        // The trigger is 1 wider and 0.8 longer than the body box, so it reaches 0.5 past each
        // side and 0.4 past each end.
        Box<BoxCollider>(trigger, new Vector3(2.2f, 1.2f, 4.4f), Vector3.zero, true);
        var shield = Make<PlayerShieldScript>("Shield", car.transform);
        shield.gameObject.layer = 9;
        var capsule = shield.gameObject.AddComponent<CapsuleCollider>();
        capsule.isTrigger = true; capsule.radius = 0.7f; capsule.height = 2f;

        var d = car.AddComponent<DriveScript>();
        d.loadFromShop = true; d.allowCrashCar = true;
        d.carNotOnLineKmhSpeed = 30; d.pedalToMaxSec = 1; d.pedalToZeroSec = 0.5f; d.slowingSpeed = 1;
        d.recuperationToMaxSec = 2; d.energyLossAtFullSpeed = 2; d.greenAreaAdd = 1;
        d.lineCount = 4; d.lineSize = 1.5f; d.line = 1; d.maxZ = 3.5f; d.offsetFromRay = 0.5f;
        // Sets a checkpoint every 500 m.
        d.notDrivingCautionTime = 2; d.notDrivingCrashTime = 4; d.checkpointMeters = 500; d.scoreMultiplier = 1;
        d.checkpointTimeIn = 0.5f; d.checkpointTime = 2f;
        d.constructionCarPerformance = 0.6f; d.constructionEnergyLoss = 2f;
        d.mySpeedAudioSource = Make<AudioSource>("EngineSound", car.transform);
        d.myBrakingAudioSource = Make<AudioSource>("BrakeSound", car.transform);
        d.otherAudioSource = Make<AudioSource>("OtherSound", car.transform);
        d.energyAddParticle = Make<ParticleSystem>("EnergyAdd", car.transform);
        d.leftLightMesh = Make<MeshRenderer>("LeftLight", car.transform);
        d.rightLightMesh = Make<MeshRenderer>("RightLight", car.transform);
        d.speedTextAboveCar = Make("SpeedAboveCar", car.transform, typeof(TextMesh));
        // The crash car shares the EnemyCar tag and layer 9 with traffic, and gets the same body
        // box as the player.
        var crash = Host.Prefab("CrashCar", typeof(Rigidbody), typeof(Animator));
        crash.tag = "EnemyCar"; crash.layer = 9;
        crash.GetComponent<Rigidbody>().useGravity = false;
        crash.AddComponent<CrashCarScript>().speed = 15;
        // Fetches the CrashCarScript added on the line above, so speed and defRot are set on the
        // same component.
        crash.GetComponent<CrashCarScript>().defRot = new Vector3(0, -90, 0);
        Box<BoxCollider>(crash, new Vector3(1.2f, 1.2f, 3.6f), new Vector3(0, 0.1f, 0));
        d.crashCar = crash;
        d.killerExplosionParticles = Host.Prefab("KillerExplosion", typeof(ParticleSystem));
        // SwipeScript gets the DriveScript directly instead of searching for it.
        car.AddComponent<SwipeScript>().ds = d;

        var path = car.AddComponent<PathDrawerScript>();
        path.drawTime = 1.5f;
        // The two line renderers get no parent, so they stay put in world space instead of moving
        // with the car.
        path.pathDrawerR = Make("PathR", null, typeof(LineRenderer));
        path.pathDrawerL = Make("PathL", null, typeof(LineRenderer));
        path.wheelR = Make("WheelR", car.transform);
        path.wheelL = Make("WheelL", car.transform);

        var model = Make<PlayerCarModelScript>("CarModel0", car.transform);
        model.carBody = Make("Body", model.transform).transform;
        model.mainBodyMeshRenderer = model.carBody.gameObject.AddComponent<MeshRenderer>();
        Make<WheelSpinScript>("Wheel", model.carBody);
        model.smallTurboParticles = Make("SmallTurbo", model.transform);
        Make<ParticleSystem>("SmallTurboFx", model.smallTurboParticles.transform);
        model.bigTurboParticles = Make("BigTurbo", model.transform);
        Make<ParticleSystem>("BigTurboFx", model.bigTurboParticles.transform);
        model.smallShield = Make<ShieldMeshScript>("SmallShield", model.transform);
        model.bigShield = Make<ShieldMeshScript>("BigShield", model.transform);
        model.smallShield.gameObject.AddComponent<MeshRenderer>();
        model.bigShield.gameObject.AddComponent<MeshRenderer>();
        // One hidden model per power-up, with a child that blinks with it.
        foreach (string name in new[] { "energy", "magnet", "shield", "greenLights" })
        {
            // PowerupsScript looks these up with Find on the Car-tagged object and enables child
            // 0. Each name must therefore stay a direct child of the car, with Glow as its first
            // child.
            var pwrModel = Make(name, car.transform, typeof(MeshRenderer), typeof(CarPowerupScript));
            Make("Glow", pwrModel.transform);
            // Hidden until PowerupsScript.PickedUpPowerup activates it.
            pwrModel.SetActive(false);
        }

        // HUD and the end-of-run panel.
        d.metersPassedObject = Make("Meters", canvas, typeof(Text));
        d.coinsTextObject = Make("Coins", canvas, typeof(Text));
        d.energyTextObject = Make("EnergyText", canvas, typeof(Text));
        // Build reads this slider back for EnergyTextScript after PlayerCar returns.
        d.energySliderObject = Make("EnergySlider", canvas, typeof(Slider), typeof(Animator));
        d.energySliderFillObject = Make("EnergyFill", d.energySliderObject.transform, typeof(Image));
        d.carSpeedTextObject = Make("Speed", canvas, typeof(Text));
        d.carSpeedBar = Make("SpeedBar", canvas, typeof(Image));
        d.carRecupBar = Make("RecupBar", canvas, typeof(Image));
        d.carPedalUI = Make("Pedal", canvas, typeof(Image));
        d.checkpointPanel = Make("CheckpointPanel", canvas, typeof(Animator));
        Make<Text>("CheckpointText", d.checkpointPanel.transform);
        d.notDrivingPanel = Make("NotDrivingPanel", canvas, typeof(Animator));
        d.tutorialPanelObject = Make("TutorialPanel", canvas, typeof(Animator));
        d.lostMenu = Make("LostMenu", canvas);
        d.lostScreenMainText = Make<Text>("LostTitle", d.lostMenu.transform);
        d.lostCauseOfDeathText = Make<Text>("Cause", d.lostMenu.transform);
        d.lostScoreObject = Make("Score", d.lostMenu.transform, typeof(Text));
        d.lostHighScoreObject = Make("Best", d.lostMenu.transform, typeof(Text));
        d.lostNewBestObject = Make("NewBest", d.lostMenu.transform);
        d.lostNewBestObject.SetActive(false);
        // The lost menu and its NewBest marker start hidden until the run ends.
        d.lostMenu.SetActive(false);
        d.reviveBtnObject = Make("Revive", canvas, typeof(Button));
        Make<Image>("ReviveFill", d.reviveBtnObject.transform);
        d.noThanksText = Make<Text>("NoThanks", d.reviveBtnObject.transform);
        // Program checks this button's activeSelf to tell whether a revive is on offer.
        d.reviveBtnObject.SetActive(false);
        return car;
    }

    /// <summary>
    /// Builds one traffic car prefab. The flag only changes EnemyCarScript.undestroyableCar;
    /// everything else is the same for sedan and truck.
    /// </summary>
    public static GameObject EnemyPrefab(string name, bool undestroyable)
    {
        // The AudioSource requested here becomes the enemy's engine source a few lines below.
        var car = Host.Prefab(name, typeof(Rigidbody), typeof(Animator), typeof(AudioSource));
        car.tag = "EnemyCar"; car.layer = 9;
        var rb = car.GetComponent<Rigidbody>();
        rb.useGravity = false; rb.mass = 1000;
        Box<BoxCollider>(car, new Vector3(1.2f, 1.4f, 3.8f), new Vector3(0, 0.6f, 0));
        // The Model child starts inactive.
        Make("Model", car.transform).SetActive(false);
        var e = car.AddComponent<EnemyCarScript>();
        e.myEngineAudioSource = car.GetComponent<AudioSource>();
        // Each enemy's speed lies between 40 and 60, and its lane count and size match the
        // player's.
        e.carMaxSpeed = 60; e.carMinSpeed = 40; e.changeLineSpeed = 2; e.avoidCarsDistance = 8;
        e.lineSize = 1.5f; e.lineCount = 4; e.offsetY = 0.5f; e.defRot = new Vector3(0, -90, 0);
        e.minChangeLineTime = 1; e.carDetectionLength = 4; e.undestroyableCar = undestroyable;
        // DisableBehindPlayerScript gets a distance of 40 m behind the player.
        car.AddComponent<DisableBehindPlayerScript>().metersBehindPlayer = 40;
        return car;
    }

    /// <summary>A coin; a gate's coin grows in from small.</summary>
    public static GameObject CoinPrefab(bool fromGate = false)
    {
        var coin = Host.Prefab("Coin");
        coin.tag = "Coin";
        var c = coin.AddComponent<SphereCollider>();
        // The trigger sphere of radius 0.6 is on the root, while the spin and float settings go on
        // the child Model.
        c.isTrigger = true; c.radius = 0.6f;
        var s = Make<CoinScript>("Model", coin.transform);
        s.rotSpeed = 180; s.floatSpeed = 0.5f; s.floatMaxY = 0.2f;
        // A gate coin starts at a tenth of full size and gets a SubcoinScript.
        if (fromGate) { coin.AddComponent<SubcoinScript>(); coin.transform.localScale = Vector3.one * 0.1f; }
        return coin;
    }

    static GameObject GreenLinePrefab()
    {
        var line = Host.Prefab("GreenLine");
        line.tag = "GreenArea";
        // A box 60 long centred at local x −30 spans 0 to −60, so the line starts at its origin
        // and runs one block length along −x.
        Box<BoxCollider>(line, new Vector3(60, 0.1f, 1.4f), new Vector3(-30, 0.05f, 0), true);
        line.AddComponent<GreenLineScript>();
        var enter = Make("Enter", line.transform);
        enter.tag = "GreenTriggerEnter";
        // Thin trigger at the line's start, tagged for entering.
        Box<BoxCollider>(enter, new Vector3(0.5f, 2, 1.4f), new Vector3(0, 1, 0), true);
        var leave = Make("Leave", line.transform);
        leave.tag = "GreenTriggerLeave";
        // The leave trigger sits 2 m before the line's far end at −60.
        leave.transform.localPosition = new Vector3(-58, 0, 0);
        Box<BoxCollider>(leave, new Vector3(0.5f, 2, 1.4f), new Vector3(0, 1, 0), true);
        return line;
    }

    /// <summary>
    /// Places a gate 10 m into the given road block by default, as a 1 × 3 × 6 trigger standing on
    /// the road.
    /// </summary>
    public static BonusGateScript BonusGate(Transform road, GameObject coin, float x = -10)
    {
        var gate = Make("BonusGate", road);
        gate.transform.localPosition = new Vector3(x, 0, 0);
        Box<BoxCollider>(gate, new Vector3(1, 3, 6), new Vector3(0, 1.5f, 0), true);
        var g = gate.AddComponent<BonusGateScript>();
        g.myMeshes = new[] { Make<MeshRenderer>("Frame", gate.transform) };
        // Three colours, presumably for a gate not yet passed, picked or missed.
        g.notPickedColor = Color.white; g.pickedColor = new Color(0, 1, 0); g.missedColor = Color.red;
        g.spawnCoinsOnPicked = true; g.subCoin = coin;
        // ScoreScript refreshes every BrankaInfoScript after each gate hit or miss.
        Make("Number", gate.transform, typeof(TextMesh)).AddComponent<BrankaInfoScript>();
        return g;
    }
}
