// Stand-in for UnityEngine's Rigidbody2D, RigidbodyType2D and ForceMode2D (Unity is not available here).
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2 _velocity;
        [NonSerialized] private float _angularVelocity;
        [NonSerialized] private Vector2 _force;
        [NonSerialized] private float _torque;

        public RigidbodyType2D bodyType { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public float angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                _velocity = new Vector2(_velocity.x + force.x / mass, _velocity.y + force.y / mass);
            }
            else
            {
                _force = new Vector2(_force.x + force.x, _force.y + force.y);
            }
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            // The torque arm is measured from transform.position here, unlike Unity, which
            // measures it from the body's world center of mass, so the two differ when the center
            // of mass is offset from the pivot.
            AddForce(force, mode);
            Vector3 c = transform.position;
            AddTorque((position.x - c.x) * force.y - (position.y - c.y) * force.x, mode);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                _angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else
            {
                _torque += torque;
            }
        }

        // Moment of inertia from the first collider on the body, as Unity derives it from the shapes.
        private float Inertia()
        {
            // Only the first Collider2D found counts here, unlike Unity, which derives inertia
            // from all colliders attached to the body.
            Collider2D col = GetComponent<Collider2D>();
            PhysicsShape shape = col != null ? col.GetShape() : default(PhysicsShape);
            float i = shape.IsBox
                ? mass * (4f * shape.Half.x * shape.Half.x + 4f * shape.Half.y * shape.Half.y) / 12f
                : mass * shape.Radius * shape.Radius * 0.5f;
            return i > 1e-4f ? i : mass / 6f;
        }

        internal bool IsDynamic
        {
            get { return bodyType == RigidbodyType2D.Dynamic; }
        }

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static)
            {
                _velocity = new Vector2(0f, 0f);
                _angularVelocity = 0f;
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                Vector2 g = Physics2D.gravity;
                float vx = _velocity.x + (g.x * gravityScale + _force.x / mass) * dt;
                float vy = _velocity.y + (g.y * gravityScale + _force.y / mass) * dt;
                float damp = 1f / (1f + drag * dt);
                _velocity = new Vector2(vx * damp, vy * damp);
                _angularVelocity = (_angularVelocity + _torque / Inertia() * Mathf.Rad2Deg * dt) / (1f + angularDrag * dt);
            }
            _force = new Vector2(0f, 0f);
            _torque = 0f;
            if (_velocity.x != 0f || _velocity.y != 0f)
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(p.x + _velocity.x * dt, p.y + _velocity.y * dt, p.z);
            }
            if (_angularVelocity != 0f)
            {
                Vector3 e = transform.eulerAngles;
                e.z += _angularVelocity * dt;
                transform.eulerAngles = e;
            }
        }

        internal Vector3 WorldVelocity
        {
            get { return new Vector3(_velocity.x, _velocity.y, 0f); }
        }

        // Removes the part of the velocity that moves against the contact normal.
        internal void StopAlong(Vector3 normal)
        {
            float vn = _velocity.x * normal.x + _velocity.y * normal.y;
            if (vn < 0f)
            {
                _velocity = new Vector2(_velocity.x - normal.x * vn, _velocity.y - normal.y * vn);
            }
        }
    }
}
