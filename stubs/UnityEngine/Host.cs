// Stand-in for the Unity player loop: the host's side of the engine. It keeps the scene's
// objects, sends the messages that Unity sends (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, OnDisable, OnDestroy, triggers and collisions), runs Invokes and coroutines, moves
// rigidbodies, clones hierarchies for Instantiate and loads scenes through registered builders.
// The example and the tests drive it: Frame() runs one frame, Reset() clears everything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static bool makingPrefab, loading, inFrame;
        internal static string pendingScene;
        
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static float fixedAccumulator;
        /// <summary>Exceptions thrown by scripts: logged and kept, as Unity's console does.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        /// <summary>Unscaled length of one frame in seconds.</summary>
        public static float frameTime = 0.02f;

        internal class Pending
        {
            public MonoBehaviour target;
            public string method;
            public IEnumerator routine;
            public float at, repeat;
            public int atFrame;
        }

        /// <summary>Registers the code that builds the scene of that name, as a scene file would.</summary>
        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// <summary>Makes a prefab: an object outside the scene, without messages, for Instantiate.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            makingPrefab = true;
            try { return new GameObject(name, components); }
            finally { makingPrefab = false; }
        }

        /// <summary>Runs a builder as a scene load does: Awake and OnEnable once all fields are set.</summary>
        public static void Build(Action builder)
        {
            loading = true;
            try { builder(); }
            finally { loading = false; }
            foreach (GameObject go in scene.ToList())
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                    if (go.activeInHierarchy && !go.destroyed) Wake(b);
        }

        public static void Reset()
        {
            foreach (GameObject go in scene) MarkDestroyed(go);
            scene.Clear(); destroyQueue.Clear(); invokes.Clear(); Physics.Clear(); errors.Clear();
            pendingScene = null; fixedAccumulator = 0;
            PlayerPrefs.DeleteAll(); Input.Clear(); Time.Reset(); Random.InitState(1);
            SceneManagement.SceneManager.activeName = "";
            Application.lastUrl = null; AudioListener.pause = false; Handheld.vibrations = 0; Social.reported.Clear();
            I2.Loc.LocalizationManager.CurrentLanguage = "English"; GDPRPopup.current = null; Purchasing.AppStore.SetPaying(false);
            Advertisements.Advertisement.nextResult = Advertisements.ShowResult.Finished; Advertisements.Advertisement.Banner.isShown = false;
        }

        /// <summary>Runs one frame: fixed steps and physics, Start, Update, Invokes and coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            inFrame = true;
            try
            {
                // Time moves by the fixed frameTime every frame rather than by elapsed wall-clock
                // time as in Unity, so frame timing does not depend on the machine running it.
                Time.Advance(frameTime);
                fixedAccumulator += Time.deltaTime;
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    RunStarts();
                    foreach (var b in Behaviours()) Send(b, "FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                    Time.inFixed = false;
                }
                RunStarts();
                foreach (var b in Behaviours()) Send(b, "Update");
                RunInvokes();
                foreach (var b in Behaviours()) Send(b, "LateUpdate");
                Input.EndFrame();
                foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
                destroyQueue.Clear();
            }
            finally { inFrame = false; Time.inFixed = false; }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s) { float end = Time.unscaledTime + s - 1e-4f; while (Time.unscaledTime < end) Frame(); }

        /// <summary>Sends OnApplicationPause to every script, as the OS does when the app goes away.</summary>
        public static void ApplicationPause(bool pause) { foreach (var b in Behaviours()) Call(b, "OnApplicationPause", pause); }

        internal static void LoadNow(string name)
        {
            foreach (GameObject go in scene.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            SceneManagement.SceneManager.activeName = name;
            Time.timeSinceLevelLoad = 0;
            if (builders.TryGetValue(name, out Action b)) Build(b);
        }

        static List<MonoBehaviour> Behaviours() =>
            scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void Send(MonoBehaviour b, string method)
        {
            if (b.destroyed || !b.enabled || !b.awoken || !b.gameObject.activeInHierarchy) return;
            Call(b, method);
        }

        static void RunStarts()
        {
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
        }

        static void RunInvokes()
        {
            foreach (Pending p in invokes.ToList())
            {
                if (!invokes.Contains(p)) continue;
                if (!p.target) { invokes.Remove(p); continue; }
                if (p.routine != null)
                {
                    if (!p.target.gameObject.activeInHierarchy) { invokes.Remove(p); continue; }
                    if (p.at <= Time.time + 1e-5f && p.atFrame <= Time.frameCount) Advance(p);
                }
                else if (p.at <= Time.time + 1e-5f)
                {
                    if (p.repeat >= 0) p.at += Math.Max(p.repeat, 1e-4f); else invokes.Remove(p);
                    Call(p.target, p.method);
                }
            }
        }

        internal static void Advance(Pending p)
        {
            bool more;
            try { more = p.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { invokes.Remove(p); return; }
            // Only WaitForSeconds delays a coroutine by time; any other yielded value resumes it
            // on the next frame, while Unity makes a coroutine that yields another coroutine wait
            // until that one ends.
            if (p.routine.Current is WaitForSeconds w) { p.at = Time.time + w.seconds; p.atFrame = 0; }
            else { p.at = 0; p.atFrame = Time.frameCount + 1; }
        }

        /// <summary>Calls a message by name, private ones included, as Unity does.</summary>
        public static void Call(MonoBehaviour target, string method, object arg = null)
        {
            if (!methods.TryGetValue((target.GetType(), method), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == method && m.GetParameters().Length <= 1));
                methods[(target.GetType(), method)] = found = list.ToArray();
            }
            MethodInfo mi = found.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1)) ?? found.FirstOrDefault();
            if (mi == null) return;
            try
            {
                object result = mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e)
        {
            // Each exception is kept in errors, but a repeat with the same message and stack trace
            // is not printed again, unlike Unity's console, which logs every occurrence.
            if (errors.Count == 0 || errors.All(x => x.Message != e.Message || x.StackTrace != e.StackTrace)) Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            errors.Add(e);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go.inScene || loading) return;
            foreach (Component c in go.components.ToList())
            {
                if (active) Wake(c);
                else if (c is MonoBehaviour b && b.awoken && b.enabled) Call(b, "OnDisable");
                if (go.activeInHierarchy != active) return;
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static IEnumerable<Component> SceneComponents(Type type) =>
            scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed);

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.awoken && b.enabled && go.activeInHierarchy) Call(b, "OnDisable");
                    if (b.awoken) Call(b, "OnDestroy");
                }
                go.transform.parentT?.children.Remove(go.transform);
                MarkDestroyed(go);
                scene.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b && b.awoken) { if (b.enabled) Call(b, "OnDisable"); Call(b, "OnDestroy"); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // ---- Instantiate: copies a hierarchy and its serialized fields, remapping inner references.

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            makingPrefab = true;
            GameObject root;
            try { root = CopyTree(source, map); }
            finally { makingPrefab = false; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            else if (parent == null) { root.transform.localPosition = source.transform.position; root.transform.localEulerAngles = source.transform.eulerAngles; }
            Register(root);
            if (!loading && root.activeInHierarchy) Wake(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name, from.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            to.tag = from.tag; to.layer = from.layer; to.self = from.self;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localEulerAngles = from.transform.localEulerAngles;
            to.transform.localScale = from.transform.localScale;
            map[from] = to; map[from.transform] = to.transform;
            foreach (Component c in from.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = to;
                to.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (Transform child in from.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentT = to.transform;
                to.transform.children.Add(childCopy.transform);
            }
            return to;
        }

        /// <summary>An object put under a prefab becomes part of the prefab.</summary>
        internal static void LeaveScene(GameObject go)
        {
            go.inScene = false; scene.Remove(go);
            foreach (Transform child in go.transform.children) LeaveScene(child.gameObject);
        }

        static void Register(GameObject go)
        {
            go.inScene = true; scene.Add(go);
            foreach (Transform child in go.transform.children) Register(child.gameObject);
        }

        static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (Component c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Host).Assembly);

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>What Unity's serializer gives a new component: empty strings, lists, arrays and serializable classes.</summary>
        internal static void InitSerializedFields(object target, int depth = 0)
        {
            // Types from this stub's own assembly are skipped, and nesting stops once depth passes
            // 4, while Unity's serializer goes down to a depth of 10.
            if (depth > 4 || target.GetType().Assembly == typeof(Host).Assembly) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false))
                {
                    object inner = Activator.CreateInstance(t, true);
                    InitSerializedFields(inner, depth + 1);
                    f.SetValue(target, inner);
                }
            }
        }
    }
}
