// Stand-in for UnityEngine's Light and RenderSettings: they keep what is set and light nothing (Unity is not available here).
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        private float _intensity = 1f;
        private Color _color = Color.white;
        private float _range = 10f;

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float range
        {
            get { return _range; }
            set { _range = value; }
        }
    }

    public sealed class RenderSettings : Object
    {
        private RenderSettings()
        {
        }

        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        public static Color subtractiveShadowColor { get; set; } = new Color(0.42f, 0.478f, 0.627f, 1f);

        public static Light sun { get; set; }
    }
}
