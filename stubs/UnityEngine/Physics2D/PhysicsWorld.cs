// Stand-in for UnityEngine (2D physics world): plain stand-in that runs the game headless. Each physics
// step it moves the bodies, pushes dynamic bodies out of solid colliders, and sends the trigger and
// collision messages; it also keeps the layer names and the (all-on) layer collision matrix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps its slot in the physics lists, so it leaves them without a search.
    internal interface IRegistryEntry
    {
        int RegistryIndex { get; set; }
    }

    internal static class PhysicsWorld
    {
        // Gap under which two solid colliders still count as touching (as Box2D's contact skin).
        const float ContactSkin = 0.01f;
        const int SolverIterations = 4;

        static readonly string[] s_LayerNames = BuildLayerNames();
        static readonly int[] s_LayerMasks = BuildLayerMasks();

        static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        static readonly List<Effector2D> s_Effectors = new List<Effector2D>();
        static readonly Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();
        static int s_NextId = 1;
        static int s_StepIndex;
        static bool s_Hooked;

        sealed class Contact
        {
            public Collider2D a, b;
            public bool trigger;
            public int lastStep;
        }

        sealed class Body
        {
            public Rigidbody2D rb;
            public bool dynamic;
            public float invMass;
            public Vector2 delta;
        }

        sealed class Entry
        {
            public Collider2D c;
            public Shape2D shape;
            public Vector2 min, max;
            public Body body;
            public int layer;
            public bool trigger;
            public Shape2D Current { get { return body != null ? shape.Moved(body.delta) : shape; } }
        }

        struct Pair
        {
            public Entry a, b;
            public bool trigger;
        }

        enum Phase { Enter, Stay, Exit }

        struct Message
        {
            public Phase phase;
            public Contact contact;
            public Vector2 point;
        }

        // ---- layers ----

        static string[] BuildLayerNames()
        {
            // A fixed table replaces the project's layer settings, which Unity reads from the
            // editor's tag manager; slots left unnamed stay null, so NameToLayer finds no layer
            // there.
            var names = new string[32];
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast";
            names[4] = "Water"; names[5] = "UI";
            string[] game = { "Terrain", "Enemy", "Neutral", "Player", "Damage", "Trigger", "Obstacle", "InteractiveObject", "FogOfWar" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
            return names;
        }

        static int[] BuildLayerMasks()
        {
            var masks = new int[32];
            for (int i = 0; i < 32; i++) masks[i] = Physics2D.AllLayers;
            return masks;
        }

        internal static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            return Array.IndexOf(s_LayerNames, name);
        }

        internal static int LayerCollisionMask(int layer)
        {
            return layer >= 0 && layer < 32 ? s_LayerMasks[layer] : 0;
        }

        static bool LayersCollide(int a, int b)
        {
            return (LayerCollisionMask(a) & (1 << b)) != 0 && (LayerCollisionMask(b) & (1 << a)) != 0;
        }

        // ---- registry ----

        internal static List<Collider2D> Colliders { get { return s_Colliders; } }

        static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineHost.AfterFixedUpdate += Step;
            EngineHost.AfterReset += Clear;
        }

        internal static void Register(Collider2D c)
        {
            if (c.registryIndex < 0 && c.physicsId == 0) c.physicsId = s_NextId++;
            Add(s_Colliders, c);
        }

        internal static void Unregister(Collider2D c)
        {
            if (Remove(s_Colliders, c)) EndContactsOf(c);
        }

        internal static void Register(Rigidbody2D rb) { Add(s_Bodies, rb); }
        internal static void Unregister(Rigidbody2D rb) { Remove(s_Bodies, rb); }
        internal static void Register(Effector2D e) { Add(s_Effectors, e); }
        internal static void Unregister(Effector2D e) { Remove(s_Effectors, e); }

        static void Add<T>(List<T> list, T item) where T : class, IRegistryEntry
        {
            Hook();
            if (item.RegistryIndex >= 0) return;
            item.RegistryIndex = list.Count;
            list.Add(item);
        }

        // Swaps the last entry into the freed slot; false when the item was not registered.
        static bool Remove<T>(List<T> list, T item) where T : class, IRegistryEntry
        {
            if (item.RegistryIndex < 0) return false;
            int i = item.RegistryIndex, last = list.Count - 1;
            if (i <= last && ReferenceEquals(list[i], item))
            {
                list[i] = list[last];
                list[i].RegistryIndex = i;
                list.RemoveAt(last);
            }
            item.RegistryIndex = -1;
            return true;
        }

        // A collider takes part in physics: enabled, on an active GameObject, its body simulated.
        internal static bool IsLive(Collider2D c)
        {
            if (c == null || !c.isActiveAndEnabled) return false;
            Rigidbody2D rb = c.attachedRigidbody;
            return rb == null || rb.simulated;
        }

        static void Clear()
        {
            foreach (var c in s_Colliders) c.registryIndex = -1;
            foreach (var rb in s_Bodies) rb.registryIndex = -1;
            foreach (var e in s_Effectors) e.registryIndex = -1;
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Effectors.Clear();
            s_Contacts.Clear();
            s_StepIndex = 0;
        }

        static long Key(Collider2D a, Collider2D b)
        {
            int x = Math.Min(a.physicsId, b.physicsId), y = Math.Max(a.physicsId, b.physicsId);
            return ((long)x << 32) | (uint)y;
        }

        // A collider left physics (disabled, deactivated or destroyed): its contacts end now.
        static void EndContactsOf(Collider2D c)
        {
            if (s_Contacts.Count == 0) return;
            var ended = new List<Contact>();
            foreach (var kv in s_Contacts)
                if (ReferenceEquals(kv.Value.a, c) || ReferenceEquals(kv.Value.b, c)) ended.Add(kv.Value);
            foreach (var ct in ended) s_Contacts.Remove(Key(ct.a, ct.b));
            foreach (var ct in ended) Dispatch(new Message { phase = Phase.Exit, contact = ct });
        }

        // ---- the physics step ----

        static void Step()
        {
            s_StepIndex++;
            float dt = Time.fixedDeltaTime;

            foreach (var e in s_Effectors.ToArray())
                if (e != null && e.isActiveAndEnabled) e.ApplyForces();

            var bodies = new Dictionary<Rigidbody2D, Body>();
            foreach (var rb in s_Bodies.ToArray())
            {
                if (rb == null || !rb.IsLive) continue;
                Integrate(rb, dt);
                bodies[rb] = new Body
                {
                    rb = rb,
                    dynamic = rb.bodyType == RigidbodyType2D.Dynamic,
                    invMass = rb.InverseMass
                };
            }

            List<Entry> entries = BuildEntries(bodies);
            List<Pair> pairs = FindPairs(entries);
            Solve(pairs);
            foreach (var body in bodies.Values)
            {
                if (body.delta == Vector2.zero) continue;
                Transform t = body.rb.transform;
                t.position = t.position + new Vector3(body.delta.x, body.delta.y, 0f);
            }
            foreach (var m in UpdateContacts(pairs)) Dispatch(m);
        }

        static void Integrate(Rigidbody2D rb, float dt)
        {
            if (rb.hasMove)
            {
                rb.hasMove = false;
                rb.position = rb.moveTarget;
            }
            if (rb.bodyType == RigidbodyType2D.Static)
            {
                rb.pendingForce = Vector2.zero;
                return;
            }
            if (rb.bodyType == RigidbodyType2D.Dynamic)
            {
                Vector2 v = rb.velocity + rb.pendingForce * (rb.InverseMass * dt);
                if (rb.drag > 0f) v *= 1f / (1f + dt * rb.drag);
                rb.velocity = v;
            }
            rb.pendingForce = Vector2.zero;
            if (rb.velocity != Vector2.zero)
            {
                Transform t = rb.transform;
                t.position = t.position + new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0f);
            }
        }

        static List<Entry> BuildEntries(Dictionary<Rigidbody2D, Body> bodies)
        {
            var entries = new List<Entry>();
            foreach (var c in s_Colliders.ToArray())
            {
                if (!IsLive(c)) continue;
                Shape2D s;
                if (!c.GetShape(out s)) continue;
                var e = new Entry { c = c, shape = s, layer = c.gameObject.layer, trigger = c.isTrigger };
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb != null)
                {
                    Body body;
                    if (!bodies.TryGetValue(rb, out body))
                    {
                        body = new Body { rb = rb, dynamic = false, invMass = 0f };
                        bodies[rb] = body;
                    }
                    e.body = body;
                }
                s.GetAabb(out e.min, out e.max);
                entries.Add(e);
            }
            entries.Sort((x, y) => x.min.x != y.min.x ? x.min.x.CompareTo(y.min.x) : x.c.physicsId.CompareTo(y.c.physicsId));
            return entries;
        }

        // Sweep over x, then the pair rules: layers that collide, not parts of one body, and something
        // to report (a trigger, or a solid pair with a dynamic body).
        static List<Pair> FindPairs(List<Entry> entries)
        {
            const float margin = 0.1f;
            var pairs = new List<Pair>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (b.min.x > a.max.x + margin) break;
                    if (b.min.y > a.max.y + margin || a.min.y > b.max.y + margin) continue;
                    if (!LayersCollide(a.layer, b.layer)) continue;
                    if (a.body != null && a.body == b.body) continue;
                    // Two colliders without a body under one hierarchy never pair here; this rule
                    // has no counterpart in Unity.
                    if (a.body == null && b.body == null && SameHierarchy(a.c.transform, b.c.transform)) continue;
                    bool trigger = a.trigger || b.trigger;
                    // Unlike Unity, where colliders without a Rigidbody2D never touch each other,
                    // a trigger pair is kept here even when neither collider has a body; a solid
                    // pair needs at least one dynamic body, as in Unity by default.
                    if (!trigger && !IsDynamic(a) && !IsDynamic(b)) continue;
                    pairs.Add(new Pair { a = a, b = b, trigger = trigger });
                }
            }
            return pairs;
        }

        static bool IsDynamic(Entry e) { return e.body != null && e.body.dynamic; }

        static bool SameHierarchy(Transform x, Transform y)
        {
            for (Transform t = x; t != null; t = t.parent) if (ReferenceEquals(t, y)) return true;
            for (Transform t = y; t != null; t = t.parent) if (ReferenceEquals(t, x)) return true;
            return false;
        }

        // Pushes dynamic bodies out of solid colliders (split by mass between two dynamic bodies) and
        // takes away the velocity that drives them into each other.
        static void Solve(List<Pair> pairs)
        {
            for (int iter = 0; iter < SolverIterations; iter++)
            {
                bool moved = false;
                foreach (var p in pairs)
                {
                    if (p.trigger) continue;
                    Vector2 n, point; float depth;
                    Geometry2D.Penetration(p.a.Current, p.b.Current, out n, out depth, out point);
                    if (depth <= 1e-5f) continue;
                    bool da = IsDynamic(p.a), db = IsDynamic(p.b);
                    float wa = da && db ? p.a.body.invMass / (p.a.body.invMass + p.b.body.invMass) : (da ? 1f : 0f);
                    if (da) Push(p.a.body, n, depth * wa);
                    if (db) Push(p.b.body, -n, depth * (1f - wa));
                    moved = true;
                }
                if (!moved) break;
            }
        }

        /// <summary>
        /// Only the velocity component along the normal is taken away, so a contact has no friction
        /// and no bounce here; Unity's solver applies the friction and bounciness of the physics
        /// material.
        /// </summary>
        static void Push(Body body, Vector2 n, float amount)
        {
            body.delta += n * amount;
            Vector2 v = body.rb.velocity;
            float into = Vector2.Dot(v, n);
            if (into < 0f) body.rb.velocity = v - n * into;
        }

        static List<Message> UpdateContacts(List<Pair> pairs)
        {
            var messages = new List<Message>();
            foreach (var p in pairs)
            {
                Shape2D sa = p.a.Current, sb = p.b.Current;
                if (!Geometry2D.Overlaps(sa, sb, p.trigger ? 0f : ContactSkin)) continue;
                long key = Key(p.a.c, p.b.c);
                Contact ct;
                Phase phase = Phase.Stay;
                if (s_Contacts.TryGetValue(key, out ct) && ct.trigger != p.trigger)
                {
                    s_Contacts.Remove(key);
                    messages.Add(new Message { phase = Phase.Exit, contact = ct });
                    ct = null;
                }
                if (ct == null)
                {
                    ct = new Contact { a = p.a.c, b = p.b.c, trigger = p.trigger };
                    s_Contacts[key] = ct;
                    phase = Phase.Enter;
                }
                ct.lastStep = s_StepIndex;
                var m = new Message { phase = phase, contact = ct };
                if (!p.trigger) Geometry2D.Penetration(sa, sb, out _, out _, out m.point);
                messages.Add(m);
            }
            var gone = new List<long>();
            foreach (var kv in s_Contacts)
                if (kv.Value.lastStep != s_StepIndex) gone.Add(kv.Key);
            foreach (var key in gone)
            {
                messages.Add(new Message { phase = Phase.Exit, contact = s_Contacts[key] });
                s_Contacts.Remove(key);
            }
            return messages;
        }

        // ---- messages ----

        static void Dispatch(Message m)
        {
            Contact ct = m.contact;
            if (m.phase != Phase.Exit)
            {
                // An earlier handler may have ended this contact already.
                Contact current;
                if (!s_Contacts.TryGetValue(Key(ct.a, ct.b), out current) || current != ct) return;
            }
            if (ct.trigger)
            {
                string name = m.phase == Phase.Enter ? "OnTriggerEnter2D" : m.phase == Phase.Stay ? "OnTriggerStay2D" : "OnTriggerExit2D";
                Send(ct.a, name, ct.b);
                Send(ct.b, name, ct.a);
            }
            else
            {
                string name = m.phase == Phase.Enter ? "OnCollisionEnter2D" : m.phase == Phase.Stay ? "OnCollisionStay2D" : "OnCollisionExit2D";
                // Each collision carries at most one contact point, the one Penetration gives for
                // the pair; Unity can report two points for one contact and fills more fields of
                // Collision2D, such as relativeVelocity.
                ContactPoint2D[] contacts = m.phase != Phase.Exit ? new[] { new ContactPoint2D(m.point) } : new ContactPoint2D[0];
                Send(ct.a, name, new Collision2D(ct.b, contacts));
                Send(ct.b, name, new Collision2D(ct.a, contacts));
            }
        }

        // To the collider's GameObject, and to its body's GameObject when that is another one.
        static void Send(Collider2D receiver, string name, object arg)
        {
            if (receiver == null) return;
            GameObject go = receiver.gameObject;
            Rigidbody2D rb = receiver.attachedRigidbody;
            go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
