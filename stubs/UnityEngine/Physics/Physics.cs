// Stand-in for UnityEngine's Physics and RaycastHit (Unity is not available here): queries answered from the 3D collider shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get; set; } = DefaultGravity;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        // Sorted by distance, nearest first; colliders that contain the origin are not hit (as in Unity).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = ray.direction;
            if (Geo.Length(d) == 0f)
            {
                return hits.ToArray();
            }
            foreach (Collider col in PhysicsWorld.Colliders3D())
            {
                if (PhysicsWorld.InMask(col, layerMask) && col.GetShape().Raycast(ray.origin, d, maxDistance, out float t, out bool inside) && !inside)
                {
                    hits.Add(new RaycastHit(col, ray.origin + d * t, t));
                }
            }
            // The sort is this stub's own; Unity gives RaycastAll results in no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            PhysicsShape sphere = PhysicsShape.Capsule(position, position, radius, false);
            List<Collider> found = new List<Collider>();
            foreach (Collider col in PhysicsWorld.Colliders3D())
            {
                if (PhysicsWorld.InMask(col, layerMask) && PhysicsShape.Contact(sphere, col.GetShape(), out Vector3 normal) >= 0f)
                {
                    found.Add(col);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// No surface normal or rigidbody is kept here, unlike Unity's RaycastHit.
    /// </summary>
    public struct RaycastHit
    {
        private Collider _collider;
        private Vector3 _point;
        private float _distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            _collider = collider;
            _point = point;
            _distance = distance;
        }

        public Collider collider
        {
            get { return _collider; }
        }

        public Vector3 point
        {
            get { return _point; }
            set { _point = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        /// <summary>
        /// Always the collider's transform here; Unity's RaycastHit.transform gives the attached
        /// rigidbody's transform when there is one.
        /// </summary>
        public Transform transform
        {
            get { return _collider != null ? _collider.transform : null; }
        }
    }
}
