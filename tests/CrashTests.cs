/*
 * Checks how runs end: a shielded car smashing traffic, hitting an already wrecked car, steering
 * into the scene's traffic, and crashing into an unsmashable car with and without the revive ad.
 * It also covers the saved best score and the crash car that comes from behind when the car stands
 * still. Each test starts a run and places enemies with Spawn.Enemy at an x ahead of the car and a
 * lane. It advances time with Until, Drive or Host.Seconds, then reads flags on the car,
 * Time.timeScale, PlayerPrefs and the Social and Advertisement stubs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 8 and 9: crashes, the revive offer, the high score, and standing still.</summary>
public class CrashTests : SceneTest
{
    [Fact]
    public void ACarWithTheShieldSmashesACarInTheLane()
    {
        // Unlocking and selecting car 1 gives the run the shield this test expects. The enemy is
        // placed in lane 1 at x = -25.
        PlayerPrefs.SetInt("ShopCarUnlocked1", 1);
        PlayerPrefs.SetInt("ShopCarSelected", 1);
        DriveScript car = StartRun();
        EnemyCarScript enemy = Spawn.Enemy(-25, 1);
        Until(() => enemy.beingDestroyed);
        // Half a second after the smash the run goes on and the enemy is knocked loose as a
        // non-kinematic body. One kill is logged on both the shield and the car, and the score has
        // risen by at least 100.
        Drive(0.5f);
        Assert.False(car.gameOver);
        Assert.False(enemy.GetComponent<Rigidbody>().isKinematic);
        Assert.Single(PlayerShieldScript.instance.killedCars);
        Assert.Single(car.killedCars);
        Assert.True(ScoreScript.instance.displayScore >= 100);
        Assert.Equal(-1f, BonusFillScript.instance.bonusValue);
        // Ending the run saves the smash count and sends one report, read back from the Social
        // stub's list.
        car.reviveVideoAvailable = false;
        car.GameOver();
        Assert.Equal(1, PlayerPrefs.GetInt("SmashedCars"));
        Assert.Equal((1L, "smashedCars"), Social.reported.Single());
    }

    [Fact]
    public void HittingACarThatTrafficWreckedIsNoCrash()
    {
        DriveScript car = StartRun();
        // The wreck is put 3.4 units ahead and starts destroying itself before the car reaches it.
        // The wait ends on either a kill or a revive offer, and only the kill path passes.
        EnemyCarScript wreck = Spawn.Enemy(car.transform.position.x - 3.4f, 1);
        Host.Frame();
        wreck.StartDestroyingCar();
        Until(() => car.killedCars.Count > 0 || car.reviveBtnObject.activeSelf);
        Assert.False(car.reviveBtnObject.activeSelf || car.gameOver);
        Assert.True(wreck.collidedWithPlayer);
    }

    [Fact]
    public void ARunSteeredIntoTheScenesTrafficEndsInACrashBeforeTheEnergyRunsOut()
    {
        DriveScript car = StartRun();
        // Each frame picks the nearest enemy ahead (x below the car's, the largest such x) and
        // presses one arrow toward its lane. First throws if no enemy is ahead. The crash must
        // come before 300 units of travel.
        Until(() =>
        {
            EnemyCarScript next = Object.FindObjectsOfType<EnemyCarScript>().Where(e => e.transform.position.x < car.transform.position.x)
                .OrderByDescending(e => e.transform.position.x).First();
            if (next.line != car.line) Input.Press(next.line < car.line ? KeyCode.LeftArrow : KeyCode.RightArrow);
            return car.reviveBtnObject.activeSelf || car.gameOver;
        });
        Assert.Equal("You had a crash.", car.causeOfDeath);
        Assert.True(-car.transform.position.x < 300);
    }

    [Fact]
    public void AnUndestroyableCarCrashesTheRunAndTheReviveOfferRevives()
    {
        DriveScript car = StartRun();
        // The third argument makes the truck one the car cannot smash. Hitting it pauses time at
        // scale 0 and shows the revive offer without ending the run.
        EnemyCarScript truck = Spawn.Enemy(-25, 1, true);
        Until(() => car.reviveBtnObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(car.gameOver);
        Assert.Equal("You had a crash.", car.causeOfDeath);
        // A finished revive ad restores time by the next frame, removes the truck and spends the
        // single revive. A second truck 25 units ahead then ends the run with no offer and one
        // killer explosion, and the lost panel shows 1.5 s later.
        SingletonScript.instance.ShowReviveAd();
        Host.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(truck);
        Assert.False(car.reviveVideoAvailable);
        Assert.False(car.reviveBtnObject.activeSelf);
        Spawn.Enemy(car.transform.position.x - 25, 1, true);
        Until(() => car.gameOver);
        Assert.False(car.reviveBtnObject.activeSelf);
        Assert.Equal("You had a crash.", car.lostCauseOfDeathText.text);
        Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "KillerExplosion(Clone)");
        Host.Seconds(1.5f);
        Assert.True(TapToPlayScript.instance.lostObject.activeInHierarchy);
    }

    [Fact]
    public void AFailedReviveAdEndsTheRun()
    {
        DriveScript car = StartRun();
        Spawn.Enemy(-25, 1, true);
        Until(() => car.reviveBtnObject.activeSelf);
        // A skipped ad ends the run at once, with no frame in between. nextResult is put back to
        // Finished right after, as it is a static setting.
        Advertisement.nextResult = ShowResult.Skipped;
        SingletonScript.instance.ShowReviveAd();
        Advertisement.nextResult = ShowResult.Finished;
        Assert.True(car.gameOver);
        Assert.True(car.lostMenu.activeSelf);
    }

    [Fact]
    public void TheBestScoreIsKeptAndANewBestIsShown()
    {
        // A stored best of 1000 beats the first run's score, so Best keeps 1000 and the new-best
        // badge stays hidden. After reloading, 1500 added by hand becomes both the score and the
        // new best.
        PlayerPrefs.SetInt("HighScore", 1000);
        DriveScript car = StartRun();
        car.reviveVideoAvailable = false;
        car.GameOver();
        Assert.Equal("Best: 1000", car.lostHighScoreObject.GetComponent<Text>().text);
        Assert.False(car.lostNewBestObject.activeSelf);
        UnityEngine.SceneManagement.SceneManager.LoadScene("default");
        car = StartRun();
        ScoreScript.instance.AddScore("test", 1500);
        car.reviveVideoAvailable = false;
        car.GameOver();
        Assert.Equal("Score: 1500", car.lostScoreObject.GetComponent<Text>().text);
        Assert.Equal("Best: 1500", car.lostHighScoreObject.GetComponent<Text>().text);
        Assert.True(car.lostNewBestObject.activeSelf);
    }

    [Fact]
    public void StandingStillWarnsThenACarCrashesFromBehind()
    {
        DriveScript car = StartRun();
        // Setting carNotOnLineKmhSpeed to 0 lets the car slow to a stop. The warning must be off
        // at 1.5 s and on by 2.1 s, and the crash car must appear by 4.1 s behind the car, at
        // larger x.
        car.carNotOnLineKmhSpeed = 0;
        Animator panel = car.notDrivingPanel.GetComponent<Animator>();
        Until(() => car.nowSpeed <= 0.2f, false);
        Host.Seconds(1.5f);
        Assert.False(panel.GetBool("notDriving"));
        Host.Seconds(0.6f);
        Assert.True(panel.GetBool("notDriving"));
        Assert.Empty(Object.FindObjectsOfType<CrashCarScript>());
        Host.Seconds(2f);
        CrashCarScript crash = Object.FindObjectsOfType<CrashCarScript>()[0];
        Assert.True(crash.transform.position.x > car.transform.position.x);
        // With ads marked uninitialised, the test expects the run to be over within 2 s with the
        // crash cause shown.
        Advertisement.isInitialized = false;
        Host.Seconds(2f);
        Assert.True(car.gameOver);
        Assert.Equal("You had a crash.", car.lostCauseOfDeathText.text);
    }

    [Fact]
    public void ARunningShieldPowerupKeepsTheCrashCarAway()
    {
        DriveScript car = StartRun();
        car.carNotOnLineKmhSpeed = 0;
        // A shield powerup given 20 holds off the crash car for 12 s of standing still, even
        // though the warning is up.
        PowerupsScript.instance.PickedUpPowerup("shield", 20);
        Host.Seconds(12f);
        Assert.True(car.notDrivingPanel.GetComponent<Animator>().GetBool("notDriving"));
        Assert.Empty(Object.FindObjectsOfType<CrashCarScript>());
        Assert.False(car.gameOver);
    }
}
