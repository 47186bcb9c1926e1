// Stand-in for UnityEngine's LineRenderer and TrailRenderer: they keep their points and draw nothing (Unity is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private List<Vector3> _positions = new List<Vector3>();

        public int positionCount
        {
            get { return _positions.Count; }
            set
            {
                int count = Math.Max(0, value);
                while (_positions.Count > count)
                {
                    _positions.RemoveAt(_positions.Count - 1);
                }
                while (_positions.Count < count)
                {
                    _positions.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _positions.Count)
            {
                _positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < _positions.Count ? _positions[index] : Vector3.zero;
        }

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                return;
            }
            for (int i = 0; i < positions.Length && i < _positions.Count; i++)
            {
                _positions[i] = positions[i];
            }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>
        /// Empty because no trail points are kept here; Unity's TrailRenderer.Clear removes every
        /// point of the trail.
        /// </summary>
        public void Clear()
        {
        }
    }
}
