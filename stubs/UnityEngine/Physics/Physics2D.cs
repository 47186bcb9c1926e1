// Stand-in for UnityEngine's Physics2D and RaycastHit2D (Unity is not available here): queries answered from the 2D collider shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        internal static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get; set; } = DefaultGravity;

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Vector3 p = new Vector3(point.x, point.y, 0f);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D col in PhysicsWorld.Colliders2D())
            {
                if (PhysicsWorld.InMask(col, layerMask) && col.GetShape().Distance(p) <= 0f)
                {
                    found.Add(col);
                }
            }
            return found.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 o = new Vector3(origin.x, origin.y, 0f);
            Vector3 d = Geo.Normalize(new Vector3(direction.x, direction.y, 0f));
            RaycastHit2D best = default(RaycastHit2D);
            float bestDistance = float.PositiveInfinity;
            if (Geo.Length(d) == 0f)
            {
                return best;
            }
            foreach (Collider2D col in PhysicsWorld.Colliders2D())
            {
                if (PhysicsWorld.InMask(col, layerMask) && col.GetShape().Raycast(o, d, distance, out float t, out bool inside) && t < bestDistance)
                {
                    bestDistance = t;
                    Vector3 p = o + d * t;
                    best = new RaycastHit2D(col, new Vector2(p.x, p.y), t);
                }
            }
            return best;
        }
    }

    /// <summary>
    /// No surface normal, fraction or rigidbody is kept here, unlike Unity's RaycastHit2D.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D _collider;
        private Vector2 _point;
        private float _distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            _collider = collider;
            _point = point;
            _distance = distance;
        }

        public Collider2D collider
        {
            get { return _collider; }
        }

        public Vector2 point
        {
            get { return _point; }
            set { _point = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public Transform transform
        {
            get { return _collider != null ? _collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit._collider != null;
        }
    }
}
