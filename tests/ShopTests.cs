/*
 * Checks the car shop against a panel that OpenShop builds in the "default" scene: a card for car
 * 1, a battery name row, battery and recuperation value rows and a coin display. Tests call
 * ShopManagerScript or ShopTutorialScript, or feed touches through Swipe. They then assert on the
 * texts, button states and PlayerPrefs those scripts write. The built objects are kept in static
 * fields so tests can read them after OpenShop. SceneTest resets the host around each test, and
 * each test reads only the fields that it or OpenShop has just assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12 and 13: the car shop and its tutorial.</summary>
public class ShopTests : SceneTest
{
    /// <summary>
    /// Set during OpenShop, or reassigned by the tutorial test, and read by the asserts.
    /// </summary>
    static ShopCarScript card;
    static ShopItemName batteryName;
    static ShopItemValueScript batteryValue, recupValue;
    static ShowCoinsScript coinsShown;

    /// <summary>The shop's panel: a card of the second car, the battery and recuperation rows, the coin display.</summary>
    static void OpenShop()
    {
        LoadDefault();
        Host.Build(() =>
        {
            // A card for car 1, which starts locked. Its unlocked sprite is kept so the test can
            // check it is swapped in after purchase.
            card = DefaultScene.Make("Card1", null, typeof(RectTransform), typeof(Image)).AddComponent<ShopCarScript>();
            card.myId = 1;
            card.lockedText = DefaultScene.Make("Locked", card.transform);
            card.vykricnikImg = DefaultScene.Make("Affordable", card.transform);
            card.myUnlockedSprite = new Sprite();
            batteryName = DefaultScene.Make("BatteryName", null, typeof(Text)).AddComponent<ShopItemName>();
            batteryName.myName = "battery";
            batteryName.progressBar = DefaultScene.Make("Bar");
            batteryValue = Row("battery", "kWh");
            recupValue = Row("recuperation", "kW");
            coinsShown = DefaultScene.Make<ShowCoinsScript>("CoinsShown");
            coinsShown.softText = DefaultScene.Make<Text>("Soft", coinsShown.transform);
            coinsShown.premiumText = DefaultScene.Make<Text>("Premium", coinsShown.transform);
        });
        // Opening the shop after the build fills the new rows, card and display from the saved
        // stats and coins.
        ShopManagerScript.instance.OpenShop(true);
    }

    /// <summary>
    /// Builds a value row with a buy button, a next-level text, a cost text and a coin image, as
    /// the shop needs to show a level, its price and buy state.
    /// </summary>
    static ShopItemValueScript Row(string name, string units)
    {
        var row = DefaultScene.Make(name, null, typeof(Text)).AddComponent<ShopItemValueScript>();
        row.myName = name; row.myUnits = units;
        row.myButton = DefaultScene.Make<Button>("Buy", row.transform);
        row.nextLevelText = DefaultScene.Make<Text>("Next", row.transform);
        row.buttonCostText = DefaultScene.Make<Text>("Cost", row.transform);
        row.coinImage = DefaultScene.Make("Coin", row.transform);
        return row;
    }

    [Fact]
    public void UpgradesShowTheirLevelValueAndPriceAndAreBoughtWithCoins()
    {
        PlayerPrefs.SetInt("Coins", 350);
        OpenShop();
        // The battery starts at level 1 of 3, showing 30 kWh now, 40 kWh next and a price of 100.
        Assert.Equal("battery (1/3)", batteryName.GetComponent<Text>().text);
        Assert.Equal("30 kWh", batteryValue.GetComponent<Text>().text);
        Assert.Equal("40 kWh", batteryValue.nextLevelText.text);
        Assert.Equal("100", batteryValue.buttonCostText.text);
        Assert.Equal("NOT ACTIVE", recupValue.GetComponent<Text>().text);
        // The starting car has no recuperation, so it shows as not active.
        Assert.Equal(2, ShopManagerScript.instance.GetMaxLevel(-1, "recuperation"));
        Assert.True(batteryValue.myButton.interactable);
        ShopManagerScript.instance.BuyUpgrade("battery");
        ShopManagerScript.instance.BuyUpgrade("battery");
        // Two battery buys spend 300 of the 350 coins, leaving 50.
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("battery (3/3)", batteryName.GetComponent<Text>().text);
        Assert.Equal(1f, batteryName.progressBar.transform.localScale.x);
        Assert.Equal("MAX\nLEVEL", batteryValue.nextLevelText.text);
        Assert.False(batteryValue.myButton.interactable);
        // At 3/3 the bar is full, the next-level text reads MAX LEVEL, the button is disabled and
        // the saved battery stat is 50.
        Assert.Equal(50f, PlayerPrefs.GetFloat("CarStatsBattery"));
        ShopManagerScript.instance.BuyUpgrade("recuperation");
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        // With only 50 coins, buying recuperation spends nothing and the stat stays -1.
        Assert.Equal(-1f, PlayerPrefs.GetFloat("CarStatsRecuperation"));
    }

    [Fact]
    public void ALockedCarShowsWhenItIsAffordableAndIsBoughtAndSelected()
    {
        PlayerPrefs.SetInt("Coins", 450);
        OpenShop();
        // At 450 coins car 1 is locked and not yet marked affordable.
        Assert.True(card.lockedText.activeSelf);
        Assert.False(card.vykricnikImg.activeSelf);
        // Browsing the cars only works once the tutorial has been played.
        PlayerPrefs.SetInt("tutorialPlayed", 1);
        ShopManagerScript.instance.MoveCars(1);
        Assert.Equal(1, ShopManagerScript.instance.nowCar);
        // Viewing car 1 does not select it, and its upgrades cannot be bought while it is locked.
        Assert.Equal(0, PlayerPrefs.GetInt("ShopCarSelected"));
        Assert.False(batteryValue.myButton.interactable);
        ShopManagerScript.instance.BuyUpgrade("battery");
        ShopManagerScript.instance.BuyCar();
        // Neither the upgrade nor the car can be bought at 450 coins.
        Assert.Equal(450, PlayerPrefs.GetInt("Coins"));
        PlayerPrefs.SetInt("Coins", 600);
        ShopManagerScript.instance.UpdateStats();
        // At 600 coins, after the stats refresh, the card is marked affordable.
        Assert.True(card.vykricnikImg.activeSelf);
        // A car flagged as an in-app purchase cannot be bought with coins, even when affordable.
        ShopManagerScript.instance.cars[1].iapCar = true;
        ShopManagerScript.instance.BuyCar();
        Assert.Equal(600, PlayerPrefs.GetInt("Coins"));
        Assert.True(card.lockedText.activeSelf);
        ShopManagerScript.instance.cars[1].iapCar = false;
        ShopManagerScript.instance.BuyCar();
        // The coin purchase costs 500: 600 - 500 = 100. It unlocks the card with its sprite,
        // selects car 1 and saves its top speed of 70.
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
        Assert.False(card.lockedText.activeSelf);
        Assert.Same(card.myUnlockedSprite, card.GetComponent<Image>().sprite);
        Assert.Equal(1, PlayerPrefs.GetInt("ShopCarSelected"));
        Assert.Equal(70f, PlayerPrefs.GetFloat("CarStatsMaxSpeed"));
        ShopManagerScript.instance.OpenShop(false);
        SceneManager.LoadScene("default");
        DriveScript car = StartRun();
        Assert.Equal(1, PlayerCarModelScript.carSelected);
        // After a reload the run uses car 1, with 40 as its maximum energy.
        Assert.Equal(40f, car.maxEnergy);
    }

    [Fact]
    public void SwipesBrowseTheCarsOnlyAfterTheTutorialAndTheShowroomFollows()
    {
        OpenShop();
        PlayerCarModelScript model = Object.FindObjectsOfType<PlayerCarModelScript>()[0];
        // A leftward swipe is ignored before the tutorial is played, and moves to car 1
        // afterwards.
        Swipe(-300);
        Assert.Equal(0, ShopManagerScript.instance.nowCar);
        PlayerPrefs.SetInt("tutorialPlayed", 1);
        Swipe(-300);
        Assert.Equal(1, ShopManagerScript.instance.nowCar);
        Host.Seconds(2);
        // Two seconds after the swipe the showroom model sits at z -15 with its body hidden;
        // swiping back returns it to z 0 with the body shown.
        Assert.Equal(-15f, model.transform.localPosition.z, 1);
        Assert.False(model.carBody.gameObject.activeSelf);
        Swipe(300);
        Assert.Equal(0, ShopManagerScript.instance.nowCar);
        Host.Seconds(2);
        Assert.Equal(0f, model.transform.localPosition.z, 1);
        Assert.True(model.carBody.gameObject.activeSelf);
    }

    static void Swipe(float dx)
    {
        // A touch begins, then moves 300 units sideways (and 20 up) on the next frame. The touches
        // are then cleared so no touch stays held into later frames.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(500, 500) } };
        Host.Frame();
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(500 + dx, 520) } };
        Host.Frame();
        Input.touches = new Touch[0];
    }

    [Fact]
    public void TheCoinDisplayCountsUpToTheSavedCoins()
    {
        OpenShop();
        Host.Frame();
        PlayerPrefs.SetInt("Coins", 12345);
        PlayerPrefs.SetInt("Gems", 1500);
        Host.Frame();
        // The shown number is grouped with spaces, so they are removed before parsing.
        int shown = int.Parse(coinsShown.softText.text.Replace(" ", ""));
        // One frame after the coins jump to 12345 the display is counting up, somewhere between
        // the old value and the new one.
        Assert.InRange(shown, 51, 12000);
        Host.Seconds(7f);
        // After 7 s it shows the saved coins shortened as 12.3K, and the gems grouped as 1 500.
        Assert.Equal("12.3K", coinsShown.softText.text);
        Assert.Equal("1 500", coinsShown.premiumText.text);
    }

    [Fact]
    public void TheShopTutorialStepsFromInsaneModeToRecuperationToTheEnd()
    {
        LoadDefault();
        ShopTutorialScript tut = null;
        ShopItemValueScript insaneValue = null;
        Host.Build(() =>
        {
            tut = DefaultScene.Make<ShopTutorialScript>("Tutorial");
            insaneValue = Row("insane mode", "s");
            recupValue = Row("recuperation", "kW");
        });
        Host.Frame();
        ShopManagerScript.instance.OpenShop(true);
        // In the first tutorial stage the arrow points at insane mode, and only its buy button is
        // enabled.
        Assert.Equal("insane", PlayerPrefs.GetString("TutArrowStage"));
        Assert.True(insaneValue.myButton.interactable);
        Assert.False(recupValue.myButton.interactable);
        // Buying recuperation out of order leaves the stage at buyInsane.
        tut.Buy("Recuperation");
        Assert.Equal("buyInsane", PlayerPrefs.GetString("ShopTutStage"));
        tut.Buy("InsaneMode");
        Assert.Equal("play", PlayerPrefs.GetString("TutArrowStage"));
        tut.PlayGame();
        // Buying insane mode sends the arrow to play; playing loads tutorial2 and moves the stage
        // on to buyRecup.
        Assert.Equal("tutorial2", SceneManager.GetActiveScene().name);
        Assert.Equal("buyRecup", PlayerPrefs.GetString("ShopTutStage"));

        LoadDefault();
        Host.Build(() =>
        {
            tut = DefaultScene.Make<ShopTutorialScript>("Tutorial");
            recupValue = Row("recuperation", "kW");
        });
        Host.Frame();
        ShopManagerScript.instance.OpenShop(true);
        // On the second visit the arrow points at recuperation, and its button is enabled.
        Assert.Equal("recup", PlayerPrefs.GetString("TutArrowStage"));
        Assert.True(recupValue.myButton.interactable);
        tut.Buy("Recuperation");
        Assert.Equal(1, PlayerPrefs.GetInt("BoughtRecuperation"));
        // Buying it is saved, but the tutorial only counts as played once the game is started from
        // here.
        Assert.Equal(0, PlayerPrefs.GetInt("tutorialPlayed"));
        tut.PlayGame();
        Assert.Equal("tutorial3", SceneManager.GetActiveScene().name);
        Assert.Equal("tutorialDone", PlayerPrefs.GetString("ShopTutStage"));
        // Starting the game loads tutorial3, ends the tutorial stages and marks the tutorial
        // played.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialPlayed"));
    }
}
