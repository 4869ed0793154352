/*
 * Initializes the ad SDK in Start and polls every frame whether a rewarded ad is ready. Ads are
 * shown with a callback that reports a fully watched ad to SingletonScript as success and anything
 * else as failure. GetReward adds coins to the saved balance and makes the tap-to-play button
 * usable again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded, short and banner ads; the result of a shown ad goes to SingletonScript.
/// </summary>
public class UnityAdsScript : MonoBehaviour
{
    public static UnityAdsScript instance;

    public string gameId = "0000000";
    public bool testMode = true;
    public string rewardedPlacement = "rewardedVideo";
    public string bannerPlacement = "banner";
    [HideInInspector]
    public bool adAvailable;
    public Button tapToPlayButton;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Advertisement.Initialize(gameId, testMode);
    }

    void Update()
    {
        adAvailable = Advertisement.IsReady(rewardedPlacement);
    }

    public void ShowAd(string placement)
    {
        Advertisement.Show(placement, new ShowOptions { resultCallback = HandleShowResult });
    }

    void HandleShowResult(ShowResult result)
    {
        // Skipped and Failed both take the failure path.
        if (result == ShowResult.Finished)
        {
            SingletonScript.instance.RewardedSuccessfull();
        }
        else
        {
            SingletonScript.instance.RewardedFailed();
        }
    }

    public void GetReward(int coins)
    {
        // A missing Coins key counts as 50, so a first reward of 20 saves 70.
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + coins);
        tapToPlayButton.interactable = true;
    }

    public void ShowBanner()
    {
        Advertisement.Banner.Show(bannerPlacement);
    }

    public void HideBanner()
    {
        Advertisement.Banner.Hide();
    }
}
