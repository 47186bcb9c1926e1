// Stand-in for UnityEngine's Renderer, MeshRenderer and SkinnedMeshRenderer: they keep what is set and draw nothing (Unity is not available here).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        private int _sortingOrder;
        private string _sortingLayerName = "Default";

        [NonSerialized] private Material _material;
        [NonSerialized] private bool _instanced;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material material
        {
            get
            {
                if (!_instanced || _material == null)
                {
                    _material = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material(Shader.Find(DefaultShaderName));
                    _sharedMaterial = _material;
                    _instanced = true;
                }
                return _material;
            }
            set
            {
                _sharedMaterial = value;
                _material = value;
                _instanced = value != null;
            }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _material = null;
                _instanced = false;
            }
        }

        /// <summary>
        /// Only one material slot exists here: the getter wraps material in a one-element array and
        /// the setter keeps just the first entry, whereas Unity keeps every material of the array.
        /// </summary>
        public Material[] materials
        {
            get { return new Material[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return _sortingLayerName; }
            set { _sortingLayerName = value; }
        }

        internal virtual string DefaultShaderName
        {
            get { return "Standard"; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
