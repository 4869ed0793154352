/*
 * Checks driving: the run start and pedal, the floor speed, and lane changes by mouse, touch and
 * arrow keys. It also covers leaving the road, energy charging, draining and running out,
 * recuperation bought in the shop, and green line charging inside and outside its speed band. The
 * tests compare Drive, after which speed passes 35 km/h, with plain Host.Seconds, after which
 * pedalUp is false and speed stays at 30 km/h.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Jobs 1 to 4: driving, lanes, energy and green line charging.</summary>
public class DriveTests : SceneTest
{
    [Fact]
    public void TapToPlayThenPedalDrivesTheCarForward()
    {
        DriveScript car = StartRun();
        Assert.True(car.startedDriving);
        Drive(3);
        // nowSpeed times 3.6 turns metres per second into km/h. After 3 s of Drive the speed must
        // pass 35 and the car must be more than 20 units along negative x.
        Assert.True(car.nowSpeed * 3.6f > 35f);
        Assert.True(-car.transform.position.x > 20f);
        // The distance label shows the whole units travelled, cut down by the int cast and
        // followed by m. No error may have been logged during the run.
        Assert.Equal((int)-car.transform.position.x + " m", car.metersPassedObject.GetComponent<Text>().text);
        Assert.NotEqual(0f, car.GetComponentInChildren<WheelSpinScript>().transform.localEulerAngles.x);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithoutThePedalTheCarKeepsItsFloorSpeed()
    {
        DriveScript car = StartRun();
        Host.Seconds(2);
        Assert.False(car.pedalUp);
        // The last argument is a count of decimal places, so 30 km/h is checked to one place.
        Assert.Equal(30f, car.nowSpeed * 3.6f, 1);
    }

    [Fact]
    public void MouseAndTouchDragsMoveTheCarAcrossLanes()
    {
        DriveScript car = StartRun();
        Input.SetMouse(true, new Vector3(500, 100, 0));
        Host.Frame();
        // A drag of a quarter screen width (270 of 1080 pixels) to the right moves the target from
        // lane 1 to lane 2. A touch dragged a whole width left would be four lanes, yet the target
        // stops at 0. After 2 s the car's z must match lane 0.
        Input.SetMouse(true, new Vector3(500 + Screen.width / 4f, 100, 0));
        Host.Frame();
        Input.SetMouse(false, Input.mousePosition);
        Assert.Equal(2f, car.touchLine, 2);
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(600, 100) } };
        Host.Frame();
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(600 - Screen.width, 100) } };
        Host.Frame();
        Input.touches = new Touch[0];
        Assert.Equal(0f, car.touchLine);
        Host.Seconds(2);
        Assert.Equal(GameManagerScript.instance.GetLineZ(0), car.transform.position.z, 1);
    }

    [Fact]
    public void ArrowKeysChangeLaneOnlyInsideTheRoad()
    {
        DriveScript car = StartRun();
        Input.Press(KeyCode.LeftArrow);
        Host.Frame();
        // Left from the start lane gives 0 and sets turnLeft, and a second Left stays at 0. After
        // 1 s the car sits on lane 0 and turnLeft is cleared, and Right then sets touchLine to 1.
        Assert.Equal(0, car.line);
        Assert.True(car.GetComponent<Animator>().GetBool("turnLeft"));
        Input.Press(KeyCode.LeftArrow);
        Host.Frame();
        Assert.Equal(0, car.line);
        Host.Seconds(1);
        Assert.Equal(GameManagerScript.instance.GetLineZ(0), car.transform.position.z, 1);
        Assert.False(car.GetComponent<Animator>().GetBool("turnLeft"));
        Input.Press(KeyCode.RightArrow);
        Host.Frame();
        Assert.Equal(1f, car.touchLine);
    }

    [Fact]
    public void LeavingTheRoadEndsTheRun()
    {
        DriveScript car = StartRun();
        // Shrinking maxZ to 1 and asking for lane 3 puts the car off the road. Within 1 s the
        // revive offer pauses time, and dismissing it ends the run with the road message.
        car.maxZ = 1f;
        car.touchLine = 3;
        Host.Seconds(1);
        Assert.True(car.reviveBtnObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        car.ReviveVideoDismiss();
        Assert.True(car.gameOver);
        Assert.Equal("Stay on the road.", car.lostCauseOfDeathText.text);
        Assert.True(car.lostMenu.activeSelf);
    }

    [Fact]
    public void EnergyChargesOnLoadDrainsWarnsAndRunsOut()
    {
        // The scene is loaded without starting a run so charging on load can be timed: half full
        // after 0.5 s and full after 1.5 s.
        DefaultScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("default");
        Host.Seconds(0.5f);
        DriveScript car = DriveScript.instance;
        Assert.Equal(0.5f, car.myEnergy / car.maxEnergy, 1);
        Host.Seconds(1f);
        Assert.Equal(car.maxEnergy, car.myEnergy);
        UnityAdsScript.instance.tapToPlayButton.onClick.Invoke();
        // With ads uninitialised, 3 s of driving must drain energy below 90%. The label must show
        // the slider value as a truncated percentage.
        Advertisement.isInitialized = false;
        Drive(3);
        Assert.True(car.myEnergy < car.maxEnergy * 0.9f);
        Text energyText = car.energyTextObject.GetComponent<Text>();
        Assert.Equal((int)(100 * car.energySliderObject.GetComponent<Slider>().value) + "%", energyText.text);
        // At 15% energy, up to 40 steps of 0.02 s (0.8 s) must catch the label hidden at least
        // once and turned red. Three seconds more run out the energy and end the run with no
        // revive offer.
        car.myEnergy = car.maxEnergy * 0.15f;
        bool blinked = false;
        for (int i = 0; i < 40 && !car.gameOver; i++) { Drive(0.02f); blinked |= !energyText.enabled; }
        Assert.True(blinked);
        Assert.True(energyText.color.r > 0.9f && energyText.color.g < 0.3f);
        Drive(3);
        Assert.True(car.gameOver);
        Assert.False(car.reviveBtnObject.activeSelf);
        Assert.Equal("Out of energy.", car.lostCauseOfDeathText.text);
    }

    [Fact]
    public void RecuperationBoughtInTheShopRefillsEnergyWhenThePedalIsReleased()
    {
        PlayerPrefs.SetInt("Coins", 1000);
        LoadDefault();
        // With 1000 coins the upgrade can be bought, and it stores 10. After reloading, the new
        // run allows recuperation. After 4 s of Drive, 2 s without it must recover energy, show
        // over half recuperation and play the charge particle.
        ShopManagerScript.instance.BuyUpgrade("recuperation");
        Assert.Equal(10f, PlayerPrefs.GetFloat("CarStatsRecuperation"));
        UnityEngine.SceneManagement.SceneManager.LoadScene("default");
        DriveScript car = StartRun();
        Assert.True(car.allowRecuperation);
        Drive(4);
        float drained = car.myEnergy;
        Host.Seconds(2);
        Assert.True(car.recuperationPercent > 0.5f);
        Assert.True(car.myEnergy > drained);
        Assert.True(car.energyAddParticle.isPlaying);
    }

    [Fact]
    public void GreenLineChargesInsideItsSpeedBandAndScoresAPerfectCharge()
    {
        DriveScript car = StartRun();
        GreenLineScript line = Object.FindObjectsOfType<GreenLineScript>().Single();
        Assert.Equal(20f, line.min);
        Assert.Equal(1f, line.chargePower);
        car.touchLine = line.myLine;
        // Both energy values are set to 1000 and the car is put in the line's lane. From 2 units
        // past the line's start, 1 s of driving must add energy and mark the charge perfect. At 62
        // units past the start the score must be 200, with a 1.5 perfect multiplier.
        car.maxEnergy = car.myEnergy = 1000;
        Until(() => car.transform.position.x <= line.transform.position.x - 2);
        float before = car.myEnergy;
        Drive(1);
        Assert.True(car.myEnergy > before);
        Assert.True(car.validPerfectCharge);
        Until(() => car.transform.position.x <= line.transform.position.x - 62);
        Assert.Equal(200, ScoreScript.instance.displayScore);
        Assert.Equal(1.5f, ScoreScript.instance.myPerfectMultiplier);
    }

    [Fact]
    public void GreenLineOutsideItsSpeedBandNeitherChargesNorCountsAsPerfect()
    {
        DriveScript car = StartRun();
        GreenLineScript line = Object.FindObjectsOfType<GreenLineScript>().Single();
        // A minimum of 200 puts the band above the car's speed. The same second of driving then
        // drains energy instead, and the charge is not perfect.
        line.min = 200;
        car.touchLine = line.myLine;
        Until(() => car.transform.position.x <= line.transform.position.x - 2);
        float before = car.myEnergy;
        Drive(1);
        Assert.True(car.myEnergy < before);
        Assert.False(car.validPerfectCharge);
    }
}
