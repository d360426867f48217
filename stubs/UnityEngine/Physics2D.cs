// Stand-in for Unity's Physics2D: queries test against the bounds of the Collider2D components present
// (enabled, on active objects, in the layer mask): boxes, no rotation. Nothing moves by physics. Each physics step
// (after FixedUpdate) tells the scripts on the objects of two colliders, one a trigger and one with a Rigidbody2D
// (not the same), that they began (OnTriggerEnter2D) or stopped (OnTriggerExit2D) overlapping, by the same bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// Every layer but Unity's "Ignore Raycast" (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// The first collider whose bounds overlap the box (angle is not used: no rotation).
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Vector2 extents = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) / 2f;
            foreach (var col in Colliders(layerMask, null))
                if (Overlaps(point, extents, col)) return col;
            return null;
        }

        static bool Overlaps(Vector2 point, Vector2 extents, Collider2D col)
        {
            Vector2 gap = (Vector2)col.transform.position - point, reach = col.Extents + extents;
            return Mathf.Abs(gap.x) < reach.x && Mathf.Abs(gap.y) < reach.y;
        }

        /// The pairs of colliders that overlapped at the last step (trigger and body as Step asks).
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// The trigger callbacks of one physics step: exits first, then enters; a destroyed collider's pair ends with
        /// an exit to the other only.
        internal static void Step()
        {
            var all = Object.FindObjectsOfType<Collider2D>().Where(col => col.enabled)
                .Select(col => (col, body: col.GetComponentInParent<Rigidbody2D>())).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    if ((a.col.isTrigger || b.col.isTrigger) && (a.body || b.body) && a.body != b.body
                        && Overlaps(a.col.transform.position, a.col.Extents, b.col))
                        now.Add((a.col, b.col));
                }
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b))) Tell(a, b, c => c.OnTriggerExit2D);
            foreach (var (a, b) in now)
                if (!touching.Contains((a, b))) Tell(a, b, c => c.OnTriggerEnter2D);
            touching = now;
        }

        static void Tell(Collider2D a, Collider2D b, Func<Callbacks, System.Reflection.MethodInfo> message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                if (self)
                    foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
                        if (mb.awoken) Callbacks.Call(mb, message(mb.callbacks), other);
        }

        /// The colliders whose bounds overlap the circle, into results (as many as fit); returns how many.
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int count = 0;
            foreach (var col in Colliders(layerMask, null))
            {
                if (count == results.Length) break;
                Vector2 center = col.transform.position, near = point - center;
                near = new Vector2(Mathf.Clamp(near.x, -col.Extents.x, col.Extents.x), Mathf.Clamp(near.y, -col.Extents.y, col.Extents.y));
                if ((point - center - near).sqrMagnitude <= radius * radius) results[count++] = col;
            }
            return count;
        }

        /// The colliders present in layerMask, leaving out self and those on self's Rigidbody2D.
        static IEnumerable<Collider2D> Colliders(int layerMask, Collider2D self)
        {
            var body = self != null ? self.GetComponentInParent<Rigidbody2D>() : null;
            return Object.FindObjectsOfType<Collider2D>().Where(col => col.enabled && col != self
                && (layerMask & 1 << col.gameObject.layer) != 0
                && (body == null || col.GetComponentInParent<Rigidbody2D>() != body));
        }

        /// Sweeps a box of the given half size from origin along direction for distance against the other
        /// colliders' bounds (a ray when extents is zero). A collider already overlapping at the start is hit
        /// at distance 0 with the normal against the direction. Hits go into results nearest first.
        internal static int Sweep(Collider2D self, Vector2 origin, Vector2 extents, Vector2 direction, float distance,
            ContactFilter2D filter, RaycastHit2D[] results)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<(float, RaycastHit2D)>();
            foreach (var col in Colliders(filter.Mask, self))
            {
                if (col.isTrigger && !filter.useTriggers) continue;
                Vector2 center = col.transform.position, reach = col.Extents + extents;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                Vector2 normal = -dir;
                bool apart = false;
                for (int axis = 0; axis < 2 && !apart; axis++)
                {
                    float o = origin[axis] - center[axis], d = dir[axis], r = reach[axis];
                    if (d == 0f)
                    {
                        apart = o <= -r || o >= r;
                        continue;
                    }
                    float t1 = (-r - o) / d, t2 = (r - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter)
                    {
                        enter = t1;
                        normal = Vector2.zero;
                        normal[axis] = -Math.Sign(d);
                    }
                    exit = Mathf.Min(exit, t2);
                }
                if (apart || enter > distance || exit <= 0f || enter >= exit) continue;
                float at = Mathf.Max(enter, 0f);
                Vector2 reached = origin + dir * at, min = center - col.Extents, max = center + col.Extents;
                var hit = new RaycastHit2D
                {
                    collider = col,
                    point = new Vector2(Mathf.Clamp(reached.x, min.x, max.x), Mathf.Clamp(reached.y, min.y, max.y)),
                    normal = enter < 0f ? -dir : normal,
                };
                hits.Add((at, hit));
            }
            int count = 0;
            foreach (var hit in hits.OrderBy(h => h.Item1))
            {
                if (count == results.Length) break;
                results[count++] = hit.Item2;
            }
            return count;
        }
    }
}
