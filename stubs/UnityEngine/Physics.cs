// Stand-in for Unity's physics: rigidbodies that move by velocity, gravity and forces, box-shaped
// colliders (axis-aligned bounds), trigger and collision messages from overlaps, and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Velocity changes at once here, scaled by fixedDeltaTime for Force and Acceleration, while
    /// Unity collects the force and applies it in the next physics step.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>
    /// angularVelocity, centerOfMass and freezeRotation are only stored: this stub never rotates a
    /// body, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public bool useGravity = true, isKinematic, freezeRotation;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force / mass
                : mode == ForceMode.Acceleration ? force * dt : force * dt / mass;
        }

        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 dir = transform.position - position;
            float dist = dir.magnitude;
            if (dist > radius) return;
            AddForce((dir.normalized + Vector3.up * upwards).normalized * force * (1f - dist / radius), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual Vector3 LocalExtents => Vector3.one * 0.5f;
        internal virtual Vector3 LocalCenter => Vector3.zero;

        /// <summary>
        /// Every collider, spheres and capsules included, becomes the world axis-aligned box around
        /// its rotated local box, so overlaps and raycasts are coarser than Unity's exact shapes.
        /// </summary>
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(LocalCenter);
            Vector3 e = Vector3.Scale(LocalExtents, transform.lossyScale);
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            Vector3 w = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - w; max = c + w;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalExtents => size * 0.5f;
        internal override Vector3 LocalCenter => center;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalExtents => Vector3.one * radius;
        internal override Vector3 LocalCenter => center;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        internal override Vector3 LocalExtents => new Vector3(radius, Math.Max(radius, height / 2f), radius);
        internal override Vector3 LocalCenter => center;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.attachedRigidbody ? collider.attachedRigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        // A script hears each message about one collider once a step.
        static readonly HashSet<(MonoBehaviour, string, Component)> told = new HashSet<(MonoBehaviour, string, Component)>();

        static IEnumerable<Collider> Colliders() => Host.SceneComponents(typeof(Collider)).Cast<Collider>().Where(c => c.enabled);

        internal static void Clear() => touching.Clear();

        /// <summary>
        /// Bodies pass through each other here: overlaps only send messages and nothing pushes
        /// bodies apart, unlike Unity. OnCollisionStay and OnCollisionExit are never sent, while
        /// Unity sends both.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Host.SceneComponents(typeof(Rigidbody)).Cast<Rigidbody>().ToList())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
            var all = Colliders().Select(c => { c.Bounds(out Vector3 a, out Vector3 b); return (c, a, b, rb: c.attachedRigidbody); }).ToList();
            var now = new HashSet<(Collider, Collider)>();
            told.Clear();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var p = all[i]; var q = all[j];
                    if ((!p.rb && !q.rb) || p.rb == q.rb) continue;
                    if (p.a.x > q.b.x || q.a.x > p.b.x || p.a.y > q.b.y || q.a.y > p.b.y || p.a.z > q.b.z || q.a.z > p.b.z) continue;
                    now.Add((p.c, q.c));
                }
            foreach (var pair in now)
            {
                var (a, b) = pair;
                if (!a || !b) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                if (trigger) { Tell(a, b, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", b, false); Tell(b, a, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", a, false); }
                else if (!touching.Contains(pair))
                {
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra && !ra.isKinematic) || (rb && !rb.isKinematic))
                    {
                        Tell(a, b, "OnCollisionEnter", new Collision { collider = b }, true);
                        Tell(b, a, "OnCollisionEnter", new Collision { collider = a }, true);
                    }
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                var (a, b) = pair;
                if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                if (a.isTrigger || b.isTrigger) { Tell(a, b, "OnTriggerExit", b, false); Tell(b, a, "OnTriggerExit", a, false); }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Trigger messages go to the collider's own object; collisions also to its rigidbody's.</summary>
        static void Tell(Collider self, Collider other, string message, object arg, bool toBody)
        {
            if (!self || !other) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (toBody && rb && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
                    if (b && b.enabled && b.awoken && g.activeInHierarchy && told.Add((b, message, other))) Host.Call(b, message, arg);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Bounds(out Vector3 min, out Vector3 max);
                float t0 = float.MinValue, t1 = float.MaxValue;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float o = k == 0 ? origin.x : k == 1 ? origin.y : origin.z;
                    float d = k == 0 ? direction.x : k == 1 ? direction.y : direction.z;
                    float lo = k == 0 ? min.x : k == 1 ? min.y : min.z, hi = k == 0 ? max.x : k == 1 ? max.y : max.z;
                    if (Math.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float a = (lo - o) / d, b = (hi - o) / d;
                    t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
                    miss = t0 > t1;
                }
                if (miss || t0 < 0 || t0 > maxDistance || t0 >= best) continue;
                best = t0;
                hitInfo = new RaycastHit { point = origin + direction * t0, collider = c };
            }
            return hitInfo.collider != null;
        }

    }
}
