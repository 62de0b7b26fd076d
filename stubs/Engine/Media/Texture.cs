// Stand-in for UnityEngine's Texture, Texture2D (real pixels, PNG/JPG via Stb), ImageConversion, RenderTexture, Sprite and Graphics.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        protected int mWidth, mHeight;
        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public Vector2 texelSize => new Vector2(1f / Math.Max(1, width), 1f / Math.Max(1, height));
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Pixels are held at 8 bits per channel whatever the format, so RGBAHalf, RGBAFloat and
        /// R16 textures lose the precision Unity keeps for them.
        /// </summary>
        Color32[] mPixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// This is always 1 here, even when mipChain is true, whereas Unity reports the full mip
        /// count.
        /// </summary>
        public int mipmapCount => 1;
        /// <summary>
        /// This is always true here; in Unity, Apply with makeNoLongerReadable makes the texture
        /// unreadable, but this stub's Apply ignores that argument.
        /// </summary>
        public bool isReadable => true;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            name = "";
            format = textureFormat;
            Alloc(width, height);
        }

        int mOwner;

        Color32[] Pixels()
        {
            if (mOwner != m_InstanceID) { mOwner = m_InstanceID; mPixels = (Color32[])mPixels.Clone(); }
            return mPixels;
        }

        void Alloc(int w, int h)
        {
            mOwner = m_InstanceID;
            mWidth = Math.Max(0, w); mHeight = Math.Max(0, h);
            mPixels = new Color32[mWidth * mHeight];
        }

        /// <summary>
        /// Unity returns one shared built-in texture, while this stub builds a new 4x4 texture on
        /// every access.
        /// </summary>
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(255, 255, 255, 255)); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.Fill(new Color32(0, 0, 0, 255)); return t; } }

        internal void Fill(Color32 c) { Color32[] p = Pixels(); for (int i = 0; i < p.Length; i++) p[i] = c; }

        int Wrap(int v, int size)
        {
            if (size <= 0) return 0;
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp: return v < 0 ? 0 : v >= size ? size - 1 : v;
                case TextureWrapMode.Mirror: { int p = ((v % (2 * size)) + 2 * size) % (2 * size); return p < size ? p : 2 * size - 1 - p; }
                case TextureWrapMode.MirrorOnce: { int a = v < 0 ? -v - 1 : v; return a >= size ? size - 1 : a; }
                default: return ((v % size) + size) % size;
            }
        }

        public Color GetPixel(int x, int y) => mPixels.Length == 0 ? Color.clear : (Color)mPixels[Wrap(y, mHeight) * mWidth + Wrap(x, mWidth)];
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) Pixels()[y * mWidth + x] = c; }
        public void SetPixel(int x, int y, Color c, int mipLevel) => SetPixel(x, y, c);

        public Color GetPixelBilinear(float u, float v)
        {
            if (mPixels.Length == 0) return Color.clear;
            float fx = u * mWidth - 0.5f, fy = v * mHeight - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }
        public Color GetPixelBilinear(float u, float v, int mipLevel) => GetPixelBilinear(u, v);

        public Color[] GetPixels() => GetPixels(0, 0, mWidth, mHeight);
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Check(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = mPixels[(y + j) * mWidth + x + i];
            return r;
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) => GetPixels(x, y, blockWidth, blockHeight);
        public Color32[] GetPixels32() => (Color32[])mPixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, mWidth, mHeight, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: array size is too small");
            Pixels();
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    mPixels[(y + j) * mWidth + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) => SetPixels(x, y, blockWidth, blockHeight, colors);
        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, mWidth, mHeight, colors);
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels32: array size is too small");
            Pixels();
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, mPixels, (y + j) * mWidth + x, blockWidth);
        }

        void Check(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > mWidth || y + h > mHeight)
                throw new ArgumentException(string.Format("Texture2D: block ({0}, {1}, {2}, {3}) is out of bounds of {4}x{5}", x, y, w, h, mWidth, mHeight));
        }

        /// <summary>
        /// Apply does nothing in this stub and there is no GPU copy, so SetPixel changes show up in
        /// GetPixel straight away.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { Alloc(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; Alloc(width, height); return true; }
        public bool Reinitialize(int width, int height) => Resize(width, height);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) => Resize(width, height, format, hasMipMap);

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, false);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            // Unity copies pixels from the active render target; this stub never reads rendered
            // output and ignores RenderTexture.active, instead painting the covered destination
            // pixels with the camera's background colour, or opaque black when there is no camera.
            Camera cam = Camera.current ?? Camera.lastRendered ?? Camera.main;
            Color32 bg = cam != null ? (Color32)cam.backgroundColor : new Color32(0, 0, 0, 255);
            int w = (int)source.width, h = (int)source.height;
            Pixels();
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = bg;
                }
        }

        byte[] Raw(int comps)
        {
            var data = new byte[mWidth * mHeight * comps];
            for (int y = 0; y < mHeight; y++)
                for (int x = 0; x < mWidth; x++)
                {
                    Color32 c = mPixels[(mHeight - 1 - y) * mWidth + x];
                    int o = (y * mWidth + x) * comps;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (comps == 4) data[o + 3] = c.a;
                }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            bool rgb = format == TextureFormat.RGB24 || format == TextureFormat.RGB565 || format == TextureFormat.DXT1 || format == TextureFormat.ETC_RGB4;
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(Raw(rgb ? 3 : 4), mWidth, mHeight, rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(Raw(3), mWidth, mHeight, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Math.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { img = null; }
            if (img == null)
            {
                Alloc(8, 8);
                Fill(new Color32(255, 0, 255, 255));
                return false;
            }
            // Unity loads JPG data as RGB24 and PNG data as ARGB32, but here every decoded image
            // becomes RGBA32.
            format = TextureFormat.RGBA32;
            Alloc(img.Width, img.Height);
            byte[] d = img.Data;
            for (int y = 0; y < mHeight; y++)
                for (int x = 0; x < mWidth; x++)
                {
                    int o = ((mHeight - 1 - y) * mWidth + x) * 4;
                    mPixels[y * mWidth + x] = new Color32(d[o], d[o + 1], d[o + 2], d[o + 3]);
                }
            return true;
        }

        public static Texture2D LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var t = new Texture2D(2, 2);
            if (!t.LoadImage(File.ReadAllBytes(path))) return null;
            t.name = Path.GetFileNameWithoutExtension(path);
            return t;
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75) => tex.EncodeToJPG(quality);
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false) => tex.LoadImage(data, markNonReadable);
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        public RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth) { name = ""; mWidth = width; mHeight = height; this.depth = depth; }
        /// <summary>
        /// Create, Release and IsCreated do nothing here because no GPU surface exists, so
        /// IsCreated is always true.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        /// <summary>
        /// Unity hands out pooled textures from GetTemporary; this stub allocates a new one on each
        /// call, and ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Every Blit overload here has an empty body, so no pixels reach the destination and no
        /// material runs.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public Sprite() { name = ""; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }
}
