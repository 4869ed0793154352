/*
 * Keeps one persistent object that starts the Facebook, AppLovin and GameAnalytics SDKs, pauses
 * and resumes the game, and settles rewarded and short video ads. A show method records the ad's
 * purpose in adReason and asks UnityAdsScript to play a video. RewardedSuccessfull or
 * RewardedFailed, reached from onAppLovinEventReceived or directly when no ad is ready, then act
 * on that purpose through DriveScript, UnityAdsScript and CoinsPickedDuringGameplayScript, and
 * clear it. CheckGDPR is a coroutine that shows a consent popup and waits until acceptance is
 * stored in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GameAnalyticsSDK;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SingletonScript : MonoBehaviour
{
    /// <summary>
    /// The one live copy, set by the first Awake to run; ShowGDPR and its listeners work through
    /// it.
    /// </summary>
    public static SingletonScript instance;
    /// <summary>
    /// Set from AppLovin load events in onAppLovinEventReceived; the show methods check
    /// UnityAdsScript's own flag instead.
    /// </summary>
    private bool adAvailable         = false;
    /// <summary>
    /// What the pending video is for: "coins", "double", "revive" or "shortAd". It is empty when
    /// nothing is pending, so a late result then grants nothing.
    /// </summary>
    private string adReason = string.Empty;
    private bool isPaused = false;

    private GDPRPopup gdprPopup;
    
    private void Awake()
    {
        // The first copy becomes the instance and survives scene loads; any later copy destroys
        // its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.targetFrameRate = 60;

        // If the SDK is not up yet, activation waits for the Init callback; otherwise the app is
        // activated right away.
        if (!FB.IsInitialized)
            FB.Init(() => { FB.ActivateApp(); }, null);
        else
            FB.ActivateApp();
    }

    void Start()
    {
        InitializeAppLovin();
        
        //Facebook Connect
        if (!FB.IsInitialized)
            FB.Init();

        GameAnalytics.Initialize();
    }

    public void OnApplicationPause(bool pause)
    {
        Debug.Log("Paused!");
        
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pause && FB.IsInitialized)
        {
            //app resume
            FB.ActivateApp();
        }
        // A system pause or resume is passed on so that gameplay time and audio follow the app.
        GamePause(pause);
    }

    public void GamePause()
    {
        // Flips the current pause state.
        GamePause(!isPaused);
    }
    public void GamePause(bool pause)
    {
        isPaused = pause;
        
        if (isPaused)
        {
            // Time is frozen only once driving has started, but audio is paused in every case.
            if (DriveScript.instance.startedDriving)
                Time.timeScale = 0.0f;
            AudioListener.pause = true;
        }
        else
        {
            // Resuming always restores normal time, but audio comes back only if the SoundEnabled
            // preference is 1, which is its default.
            Time.timeScale = 1.0f;
            if (PlayerPrefs.GetInt("SoundEnabled", 1) == 1)
                AudioListener.pause = false;
        }
    }
    
    
    private void InitializeAppLovin()
    {
        AppLovin.InitializeSdk();
        // Names the GameObject that receives the SDK's event strings, which
        // onAppLovinEventReceived handles; both ad kinds are then loaded ahead of use.
        AppLovin.SetUnityAdListener("Singleton");
        AppLovin.LoadRewardedInterstitial();
        AppLovin.PreloadInterstitial();
    }

    // Update is called once per frame
    void Update()
    {
    }
    
    public void ShowRewardedAd()
    {
        // The reason must be set before the ad shows, because the result handlers read it to
        // decide what to grant.
        adReason = "coins";
        
        // Check if reward based video ad is available.
        if (UnityAdsScript.instance.adAvailable)
        {
            UnityAdsScript.instance.ShowAd("rewardedVideo");
        } else {
            RewardedFailed();
        }
    }

    public void DoubleCoinsAd()
    {
        adReason = "double";
        
        // Check if reward based video ad is available.
        if (UnityAdsScript.instance.adAvailable)
        {
            UnityAdsScript.instance.ShowAd("rewardedVideo");
        } else {
            RewardedFailed();
        }
    }

    public void ShowReviveAd()
    {
        adReason = "revive";
        
        // Check if reward based video ad is available.
        if (UnityAdsScript.instance.adAvailable)
        {
            // Cleared before showing, so the revive offer cannot be taken a second time whatever
            // the ad's outcome.
            DriveScript.instance.reviveVideoAvailable = false;
            UnityAdsScript.instance.ShowAd("rewardedVideo");
        } else {
            RewardedFailed();
        }
    }
    
    private void onAppLovinEventReceived(string ev)
    {
        // The checks run in order and the first match wins. The hidden events reload the ad that
        // just closed, so the next one is ready.
        if( ev.Contains( "REWARDAPPROVED" ) )
        {
            RewardedSuccessfull(ev);
        }
        else if( ev.Contains( "HIDDENREWARDED" ) )
        {
            AppLovin.LoadRewardedInterstitial();
        }
        else if( ev.Contains( "HIDDENINTER" ) )
        {
            AppLovin.PreloadInterstitial();
        }
        else if( ev.Contains( "LOADEDREWARDED" ) )
        {
            adAvailable = true;
        }
        else if( ev.Contains( "LOADREWARDEDFAILED" ) )
        {
            adAvailable = false;
        }
        else if( ev.Contains( "REWARDREJECTED" ) || ev.Contains("REWARDTIMEOUT") || ev.Contains("USERCLOSEDEARLY") )
        {
            RewardedFailed();
        }
    }

    public void RewardedSuccessfull(string ev = "")
    {
        if (adReason == "coins")
        {
            char[] separator = { '|' };
            string[] values = ev.Split(separator);

            // Expects "event|amount|currency"; for example "REWARDAPPROVED|12.9|coins" grants 12,
            // because the cast truncates. Any other shape, including the empty default when called
            // directly, grants a flat 20.
            if (values.Length == 3)
            {
                // The amount is read with a decimal point whatever the device's culture; text that
                // is not a number throws.
                double coins = double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                string currency = values[2];
            
                UnityAdsScript.instance.GetReward((int)coins);
            }
            else
            {
                UnityAdsScript.instance.GetReward(20);
            }

        }
        else if (adReason == "revive")
        {
            // A completed revive video resumes the run and restores normal time.
            Debug.Log("Video completed - Offer a reward to the player");
            DriveScript.instance.reviveVideoAvailable = false;
            DriveScript.instance.RevivePlayer();
            Time.timeScale = 1.0f;
        }

        // This is a second, separate chain: "double" doubles the run's coins and re-enables the
        // play button, and "shortAd" only restores time.
        if (adReason == "double")
        {
            CoinsPickedDuringGameplayScript.instance.CoinsDoubled();
            UnityAdsScript.instance.tapToPlayButton.interactable = true;
        }
        else if (adReason == "shortAd")
        {
            Time.timeScale = 1.0f;
        }

        // Cleared so that a repeated callback for the same ad grants nothing more.
        adReason = string.Empty;
    }
    
    public void RewardedFailed()
    {
        // Failure undoes what the request held back: the play button is enabled again, and a
        // failed revive ends the game instead of resuming it.
        if(adReason == "coins")
        {
            UnityAdsScript.instance.tapToPlayButton.interactable = true;
        } else if (adReason == "revive") {
            Debug.LogError("Video failed to show");
            DriveScript.instance.reviveVideoAvailable = false;
            DriveScript.instance.GameOver();
        }

        if (adReason == "double")
        {
            UnityAdsScript.instance.tapToPlayButton.interactable = true;
        } else if (adReason == "shortAd")
        {
            Time.timeScale = 1.0f;
        }
        
        adReason = string.Empty;
    }

    public void ShowShortAd()
    {
        Debug.Log("Short Ad playing :)");
        adReason = "shortAd";
        UnityAdsScript.instance.ShowAd("video");
    }
    
    public void AdBanner(bool enable)
    {
        // A stored "noads" value of 1 keeps the banner hidden whatever the caller asks.
        enable = enable && PlayerPrefs.GetInt("noads") != 1;
        
        if (enable) {
            UnityAdsScript.instance.ShowBanner();
        } else {
            UnityAdsScript.instance.HideBanner();
        }
    }

    public IEnumerator CheckGDPR()
    {
        // If consent is already stored, the coroutine ends at once. Otherwise it shows the popup
        // and polls the preference once a second, so a caller yielding on it is held until the
        // Okay button stores acceptance.
        if(PlayerPrefs.GetInt("gdprAccepted", 0) == 1) yield break;
        
        WaitForSeconds wfs = new WaitForSeconds(1f);
        instance.ShowGDPR();
        while(PlayerPrefs.GetInt("gdprAccepted", 0) == 0)
        {
            yield return wfs;
        }
    }
    public void ShowGDPR()
    {
        string title = LocalizationManager.GetTranslation("Please read...");
        string body = LocalizationManager.GetTranslation("GDPR Long");
        
        instance.gdprPopup = new GDPRPopup(title, body);
        // The terms link first builds and shows a fresh popup, so consent is asked again when the
        // player comes back, and then opens the privacy page.
        instance.gdprPopup.AddToSListener(delegate {
            instance.ShowGDPR();
            Application.OpenURL(Constants.PrivacyURL);
        });
        
        instance.gdprPopup.AddOkayListener(delegate {
            // Saving at once makes acceptance persist; this is the value CheckGDPR polls.
            PlayerPrefs.SetInt("gdprAccepted", 1);
            PlayerPrefs.Save();
        });
        instance.gdprPopup.Show();
    }
}
