// Stand-in for UnityEngine (2D physics: Collider2D, BoxCollider2D, CircleCollider2D, CapsuleCollider2D):
// plain stand-in that runs the game headless; the shapes are real and placed in world space by the
// transform (position, rotation, scale).
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour, IRegistryEntry
    {
        public bool isTrigger;
        public Vector2 offset;

        [NonSerialized] internal int physicsId;
        [NonSerialized] internal int registryIndex = -1;
        int IRegistryEntry.RegistryIndex { get { return registryIndex; } set { registryIndex = value; } }

        // The nearest Rigidbody2D on this GameObject or above it.
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                float z = t != null ? t.position.z : 0f;
                Shape2D s;
                if (!GetShape(out s)) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
                Vector2 min, max;
                s.GetAabb(out min, out max);
                Vector2 c = (min + max) * 0.5f;
                return new Bounds(new Vector3(c.x, c.y, z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        // The world-space shape; false when the collider has none.
        internal virtual bool GetShape(out Shape2D shape)
        {
            shape = default(Shape2D);
            return false;
        }

        // World centre (transform point of offset), world axes and |lossyScale| of this collider.
        internal void Frame(out Vector2 center, out Vector2 ax, out Vector2 ay, out Vector2 scale)
        {
            Transform t = transform;
            center = t.TransformPoint(offset);
            Quaternion r = t.rotation;
            ax = Axis(r * Vector3.right, Vector2.right);
            ay = Axis(r * Vector3.up, Vector2.up);
            Vector3 ls = t.lossyScale;
            scale = new Vector2(Math.Abs(ls.x), Math.Abs(ls.y));
        }

        static Vector2 Axis(Vector3 v, Vector2 fallback)
        {
            Vector2 a = new Vector2(v.x, v.y);
            return a.sqrMagnitude > 1e-12f ? a.normalized : fallback;
        }

        // Messages dispatched by the core: the registry follows the enabled state.
        internal void OnEnable() { PhysicsWorld.Register(this); }
        internal void OnDisable() { PhysicsWorld.Unregister(this); }
        internal void OnDestroy() { PhysicsWorld.Unregister(this); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool GetShape(out Shape2D shape)
        {
            Vector2 c, ax, ay, sc;
            Frame(out c, out ax, out ay, out sc);
            shape = Shape2D.Circle(c, Math.Abs(radius) * Math.Max(sc.x, sc.y));
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool GetShape(out Shape2D shape)
        {
            Vector2 c, ax, ay, sc;
            Frame(out c, out ax, out ay, out sc);
            shape = Shape2D.Box(c, ax, ay, Math.Abs(size.x) * sc.x * 0.5f, Math.Abs(size.y) * sc.y * 0.5f);
            return true;
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);
        public CapsuleDirection2D direction = CapsuleDirection2D.Vertical;

        internal override bool GetShape(out Shape2D shape)
        {
            Vector2 c, ax, ay, sc;
            Frame(out c, out ax, out ay, out sc);
            float w = Math.Abs(size.x) * sc.x, h = Math.Abs(size.y) * sc.y;
            bool vertical = direction == CapsuleDirection2D.Vertical;
            float r = (vertical ? w : h) * 0.5f;
            float half = Math.Max(0f, (vertical ? h : w) * 0.5f - r);
            Vector2 along = vertical ? ay : ax;
            shape = Shape2D.Capsule(c - along * half, c + along * half, r);
            return true;
        }
    }
}
