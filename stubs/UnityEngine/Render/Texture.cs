// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Graphics and ImageConversion: textures
// hold real pixels (bottom row first, as Unity); a render texture is one solid colour until pixels
// are copied into it; the screen is such a texture, cleared by the cameras that draw to it and
// written by Graphics.Blit(src, null). PNG through PngCodec.cs.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Texture.width can't be set"); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Texture.height can't be set"); } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // The colour at a pixel (x, y wrapped or clamped by wrapMode).
        internal virtual Color32 Pixel(int x, int y) { return new Color32(0, 0, 0, 0); }
    }

    public sealed class Texture2D : Texture
    {
        internal Color32[] m_Pixels;
        TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Format = format;
            Alloc(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

        void Alloc(int w, int h)
        {
            m_Width = Math.Max(w, 1);
            m_Height = Math.Max(h, 1);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        internal override Object CloneAsset()
        {
            Texture2D t = (Texture2D)base.CloneAsset();
            t.m_Pixels = (Color32[])m_Pixels.Clone();
            return t;
        }

        public TextureFormat format { get { return m_Format; } }

        // What the format keeps of a colour: RGB24 and RGB565 drop alpha, Alpha8 keeps only alpha.
        Color32 Store(Color32 c)
        {
            // Compressed formats such as DXT1 and ETC_RGB4 are held as uncompressed Color32 here,
            // so they lose only alpha and none of the block compression loss Unity's compressed
            // data has.
            switch (m_Format)
            {
                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.ETC_RGB4:
                    c.a = 255;
                    break;
                case TextureFormat.Alpha8:
                    c.r = c.g = c.b = 255;
                    break;
            }
            return c;
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            return y * m_Width + x;
        }

        internal override Color32 Pixel(int x, int y) { return m_Pixels[Index(x, y)]; }

        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        // u, v in 0..1 over the texture, sampled between pixel centres.
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = GetPixel(x + i, y + j);
            }
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(colors[i]);
        }

        /// <summary>
        /// Does nothing: there is no GPU copy, so the pixels SetPixel writes are already what reads
        /// and blits use; Unity uploads them to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // The size changes; the contents are undefined (cleared here).
        public bool Resize(int width, int height)
        {
            Alloc(width, height);
            return true;
        }


        // Copies the rect of the active render texture (or of the screen) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    SetPixel(destX + i, destY + j, (rt ?? RenderTexture.ScreenBuffer).ReadPixel(sx + i, sy + j));
                }
            }
        }

        public byte[] EncodeToPNG() { return PngCodec.Encode(this); }

        // The ".png" asset (null, with an error, if the file is not a PNG the codec reads).
        internal static Texture2D FromPng(string name, byte[] data)
        {
            Texture2D t = new Texture2D(1, 1);
            if (!t.LoadImage(data))
            {
                Debug.LogError("Texture " + name + ": not a readable PNG");
                return null;
            }
            t.m_Name = name;
            return t;
        }

        // Replaces the size and pixels with a PNG's; false (texture unchanged) for anything else.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// Only PNG is read, so JPG data, which Unity also loads, gives false; markNonReadable is
        /// ignored and the pixels stay readable.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color32[] px = PngCodec.Decode(data, out w, out h);
            if (px == null) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = px;
            if (m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.Alpha8) m_Format = TextureFormat.RGBA32;
            return true;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex.EncodeToPNG(); }
        public static bool LoadImage(this Texture2D tex, byte[] data) { return tex.LoadImage(data); }
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) { return tex.LoadImage(data, markNonReadable); }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        static RenderTexture s_Screen;

        Color32[] m_Pixels;             // null: the whole texture is m_Fill
        Color32 m_Fill;
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        /// <summary>
        /// depth and format are only stored; every render texture here holds Color32 pixels and no
        /// depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public override int width { get { return m_Width; } set { m_Width = value; m_Pixels = null; } }
        public override int height { get { return m_Height; } set { m_Height = value; m_Pixels = null; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public bool IsCreated() { return m_Created; }

        public void Release()
        {
            m_Created = false;
            m_Pixels = null;
        }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }

        /// <summary>
        /// Allocates a new texture on every call; Unity reuses released temporaries from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null) temp.Release();
        }

        // What the screen shows, at the screen's size.
        internal static RenderTexture ScreenBuffer
        {
            get
            {
                if (s_Screen == null || s_Screen.m_Width != Screen.width || s_Screen.m_Height != Screen.height)
                {
                    s_Screen = new RenderTexture(Screen.width, Screen.height, 0);
                    s_Screen.m_Fill = Color.black;
                }
                return s_Screen;
            }
        }

        internal static void ClearScreen(Color c) { ScreenBuffer.Fill(c); }

        internal static void ResetScreen() { s_Screen = null; }

        internal void Fill(Color c)
        {
            m_Created = true;
            m_Pixels = null;
            m_Fill = c;
        }

        internal Color32 ReadPixel(int x, int y)
        {
            if (m_Pixels == null) return m_Fill;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        internal override Color32 Pixel(int x, int y) { return ReadPixel(x, y); }

        // Writes a texture scaled over the whole target (nearest pixel).
        internal void CopyFrom(Texture src)
        {
            RenderTexture rt = src as RenderTexture;
            if (rt != null && rt.m_Pixels == null)
            {
                Fill(rt.m_Fill);
                return;
            }
            m_Created = true;
            Color32[] px = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    px[y * m_Width + x] = src.Pixel(x * src.width / Math.Max(m_Width, 1), y * src.height / Math.Max(m_Height, 1));
                }
            }
            m_Pixels = px;
        }
    }

    public sealed class Graphics
    {
        // Copies the source's pixels into the destination (scaled); null is the screen.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source != null) (dest ?? RenderTexture.ScreenBuffer).CopyFrom(source);
        }

        /// <summary>
        /// The material and pass are ignored, so this is a plain scaled copy; Unity draws the
        /// source through the material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Blit(source, dest); }
    }
}
