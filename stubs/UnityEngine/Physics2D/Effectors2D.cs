// Stand-in for UnityEngine (2D physics: Effector2D, AreaEffector2D, PointEffector2D): plain stand-in
// that runs the game headless; AreaEffector2D really pushes the dynamic bodies inside its colliders,
// PointEffector2D is only a component that can be switched on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Effector2D : Behaviour, IRegistryEntry
    {
        [NonSerialized] internal int registryIndex = -1;
        int IRegistryEntry.RegistryIndex { get { return registryIndex; } set { registryIndex = value; } }

        // Called once per physics step, before the bodies move.
        internal virtual void ApplyForces() { }

        internal void OnEnable() { PhysicsWorld.Register(this); }
        internal void OnDisable() { PhysicsWorld.Unregister(this); }
        internal void OnDestroy() { PhysicsWorld.Unregister(this); }
    }

    public class AreaEffector2D : Effector2D
    {
        // Degrees, relative to the effector's rotation.
        public float forceAngle;
        public float forceMagnitude;

        internal override void ApplyForces()
        {
            if (forceMagnitude == 0f) return;
            var areas = new List<Shape2D>();
            foreach (var c in GetComponents<Collider2D>())
            {
                Shape2D s;
                if (PhysicsWorld.IsLive(c) && c.GetShape(out s)) areas.Add(s);
            }
            if (areas.Count == 0) return;
            float rad = (forceAngle + transform.eulerAngles.z) * Mathf.Deg2Rad;
            Vector2 force = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * forceMagnitude;
            Rigidbody2D ownBody = GetComponentInParent<Rigidbody2D>();
            var pushed = new HashSet<Rigidbody2D>();
            var all = PhysicsWorld.Colliders;
            for (int i = 0; i < all.Count; i++)
            {
                Collider2D c = all[i];
                if (c.isTrigger || !PhysicsWorld.IsLive(c)) continue;
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb == null || rb == ownBody || rb.bodyType != RigidbodyType2D.Dynamic || pushed.Contains(rb)) continue;
                Shape2D s;
                if (!c.GetShape(out s)) continue;
                foreach (var area in areas)
                {
                    if (!Geometry2D.Overlaps(area, s)) continue;
                    pushed.Add(rb);
                    rb.pendingForce += force;
                    break;
                }
            }
        }
    }

    public class PointEffector2D : Effector2D
    {
    }
}
