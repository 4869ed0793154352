// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and RectTransform. Objects live in the host's scene (see Host.cs); a destroyed object
// compares equal to null and converts to false, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Host.Clone(original, position, rotation, parent);
        public static void Destroy(Object obj) { if (obj) Host.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) { if (obj is Component c) obj = c.gameObject; if (obj is GameObject g) g.transform.root.gameObject.keep = true; }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Host.SceneComponents(type).ToArray();
            Array arr = Array.CreateInstance(type, found.Length);
            Array.Copy(found, arr, found.Length);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, inScene, keep;
        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is accepted here, and FindGameObjectsWithTag simply finds no match for an
        /// unknown tag. Unity throws for a tag not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!Host.makingPrefab) { inScene = true; Host.scene.Add(this); }
            foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (self == value) return;
            bool before = activeInHierarchy;
            self = value;
            if (before != activeInHierarchy) Host.ActivationChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Host.InitSerializedFields(c);
            components.Add(c);
            if (inScene && !Host.loading && activeInHierarchy) Host.Wake(c);
            return c;
        }

        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool inactive)
        {
            if (!inactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, list, inactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !c.Equals(null)) return c;
            }
            return default;
        }
        public bool CompareTag(string t) => tag == t;
        public static GameObject FindGameObjectWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string t) => Host.scene.Where(g => !g.destroyed && g.tag == t && g.activeInHierarchy).ToArray();
        /// <summary>
        /// Compares whole names only. Unity's Find treats a name containing '/' as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string n) => Host.scene.FirstOrDefault(g => !g.destroyed && g.name == n && g.activeInHierarchy);
        public void SendMessage(string method, object value = null)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) Host.Call(mb, method, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool awoken, started;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour m && awoken && gameObject.activeInHierarchy) Host.Call(m, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string method, float time) => Host.invokes.Add(new Host.Pending { target = this, method = method, at = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string method, float time, float repeat) => Host.invokes.Add(new Host.Pending { target = this, method = method, at = Time.time + time, repeat = repeat });
        public void CancelInvoke() => Host.invokes.RemoveAll(p => p.target == (object)this && p.method != null);
        public void CancelInvoke(string method) => Host.invokes.RemoveAll(p => p.target == (object)this && p.method == method);
        /// <summary>
        /// Starts even when the GameObject is inactive. Unity refuses to start a coroutine on an
        /// inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var p = new Host.Pending { target = this, routine = routine, at = Time.time };
            Host.invokes.Add(p);
            Host.Advance(p);
            return new Coroutine();
        }
    }

    public class Coroutine { }
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        Vector3 localEuler;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, euler = eulerAngles;
            bool wasActive = gameObject.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (p != null && !p.gameObject.inScene && gameObject.inScene) Host.LeaveScene(gameObject);
            if (worldPositionStays) { position = pos; eulerAngles = euler; }
            if (wasActive != gameObject.activeInHierarchy) Host.ActivationChanged(gameObject, !wasActive);
        }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// Searches direct children by exact name only. Unity's Find also accepts a '/'-separated
        /// path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 e = eulerAngles * Mathf.Deg2Rad, s = lossyScale;
            Vector3 v = w - position;
            float cy = Mathf.Cos(-e.y), sy = Mathf.Sin(-e.y);
            v = new Vector3(v.x * cy + v.z * sy, v.y, -v.x * sy + v.z * cy);
            float cx = Mathf.Cos(-e.x), sx = Mathf.Sin(-e.x);
            v = new Vector3(v.x, v.y * cx - v.z * sx, v.y * sx + v.z * cx);
            float cz = Mathf.Cos(-e.z), sz = Mathf.Sin(-e.z);
            v = new Vector3(v.x * cz - v.y * sz, v.x * sz + v.y * cz, v.z);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }
        public Vector3 localEulerAngles { get => localEuler; set => localEuler = Quaternion.Wrap(value); }
        public Vector3 eulerAngles
        {
            // World angles are the parent's plus the local ones, axis by axis. Unity composes
            // rotations as quaternions, so the results match only for rotations about one shared
            // axis, such as turns about y alone.
            get => parentT == null ? localEuler : Quaternion.Wrap(parentT.eulerAngles + localEuler);
            set => localEuler = Quaternion.Wrap(parentT == null ? value : value - parentT.eulerAngles);
        }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        /// <summary>
        /// Always an empty matrix here. Unity's holds the full local-to-world transform.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => new Matrix4x4();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Maps straight to localPosition. In Unity the anchored position is the pivot's offset
        /// from the anchor reference point, so the two agree only when that point coincides with
        /// the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
