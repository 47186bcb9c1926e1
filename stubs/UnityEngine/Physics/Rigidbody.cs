// Stand-in for UnityEngine's Rigidbody (Unity is not available here): velocity and gravity, no rotation.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [NonSerialized] private Vector3 _velocity;

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        internal bool IsDynamic
        {
            get { return !isKinematic; }
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                _velocity = _velocity + Physics.gravity * dt;
            }
            if (_velocity.x != 0f || _velocity.y != 0f || _velocity.z != 0f)
            {
                transform.position = transform.position + _velocity * dt;
            }
        }

        internal void StopAlong(Vector3 normal)
        {
            float vn = Geo.Dot(_velocity, normal);
            if (vn < 0f)
            {
                _velocity = _velocity - normal * vn;
            }
        }
    }
}
