// Stand-in for UnityEngine's SpriteRenderer: it keeps its sprite, colour, flips and size and draws nothing (Unity is not available here).
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = Color.white;
        private bool _flipX;
        private bool _flipY;
        private bool _sizeSet;
        private Vector2 _size = Vector2.one;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool flipX
        {
            get { return _flipX; }
            set { _flipX = value; }
        }

        public bool flipY
        {
            get { return _flipY; }
            set { _flipY = value; }
        }

        public Vector2 size
        {
            get
            {
                if (!_sizeSet && _sprite != null && _sprite.pixelsPerUnit > 0f)
                {
                    return new Vector2(_sprite.rect.width / _sprite.pixelsPerUnit, _sprite.rect.height / _sprite.pixelsPerUnit);
                }
                return _size;
            }
            set
            {
                _size = value;
                _sizeSet = true;
            }
        }

        internal override string DefaultShaderName
        {
            get { return "Sprites/Default"; }
        }
    }
}
