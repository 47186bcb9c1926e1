// Stand-in for UnityEngine's Bounds and BoundsInt (Unity is not available here); plain data, the game only names them.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    [Serializable]
    public struct BoundsInt
    {
    }
}
