// Stand-ins for the ad networks: AppLovin (answers its listener object with the message
// onAppLovinEventReceived, as its plug-in does) and the ad network in UnityEngine.Advertisements
// (a rewarded ad is ready; a shown ad ends as watched unless a test sets another result).
using System;
using UnityEngine;

public static class AppLovin
{
    static string listener;
    public static void InitializeSdk() { }
    public static void SetUnityAdListener(string objectName) => listener = objectName;
    public static void LoadRewardedInterstitial() => Send("LOADEDREWARDED");
    public static void PreloadInterstitial() => Send("LOADEDINTER");
    /// <summary>Sends an event to the listener object, as the network does.</summary>
    public static void Send(string ev)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target) target.SendMessage("onAppLovinEventReceived", ev);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool isInitialized;
        /// <summary>How the next shown ad ends; a test may set another result.</summary>
        public static ShowResult nextResult = ShowResult.Finished;
        public static int shown;
        public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;
        public static bool IsReady(string placementId) => isInitialized;
        public static void Show(string placementId, ShowOptions options)
        {
            shown++;
            options?.resultCallback?.Invoke(isInitialized ? nextResult : ShowResult.Failed);
        }

        public static class Banner
        {
            public static bool isShown;
            public static void Show(string placementId) => isShown = true;
            public static void Hide() => isShown = false;
        }
    }
}
