// Stand-in for UnityEngine.Physics2D: no simulation; queries answered by plain geometry from the active, enabled Collider2D components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>
        /// This value is only stored. Nothing in this stub steps bodies, so unlike Unity's
        /// simulation it never moves a Rigidbody2D.
        /// </summary>
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static bool callbacksOnDisable { get; set; } = true;

        static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();

        static Physics2D() { Engine.Resetting += ResetState; }

        static void ResetState()
        {
            gravity = new Vector2(0f, -9.81f);
            queriesHitTriggers = true;
            queriesStartInColliders = true;
            callbacksOnDisable = true;
            ignoredPairs.Clear();
        }

        static (int, int) Pair(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        /// <summary>
        /// This only records the instance-ID pair, ordered low to high so that either argument
        /// order matches. No query here reads the set, and nothing is simulated, whereas in Unity
        /// the two colliders stop colliding.
        /// </summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (collider1 is null || collider2 is null) throw new ArgumentNullException(collider1 is null ? "collider1" : "collider2");
            if (ignore) ignoredPairs.Add(Pair(collider1, collider2)); else ignoredPairs.Remove(Pair(collider1, collider2));
        }

        static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                yield return c;
            }
        }

        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            if (distance < 0f) distance = 0f;
            bool point = direction.sqrMagnitude < 1e-12f;
            Vector2 d = point ? Vector2.zero : direction.normalized;
            foreach (var c in Candidates(layerMask, minDepth, maxDepth))
            {
                var shape = c.Shape();
                float t; Vector2 n;
                if (shape.Contains(origin))
                {
                    if (!queriesStartInColliders) continue;
                    t = 0f; n = -d;
                }
                else if (point || !shape.Ray(origin, d, distance, out t, out n)) continue;
                hits.Add(new RaycastHit2D
                {
                    collider = c, point = origin + d * t, normal = n, distance = t, centroid = origin + d * t,
                    fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance
                });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Candidates(layerMask, minDepth, maxDepth).Where(c => c.Shape().OverlapsCircle(point, radius)).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var box = Shape2D.Box(point, size, angle);
            return Candidates(layerMask, minDepth, maxDepth).Where(c => c.Shape().OverlapsPolygon(box)).ToArray();
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => OverlapBoxAll(point, size, angle, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => OverlapBoxAll((pointA + pointB) * 0.5f, new Vector2(Mathf.Abs(pointA.x - pointB.x), Mathf.Abs(pointA.y - pointB.y)), 0f, layerMask, minDepth, maxDepth);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Candidates(layerMask, minDepth, maxDepth).Where(c => c.Shape().Contains(point)).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => OverlapPointAll(point, layerMask, minDepth, maxDepth).FirstOrDefault();
    }

    // World-space shape of a collider: a circle, or an outline (closed polygon or open polyline).
    internal sealed class Shape2D
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public Vector2[] pts = new Vector2[0];
        public bool closed;

        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { circle = true, center = c, radius = r };
        public static Shape2D Outline(Vector2[] p, bool closed, float edgeRadius = 0f) => new Shape2D { pts = p, closed = closed, radius = edgeRadius };
        public static Shape2D Box(Vector2 c, Vector2 size, float angle)
        {
            var h = size * 0.5f;
            var q = Quaternion.Euler(0f, 0f, angle);
            var p = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
            for (int i = 0; i < 4; i++) p[i] = c + (Vector2)(q * (Vector3)p[i]);
            return Outline(p, true);
        }

        int SegmentCount => pts.Length < 2 ? 0 : closed ? pts.Length : pts.Length - 1;
        Vector2 A(int i) => pts[i];
        Vector2 B(int i) => pts[(i + 1) % pts.Length];

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return (p - (a + ab * t)).magnitude;
        }

        float OutlineDistance(Vector2 p)
        {
            if (pts.Length == 1) return (p - pts[0]).magnitude;
            float best = float.PositiveInfinity;
            for (int i = 0; i < SegmentCount; i++) best = Mathf.Min(best, SegmentDistance(p, A(i), B(i)));
            return best;
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            var r = b - a; var s = d - c;
            float den = Cross(r, s);
            if (Mathf.Abs(den) < 1e-12f) return SegmentDistance(a, c, d) < 1e-6f || SegmentDistance(b, c, d) < 1e-6f || SegmentDistance(c, a, b) < 1e-6f;
            float t = Cross(c - a, s) / den, u = Cross(c - a, r) / den;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        public bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius;
            if (!closed || pts.Length < 3) return pts.Length > 0 && OutlineDistance(p) <= radius + 1e-6f;
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                var a = pts[i]; var b = pts[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside || OutlineDistance(p) <= 1e-6f;
        }

        public bool Ray(Vector2 o, Vector2 d, float maxDistance, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity; normal = Vector2.zero;
            if (circle)
            {
                var m = o - center;
                float b = Vector2.Dot(m, d), c = m.sqrMagnitude - radius * radius;
                if (c > 0f && b > 0f) return false;
                float disc = b * b - c;
                if (disc < 0f) return false;
                t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
                if (t > maxDistance) return false;
                normal = (o + d * t - center).normalized;
                return true;
            }
            bool found = false;
            for (int i = 0; i < SegmentCount; i++)
            {
                var a = A(i); var s = B(i) - a;
                float den = Cross(d, s);
                if (Mathf.Abs(den) < 1e-12f) continue;
                float ti = Cross(a - o, s) / den, u = Cross(a - o, d) / den;
                if (ti < 0f || u < 0f || u > 1f || ti >= t) continue;
                t = ti; found = true;
                var n = new Vector2(-s.y, s.x).normalized;
                normal = Vector2.Dot(n, d) > 0f ? -n : n;
            }
            return found && t <= maxDistance;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            if (circle) return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
            return Contains(c) || (pts.Length > 0 && OutlineDistance(c) <= r + radius);
        }

        public bool OverlapsPolygon(Shape2D poly)
        {
            if (circle) return poly.OverlapsCircle(center, radius);
            foreach (var p in pts) if (poly.Contains(p)) return true;
            if (closed) foreach (var p in poly.pts) if (Contains(p)) return true;
            for (int i = 0; i < SegmentCount; i++)
                for (int j = 0; j < poly.SegmentCount; j++)
                    if (SegmentsCross(A(i), B(i), poly.A(j), poly.B(j))) return true;
            return false;
        }

        public Bounds Bounds(float z)
        {
            if (circle) return new Bounds(new Vector3(center.x, center.y, z), new Vector3(radius * 2f, radius * 2f, 0f));
            if (pts.Length == 0) return new Bounds(new Vector3(0f, 0f, z), Vector3.zero);
            var b = new Bounds(new Vector3(pts[0].x, pts[0].y, z), Vector3.zero);
            foreach (var p in pts) b.Encapsulate(new Vector3(p.x, p.y, z));
            if (radius > 0f) b.Expand(new Vector3(radius * 2f, radius * 2f, 0f));
            return b;
        }
    }
}
