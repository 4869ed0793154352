/*
 * Drives the menu-side scripts of the "default" scene and checks what they leave behind in
 * PlayerPrefs, engine flags and opened URLs. Each test starts on a reset host and loads the scene
 * or starts a run through SceneTest. It then builds extra objects inside Host.Build, as Options()
 * does for the options panel, or calls the scene's singletons directly. Host.Frame and
 * Host.Seconds advance time, so start-up code, slide-ins and store replies have happened before
 * the asserts. Counters and last values on the engine classes, such as Handheld.vibrations,
 * Advertisement.shown, FB.activations and Application.lastUrl, serve as the observable outputs.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 14 to 17: options, cheats, ads and app life, consent.</summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Builds an options panel whose button array holds a null between Sound and Vibration, with
    /// Sound laid out at x 100, and three SetLanguage buttons under the language object. It then
    /// runs one frame so the panel's start-up code has run before the caller uses it.
    /// </summary>
    static OptionsScript Options()
    {
        OptionsScript options = null;
        Host.Build(() =>
        {
            options = DefaultScene.Make<OptionsScript>("Options");
            // The null entry is there on purpose: the slide-in test expects the panel to end with
            // two buttons, so null entries must be dropped rather than touched.
            options.allOptButtons = new GameObject[] { DefaultScene.Make("Sound", options.transform, typeof(RectTransform)), null, DefaultScene.Make("Vibration", options.transform, typeof(RectTransform)) };
            // x 100 is Sound's laid-out position, the value the slide-in is expected to return it
            // to.
            options.allOptButtons[0].transform.localPosition = new Vector3(100, -200, 0);
            options.soundOn = DefaultScene.Make("SoundOn"); options.soundOff = DefaultScene.Make("SoundOff");
            options.vibrationOn = DefaultScene.Make("VibrationOn"); options.vibrationOff = DefaultScene.Make("VibrationOff");
            options.noAdsButton = DefaultScene.Make("NoAds");
            options.socialSitesObject = DefaultScene.Make("Social");
            options.languageSelectionObject = DefaultScene.Make("Languages");
            foreach (string language in new[] { "English", "Czech", "German" })
                DefaultScene.Make(language, options.languageSelectionObject.transform, typeof(Image)).AddComponent<SetLanguage>()._Language = language;
            options.selectedLanguageColor = Color.yellow; options.notSelectedLanguageColor = Color.white;
        });
        Host.Frame();
        return options;
    }

    [Fact]
    public void OptionsSlideInAndToggleSoundAndVibration()
    {
        LoadDefault();
        OptionsScript options = Options();
        Transform sound = options.allOptButtons[0].transform;
        Assert.Equal(2, options.allOptButtons.Length);
        // Start-up parks Sound off screen at x -500; after ToggleOptionsButtons and one second it
        // should be back at its laid-out 100.
        Assert.Equal(-500f, sound.localPosition.x, 0);
        options.ToggleOptionsButtons();
        Host.Seconds(1);
        Assert.Equal(100f, sound.localPosition.x, 0);
        options.ToggleSound();
        // Turning sound off is stored as 0 and pauses the AudioListener at once, with no frame in
        // between.
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
        Assert.True(AudioListener.pause);
        Assert.True(options.soundOff.activeSelf && !options.soundOn.activeSelf);
        // With vibration toggled off a camera shake must not vibrate; toggled back on, one shake
        // adds exactly one vibration.
        options.ToggleVibration();
        CameraEffectsScript.instance.StartShake();
        Assert.Equal(0, Handheld.vibrations);
        options.ToggleVibration();
        CameraEffectsScript.instance.StartShake();
        Assert.Equal(1, Handheld.vibrations);
    }

    [Fact]
    public void ALanguageOfTheTableIsAppliedAndAMissingOneChangesNothing()
    {
        LoadDefault();
        OptionsScript options = Options();
        // Opening the selection recolours the buttons, so English is expected in the selected
        // colour yellow.
        options.ChangeLanguageOpen(true);
        SetLanguage[] buttons = options.languageSelectionObject.GetComponentsInChildren<SetLanguage>();
        Assert.Equal(Color.yellow, buttons[0].GetComponent<Image>().color);
        buttons[1].ApplyLanguage();
        Assert.Equal("Czech", LocalizationManager.CurrentLanguage);
        // Applying Czech also refreshes the in-game coin label's prefix to the Czech text.
        Assert.Equal("SEBRANÉ MINCE", CoinsPickedDuringGameplayScript.instance.preString);
        // German is not expected in the localization table, so applying it must leave Czech in
        // place rather than switch or fail.
        buttons[2].ApplyLanguage();
        Assert.Equal("Czech", LocalizationManager.CurrentLanguage);
        // Colours are only recomputed here, after which Czech is yellow and English white.
        options.UpdateLanguageButtons();
        Assert.Equal(Color.yellow, buttons[1].GetComponent<Image>().color);
        Assert.Equal(Color.white, buttons[0].GetComponent<Image>().color);
    }

    [Fact]
    public void OptionsOpenTheSocialRatingAndPrivacyPagesAndSwitchPanels()
    {
        LoadDefault();
        OptionsScript options = Options();
        options.OpenUrl("discord");
        Assert.Equal(Constants.DiscordURL, Application.lastUrl);
        // An unknown key opens nothing, so lastUrl still holds the Discord address from the
        // previous call.
        options.OpenUrl("myspace");
        Assert.Equal(Constants.DiscordURL, Application.lastUrl);
        options.RateApp();
        Assert.StartsWith("market://details?id=", Application.lastUrl);
        options.GDPR();
        Assert.Equal(Constants.PrivacyURL, Application.lastUrl);
        // Called only to check that it runs without throwing; nothing is asserted about it.
        options.ShowLeaderboards();
        PanelChangerScript panels = null;
        Host.Build(() =>
        {
            panels = DefaultScene.Make<PanelChangerScript>("Panels");
            panels.panelObjects = new[] { DefaultScene.Make("Menu", null, typeof(Animator)), DefaultScene.Make("Shop", null, typeof(Animator)) };
            panels.names = new[] { "menu", "shop" };
            panels.activePanel = panels.panelObjects[0];
        });
        Host.Frame();
        panels.ChangePanel("shop");
        // "garage" is not among the names, so the shop panel must stay active.
        panels.ChangePanel("garage");
        Assert.Same(panels.panelObjects[1], panels.activePanel);
        // Switching is signalled through each panel Animator's "active" bool: false on the panel
        // left, true on the one shown.
        Assert.False(panels.panelObjects[0].GetComponent<Animator>().GetBool("active"));
        Assert.True(panels.panelObjects[1].GetComponent<Animator>().GetBool("active"));
    }

    [Fact]
    public void TheStoreAnswersUnpaidSoNoAdsStaysOffUntilAPaidPurchaseOrRestore()
    {
        LoadDefault();
        OptionsScript options = Options();
        // The store answers unpaid by default, so after a frame for the reply neither the purchase
        // nor the restore may grant no-ads.
        options.NoAds();
        options.RestorePurchases();
        Host.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
        Assert.True(options.noAdsButton.activeSelf);
        AppStore.SetPaying(true);
        // Once the store pays, the purchase sets noads to 1 and hides the button after the reply
        // frame.
        options.NoAds();
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        Assert.False(options.noAdsButton.activeSelf);
        PlayerPrefs.SetInt("noads", 0);
        // With the flag cleared again, a paying restore sets it back to 1 without a frame passing.
        options.RestorePurchases();
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        SingletonScript.instance.AdBanner(true);
        // With noads set, a banner request must not show a banner.
        Assert.False(Advertisement.Banner.isShown);
    }

    [Fact]
    public void TheCheatScreenSavesAWordAndANumberAndNothingElse()
    {
        LoadDefault();
        CheatsScript cheats = null;
        Host.Build(() => { cheats = DefaultScene.Make<CheatsScript>("Cheats"); cheats.cheatText = DefaultScene.Make<Text>("Input"); });
        void Submit(string text) { cheats.cheatText.text = text; cheats.SubmitCheat(); }
        // "coins 500" sets 500 coins. "gems12" is accepted without a space. "rank 3" writes Level.
        // "coins lots" has no number and leaves coins at 500. "level 9" is not a cheat word, so
        // Level stays 3.
        Submit("coins 500");
        Submit("gems12");
        Submit("rank 3");
        Submit("coins lots");
        Submit("level 9");
        Assert.Equal(500, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(12, PlayerPrefs.GetInt("Gems"));
        Assert.Equal(3, PlayerPrefs.GetInt("Level"));
        // Each submission is expected to clear the input field.
        Assert.Equal("", cheats.cheatText.text);
        cheats.LoadCheatsLevel();
        Assert.Equal("cheats", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RewardedAdsPayCoinsAndAFailedAdPaysNothing()
    {
        LoadDefault();
        Host.Frame();
        // The play button is disabled first so the test can see that a finished rewarded ad
        // enables it again.
        UnityAdsScript.instance.tapToPlayButton.interactable = false;
        SingletonScript.instance.ShowRewardedAd();
        // A finished ad pays 70 coins starting from none.
        Assert.Equal(70, PlayerPrefs.GetInt("Coins"));
        Assert.True(UnityAdsScript.instance.tapToPlayButton.interactable);
        // A skipped ad pays nothing: coins stay at 70.
        Advertisement.nextResult = ShowResult.Skipped;
        SingletonScript.instance.ShowRewardedAd();
        Assert.Equal(70, PlayerPrefs.GetInt("Coins"));
        // Sets the private reason field as if a coin ad had been requested, which the AppLovin
        // reward message needs before it pays.
        typeof(SingletonScript).GetField("adReason", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(SingletonScript.instance, "coins");
        AppLovin.Send("REWARDAPPROVED|35|coins");
        // The approval pays its 35 coins: 70 + 35 = 105.
        Assert.Equal(105, PlayerPrefs.GetInt("Coins"));
        // The same message again pays nothing, since the reason set for the ad has been used up.
        AppLovin.Send("REWARDAPPROVED|35|coins");
        Assert.Equal(105, PlayerPrefs.GetInt("Coins"));
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under German culture the dot is not the decimal mark, yet "35.0" must still pay 35: 105
        // + 35 = 140. The finally block restores the culture so later tests are unaffected.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            typeof(SingletonScript).GetField("adReason", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(SingletonScript.instance, "coins");
            AppLovin.Send("REWARDAPPROVED|35.0|coins");
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(140, PlayerPrefs.GetInt("Coins"));
        SingletonScript.instance.AdBanner(true);
        Assert.True(Advertisement.Banner.isShown);
        SingletonScript.instance.AdBanner(false);
        Assert.False(Advertisement.Banner.isShown);
    }

    [Fact]
    public void AShortAdIsDueAfterFourLateRunsAndShownOnTheNextLoadUnlessAdsAreOff()
    {
        // Level 25 with three runs already without an ad makes this run's game over the fourth
        // one.
        PlayerPrefs.SetInt("Level", 25);
        PlayerPrefs.SetInt("levelsWithoutAd", 3);
        DriveScript car = StartRun();
        car.reviveVideoAvailable = false;
        car.GameOver();
        Assert.Equal(1, PlayerPrefs.GetInt("showShortAd"));
        int shown = Advertisement.shown;
        LoadDefault();
        // The next load shows exactly one ad and resets both the flag and the run counter.
        Assert.Equal(shown + 1, Advertisement.shown);
        Assert.Equal(0, PlayerPrefs.GetInt("showShortAd"));
        Assert.Equal(0, PlayerPrefs.GetInt("levelsWithoutAd"));
        PlayerPrefs.SetInt("showShortAd", 1);
        PlayerPrefs.SetInt("noads", 1);
        LoadDefault();
        // With noads set, a pending short ad is not shown: the count stays one above the start.
        Assert.Equal(shown + 1, Advertisement.shown);
    }

    [Fact]
    public void PausingTheAppFreezesTheRunAndResumingKeepsSoundOffWhenChosen()
    {
        StartRun();
        int activations = Facebook.Unity.FB.activations;
        // Pausing the app freezes time with timeScale 0 and pauses audio.
        Host.ApplicationPause(true);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        PlayerPrefs.SetInt("SoundEnabled", 0);
        // Resuming restores timeScale 1 but keeps audio paused because sound was switched off, and
        // activates Facebook once.
        Host.ApplicationPause(false);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.Equal(activations + 1, Facebook.Unity.FB.activations);
        // The in-game pause also sets timeScale to 0.
        SingletonScript.instance.GamePause();
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void TheConsentDialogAsksUntilAcceptedAndItsPrivacyButtonOpensThePolicy()
    {
        DefaultScene.Register();
        // Loaded directly, without SceneTest.LoadDefault, so the consent popup is not accepted on
        // the test's behalf.
        SceneManager.LoadScene("default");
        Host.Frame();
        GDPRPopup popup = GDPRPopup.current;
        Assert.True(popup.showing);
        Assert.Equal("Please read...", popup.title);
        Assert.StartsWith("We and our partners", popup.body);
        // The privacy button opens the policy and replaces the popup with a new one that is still
        // showing.
        popup.PressToS();
        Assert.Equal(Constants.PrivacyURL, Application.lastUrl);
        Assert.NotSame(popup, GDPRPopup.current);
        Assert.True(GDPRPopup.current.showing);
        Host.Seconds(2);
        // Waiting two seconds does not count as consent; only PressOkay saves gdprAccepted as 1.
        Assert.Equal(0, PlayerPrefs.GetInt("gdprAccepted"));
        GDPRPopup.current.PressOkay();
        Assert.Equal(1, PlayerPrefs.GetInt("gdprAccepted"));
        // Cleared so the assert below can only pass if the reload raises no popup once consent is
        // saved.
        GDPRPopup.current = null;
        SceneManager.LoadScene("default");
        Host.Frame();
        Assert.Null(GDPRPopup.current);
    }
}
