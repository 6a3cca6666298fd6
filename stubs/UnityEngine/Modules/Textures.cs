// Stand-in for UnityEngine (textures and sprites): plain stand-in that runs the game headless.
// Textures hold their size and pixels; EncodeToPNG writes a real PNG. Sprites hold their rects.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        internal Texture() { }

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        internal void SetSize(int w, int h)
        {
            m_Width = w;
            m_Height = h;
        }
    }

    public class Texture2D : Texture
    {
        [SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;
        private Color[] m_Pixels;

        // Blank placeholder (Resources): an empty texture.
        internal Texture2D() : this(0, 0) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mipmap levels are kept, whereas Unity allocates a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            SetSize(Mathf.Max(0, width), Mathf.Max(0, height));
            m_Format = textureFormat;
            m_Pixels = new Color[this.width * this.height];
        }

        private Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color[width * height];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Unity clamps or repeats out-of-range coordinates according to the texture's wrap
            // mode; this stub returns transparent black instead.
            if (x < 0 || y < 0 || x >= width || y >= height) return Color.clear;
            return Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        // Nothing is ever drawn, so the active render target reads as transparent black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 0f));
        }

        /// <summary>
        /// Unity uploads the pixels to the GPU here; this stub keeps pixels only in memory, so
        /// GetPixel and EncodeToPNG already see SetPixel changes without Apply.
        /// </summary>
        public void Apply() { }

        // A real PNG of the texture's size (at least 1x1) with its pixels, RGB or RGBA by format.
        public byte[] EncodeToPNG()
        {
            int w = Mathf.Max(1, width), h = Mathf.Max(1, height);
            bool alpha = m_Format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            var raw = new byte[h * (1 + w * channels)];
            int k = 0;
            for (int row = h - 1; row >= 0; row--) // PNG rows go top to bottom; texture rows bottom up
            {
                raw[k++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = GetPixel(x, row);
                    raw[k++] = ToByte(c.r);
                    raw[k++] = ToByte(c.g);
                    raw[k++] = ToByte(c.b);
                    if (alpha) raw[k++] = ToByte(c.a);
                }
            }

            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var ihdr = new byte[13];
                PutInt(ihdr, 0, w);
                PutInt(ihdr, 4, h);
                ihdr[8] = 8;                         // bit depth
                ihdr[9] = (byte)(alpha ? 6 : 2);     // colour type: RGBA or RGB
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte ToByte(float v)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
        }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = ModuleCrc32.Update(0xFFFFFFFFu, head, 4, 4);
            crc = ModuleCrc32.Update(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            PutInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private int m_Depth;

        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            SetSize(width, height);
            m_Depth = depth;
        }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        [SerializeField] private float m_PixelsPerUnit = 100f;

        // Blank placeholder (Resources, SpriteAtlas): an empty rect, 100 pixels per unit.
        internal Sprite() { }

        internal Sprite(string spriteName) { name = spriteName; }

        public Rect rect
        {
            get { return default(Rect); }
        }

        public Rect textureRect
        {
            get { return default(Rect); }
        }

        public Vector2 pivot
        {
            get { return Vector2.zero; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }
    }

    // CRC-32 (PNG chunks, Animator.StringToHash).
    internal static class ModuleCrc32
    {
        private static readonly uint[] Table = MakeTable();

        private static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        internal static uint Update(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++) crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        internal static uint Of(string s)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(s ?? "");
            return Update(0xFFFFFFFFu, bytes, 0, bytes.Length) ^ 0xFFFFFFFFu;
        }
    }
}
