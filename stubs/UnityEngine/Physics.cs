// Stand-in for Unity's 3D physics queries: box colliders with world bounds, raycasts and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        static Collider() { PlayerLoop.OnPhysics += Physics.CheckTriggers; }

        public Collider() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Takes part in queries: alive, enabled and on an active scene object.</summary>
        internal bool Live => !m_Destroyed && enabled && m_GameObject != null && !m_GameObject.IsAsset && m_GameObject.activeInHierarchy;

        internal virtual void WorldBounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The axis-aligned box around the collider's eight corners in world space.</summary>
        internal override void WorldBounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                var corner = center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z);
                var w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = default;
            foreach (var h in hits)
                if (hitInfo.collider == null || h.distance < hitInfo.distance) hitInfo = h;
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>Every live collider on a layer of the mask whose box the ray enters within maxDistance
        /// (a box holding the origin is not hit).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit>();
            var d = direction.normalized;
            foreach (var c in Collider.all.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.WorldBounds(out var min, out var max);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float o = At(origin, a), v = At(d, a), lo = At(min, a), hi = At(max, a);
                    if (Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (miss || near < 0 || near > maxDistance) continue;
                list.Add(new RaycastHit { collider = c, point = origin + d * near, distance = near });
            }
            return list.ToArray();
        }

        static float At(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Physics phase: OnTriggerEnter to the behaviours of both objects when a pair holding a trigger
        /// starts to overlap (x and y overlap, z ranges meet).</summary>
        internal static void CheckTriggers()
        {
            Collider.all.RemoveAll(c => c.m_Destroyed);
            var live = Collider.all.FindAll(c => c.Live);
            var bounds = new (Vector3 min, Vector3 max)[live.Count];
            for (int i = 0; i < live.Count; i++) live[i].WorldBounds(out bounds[i].min, out bounds[i].max);
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || a.m_GameObject == b.m_GameObject) continue;
                    var (amin, amax) = bounds[i];
                    var (bmin, bmax) = bounds[j];
                    if (amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z <= bmax.z && bmin.z <= amax.z)
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b))) entered.Add((a, b));
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                if (!a.m_Destroyed) Lifecycle.SendToObject(a.m_GameObject, "OnTriggerEnter", b);
                if (!b.m_Destroyed) Lifecycle.SendToObject(b.m_GameObject, "OnTriggerEnter", a);
            }
        }
    }
}
