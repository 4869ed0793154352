// Stand-ins for the outside SDKs that the game calls: the EZ object-pool asset, GameAnalytics,
// the Facebook SDK and AppsFlyer. Each keeps what it was given, so the host can read it back.
using System;
using System.Collections.Generic;

namespace EZObjectPools
{
    /// <summary>A pool of objects, known by its name.</summary>
    public class EZObjectPool : UnityEngine.MonoBehaviour { public string PoolName = ""; }
    /// <summary>Marks an object that belongs to a pool.</summary>
    public class PooledObject : UnityEngine.MonoBehaviour { }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static readonly List<(GAProgressionStatus status, string progression)> events = new List<(GAProgressionStatus, string)>();
        public static void Initialize() { }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression) => events.Add((status, progression));
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static int activations;
        public static void Init() => Init(null, null);
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }
        public static void ActivateApp() => activations++;
    }
}

public static class AppsFlyer
{
    public static string key, appId, callbackObject;
    public static void setAppsFlyerKey(string devKey) => key = devKey;
    public static void setAppID(string id) => appId = id;
    public static void init(string devKey, string callbackObjectName) { key = devKey; callbackObject = callbackObjectName; }
}
