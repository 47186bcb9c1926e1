// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider and CapsuleCollider (Unity is not available here).
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled && !value)
                {
                    PhysicsWorld.ColliderGone(this);
                }
                _enabled = value;
            }
        }

        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return GetShape().ClosestPoint(position);
        }

        internal virtual PhysicsShape GetShape()
        {
            return PhysicsShape.Sphere3D(transform, new Vector3(0f, 0f, 0f), 0f);
        }

        private void OnDisable()
        {
            PhysicsWorld.ColliderGone(this);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Box3D(transform, center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Sphere3D(transform, center, radius);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Capsule3D(transform, center, radius, height, direction);
        }
    }
}
