// Stand-in for Unity's physics (UnityEngine), plain: sphere and axis-aligned box colliders, trigger and
// collision enter/exit messages after each fixed step, raycasts and overlap queries. Nothing is simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool live => enabled && !destroyed && gameObject.activeInHierarchy;
        /// <summary>
        /// Places the centre using the transform's position and rotation but never its scale, so
        /// centre, radius and size stay unscaled. Unity scales a collider's centre and extents by
        /// its transform's scale.
        /// </summary>
        internal Vector3 worldCenter(Vector3 center) => transform.position + transform.rotation * center;
        internal abstract Bounds bounds { get; }
    }

    internal struct Bounds
    {
        public Vector3 min, max;
        public bool sphere;
        public Vector3 center;
        public float radius;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds bounds
        {
            get
            {
                Vector3 c = worldCenter(center);
                return new Bounds { sphere = true, center = c, radius = radius, min = c - Vector3.one * radius, max = c + Vector3.one * radius };
            }
        }
    }

    /// <summary>Axis-aligned: its rotation is not applied to its size.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds bounds
        {
            get
            {
                Vector3 c = worldCenter(center);
                return new Bounds { center = c, min = c - size / 2f, max = c + size / 2f };
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public void Sleep() => velocity = Vector3.zero;
    }

    public class Collision
    {
        public Collider collider { get; }
        public Transform transform => collider.transform;
        internal Collision(Collider collider) { this.collider = collider; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Clear() => contacts.Clear();

        static List<Collider> Live(int layerMask) =>
            Engine.components.OfType<Collider>().Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        /// <summary>Sends enter messages for pairs that began to overlap and exit messages for pairs that stopped; a
        /// collider that is disabled or inactive drops out with no message.</summary>
        internal static void Simulate()
        {
            List<Collider> live = Live(~0);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    // Any overlapping pair on two different objects gets messages here, whether or
                    // not either one has a Rigidbody. Unity sends enter and exit messages only
                    // when one of the pair has a Rigidbody attached.
                    if (live[i].gameObject != live[j].gameObject && Overlap(live[i].bounds, live[j].bounds)) { now.Add((live[i], live[j])); }
                }
            }

            var previous = contacts;
            contacts = now;
            foreach (var pair in now.Where(p => !previous.Contains(p))) { Message(pair, "Enter"); }
            foreach (var pair in previous.Where(p => !now.Contains(p) && p.Item1.live && p.Item2.live)) { Message(pair, "Exit"); }
        }

        static void Message((Collider a, Collider b) pair, string phase)
        {
            if (pair.a.isTrigger || pair.b.isTrigger)
            {
                Engine.SendAll(pair.a.gameObject, "OnTrigger" + phase, pair.b);
                Engine.SendAll(pair.b.gameObject, "OnTrigger" + phase, pair.a);
            }
            else
            {
                Engine.SendAll(pair.a.gameObject, "OnCollision" + phase, new Collision(pair.b));
                Engine.SendAll(pair.b.gameObject, "OnCollision" + phase, new Collision(pair.a));
            }
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            if (a.sphere && b.sphere) { return Vector3.Distance(a.center, b.center) < a.radius + b.radius; }
            if (a.sphere || b.sphere)
            {
                Bounds s = a.sphere ? a : b, box = a.sphere ? b : a;
                return Vector3.Distance(s.center, Closest(box, s.center)) < s.radius;
            }
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
        }

        static Vector3 Closest(Bounds box, Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y), Mathf.Clamp(p.z, box.min.z, box.max.z));

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
        {
            Bounds query = new Bounds { sphere = true, center = position, radius = radius };
            return Live(layerMask).Where(c => Overlap(query, c.bounds)).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = ~0) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>The nearest hit on the mask; a ray that starts inside a collider does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider c in Live(layerMask))
            {
                float? t = Intersect(c.bounds, origin, d);
                if (t.HasValue && t.Value <= nearest)
                {
                    nearest = t.Value;
                    // Only point and collider are filled in. Unity's RaycastHit also gives
                    // distance, normal and more.
                    hitInfo = new RaycastHit { point = origin + d * t.Value, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        static float? Intersect(Bounds b, Vector3 o, Vector3 d)
        {
            if (b.sphere)
            {
                Vector3 oc = o - b.center;
                float half = Vector3.Dot(oc, d), c = oc.sqrMagnitude - b.radius * b.radius, disc = half * half - c;
                if (c <= 0f || disc < 0f) { return null; }
                float t = -half - Mathf.Pow(disc, 0.5f);
                return t < 0f ? null : t;
            }

            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
            if (Enumerable.Range(0, 3).All(i => origin[i] > min[i] && origin[i] < max[i])) { return null; }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) { return null; }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (far < Mathf.Max(near, 0f)) { return null; }
            return near;
        }
    }
}
