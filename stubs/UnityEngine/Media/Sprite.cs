// Stand-in for UnityEngine's Sprite: a texture region with a pivot (Unity is not available here).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _normalizedPivot;
        private float _pixelsPerUnit = 100f;

        private Sprite()
        {
        }

        public Texture2D texture
        {
            get { return _texture; }
        }

        public Rect rect
        {
            get { return _rect; }
        }

        public Vector2 pivot
        {
            get { return new Vector2(_normalizedPivot.x * _rect.width, _normalizedPivot.y * _rect.height); }
        }

        public float pixelsPerUnit
        {
            get { return _pixelsPerUnit; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Unity's Sprite.Create refuses a rect that reaches outside the texture; this stub
            // takes any rect.
            Sprite sprite = new Sprite();
            sprite._texture = texture;
            sprite._rect = rect;
            sprite._normalizedPivot = pivot;
            sprite._pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            return sprite;
        }
    }
}
