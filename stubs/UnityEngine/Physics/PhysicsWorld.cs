// Stand-in for Unity's physics simulation step (Unity is not available here): integrates rigidbodies, pushes dynamic bodies out of solid colliders and sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        private const float ContactOffset = 0.01f;

        private static Dictionary<PairKey, Pair> _pairs = new Dictionary<PairKey, Pair>();

        private sealed class Entry
        {
            internal Component Collider;
            internal GameObject Owner;
            internal Component Body;
            internal GameObject BodyOwner;
            internal bool Trigger;
            internal int Motion;
            internal PhysicsShape Shape;
            internal Vector3 Velocity;
        }

        private sealed class Pair
        {
            internal Entry A;
            internal Entry B;
            internal bool Trigger;
            internal bool Is2D;
            internal Vector3 RelativeVelocity;
            internal bool Announced;
        }

        private readonly struct PairKey : IEquatable<PairKey>
        {
            private readonly Component _a;
            private readonly Component _b;
            private readonly bool _trigger;

            internal PairKey(Component a, Component b, bool trigger)
            {
                _a = a;
                _b = b;
                _trigger = trigger;
            }

            public bool Equals(PairKey o)
            {
                return _trigger == o._trigger
                    && ((ReferenceEquals(_a, o._a) && ReferenceEquals(_b, o._b)) || (ReferenceEquals(_a, o._b) && ReferenceEquals(_b, o._a)));
            }

            public override bool Equals(object obj)
            {
                return obj is PairKey k && Equals(k);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(_a) ^ RuntimeHelpers.GetHashCode(_b) ^ (_trigger ? 1 : 0);
            }
        }

        internal static void ResetState()
        {
            _pairs = new Dictionary<PairKey, Pair>();
            Physics.gravity = Physics.DefaultGravity;
            Physics2D.gravity = Physics2D.DefaultGravity;
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return;
            }
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb != null && rb.gameObject.activeInHierarchy)
                {
                    rb.Integrate(dt);
                }
            }
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb != null && rb.gameObject.activeInHierarchy)
                {
                    rb.Integrate(dt);
                }
            }
            Dictionary<PairKey, Pair> current = new Dictionary<PairKey, Pair>();
            Collide(Entries2D(), true, current);
            Collide(Entries3D(), false, current);
            Dictionary<PairKey, Pair> previous = _pairs;
            _pairs = current;
            foreach (KeyValuePair<PairKey, Pair> kv in previous)
            {
                if (current.TryGetValue(kv.Key, out Pair now))
                {
                    now.Announced = kv.Value.Announced;
                }
            }
            foreach (KeyValuePair<PairKey, Pair> kv in new List<KeyValuePair<PairKey, Pair>>(current))
            {
                if (_pairs.ContainsKey(kv.Key))
                {
                    Send(kv.Value, kv.Value.Announced ? "Stay" : "Enter");
                    kv.Value.Announced = true;
                }
            }
            foreach (KeyValuePair<PairKey, Pair> kv in previous)
            {
                if (!current.ContainsKey(kv.Key) && kv.Value.Announced)
                {
                    Send(kv.Value, "Exit");
                }
            }
        }

        // A collider is disabled, deactivated or destroyed (its OnDisable): its contacts end now, while it is still intact.
        internal static void ColliderGone(Component collider)
        {
            List<KeyValuePair<PairKey, Pair>> gone = new List<KeyValuePair<PairKey, Pair>>();
            foreach (KeyValuePair<PairKey, Pair> kv in _pairs)
            {
                if (ReferenceEquals(kv.Value.A.Collider, collider) || ReferenceEquals(kv.Value.B.Collider, collider))
                {
                    gone.Add(kv);
                }
            }
            foreach (KeyValuePair<PairKey, Pair> kv in gone)
            {
                _pairs.Remove(kv.Key);
            }
            foreach (KeyValuePair<PairKey, Pair> kv in gone)
            {
                if (kv.Value.Announced)
                {
                    Send(kv.Value, "Exit");
                }
            }
        }

        internal static List<Collider2D> Colliders2D()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static List<Collider> Colliders3D()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static bool InMask(Component c, int layerMask)
        {
            int layer = c.gameObject.layer;
            return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
        }

        private static List<Entry> Entries2D()
        {
            List<Entry> entries = new List<Entry>();
            foreach (Collider2D c in Colliders2D())
            {
                Rigidbody2D rb = c.attachedRigidbody;
                int motion = rb == null || rb.bodyType == RigidbodyType2D.Static ? 0 : rb.IsDynamic ? 2 : 1;
                entries.Add(new Entry
                {
                    Collider = c, Owner = c.gameObject, Body = rb, BodyOwner = rb != null ? rb.gameObject : null, Trigger = c.isTrigger,
                    Motion = motion, Shape = c.GetShape(), Velocity = rb != null ? rb.WorldVelocity : new Vector3(0f, 0f, 0f)
                });
            }
            return entries;
        }

        private static List<Entry> Entries3D()
        {
            List<Entry> entries = new List<Entry>();
            foreach (Collider c in Colliders3D())
            {
                Rigidbody rb = c.attachedRigidbody;
                entries.Add(new Entry
                {
                    Collider = c, Owner = c.gameObject, Body = rb, BodyOwner = rb != null ? rb.gameObject : null, Trigger = c.isTrigger,
                    Motion = rb == null ? 0 : rb.IsDynamic ? 2 : 1, Shape = c.GetShape(), Velocity = rb != null ? rb.velocity : new Vector3(0f, 0f, 0f)
                });
            }
            return entries;
        }

        // A pair takes part when one side has a rigidbody (triggers) or a dynamic one (collisions), as in Unity.
        private static void Collide(List<Entry> entries, bool is2D, Dictionary<PairKey, Pair> current)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry a = entries[i], b = entries[j];
                    if (a.Body != null && ReferenceEquals(a.Body, b.Body))
                    {
                        continue;
                    }
                    // Pairs are not filtered by layer here, unlike Unity, which skips pairs whose
                    // layers are turned off in the layer collision matrix.
                    bool trigger = a.Trigger || b.Trigger;
                    int motion = Math.Max(a.Motion, b.Motion);
                    if (trigger ? motion == 0 : motion < 2)
                    {
                        continue;
                    }
                    float depth = PhysicsShape.Contact(a.Shape, b.Shape, out Vector3 normal);
                    if (trigger ? depth <= 0f : depth < -ContactOffset)
                    {
                        continue;
                    }
                    current[new PairKey(a.Collider, b.Collider, trigger)] = new Pair
                    {
                        A = a, B = b, Trigger = trigger, Is2D = is2D, RelativeVelocity = a.Velocity - b.Velocity
                    };
                    if (!trigger && depth > 0f)
                    {
                        Resolve(a, b, normal, depth, entries);
                    }
                }
            }
        }

        // Pushes the dynamic side(s) out along the normal (from b to a) and stops their motion into each other.
        private static void Resolve(Entry a, Entry b, Vector3 normal, float depth, List<Entry> entries)
        {
            bool moveA = a.Motion == 2, moveB = b.Motion == 2;
            // Dynamic bodies split the overlap equally whatever their masses, and Push only
            // removes the approaching part of the velocity, with no bounce or friction, unlike
            // Unity's solver, which weighs the response by mass and applies physics materials.
            float share = moveA && moveB ? 0.5f : 1f;
            if (moveA)
            {
                Push(a.Body, normal * (depth * share), normal);
            }
            if (moveB)
            {
                Push(b.Body, normal * (-depth * share), normal * -1f);
            }
            foreach (Entry e in entries)
            {
                if (e.Body != null && ((moveA && ReferenceEquals(e.Body, a.Body)) || (moveB && ReferenceEquals(e.Body, b.Body))))
                {
                    e.Shape = e.Collider is Collider2D c2 ? c2.GetShape() : ((Collider)e.Collider).GetShape();
                }
            }
        }

        private static void Push(Component body, Vector3 delta, Vector3 normal)
        {
            Transform t = body.transform;
            t.position = t.position + delta;
            if (body is Rigidbody2D rb2)
            {
                rb2.StopAlong(normal);
            }
            else
            {
                ((Rigidbody)body).StopAlong(normal);
            }
        }

        private static void Send(Pair pair, string phase)
        {
            string name = (pair.Trigger ? "OnTrigger" : "OnCollision") + phase + (pair.Is2D ? "2D" : "");
            SendTo(pair.A, name, Argument(pair, pair.B, pair.A, pair.RelativeVelocity));
            SendTo(pair.B, name, Argument(pair, pair.A, pair.B, pair.RelativeVelocity * -1f));
        }

        private static object Argument(Pair pair, Entry other, Entry self, Vector3 relativeVelocity)
        {
            if (pair.Trigger)
            {
                return other.Collider;
            }
            if (pair.Is2D)
            {
                return new Collision2D((Collider2D)other.Collider, (Collider2D)self.Collider, new Vector2(relativeVelocity.x, relativeVelocity.y));
            }
            return new Collision((Collider)other.Collider, relativeVelocity);
        }

        private static void SendTo(Entry e, string name, object arg)
        {
            if (e.Owner != null && e.Owner.activeInHierarchy)
            {
                e.Owner.SendEngineMessage(name, arg);
            }
            if (e.BodyOwner != null && !ReferenceEquals(e.BodyOwner, e.Owner) && e.BodyOwner.activeInHierarchy)
            {
                e.BodyOwner.SendEngineMessage(name, arg);
            }
        }
    }
}
