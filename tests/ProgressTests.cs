/*
 * Checks run progress in the "default" scene: finishing a level, checkpoints, rank rewards,
 * power-ups, nitro and, in ScoreTests, the score rules. Most tests start a run with StartRun and
 * build any extra scene objects inside Host.Build. They then drive frames with the pedal held
 * through Until or Drive and assert on the singletons' fields, UI texts and PlayerPrefs. The car
 * moves toward negative x, so positions such as -160 or -700 lie further along the road.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 10 and 11: level complete, checkpoints and ranks, power-ups and nitro.</summary>
public class ProgressTests : SceneTest
{
    [Fact]
    public void ReachingTheLevelDistanceCompletesTheLevelWithTheWonMenu()
    {
        DriveScript car = StartRun();
        // A 40 m first level makes completion reachable within the 3000-frame limit of Until.
        LevelFillScript.instance.levels[0].LevelDistance = 40;
        Drive(1);
        // After one second the level bar is partly filled, neither empty nor full.
        Assert.InRange(LevelFillScript.instance.fillImage.fillAmount, 0.1f, 0.9f);
        Until(() => car.gameOver);
        Assert.True(car.gameWon);
        // A won run reuses the game-over screen, with the winning text, the "won" menu option, the
        // won object shown and the lost object hidden.
        Assert.Equal("Level complete!", car.lostScreenMainText.text);
        Assert.Equal("won", PlayerPrefs.GetString("WinMenuShowOption"));
        Assert.True(TapToPlayScript.instance.wonObject.activeInHierarchy);
        Assert.False(TapToPlayScript.instance.lostObject.activeSelf);
        Assert.True(GameManagerScript.instance.gameOver);
    }

    [Fact]
    public void ACheckpointShowsItsBannerFiresCannonsThenFireworksAndAnnouncesARank()
    {
        DriveScript car = StartRun();
        CheckpointScript point = null;
        Host.Build(() =>
        {
            point = DefaultScene.Make<CheckpointScript>("Checkpoint");
            // The checkpoint sits at x -160; its trigger line, tagged "Checkpoint", is what the
            // car crosses.
            point.transform.position = new Vector3(-160, 0, 0);
            point.checkpoint = DefaultScene.Make("Flag", point.transform);
            var trigger = DefaultScene.Make<BoxCollider>("Line", point.transform);
            trigger.tag = "Checkpoint"; trigger.isTrigger = true; trigger.size = new Vector3(1, 4, 8);
            point.cannons = Enumerable.Range(0, 4).Select(i => DefaultScene.Make<ParticleSystem>("Cannon" + i, point.transform).gameObject).ToArray();
            point.fireworks = new[] { DefaultScene.Make<ParticleSystem>("Firework", point.transform).gameObject };
            // The four cannons are expected to fire one after another, so the last one is checked
            // later than the second.
            point.delay = 0.3f;
        });
        Until(() => car.transform.position.x <= -140);
        // At x -140, 20 units before the line, the cannons have started and the camera-follow
        // script is switched off.
        Assert.True(point.cannons[1].GetComponent<ParticleSystem>().isPlaying);
        Assert.False(Camera.main.GetComponent<CameraMoveScript>().enabled);
        Until(() => car.transform.position.x <= -162);
        Animator banner = car.checkpointPanel.GetComponent<Animator>();
        Assert.True(banner.GetBool("checkpoint"));
        // Once the line is crossed, the banner's "checkpoint" bool is set, its text gives the
        // distance and the flag object is hidden.
        Assert.Equal("Checkpoint: 500 m", car.checkpointPanel.GetComponentInChildren<Text>().text);
        Assert.False(point.checkpoint.activeSelf);
        Drive(0.7f);
        Assert.True(point.cannons[3].GetComponent<ParticleSystem>().isPlaying);
        Assert.True(point.fireworks[0].GetComponent<ParticleSystem>().isPlaying);
        // By 0.7 s later the fourth cannon and the fireworks play, and the fireworks are moved
        // under the camera.
        Assert.Equal(Camera.main.transform, point.fireworks[0].transform.parent);
        Drive(2.6f);
        // After about 2.6 s more, the banner switches to announcing the rank reached.
        Assert.Equal("Rank 1 unlocked!", car.checkpointPanel.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void AtTheEndOfARunTheReachedRanksArePaid()
    {
        DriveScript car = StartRun();
        // At x -700 the car has reached the distance of rank 2 but not rank 3, as the next asserts
        // confirm.
        car.transform.position = new Vector3(-700, 0.5f, -0.75f);
        Assert.True(LevelManagerScript.instance.HasScoreForLevel(2));
        Assert.False(LevelManagerScript.instance.HasScoreForLevel(3));
        Assert.False(LevelManagerScript.instance.HasScoreForLevel(9));
        car.reviveVideoAvailable = false;
        car.GameOver();
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        // The expected coin total is written as the sum 50 + 100 + 200 = 350; the 50 default only
        // matters if nothing was saved.
        Assert.Equal(50 + 100 + 200, PlayerPrefs.GetInt("Coins", 50));
        Assert.Equal(3, PlayerPrefs.GetInt("Gems"));
        PlayerPrefs.SetInt("Level", 7);
        // Level 7 lies past the level table, so the current level is expected to be the last
        // entry.
        LoadDefault();
        Assert.Same(LevelFillScript.instance.levels.Last(), LevelFillScript.instance.NowLevel());
    }

    [Fact]
    public void PowerupsUnlockByRankAndLastByShopLevel()
    {
        LoadDefault();
        ShopPowerupScript shop = ShopPowerupScript.instance;
        // At rank 0 only power-up 0 is unlocked; at rank 2 power-ups 0 to 2 are.
        Assert.Equal(new[] { 0 }, shop.GetUnlockedPwrs());
        PlayerPrefs.SetInt("Level", 2);
        Assert.Equal(new[] { 0, 1, 2 }, shop.GetUnlockedPwrs());
        Assert.Equal(6f, shop.GetPwrDuration("shield"));
        PlayerPrefs.SetInt("ShopPwrLevelShield", 1);
        // Shield lasts 6 s at shop level 0 and 9 s at level 1; an unknown name gives 0.
        Assert.Equal(9f, shop.GetPwrDuration("shield"));
        Assert.Equal(0f, shop.GetPwrDuration("unknown"));
        PowerupsScript.instance.PickedUpPowerup("magnet", 1);
        Host.Seconds(0.8f);
        // Picked at 0 s and again at 0.8 s, each for 1 s. At 1.3 s the magnet is still there, but
        // by 1.9 s it is gone, so a repick restarts the timer (ends at 1.8 s) rather than adding
        // time (which would end at 2 s).
        PowerupsScript.instance.PickedUpPowerup("magnet", 1);
        Host.Seconds(0.5f);
        Assert.Equal(new[] { "magnet" }, PowerupsScript.instance.pwrNames);
        Host.Seconds(0.6f);
        Assert.Empty(PowerupsScript.instance.pwrNames);
    }

    [Fact]
    public void APickedUpEnergyPowerupStopsTheDrainUntilItsTimeIsUp()
    {
        DriveScript car = StartRun();
        PowerupScript pickup = null;
        Host.Build(() =>
        {
            pickup = DefaultScene.Make("Pickup", null, typeof(SphereCollider)).AddComponent<PowerupScript>();
            pickup.GetComponent<SphereCollider>().isTrigger = true;
            pickup.transform.position = new Vector3(-20, 1, -0.75f);
            pickup.names = new[] { "energy", "magnet", "shield", "greenLights" };
            // Gives the pickup one prefab per name; at rank 0 only energy is unlocked, so the
            // pickup is expected to show the energy prefab as its child.
            pickup.prefabs = pickup.names.Select(n => Host.Prefab(n)).ToArray();
            pickup.offsets = new Vector3[4];
        });
        Assert.Equal("energy(Clone)", pickup.transform.GetChild(0).name);
        // The car drives through the trigger at x -20, and the pickup hides itself once taken.
        Until(() => !pickup.gameObject.activeSelf);
        Assert.Equal(new[] { "energy" }, PowerupsScript.instance.pwrNames);
        GameObject model = car.transform.Find("energy").gameObject;
        Assert.True(model.activeSelf);
        Drive(0.1f);
        float energy = car.myEnergy;
        Drive(2);
        // While energy is active the energy does not drain, and the slider fill is drawn tiled.
        Assert.Equal(energy, car.myEnergy);
        Assert.Equal(Image.Type.Tiled, car.energySliderFillObject.GetComponent<Image>().type);
        Drive(3.5f);
        Assert.Empty(PowerupsScript.instance.pwrNames);
        Assert.False(model.activeSelf);
        // About 5.6 s after pickup the power-up has expired, its model on the car is hidden and
        // draining resumes.
        Assert.True(car.myEnergy < energy);
    }

    [Fact]
    public void APickedUpPowerupShowsItsModelOnTheCarBlinkingFasterInItsLastSeconds()
    {
        DriveScript car = StartRun();
        GameObject magnet = car.transform.Find("magnet").gameObject;
        MeshRenderer mesh = magnet.GetComponent<MeshRenderer>();
        GameObject glow = magnet.transform.GetChild(0).gameObject;
        // Picks the magnet for 3 s and records, rounded to 0.01 s, each time its mesh is toggled,
        // checking that the glow child follows the mesh. It returns once the model is hidden,
        // about 3 s later.
        System.Collections.Generic.List<float> BlinkRun()
        {
            float start = Time.time;
            PowerupsScript.instance.PickedUpPowerup("magnet", 3);
            Assert.True(magnet.activeSelf && mesh.enabled && glow.activeSelf);
            var toggles = new System.Collections.Generic.List<float>();
            bool last = true;
            Until(() =>
            {
                if (mesh.enabled != last) { toggles.Add(System.MathF.Round(Time.time - start, 2)); Assert.Equal(mesh.enabled, glow.activeSelf); }
                last = mesh.enabled;
                return !magnet.activeSelf;
            });
            Assert.InRange(Time.time - start, 2.9f, 3.1f);
            Assert.Empty(PowerupsScript.instance.pwrNames);
            return toggles;
        }
        var first = BlinkRun();
        // The blink starts no earlier than 1 s, with at least four toggles, each gap no longer
        // than the one before it.
        Assert.True(first.Count >= 4 && first[0] >= 1);
        for (int i = 2; i < first.Count; i++) Assert.True(first[i] - first[i - 1] < first[i - 1] - first[i - 2] + 0.001f);
        // The last gap is under half the first, so the blinking speeds up toward the end.
        Assert.True(first[^1] - first[^2] < (first[1] - first[0]) / 2);
        // Picked again after its time was up, and again while its model blinks off: shown whole, blinking as the first time.
        Assert.Equal(first, BlinkRun());
        PowerupsScript.instance.PickedUpPowerup("magnet", 3);
        Until(() => !mesh.enabled);
        // Repicking while the mesh is off must restart from a fully shown model, giving the same
        // toggle times as the first run.
        Assert.Equal(first, BlinkRun());
    }

    [Fact]
    public void GatesStartNitroWithItsShieldsOnlyOnceInsaneModeIsBought()
    {
        DriveScript car = StartRun();
        ScoreScript.instance.BonusGateHit(Vector3.zero);
        // Before insane mode is bought, a bonus gate does not start nitro.
        Assert.False(car.instantPedal);
        PlayerPrefs.SetInt("Coins", 1000);
        ShopManagerScript.instance.BuyUpgrade("insane mode");
        // The purchase is read when the scene loads, so the scene is reloaded before the next run.
        UnityEngine.SceneManagement.SceneManager.LoadScene("default");
        car = StartRun();
        PlayerCarModelScript model = car.GetComponentInChildren<PlayerCarModelScript>();
        float fov = Camera.main.fieldOfView;
        ScoreScript.instance.BonusGateHit(Vector3.zero);
        Assert.True(car.instantPedal);
        Drive(1);
        Assert.True(model.smallShield.GetComponent<MeshRenderer>().enabled);
        Assert.True(model.smallTurboParticles.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(Camera.main.fieldOfView > fov + 5);
        // One second into nitro the car has a small shield and turbo particles, the field of view
        // is over 5 wider and the bonus bar is partly drained.
        Assert.InRange(BonusFillScript.instance.fillImage.fillAmount, 0.5f, 0.9f);
        ScoreScript.instance.bonusGateCount = 2;
        // A gate hit with a count of 2 switches from the small shield to the big one.
        ScoreScript.instance.BonusGateHit(Vector3.zero);
        Assert.True(model.bigShield.GetComponent<MeshRenderer>().enabled);
        Assert.False(model.smallShield.GetComponent<MeshRenderer>().enabled);
        Drive(3.2f);
        Assert.False(car.instantPedal);
        // About 4.2 s in, nitro has ended and the bonus bar is empty; the big shield goes 0.5 s
        // after that.
        Assert.Equal(0f, BonusFillScript.instance.fillImage.fillAmount);
        Drive(0.5f);
        Assert.False(model.bigShield.GetComponent<MeshRenderer>().enabled);
        Assert.False(float.IsNaN(car.nowSpeed));
    }
}

/// <summary>The score's rules: full speed once per arming, perfect stops and dangerous rides at crossroads.</summary>
public class ScoreTests : SceneTest
{
    [Fact]
    public void FullSpeedScoresOnceUntilTheCarSlowsAgain()
    {
        DriveScript car = StartRun();
        // Traffic spawning is switched off so no car blocks the run to full speed.
        foreach (var spawner in Object.FindObjectsOfType<SpawnEnemiesOnRoadScript>()) spawner.enabled = false;
        Until(() => car.nowSpeed >= car.totalMaxSpeed - 1);
        // The first time full speed is reached scores nothing, since the bonus has not been armed
        // yet.
        Assert.Equal(0, ScoreScript.instance.displayScore);
        car.carNotOnLineKmhSpeed = 0;
        // The off-line speed is set to 0 and the pedal is released until fullSpeedValid arms the
        // bonus; the speed is then restored to 30.
        Until(() => car.fullSpeedValid, false);
        car.carNotOnLineKmhSpeed = 30;
        Until(() => car.nowSpeed >= car.totalMaxSpeed - 1);
        // Reaching full speed once armed scores 50, and holding it for 2 more seconds adds
        // nothing.
        Assert.Equal(50, ScoreScript.instance.displayScore);
        Drive(2);
        Assert.Equal(50, ScoreScript.instance.displayScore);
    }

    [Fact]
    public void StoppingAtACrossroadIsPerfectAndCrossingOnRedIsDangerous()
    {
        DriveScript car = StartRun();
        CrossroadScript cross = null;
        Host.Build(() =>
        {
            cross = DefaultScene.Make<CrossroadScript>("Crossroad");
            cross.transform.position = new Vector3(-30, 0, 0);
            cross.mySafeZone = DefaultScene.Make<CrossroadSafePassZoneScript>("Zone", cross.transform);
            var stop = DefaultScene.Make<BoxCollider>("Stop", cross.transform);
            // The stop trigger, tagged "CrossroadTrigger" on layer 13, spans 6 units around x -30.
            // The exit trigger lies 10 units further on.
            stop.tag = "CrossroadTrigger"; stop.gameObject.layer = 13; stop.isTrigger = true; stop.size = new Vector3(6, 4, 8);
            var exit = DefaultScene.Make<BoxCollider>("Exit", cross.transform);
            exit.tag = "CrossroadTriggerExit"; exit.gameObject.layer = 13; exit.isTrigger = true; exit.size = new Vector3(1, 4, 8);
            exit.transform.localPosition = new Vector3(-10, 0, 0);
        });
        cross.carsCanGo = true;
        Until(() => car.perfectStopValid);
        Assert.False(car.crossroadRedOnStart);
        car.carNotOnLineKmhSpeed = 0;
        // Forcing the speed down to 0.5 inside the zone counts as a perfect stop: 200 points and a
        // 1.5 multiplier.
        car.nowSpeed = 0.5f;
        Host.Frames(3);
        Assert.Equal(200, ScoreScript.instance.displayScore);
        Assert.Equal(1.5f, ScoreScript.instance.myPerfectMultiplier);
        car.carNotOnLineKmhSpeed = 30;
        // Driving on for 3 s adds nothing, as no dangerous ride has happened.
        Host.Seconds(3);
        Assert.Equal(200, ScoreScript.instance.displayScore);

        // The crossroad is moved 20 units ahead of the car and turned green for cross traffic, so
        // the car crosses on red.
        cross.transform.position = new Vector3(car.transform.position.x - 20, 0, 0);
        cross.trafficGreen = true;
        Host.Seconds(4);
        Assert.True(car.crossroadRedOnStart);
        // The dangerous crossing scores 150 × 1.5 = 225, for 200 + 225 = 425.
        Assert.Equal(200 + 150 * 1.5f, ScoreScript.instance.displayScore);
    }
}
