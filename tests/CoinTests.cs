/*
 * Checks coin pickups, the coin generator, coin bobbing, the end-of-run coin count with its
 * double-coins ad, and bonus gate hits and misses. Each test either starts a run with StartRun or
 * loads the scene with LoadDefault. It then advances the game with Host frames, seconds or Until,
 * and reads the singleton instances, PlayerPrefs and scene objects the scripts left behind. Extra
 * generators and gates are made inside Host.Build callbacks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5 and 6: coins and bonus gates.</summary>
public class CoinTests : SceneTest
{
    /// <summary>
    /// The car drives toward negative x, so DriveTo(car, -45) waits until it is 45 units along. The
    /// wait also ends when the run ends, so a crash stops it early.
    /// </summary>
    static void DriveTo(DriveScript car, float x) => Until(() => car.transform.position.x <= x || car.gameOver);

    [Fact]
    public void CoinsFromTheSpawnerArePickedAndCounted()
    {
        DriveScript car = StartRun();
        // The scene starts with three coins. The test expects the car to take all three by x =
        // -45, each adding one to a stored total of 50 (giving 53). It also expects one one-shot
        // sound per coin and no tagged coin left.
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Coin").Length);
        DriveTo(car, -45);
        Assert.Equal(3, CoinsPickedDuringGameplayScript.instance.pickedYet);
        Assert.Equal(53, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("3", car.coinsTextObject.GetComponent<Text>().text);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Coin"));
        Assert.Equal(3, CanvasSoundsScript.instance.mySource.oneShots.Count);
    }

    [Fact]
    public void GeneratedCoinsLandOnALaneFarAhead()
    {
        LoadDefault();
        GenerateCoinsScript gen = null;
        Host.Build(() => { gen = DefaultScene.Make<GenerateCoinsScript>("Generator"); gen.coinPrefab = DefaultScene.CoinPrefab(); });
        // The generator sits at x = -33. With its default chance it makes no coins in 500 frames;
        // at a chance of 50 per second it must make between 2 and 10.
        gen.transform.position = new Vector3(-33, 0, 0);
        int before = GameObject.FindGameObjectsWithTag("Coin").Length;
        Host.Frames(500);
        Assert.Equal(before, GameObject.FindGameObjectsWithTag("Coin").Length);
        gen.chancePerSecond = 50;
        Host.Frames(500);
        // Skip(before) takes only the new coins if the tag search lists older objects first. Each
        // new coin must sit at x = -230 and on one of four lanes 1.5 apart: z = ±0.75 or ±2.25.
        GameObject[] made = GameObject.FindGameObjectsWithTag("Coin").Skip(before).ToArray();
        Assert.InRange(made.Length, 2, 10);
        Assert.All(made, c => Assert.Equal(-230f, c.transform.position.x));
        Assert.All(made, c => Assert.Contains(c.transform.position.z, new[] { -2.25f, -0.75f, 0.75f, 2.25f }));
    }

    [Fact]
    public void CoinBobsBetweenItsLimitsAndSpins()
    {
        LoadDefault();
        CoinScript coin = Object.FindObjectsOfType<CoinScript>().First();
        float top = float.MinValue, bottom = float.MaxValue;
        // Two hundred frames track the highest and lowest local height. The peak must fall in 0.1
        // to 0.2 and the trough in -0.2 to -0.1, and a nonzero yaw shows the coin has spun.
        for (int i = 0; i < 200; i++)
        {
            Host.Frame();
            float y = coin.transform.localPosition.y;
            top = System.Math.Max(top, y); bottom = System.Math.Min(bottom, y);
        }
        Assert.InRange(top, 0.1f, 0.2f);
        Assert.InRange(bottom, -0.2f, -0.1f);
        Assert.NotEqual(0f, coin.transform.localEulerAngles.y);
    }

    [Fact]
    public void EndOfRunCountsTheRunCoinsOverAndDoublesThemAfterAnAd()
    {
        DriveScript car = StartRun();
        DriveTo(car, -45);
        // GameOver is called directly with the revive offer off, so the end screen appears at
        // once. The run's 3 coins wait in collectedCoinsText while the picked counter still reads
        // 0.
        car.causeOfDeath = "test";
        car.reviveVideoAvailable = false;
        car.GameOver();
        var picked = CoinsPickedDuringGameplayScript.instance;
        Assert.Equal("COINS PICKED: 0", picked.myText.text);
        Assert.Equal("3", picked.collectedCoinsText.text);
        Assert.Equal("gainedCoinsAnim", picked.GetComponent<Animator>().playing);
        picked.gameObject.SetActive(true);
        picked.StartCollectingCoins();
        // After 0.6 s of collecting, all three have moved from the run counter to the picked
        // counter.
        Host.Seconds(0.6f);
        Assert.Equal("COINS PICKED: 3", picked.myText.text);
        Assert.Equal("0", picked.collectedCoinsText.text);
        int coins = PlayerPrefs.GetInt("Coins");
        // The double-coins ad hides its button and makes one pop holding the 3 run coins. By 1.2 s
        // later the pop is destroyed, and a destroyed object tests false. The stored total must
        // have grown by exactly 3.
        SingletonScript.instance.DoubleCoinsAd();
        Assert.False(picked.doubleAdButton.activeSelf);
        GateCoinPopScript pop = Object.FindObjectsOfType<GateCoinPopScript>().Single();
        Assert.Equal(3f, pop.myCoins);
        Host.Seconds(1.2f);
        Assert.False(pop);
        Assert.Equal(coins + 3, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void HittingAGateScoresNumbersTheNextGatesAndSpawnsCoins()
    {
        DriveScript car = StartRun();
        BonusGateScript first = Object.FindObjectsOfType<BonusGateScript>().Single();
        BonusGateScript next = null;
        // A second gate is built at x = -40 under the same parent, and one frame later it shows 1.
        // After the car passes the first gate the streak is nonzero, five subcoins exist, the
        // score is 100 and the second gate shows 2.
        Host.Build(() => next = DefaultScene.BonusGate(first.transform.parent, DefaultScene.CoinPrefab(true), -40));
        Host.Frame();
        TextMesh number = next.GetComponentInChildren<TextMesh>();
        Assert.Equal("1", number.text);
        Until(() => ScoreScript.instance.bonusGateCount != 0);
        Assert.Equal(5, Object.FindObjectsOfType<SubcoinScript>().Length);
        Assert.Equal(100, ScoreScript.instance.displayScore);
        Assert.Equal("2", number.text);
        // Half a second is left for the first gate to take its picked colour.
        Host.Seconds(0.5f);
        Assert.Equal(first.pickedColor, first.myMeshes[0].material.color);
    }

    [Fact]
    public void MissingAGateLosesTheStreakAndTurnsItRed()
    {
        DriveScript car = StartRun();
        BonusGateScript gate = Object.FindObjectsOfType<BonusGateScript>().Single();
        // The gate starts with a streak of 2 and cannot be picked. Driving one unit past it must
        // reset the streak to 0, turn the gate to its missed colour within half a second and spawn
        // no subcoins.
        ScoreScript.instance.bonusGateCount = 2;
        gate.pickable = false;
        DriveTo(car, gate.transform.position.x - 1);
        Assert.Equal(0, ScoreScript.instance.bonusGateCount);
        Host.Seconds(0.5f);
        Assert.Equal(gate.missedColor, gate.myMeshes[0].material.color);
        Assert.Empty(Object.FindObjectsOfType<SubcoinScript>());
    }
}
