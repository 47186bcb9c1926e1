// Stand-in for UnityEngine's Texture2D: a real pixel array, bottom row first (Unity is not available here).
using System;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private Color[] _pixels = new Color[0];
        private TextureFormat _format = TextureFormat.RGBA32;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored and no mip levels exist; in Unity it decides whether mipmaps are
        /// made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Allocate(width, height);
            _format = textureFormat;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain)
        {
        }

        public override int width
        {
            get { return m_Width; }
            set { throw new NotSupportedException("Texture2D.width can not be set."); }
        }

        public override int height
        {
            get { return m_Height; }
            set { throw new NotSupportedException("Texture2D.height can not be set."); }
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0)
            {
                return Color.clear;
            }
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return _pixels[y * m_Width + x];
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return;
            }
            _pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            if (colors.Length < _pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels: array size " + colors.Length + " is smaller than the texture's " + _pixels.Length + " pixels.");
            }
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        /// <summary>
        /// Empty since the pixel array is the texture here; Unity's Apply uploads pixel changes to
        /// the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// makeNoLongerReadable is ignored and the pixels stay readable; in Unity, true drops the
        /// CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        internal void SetAll(int width, int height, Color[] pixels)
        {
            m_Width = width;
            m_Height = height;
            _pixels = pixels;
            _format = TextureFormat.RGBA32;
        }

        private void Allocate(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D size can not be negative.");
            }
            m_Width = width;
            m_Height = height;
            _pixels = new Color[width * height];
        }

        private int Wrap(int value, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                int m = value % size;
                return m < 0 ? m + size : m;
            }
            return Math.Clamp(value, 0, size - 1);
        }
    }
}
