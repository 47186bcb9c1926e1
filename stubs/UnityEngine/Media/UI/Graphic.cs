// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic: colour and material kept, nothing drawn (Unity is not available here).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = Color.white;
        private Material m_Material;

        [NonSerialized] private Material _defaultMaterial;

        public virtual Color color
        {
            get { return m_Color; }
            // Only stores the colour; Unity's Graphic.color setter also marks the vertices dirty
            // so the mesh is rebuilt.
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (_defaultMaterial == null)
                {
                    _defaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return _defaultMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : gameObject.AddComponent<RectTransform>();
            }
        }

        private void Awake()
        {
            if (!(transform is RectTransform))
            {
                gameObject.AddComponent<RectTransform>();
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
