// Stand-in for UnityEngine physics: box colliders tested by their world-space axis-aligned bounds, and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public Bounds bounds => Physics.around(size * 0.5f, v => transform.TransformPoint(center + v));
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> boxes(int layerMask) => Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled && (layerMask & 1 << b.gameObject.layer) != 0);

        // the axis-aligned box around the 8 corners of a box of these half extents, each placed in the world
        internal static Bounds around(Vector3 half, Func<Vector3, Vector3> place)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            for (int i = 0; i < 8; ++i)
            {
                var c = place(Vector3.Scale(half, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
                min = Vector3.Min(min, c);
                max = Vector3.Max(max, c);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // slab test: a hit only in front of the origin; inside tells that the ray starts in the box
        static bool hitBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 n, out bool inside)
        {
            float tmax = float.PositiveInfinity;
            t = float.NegativeInfinity;
            n = default;
            for (int a = 0; a < 3; ++a)
            {
                float lo = (min[a] - o[a]) / d[a], hi = (max[a] - o[a]) / d[a];
                if (lo > hi) (lo, hi) = (hi, lo);
                if (lo > t)
                {
                    t = lo;
                    n = default;
                    n[a] = d[a] > 0 ? -1 : 1;
                }
                tmax = MathF.Min(tmax, hi);
            }
            inside = t <= 0 && tmax >= 0;
            return t <= tmax && t > 0;
        }

        static List<RaycastHit> cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool overlapsAtStart)
        {
            var d = direction.normalized;
            var r = new Vector3(radius, radius, radius);
            var hits = new List<RaycastHit>();
            foreach (var b in boxes(layerMask))
            {
                var bb = b.bounds;
                if (hitBox(origin, d, bb.min - r, bb.max + r, out float t, out var n, out bool inside) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = b });
                else if (inside && overlapsAtStart)
                    hits.Add(new RaycastHit { point = origin, normal = -d, collider = b });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            var hits = cast(ray.origin, ray.direction, 0, maxDistance, layerMask, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        // as a ray against the boxes grown by the radius; boxes the sphere starts in are hit at distance 0, as Unity's
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) =>
            cast(origin, direction, radius, maxDistance, layerMask, true).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var q = around(halfExtents, v => center + orientation * v);
            return boxes(layerMask).Where(b =>
            {
                var bb = b.bounds;
                for (int a = 0; a < 3; ++a)
                    if (bb.min[a] >= q.max[a] || bb.max[a] <= q.min[a]) return false;
                return true;
            }).ToArray<Collider>();
        }

        /// <summary>
        /// Does nothing, unlike Unity, which pushes pending Transform changes to the physics scene.
        /// Here every query reads BoxCollider.bounds from the transforms at call time.
        /// </summary>
        public static void SyncTransforms() { }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        // each name gets the next free number the first time it is seen
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number here, where Unity's NameToLayer gives -1. Only
            // Default is preset, so built-in names such as UI do not get Unity's numbers.
            if (!layers.TryGetValue(layerName, out int l))
                layers[layerName] = l = layers.Count;
            return l;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }
}
