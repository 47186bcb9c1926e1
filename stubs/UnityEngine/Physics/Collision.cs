// Stand-in for UnityEngine's Collision and Collision2D (Unity is not available here): what the collision messages pass.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Collision and Collision2D, no contact points or impulse are kept here.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }

        public Rigidbody rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other, Collider2D self, Vector2 relativeVelocity)
        {
            collider = other;
            otherCollider = self;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Vector2 relativeVelocity { get; }

        public Rigidbody2D rigidbody
        {
            get { return collider.attachedRigidbody; }
        }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }
}
