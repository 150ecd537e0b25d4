// Stand-in for Unity's physics: colliders as boxes, spheres and capsules with world bounds,
// raycasts and overlap queries against those bounds, and the trigger messages
// (OnTriggerEnter/Stay/Exit) as colliders meet, checked once a frame. Rigidbodies do not simulate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        protected virtual Vector3 LocalExtents { get { return Vector3.one * 0.5f; } }
        public Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(LocalExtents, transform.lossyScale);
                Quaternion q = transform.rotation;
                Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
                Vector3 w = new Vector3(
                    Math.Abs(ax.x * e.x) + Math.Abs(ay.x * e.y) + Math.Abs(az.x * e.z),
                    Math.Abs(ax.y * e.x) + Math.Abs(ay.y * e.y) + Math.Abs(az.y * e.z),
                    Math.Abs(ax.z * e.x) + Math.Abs(ay.z * e.y) + Math.Abs(az.z * e.z));
                return new Bounds(transform.TransformPoint(center), w * 2);
            }
        }
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 LocalExtents { get { return Vector3.one * radius; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        protected override Vector3 LocalExtents
        {
            get
            {
                Vector3 e = Vector3.one * radius;
                e[direction] = Math.Max(radius, height / 2);
                return e;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        static IEnumerable<Collider> All()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.Live);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in All())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(ray.origin)) continue;
                float d;
                if (Slab(ray, b, out d) && d <= best)
                {
                    best = d; found = true;
                    hit = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
                }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        static bool Slab(Ray r, Bounds b, out float dist)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            dist = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(r.direction[i]) < 1e-8f)
                {
                    if (r.origin[i] < min[i] || r.origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - r.origin[i]) / r.direction[i], t2 = (max[i] - r.origin[i]) / r.direction[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && SphereMeets(c.bounds, position, radius)).ToArray();
        }

        static bool SphereMeets(Bounds b, Vector3 p, float r)
        {
            Vector3 min = b.min, max = b.max;
            Vector3 q = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return (q - p).sqrMagnitude <= r * r;
        }

        /// <summary>Sends the trigger messages: a pair meets when one of them is a trigger and one has a Rigidbody.</summary>
        internal static void Step()
        {
            List<Collider> all = All().ToList();
            List<Collider> moving = all.Where(c => c.attachedRigidbody != null).ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Collider a in moving)
            {
                Bounds ba = a.bounds;
                Rigidbody ra = a.attachedRigidbody;
                foreach (Collider b in all)
                {
                    if (a == b || (!a.isTrigger && !b.isTrigger)) continue;
                    Rigidbody rb = b.attachedRigidbody;
                    if (rb != null && ra == rb) continue;
                    if (rb != null && now.Contains(Tuple.Create(b, a))) continue;
                    if (ba.Intersects(b.bounds)) now.Add(Tuple.Create(a, b));
                }
            }
            HashSet<Tuple<Collider, Collider>> before = touching;
            touching = now;
            foreach (var p in before.Where(p => !now.Contains(p)).ToList()) Tell(p, "OnTriggerExit");
            foreach (var p in now) Tell(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static void Tell(Tuple<Collider, Collider> p, string message)
        {
            if (!p.Item1.destroyed && p.Item1.gameObject.activeInHierarchy) Engine.Send(p.Item1.gameObject, message, p.Item2);
            if (!p.Item2.destroyed && p.Item2.gameObject.activeInHierarchy) Engine.Send(p.Item2.gameObject, message, p.Item1);
        }
    }
}
