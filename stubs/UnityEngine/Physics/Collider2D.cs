// Stand-in for UnityEngine's Collider2D, BoxCollider2D and CircleCollider2D (Unity is not available here).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal virtual PhysicsShape GetShape()
        {
            return PhysicsShape.Circle2D(transform, offset, 0f);
        }

        private void OnDisable()
        {
            PhysicsWorld.ColliderGone(this);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Box2D(transform, offset, size);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Circle2D(transform, offset, radius);
        }
    }
}
