// Stand-in for Unity's global state holders: Time, PlayerPrefs (in memory), Input (set by the
// host), Screen, Application, AudioListener, Handheld, Debug, Gizmos, AndroidJNI (no device here),
// SceneManager and the leaderboard's Social API (no signed-in user here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float delta;
        internal static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => inFixed ? fixedDeltaTime * timeScale : delta;
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds; delta = seconds * timeScale;
            unscaledTime += seconds; time += delta; timeSinceLevelLoad += delta; frameCount++;
        }
        internal static void Reset() { delta = unscaledDeltaTime = time = unscaledTime = timeSinceLevelLoad = 0; frameCount = 0; timeScale = 1; }
    }

    /// <summary>
    /// Values live only in memory and Save does nothing, so nothing outlasts the process, unlike
    /// Unity, which writes them to device storage.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }

    public enum KeyCode { None, LeftArrow, RightArrow, UpArrow, DownArrow, RightShift, Keypad0, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input as the host sets it: Press/Release keys, touches and the mouse, cleared of one-frame events after each frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3];
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static Touch GetTouch(int i) => touches[i];
        /// <summary>
        /// Only button 0 is ever set, by SetMouse, so buttons 1 and 2 always read false here,
        /// unlike Unity's real mouse state.
        /// </summary>
        public static bool GetMouseButton(int b) => mouse[b];
        public static bool GetMouseButtonDown(int b) => mouseDown[b];

        public static void Press(KeyCode k) => down.Add(k);
        public static void Release(KeyCode k) => up.Add(k);
        public static void SetMouse(bool pressed, Vector3 position)
        {
            mouseDown[0] = pressed && !mouse[0]; mouse[0] = pressed; mousePosition = position;
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); mouseDown[0] = false; }
        internal static void Clear() { EndFrame(); mouse[0] = false; touches = new Touch[0]; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static int targetFrameRate = -1;
        /// <summary>The last address OpenURL was given.</summary>
        public static string lastUrl;
        /// <summary>
        /// Opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => lastUrl = url;
    }

    public static class AudioListener { public static bool pause; }

    public static class Handheld
    {
        public static int vibrations;
        /// <summary>
        /// Counts calls instead of vibrating a device.
        /// </summary>
        public static void Vibrate() => vibrations++;
    }

    public static class Debug
    {
        /// <summary>Console output is off unless the host turns it on.</summary>
        public static bool echo;
        public static void Log(object message) { if (echo) Console.WriteLine(message); }
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>Java bridge: there is no Android device here, so every call throws.</summary>
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => throw new InvalidOperationException("AndroidJNI: no Java VM");
        public static IntPtr GetStaticFieldID(IntPtr cls, string name, string sig) => throw new InvalidOperationException("AndroidJNI: no Java VM");
        public static int GetStaticIntField(IntPtr cls, IntPtr field) => throw new InvalidOperationException("AndroidJNI: no Java VM");
    }

    /// <summary>Leaderboards: no signed-in user here, so reports fail and the UI does not open.</summary>
    public static class Social
    {
        public static readonly List<(long, string)> reported = new List<(long, string)>();
        public static void ReportScore(long score, string board, Action<bool> callback) { reported.Add((score, board)); callback?.Invoke(false); }
        public static void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        internal static string activeName = "";
        public static Scene GetActiveScene() => new Scene { name = activeName };
        /// <summary>Destroys what is not kept across loads and runs the builder registered for the name.</summary>
        public static void LoadScene(string name) { if (Host.inFrame) Host.pendingScene = name; else Host.LoadNow(name); }
    }
}

// Namespaces that scripts import without using a member of them.
namespace UnityEngine.SocialPlatforms.Impl { internal static class Placeholder { } }
namespace TMPro { internal static class Placeholder { } }
