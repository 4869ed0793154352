/*
 * Checks HUD, sound, camera, road-object and game-manager behaviour in the shared scene harness.
 * Each fact loads the default scene or starts a run, builds extra objects inside Host.Build, and
 * advances time with Host.Frame, Frames, Seconds, Drive or Until before asserting on the resulting
 * state. Several facts set PlayerPrefs keys such as Level, TutShownTimes and
 * OverallMetersCheckpoint before the objects that read them start. The last fact calls the game
 * manager's number formatting, lane-to-z mapping and road, ground and nearest-car lookups
 * directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 18 to 21: HUD and sound, camera, road objects, the game manager's helpers.</summary>
public class WorldTests : SceneTest
{
    [Fact]
    public void FpsCounterMusicCrossFadeAndButtonSounds()
    {
        LoadDefault();
        FPSShowScript fps = null;
        // Starting with lastFpsCount at 10, the label is expected to read 50 FPS after twelve
        // frames under the host's frame timing.
        Host.Build(() => { fps = DefaultScene.Make("Fps", null, typeof(Text)).AddComponent<FPSShowScript>(); fps.lastFpsCount = 10; });
        Host.Frames(12);
        Assert.Equal("50 FPS", fps.GetComponent<Text>().text);
        CanvasSoundsScript sound = CanvasSoundsScript.instance;
        Assert.Equal("menu", sound.myMusicSource.clip.name);
        Assert.Equal(0.5f, sound.myMusicSource.volume, 2);
        // Tap-to-play starts a cross-fade. At 0.3 s the menu clip still plays but quieter; by 0.6
        // s the gameplay clip has replaced it; by 1.2 s its volume is back at 0.5.
        UnityAdsScript.instance.tapToPlayButton.onClick.Invoke();
        Host.Seconds(0.3f);
        Assert.Equal("menu", sound.myMusicSource.clip.name);
        Assert.InRange(sound.myMusicSource.volume, 0.05f, 0.3f);
        Host.Seconds(0.3f);
        Assert.Equal("gameplay", sound.myMusicSource.clip.name);
        Host.Seconds(0.6f);
        Assert.Equal(0.5f, sound.myMusicSource.volume, 2);
        sound.ButtonPressed();
        sound.BuyPressed();
        // The recorded one-shots must appear in call order: the menu button sound first, then the
        // car purchase sound.
        Assert.Equal(new[] { SoundsScript.instance.menuButton, SoundsScript.instance.carBuy }, sound.mySource.oneShots);
    }

    [Fact]
    public void TheTutorialHandSlidesUntilTheCarIsFastAndRankGatedObjectsWait()
    {
        DriveScript car = StartRun();
        TapToPlayHandSlideScript hand = null;
        GameObject gated = null;
        Host.Build(() =>
        {
            // The hand slides between minX -100 and maxX 100 at speed 1 and is expected at x 0, to
            // whole units, after half a second. The object gated at level 2 starts inactive.
            hand = DefaultScene.Make("Hand", DefaultScene.Make("HandPanel").transform, typeof(RectTransform)).AddComponent<TapToPlayHandSlideScript>();
            hand.myParent = hand.transform.parent.gameObject;
            hand.minX = -100; hand.maxX = 100; hand.speed = 1;
            gated = DefaultScene.Make("Leaderboard");
            gated.AddComponent<EnableAfterLevelScript>().minLevel = 2;
        });
        Host.Seconds(0.5f);
        Assert.Equal(0f, ((RectTransform)hand.transform).anchoredPosition.x, 0);
        Assert.True(hand.myParent.activeSelf);
        Assert.False(gated.activeSelf);
        // Once Level reaches 2, re-enabling the gated object must keep it active.
        PlayerPrefs.SetInt("Level", 2);
        gated.SetActive(true);
        Assert.True(gated.activeSelf);
        // Four seconds of driving make the car fast enough that the hand's panel is hidden.
        Drive(4);
        Assert.False(hand.myParent.activeSelf);
    }

    [Fact]
    public void TheCameraFollowsShakesWidensForNitroAndFadesToGreyWhenStopped()
    {
        DriveScript car = StartRun();
        Transform cam = Camera.main.transform;
        Drive(3);
        // The car drives toward negative x, so an offset of 6 to 12 metres on the positive-x side
        // puts the camera behind it.
        Assert.InRange(cam.position.x - car.transform.position.x, 6f, 12f);
        float fov = Camera.main.fieldOfView;
        Host.Seconds(0.3f);
        // The field of view is expected to keep narrowing over the next 0.3 s of driving.
        Assert.True(Camera.main.fieldOfView < fov);
        // A shake should move the effects offset within one frame and settle back to zero within
        // 0.4 s.
        CameraEffectsScript.instance.StartShake();
        Host.Frame();
        Assert.NotEqual(Vector3.zero, cam.GetComponent<CameraMoveScript>().effectsOffset);
        Host.Seconds(0.4f);
        Assert.Equal(Vector3.zero, cam.GetComponent<CameraMoveScript>().effectsOffset);
        Material grey = CameraEffectsScript.instance.blackAndWhiteMat;
        Assert.Equal(0f, grey.GetFloat("_EffectAmount"));
        // With the car's speed held at zero for eight seconds, the grey effect should reach
        // 0.2–0.5. Two seconds of driving should bring it back under 0.01.
        car.carNotOnLineKmhSpeed = 0;
        Host.Seconds(8);
        Assert.InRange(grey.GetFloat("_EffectAmount"), 0.2f, 0.5f);
        Drive(2);
        Assert.InRange(grey.GetFloat("_EffectAmount"), 0f, 0.01f);
        // While nitro runs, the effects offset should equal nitroPosAdd exactly, and return to
        // zero 0.1 s after EndNitro.
        CameraEffectsScript.instance.nitroPosAdd = new Vector3(1, 0.5f, 0);
        car.StartNitro(0.5f);
        Drive(0.5f);
        Assert.Equal(new Vector3(1, 0.5f, 0), cam.GetComponent<CameraMoveScript>().effectsOffset);
        car.EndNitro();
        Drive(0.1f);
        Assert.Equal(Vector3.zero, cam.GetComponent<CameraMoveScript>().effectsOffset);
    }

    [Fact]
    public void OilMakesTheCarSkidWithATrailForItsDrawTime()
    {
        DriveScript car = StartRun();
        Host.Build(() =>
        {
            var oil = DefaultScene.Make<BoxCollider>("Oil");
            oil.tag = "Oil"; oil.isTrigger = true; oil.size = new Vector3(1, 1, 1.4f);
            // The oil patch at x -15, z -0.75 lies in the player's path. After entering it, the
            // car should draw a 20–30 point trail at 0.5 s, and both the trail and onOil should be
            // off 1.1 s later.
            oil.transform.position = new Vector3(-15, 0.5f, -0.75f);
        });
        Until(() => car.onOil, false);
        PathDrawerScript path = car.GetComponent<PathDrawerScript>();
        Host.Seconds(0.5f);
        Assert.True(path.drawPath);
        Assert.InRange(path.pathDrawerR.GetComponent<LineRenderer>().positionCount, 20, 30);
        Host.Seconds(1.1f);
        Assert.False(car.onOil);
        Assert.False(path.drawPath);
    }

    [Fact]
    public void ThePostEffectMaskCollectsTheVisibleMeshesOfItsTags()
    {
        DriveScript car = StartRun();
        PostEffectMaskOld mask = null;
        Host.Build(() =>
        {
            // The mask with the Car tag should collect the visible child mesh Glass and skip
            // Hidden, whose renderer is disabled. Destroying Glass must empty the list by the next
            // frame without logging errors.
            mask = Camera.main.gameObject.AddComponent<PostEffectMaskOld>();
            mask.maskTags.Add("Car");
            DefaultScene.Make("Glass", car.transform, typeof(MeshFilter), typeof(MeshRenderer));
            DefaultScene.Make("Hidden", car.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().enabled = false;
        });
        Host.Frame();
        Assert.Equal(new[] { "Glass" }, mask.maskObjects.Select(m => m.name));
        Object.DestroyImmediate(mask.maskObjects[0].gameObject);
        Host.Frame();
        Assert.Empty(mask.maskObjects);
        mask.enabled = false;
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RoadworksTakeALaneOtherThanTheGreenLinesAndLightUpTheCar()
    {
        PlayerPrefs.SetInt("TutShownTimes", 5);
        DriveScript car = StartRun();
        var roads = Object.FindObjectsOfType<BlokInfoScript>();
        GameObject greenLine = Object.FindObjectsOfType<SpawnGreenLineScript>()[0].greenLinePrefab;
        ConstructionAreaScript[] works = new ConstructionAreaScript[6];
        Host.Build(() =>
        {
            // Six blocks spaced 100 metres apart from x -2000. An areaChance of 1 forces every
            // block to get roadworks, and a fixed length of 20 with lengthDivider 10 is expected
            // to give an x scale of 20 ÷ 10 = 2.
            for (int i = 0; i < works.Length; i++)
            {
                var block = DefaultScene.Make("Block" + i);
                block.transform.position = new Vector3(-2000 - 100 * i, 0, 0);
                block.AddComponent<SpawnGreenLineScript>().greenLinePrefab = greenLine;
                works[i] = DefaultScene.Make<ConstructionAreaScript>("Works", block.transform);
                works[i].areaChance = 1; works[i].minLength = works[i].maxLength = 20; works[i].lengthDivider = 10;
            }
        });
        Host.Frame();
        foreach (ConstructionAreaScript w in works)
        {
            // Each block's green line must sit on a lane centre and on a different z from its
            // roadworks.
            GreenLineScript line = w.transform.parent.GetComponentInChildren<GreenLineScript>();
            Assert.Equal(GameManagerScript.instance.GetLineZ(line.myLine), line.transform.position.z);
            Assert.NotEqual(line.transform.position.z, w.transform.position.z);
            Assert.Equal(2f, w.transform.localScale.x);
        }
        Host.Build(() =>
        {
            // A 10-metre ConstructionArea trigger at x -20 should set isInConstruction and light
            // both lamp meshes. Both should switch off after two more seconds of driving.
            var zone = DefaultScene.Make<BoxCollider>("Zone");
            zone.tag = "ConstructionArea"; zone.isTrigger = true; zone.size = new Vector3(10, 2, 8);
            zone.transform.position = new Vector3(-20, 0.5f, 0);
        });
        Until(() => car.isInConstruction);
        Assert.True(car.leftLightMesh.enabled && car.rightLightMesh.enabled);
        Drive(2);
        Assert.False(car.isInConstruction);
        Assert.False(car.leftLightMesh.enabled);
    }

    [Fact]
    public void OilChainsSpawnTheirNextPieceAheadWhenTheCarNears()
    {
        DriveScript car = StartRun();
        GameObject prefab = Host.Prefab("OilPrefab");
        var chain = prefab.AddComponent<OnroadObjectsScript>();
        // The chain prefab references itself so each piece can spawn the next one. After the first
        // piece spawns, the gap is expected to be one of 23 to 63 metres in steps of 10, and the
        // new piece to carry the name Oil.
        chain.prefab = prefab; chain.myName = "Oil"; chain.densityStart = 0.5f; chain.densityFinal = 1f; chain.orderInSpawn = 3;
        OnroadObjectsScript first = Object.Instantiate(prefab, new Vector3(-40, 0, 0), Quaternion.identity).GetComponent<OnroadObjectsScript>();
        first.name = "Oil";
        Until(() => first.spawnedNext, false);
        GameObject[] pieces = Object.FindObjectsOfType<OnroadObjectsScript>().Select(o => o.gameObject).ToArray();
        Assert.Equal(2, pieces.Length);
        float gap = pieces[0].transform.position.x - pieces[1].transform.position.x;
        Assert.Contains(gap, new[] { 23f, 33f, 43f, 53f, 63f });
        Assert.Equal("Oil", pieces[1].name);
        Assert.True(pieces[0].GetComponent<OnroadObjectsScript>().spawnedNext);
        // A cone with no chain settings, placed right at the car, must still be the only cone
        // after ten frames.
        GameObject cone = Host.Prefab("Cone");
        var none = cone.AddComponent<OnroadObjectsScript>();
        none.prefab = cone; none.myName = "Cone";
        Object.Instantiate(cone, car.transform.position, Quaternion.identity);
        Host.Frames(10);
        Assert.Single(Object.FindObjectsOfType<OnroadObjectsScript>(), o => o.myName == "Cone");
    }

    [Fact]
    public void RoadsideObjectsSitOnTheRoadRiseOverTrafficAndSignsReact()
    {
        DriveScript car = StartRun();
        PlaceOnRoadScript placed = null;
        ObjectAvoidTrafficScript bridge = null;
        GameObject sign = null;
        ChangeSignColorScript colour = null;
        StartingSignScript start = null;
        CarMainMenuScript menuCar = null;
        // The checkpoint must be stored before the start sign runs, which should then read "500
        // m".
        PlayerPrefs.SetFloat("OverallMetersCheckpoint", 500);
        Host.Build(() =>
        {
            placed = DefaultScene.Make<PlaceOnRoadScript>("Lamp");
            placed.transform.position = new Vector3(-30, 7, 3); placed.offsetY = 2; placed.defRot = new Vector3(0, 90, 0);
            bridge = DefaultScene.Make<ObjectAvoidTrafficScript>("Barrier");
            bridge.transform.position = new Vector3(-300, 1, 0.75f);
            bridge.avoidanceSpeed = 3; bridge.defHeightAboveRoad = 1;
            var box = bridge.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true; box.size = new Vector3(4, 5, 1.4f);
            sign = DefaultScene.Make("Sign", null, typeof(Animator));
            var opener = DefaultScene.Make<BoxCollider>("Opener", sign.transform);
            opener.isTrigger = true; opener.gameObject.AddComponent<OpenGreenLineSignScript>();
            sign.transform.position = new Vector3(-400, 0, -0.75f);
            colour = DefaultScene.Make("Board", null, typeof(MeshRenderer)).AddComponent<ChangeSignColorScript>();
            colour.fontColor = Color.white; colour.fogColor = Color.black; colour.distance = 100; colour.showingDistance = 20;
            colour.transform.position = new Vector3(-90, 0, 0);
            start = DefaultScene.Make("Start", null, typeof(TextMesh)).AddComponent<StartingSignScript>();
            menuCar = Object.Instantiate(Object.FindObjectsOfType<SpawnEnemiesOnRoadScript>()[0].enemies[0], new Vector3(50, 0.5f, 0), Quaternion.identity).AddComponent<CarMainMenuScript>();
            menuCar.lineCount = 4; menuCar.maxX = 51; menuCar.moveX = 0.5f;
            menuCar.GetComponent<Rigidbody>().isKinematic = true; // moved by its transform alone
        });
        Host.Frame();
        // The lamp dropped from y 7 should rest at offsetY 2 above the road, turned to defRot's
        // 90° yaw. The board's red channel should be 0.5 and the menu car on a lane from 0 to 3.
        Assert.Equal(new Vector3(-30, 2, 3), placed.transform.position);
        Assert.Equal(90f, placed.transform.localEulerAngles.y, 1);
        Assert.Equal("500 m", start.GetComponent<TextMesh>().text);
        Assert.Equal(0.5f, colour.GetComponent<MeshRenderer>().material.color.r, 1);
        Assert.InRange(menuCar.GetComponent<EnemyCarScript>().line, 0, 3);
        Host.Frames(5);
        // After five frames the menu car should be held at maxX 51.
        Assert.Equal(51f, menuCar.transform.position.x, 1);

        // Lane 2 maps to z 0.75, matching the barrier's z, so this car drives under the barrier at
        // x -300.
        EnemyCarScript passing = Spawn.Enemy(-300, 2);
        Host.Frame();
        passing.minSpeed = passing.maxSpeed = 1; // after its Start: still under the barrier a second later
        Host.Seconds(1);
        // With the car held at 1 m/s beneath it, the barrier should be rising and above y 4. After
        // the car leaves, it should sink back to 1–1.2 around its default height of 1.
        Assert.True(bridge.goingUp);
        Assert.True(bridge.transform.position.y > 4);
        passing.transform.position = new Vector3(-600, 0.5f, 0);
        Host.Seconds(2);
        Assert.True(bridge.goingDown);
        Assert.InRange(bridge.transform.position.y, 1f, 1.2f);

        GameObject blocker = null;
        Host.Build(() =>
        {
            blocker = DefaultScene.Make("Blocker");
            blocker.tag = "EnemyCar";
            blocker.AddComponent<Rigidbody>().isKinematic = true;
            DefaultScene.Make<BoxCollider>("Body", blocker.transform).gameObject.layer = 9;
        });
        // A car body on layer 9 inside the opener trigger should set the sign's open flag, and
        // removing it should clear the flag within two frames.
        blocker.transform.position = sign.transform.position;
        Host.Frames(2);
        Assert.True(sign.GetComponent<Animator>().GetBool("open"));
        blocker.transform.position = new Vector3(0, -50, 0);
        Host.Frames(2);
        Assert.False(sign.GetComponent<Animator>().GetBool("open"));
    }

    [Fact]
    public void GameManagerHelpers()
    {
        DriveScript car = StartRun();
        GameManagerScript gm = GameManagerScript.instance;
        // Below 1000 the number stays plain, thousands get a space separator, and larger values
        // are shortened. 15678 becomes 15.6K rather than 15.7K, so the decimal is cut off, not
        // rounded; 1234567 becomes 1.2M.
        Assert.Equal("999", gm.MakeNiceNumber(999));
        Assert.Equal("9 876", gm.MakeNiceNumber(9876));
        Assert.Equal("15.6K", gm.MakeNiceNumber(15678));
        Assert.Equal("1.2M", gm.MakeNiceNumber(1234567));
        // Lanes 0 to 3 map to z -2.25, -0.75, 0.75 and 2.25, 1.5 metres apart. Out-of-range lanes
        // clamp: -3 gives -2.25 and 9 gives 2.25.
        Assert.Equal(-2.25f, gm.GetLineZ(-3));
        Assert.Equal(0.75f, gm.GetLineZ(2));
        Assert.Equal(2.25f, gm.GetLineZ(9));
        Assert.Equal("Road1", gm.GetClosestRoad(new Vector3(-70, 0, 0)).name);
        Assert.Equal("Road2", gm.GetRoadAtPosition(new Vector3(-121, 5, 2)).name);
        // A point far off every road yields null from the road lookup and "unknown" as its ground
        // type.
        Assert.Null(gm.GetRoadAtPosition(new Vector3(-5000, 0, 0)));
        Assert.Equal("Road", gm.GetGroundType(car.transform.position));
        Assert.Equal("unknown", gm.GetGroundType(new Vector3(-5000, 0, 0)));
        GreenLineScript line = Object.FindObjectsOfType<GreenLineScript>()[0];
        Assert.Equal("GreenArea", gm.GetGroundType(line.transform.position + new Vector3(-10, 0, 0)));
        Spawn.ClearTraffic();
        // With no traffic, the closest enemy is null and its distance is float.MaxValue.
        Assert.Null(gm.GetClosestEnemy(Vector3.zero));
        Assert.Equal(float.MaxValue, gm.GetClosestEnemyDistance(Vector3.zero));
        EnemyCarScript near = Spawn.Enemy(-50, 0), far = Spawn.Enemy(-90, 3);
        Assert.Same(near.gameObject, gm.GetClosestEnemy(new Vector3(-60, 0, 0)));
        Assert.Same(far.gameObject, gm.GetClosestCar(new Vector3(-85, 0, 0)));
        // The nearer car sits at x -50 on lane 0, so a query at x -60 on lane 0's z at car height
        // gives a distance of exactly 10.
        Assert.Equal(10f, gm.GetClosestEnemyDistance(new Vector3(-60, 0.5f, gm.GetLineZ(0))), 2);
        Assert.Null(gm.GetClosestCrossroadCar(Vector3.zero));
        Assert.Equal(24, gm.GetAndroidAPI());
    }
}
