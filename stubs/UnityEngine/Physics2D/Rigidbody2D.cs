// Stand-in for UnityEngine (2D physics: Rigidbody2D, Collision2D, ContactPoint2D): plain stand-in that
// runs the game headless; bodies really move by their velocity, forces and drag each physics step.
using System;

namespace UnityEngine
{
    public class Rigidbody2D : Component, IRegistryEntry
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1f;
        public float drag;
        public float gravityScale = 1f;
        public bool simulated = true;

        [NonSerialized] internal int registryIndex = -1;
        int IRegistryEntry.RegistryIndex { get { return registryIndex; } set { registryIndex = value; } }
        [NonSerialized] internal Vector2 pendingForce;
        [NonSerialized] internal bool hasMove;
        [NonSerialized] internal Vector2 moveTarget;

        /// <summary>
        /// The position reads and writes the transform directly, so setting it moves the object at
        /// once. Unity's Rigidbody2D.position works on the physics body instead, and the change
        /// reaches the transform only after the next physics step.
        /// </summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        // Moves the body to the position at the next physics step.
        public void MovePosition(Vector2 position)
        {
            moveTarget = position;
            hasMove = true;
            PhysicsWorld.Register(this);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            PhysicsWorld.Register(this);
            if (mode == ForceMode2D.Impulse) velocity += force * InverseMass;
            else pendingForce += force;
        }

        internal float InverseMass { get { return mass > 1e-4f ? 1f / mass : 1e4f; } }

        internal bool IsLive
        {
            get { return this != null && simulated && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void Awake() { PhysicsWorld.Register(this); }
        internal void OnEnable() { PhysicsWorld.Register(this); }
        internal void OnDisable() { PhysicsWorld.Unregister(this); }
        internal void OnDestroy() { PhysicsWorld.Unregister(this); }
    }

    public struct ContactPoint2D
    {
        Vector2 m_Point;

        internal ContactPoint2D(Vector2 point) { m_Point = point; }

        public Vector2 point { get { return m_Point; } }
    }

    // What a collider receives in OnCollision*2D: the other collider and the contact points.
    public class Collision2D
    {
        Collider2D m_Collider;
        ContactPoint2D[] m_Contacts;

        internal Collision2D(Collider2D collider, ContactPoint2D[] contacts)
        {
            m_Collider = collider;
            m_Contacts = contacts;
        }

        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, m_Contacts.Length);
            Array.Copy(m_Contacts, contacts, n);
            return n;
        }
    }
}
