// Stand-in for UnityEngine's ImageConversion: real PNG encoding and decoding of a Texture2D's pixels (Unity is not available here).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int width = tex.width;
            int height = tex.height;
            byte[] raw = new byte[height * (1 + width * 4)];
            int o = 0;
            for (int row = 0; row < height; row++)
            {
                int y = height - 1 - row;
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = tex.GetPixel(x, y);
                    raw[o++] = ToByte(c.r);
                    raw[o++] = ToByte(c.g);
                    raw[o++] = ToByte(c.b);
                    raw[o++] = ToByte(c.a);
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            byte[] header = new byte[13];
            WriteUInt(header, 0, (uint)width);
            WriteUInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        /// <summary>
        /// Only PNG data is accepted and markNonReadable is ignored; Unity also reads JPG data and,
        /// with markNonReadable set, frees the texture's readable pixel copy.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length < Signature.Length + 12)
            {
                return false;
            }
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }
            try
            {
                return Decode(tex, data);
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return false;
            }
        }

        private static bool Decode(Texture2D tex, byte[] data)
        {
            int width = 0;
            int height = 0;
            int bitDepth = 0;
            int colorType = 0;
            int interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream idat = new MemoryStream();
            int p = Signature.Length;
            while (p + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, p);
                string type = Encoding.ASCII.GetString(data, p + 4, 4);
                int start = p + 8;
                if (length < 0 || start + length + 4 > data.Length)
                {
                    return false;
                }
                if (Crc(data, p + 4, length + 4) != ReadUInt(data, start + length))
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, start);
                    height = (int)ReadUInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                {
                    palette = Slice(data, start, length);
                }
                else if (type == "tRNS")
                {
                    transparency = Slice(data, start, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                p = start + length + 4;
            }
            // Interlaced images and bit depths below 8 are refused here, and a palette image must
            // use 8 bits, while Unity loads these kinds of PNG as well.
            if (width <= 0 || height <= 0 || interlace != 0 || (bitDepth != 8 && bitDepth != 16))
            {
                return false;
            }
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (colorType == 3 && (palette == null || bitDepth != 8))
            {
                return false;
            }
            int bytesPerSample = bitDepth / 8;
            int bpp = channels * bytesPerSample;
            int stride = width * bpp;

            idat.Position = 0;
            MemoryStream inflated = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                z.CopyTo(inflated);
            }
            byte[] raw = inflated.ToArray();
            if (raw.Length < height * (stride + 1))
            {
                return false;
            }

            Color[] pixels = new Color[width * height];
            byte[] previous = new byte[stride];
            byte[] current = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int rowStart = row * (stride + 1);
                byte filter = raw[rowStart];
                Array.Copy(raw, rowStart + 1, current, 0, stride);
                Unfilter(filter, current, previous, bpp);
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = ReadColor(current, x * bpp, colorType, bytesPerSample, palette, transparency);
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            tex.SetAll(width, height, pixels);
            return true;
        }

        private static void Unfilter(byte filter, byte[] line, byte[] previous, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int left = i >= bpp ? line[i - bpp] : 0;
                int up = previous[i];
                int upLeft = i >= bpp ? previous[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 0: add = 0; break;
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4: add = Paeth(left, up, upLeft); break;
                    default: throw new InvalidDataException("Unknown PNG filter " + filter);
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        private static Color ReadColor(byte[] line, int at, int colorType, int bytesPerSample, byte[] palette, byte[] transparency)
        {
            switch (colorType)
            {
                case 0:
                {
                    float v = line[at] / 255f;
                    float a = 1f;
                    if (transparency != null && transparency.Length >= 2 && Sample16(line, at, bytesPerSample) == (transparency[0] << 8 | transparency[1]))
                    {
                        a = 0f;
                    }
                    return new Color(v, v, v, a);
                }
                case 2:
                {
                    float a = 1f;
                    if (transparency != null && transparency.Length >= 6
                        && Sample16(line, at, bytesPerSample) == (transparency[0] << 8 | transparency[1])
                        && Sample16(line, at + bytesPerSample, bytesPerSample) == (transparency[2] << 8 | transparency[3])
                        && Sample16(line, at + 2 * bytesPerSample, bytesPerSample) == (transparency[4] << 8 | transparency[5]))
                    {
                        a = 0f;
                    }
                    return new Color(line[at] / 255f, line[at + bytesPerSample] / 255f, line[at + 2 * bytesPerSample] / 255f, a);
                }
                case 3:
                {
                    int index = line[at];
                    if (index * 3 + 2 >= palette.Length)
                    {
                        return Color.clear;
                    }
                    float a = transparency != null && index < transparency.Length ? transparency[index] / 255f : 1f;
                    return new Color(palette[index * 3] / 255f, palette[index * 3 + 1] / 255f, palette[index * 3 + 2] / 255f, a);
                }
                case 4:
                {
                    float v = line[at] / 255f;
                    return new Color(v, v, v, line[at + bytesPerSample] / 255f);
                }
                default:
                    return new Color(line[at] / 255f, line[at + bytesPerSample] / 255f, line[at + 2 * bytesPerSample] / 255f, line[at + 3 * bytesPerSample] / 255f);
            }
        }

        private static int Sample16(byte[] line, int at, int bytesPerSample)
        {
            return bytesPerSample == 2 ? (line[at] << 8 | line[at + 1]) : line[at];
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }

        private static byte[] Slice(byte[] data, int start, int length)
        {
            byte[] slice = new byte[length];
            Array.Copy(data, start, slice, 0, length);
            return slice;
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            byte[] chunk = new byte[body.Length + 12];
            WriteUInt(chunk, 0, (uint)body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(body, 0, chunk, 8, body.Length);
            WriteUInt(chunk, 8 + body.Length, Crc(chunk, 4, body.Length + 4));
            stream.Write(chunk, 0, chunk.Length);
        }

        private static void WriteUInt(byte[] buffer, int at, uint value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        private static uint ReadUInt(byte[] buffer, int at)
        {
            return (uint)(buffer[at] << 24 | buffer[at + 1] << 16 | buffer[at + 2] << 8 | buffer[at + 3]);
        }

        private static uint Crc(byte[] buffer, int start, int length)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + length; i++)
            {
                crc = _crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
