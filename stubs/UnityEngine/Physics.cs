// Stand-in for the Unity engine: 2D colliders and ray queries (rectangles in the x/y plane, no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> enabledColliders = new List<Collider2D>();

        public bool isTrigger;
        public Vector2 offset = Vector2.zero;

        protected void OnEnable() { if (!enabledColliders.Contains(this)) enabledColliders.Add(this); }
        protected void OnDisable() { enabledColliders.Remove(this); }

        // Whether a point given in the collider's local space lies in its shape.
        internal abstract bool ContainsLocal(Vector2 local);

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x, local.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool ContainsLocal(Vector2 local)
        {
            return Mathf.Abs(local.x - offset.x) <= Mathf.Abs(size.x) / 2f && Mathf.Abs(local.y - offset.y) <= Mathf.Abs(size.y) / 2f;
        }
    }

    /// <summary>
    /// Rigidbody2D has no members in this stub, while Unity's Rigidbody2D carries velocity, mass,
    /// body type and the like; nothing here is ever simulated.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers = true;

        /// <summary>
        /// Does nothing in this stub; Unity pushes pending Transform changes into the 2D physics
        /// world here, but these ray queries read each collider's transform when they run, so there
        /// is nothing to push.
        /// </summary>
        public static void SyncTransforms() { }

        // Colliders whose shape holds the point where the ray crosses their z plane, nearest first.
        public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = RayHits(ray, distance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        static List<Collider2D> Queryable(int layerMask)
        {
            Collider2D.enabledColliders.RemoveAll(c => c == null);
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D collider in Collider2D.enabledColliders)
            {
                if (collider == null || !collider.isActiveAndEnabled) continue;
                if (collider.isTrigger && !queriesHitTriggers) continue;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                result.Add(collider);
            }
            return result;
        }

        static List<RaycastHit2D> RayHits(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector3 origin = ray.origin, direction = ray.direction;
            if (direction.z == 0f) return hits;
            foreach (Collider2D collider in Queryable(layerMask))
            {
                float t = (collider.transform.position.z - origin.z) / direction.z;
                if (t < 0f || t > distance) continue;
                Vector2 point = new Vector2(origin.x + direction.x * t, origin.y + direction.y * t);
                if (!collider.OverlapPoint(point)) continue;
                hits.Add(new RaycastHit2D { collider = collider, point = point, distance = t });
            }
            // Stable: equal distances keep the colliders' enable order.
            return hits.OrderBy(h => h.distance).ToList();
        }
    }
}
