// Stand-in for UnityEngine's Material and Shader: named shader properties kept in dictionaries, nothing drawn (Unity is not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader _shader;
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            _shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            _shader = source._shader;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
            _scales = new Dictionary<string, Vector2>(source._scales);
        }

        public Shader shader
        {
            get { return _shader; }
            set { _shader = value; }
        }

        public Color color
        {
            get { return _colors.TryGetValue("_Color", out Color c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return _offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero; }
            set { _offsets["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return _scales.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.one; }
            set { _scales["_MainTex"] = value; }
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return _floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out Color c) ? c : Color.clear;
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return _textures.TryGetValue(name, out Texture t) ? t : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// Any non-null name gives a shader here, made on the first request and reused for later
        /// calls with that name; Unity's Shader.Find returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (!_found.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                _found[name] = shader;
            }
            return shader;
        }
    }
}
