// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes and pixels in memory; images are read for their size and written as real PNGs; nothing is rendered.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        static Texture2D s_White;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// textureFormat, mipChain and linear are ignored: the pixels are kept as Color32 whatever
        /// the format, with no mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Resize(width, height);
        }

        public override int width { get => m_Width; set => throw new InvalidOperationException("Texture2D.width can't be set"); }
        public override int height { get => m_Height; set => throw new InvalidOperationException("Texture2D.height can't be set"); }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4) { name = "UnityWhite" };
                    var px = s_White.m_Pixels;
                    for (int i = 0; i < px.Length; i++) px[i] = new Color32(255, 255, 255, 255);
                }
                return s_White;
            }
        }

        void Resize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
        }

        // Pixel rows run bottom to top, as in Unity.
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels32: array size does not match the texture");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        /// <summary>
        /// Does nothing here, while Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies from the active render texture; nothing is rendered here, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>Takes the size of a PNG or JPEG image; the pixels stay blank (nothing is decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            Resize(w, h);
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = BigEndian(d, 16);
                h = BigEndian(d, 20);
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xFF || m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

        /// <summary>A real PNG (8-bit RGBA) of the texture's pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, m_Width);
            PutBigEndian(ihdr, 4, m_Height);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 6;  // colour type RGBA
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            PutBigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// depth and format are ignored; only the size is kept.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// Always reports success without allocating anything, while Unity creates the texture on
        /// the GPU.
        /// </summary>
        public bool Create() => true;
    }
}
