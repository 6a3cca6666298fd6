// Stand-in for UnityEngine (2D physics: Physics2D queries, LayerMask, ContactFilter2D, RaycastHit2D):
// plain stand-in that runs the game headless; the queries are real geometry over circle, box and
// capsule colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            OverlapCircle(point, radius, layerMask, found);
            return found.ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            OverlapCircle(point, radius, layerMask, found);
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (collider == null || !PhysicsWorld.IsLive(collider)) return 0;
            Shape2D shape;
            if (!collider.GetShape(out shape)) return 0;
            Rigidbody2D ownBody = collider.attachedRigidbody;
            int n = 0;
            foreach (var c in PhysicsWorld.Colliders)
            {
                if (n >= results.Length) break;
                if (c == collider) continue;
                if (!contactFilter.useTriggers && c.isTrigger) continue;
                if (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << c.gameObject.layer)) == 0) continue;
                if (!PhysicsWorld.IsLive(c)) continue;
                if (ownBody != null && c.attachedRigidbody == ownBody) continue;
                Shape2D other;
                if (!c.GetShape(out other)) continue;
                if (Geometry2D.Overlaps(shape, other)) results[n++] = c;
            }
            return n;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, 0f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = end - start;
            return Raycast(start, d, d.magnitude, layerMask);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, Math.Max(0f, radius), direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        // Every layer collides with every layer (the project's own matrix is not in the sources).
        public static int GetLayerCollisionMask(int layer)
        {
            return PhysicsWorld.LayerCollisionMask(layer);
        }

        static void OverlapCircle(Vector2 point, float radius, int layerMask, List<Collider2D> found)
        {
            Shape2D probe = Shape2D.Circle(point, Math.Max(0f, radius));
            foreach (var c in PhysicsWorld.Colliders)
            {
                if (!QueryAccepts(c, layerMask)) continue;
                Shape2D s;
                if (c.GetShape(out s) && Geometry2D.Overlaps(probe, s)) found.Add(c);
            }
        }

        static bool QueryAccepts(Collider2D c, int layerMask)
        {
            // As Unity's defaults: queries see triggers, and a ray starting inside a collider hits it.
            if (c == null || (layerMask & (1 << c.gameObject.layer)) == 0) return false;
            return PhysicsWorld.IsLive(c);
        }

        // A ray (castRadius 0) or a circle swept from origin along direction; hits sorted by distance.
        static List<RaycastHit2D> Cast(Vector2 origin, float castRadius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            float maxDist = float.IsNaN(distance) ? 0f : Mathf.Clamp(distance, 0f, 1e7f);
            Vector2 dir = direction.sqrMagnitude > 1e-12f ? direction.normalized : Vector2.zero;
            if (dir == Vector2.zero) maxDist = 0f;
            foreach (var c in PhysicsWorld.Colliders)
            {
                if (!QueryAccepts(c, layerMask)) continue;
                Shape2D s;
                if (!c.GetShape(out s)) continue;
                float t; Vector2 normal;
                if (!Geometry2D.CastAgainst(s, castRadius, origin, dir, maxDist, out t, out normal)) continue;
                Vector2 centroid = origin + dir * t;
                Vector2 point = t <= 0f && castRadius <= 0f ? origin : centroid - normal * castRadius;
                hits.Add(new RaycastHit2D(c, point, normal, t));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }

    /// <summary>
    /// Unity's LayerMask also offers LayerToName; this stub has only value, the two int
    /// conversions, NameToLayer and GetMask.
    /// </summary>
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.mask = intVal; return m; }

        /// <summary>
        /// Names are looked up in the fixed table in PhysicsWorld, not in the project's layer
        /// settings as in Unity; an empty or unknown name gives -1, as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName) { return PhysicsWorld.NameToLayer(layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            if (layerNames == null) return 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) m |= 1 << layer;
            }
            return m;
        }
    }

    /// <summary>
    /// Only triggers and the layer mask are filtered here; Unity's ContactFilter2D can also filter
    /// by depth and normal angle, and this stub has no setters for those.
    /// </summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }
    }

    /// <summary>
    /// Holds only collider, point, normal and distance; Unity's RaycastHit2D also reports fraction,
    /// centroid, rigidbody and transform.
    /// </summary>
    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        Vector2 m_Point;
        Vector2 m_Normal;
        float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance;
        }

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }
}
