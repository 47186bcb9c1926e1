// Stand-in for UnityEngine's Camera: maps world, viewport and screen points from its position (rotation ignored), renders nothing (Unity is not available here).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private bool _orthographic = true;
        private float _orthographicSize = 5f;
        private float _fieldOfView = 60f;
        private float _nearClipPlane = 0.3f;
        private float _aspect = -1f;
        /// <summary>
        /// The pixel rectangle defaults to a fixed 1920 by 1080 instead of following the screen
        /// size as Unity's does.
        /// </summary>
        private Rect _pixelRect = new Rect(0f, 0f, 1920f, 1080f);
        private Color _backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        private int _cullingMask = -1;
        private RenderTexture _targetTexture;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera == null || !camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                // With no camera tagged MainCamera this falls back to the first active, enabled
                // camera, whereas Unity returns null.
                return first;
            }
        }

        public bool orthographic
        {
            get { return _orthographic; }
            set { _orthographic = value; }
        }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public float nearClipPlane
        {
            get { return _nearClipPlane; }
            set { _nearClipPlane = value; }
        }

        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f); }
            set { _aspect = value; }
        }

        public Rect pixelRect
        {
            get { return _targetTexture != null ? new Rect(0f, 0f, _targetTexture.width, _targetTexture.height) : _pixelRect; }
            set { _pixelRect = value; }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public int cullingMask
        {
            get { return _cullingMask; }
            set { _cullingMask = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        /// <summary>
        /// Depth is the plain world z distance from the camera and x and y map along world axes, as
        /// rotation is not applied; Unity measures along the camera's own view axes.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float distance = position.z - c.z;
            float halfHeight = HalfHeightAt(distance);
            float halfWidth = halfHeight * aspect;
            float vx = halfWidth != 0f ? (position.x - c.x) / (2f * halfWidth) + 0.5f : 0.5f;
            float vy = halfHeight != 0f ? (position.y - c.y) / (2f * halfHeight) + 0.5f : 0.5f;
            return new Vector3(vx, vy, distance);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * halfWidth, c.y + (position.y - 0.5f) * 2f * halfHeight, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float vx = r.width != 0f ? (position.x - r.x) / r.width : 0f;
            float vy = r.height != 0f ? (position.y - r.y) / r.height : 0f;
            return new Vector3(vx, vy, position.z);
        }

        public Ray ViewportPointToRay(Vector3 pos)
        {
            if (_orthographic)
            {
                // Orthographic rays always point along world forward here, while Unity uses the
                // way the camera faces.
                return new Ray(ViewportToWorldPoint(new Vector3(pos.x, pos.y, _nearClipPlane)), Vector3.forward);
            }
            Vector3 c = transform.position;
            Vector3 onPlane = ViewportToWorldPoint(new Vector3(pos.x, pos.y, 1f));
            return new Ray(c, (onPlane - c).normalized);
        }

        private float HalfHeightAt(float distance)
        {
            if (_orthographic)
            {
                return _orthographicSize;
            }
            return distance * (float)Math.Tan(_fieldOfView * 0.5f * Math.PI / 180.0);
        }
    }
}
