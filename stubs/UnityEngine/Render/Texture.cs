// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture, WebCamTexture), Sprite and ScreenCapture:
// Texture2D keeps real pixels (bottom row first, as Unity), decoded/encoded with StbImageSharp/StbImageWriteSharp;
// WebCamTexture shows the pixels of the image file named by Host.WebCamImagePath.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D stores one Color32 per texel in a row-major array, so every pixel accessor and the
    /// raw-data and encode paths index that array directly, and nothing waits on Apply. LoadImage
    /// and WebCamTexture.Play share Decode, which flips the decoder's top-down rows into this
    /// bottom-up order; TopDownRgba flips them back for the PNG and JPG writers. A playing
    /// WebCamTexture registers itself in a static slot that Texture2D.ReadPixels reads, copying its
    /// frame as if it were centred on the screen.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RFloat = 18,
        RGBAFloat = 20,
        R8 = 63,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11,
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;
        private TextureFormat m_Format;
        private bool m_MipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Allocate(width, height, textureFormat, mipChain);
        }

        private void Allocate(int w, int h, TextureFormat fmt, bool mip)
        {
            m_Width = w;
            m_Height = h;
            m_Format = fmt;
            m_MipChain = mip;
            m_Pixels = new Color32[Math.Max(0, w * h)];
        }

        public TextureFormat format { get { return m_Format; } }
        public int mipmapCount { get { return m_MipChain ? 1 + (int)Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2) : 1; } }
        /// <summary>
        /// Always true here, even after LoadImage or Apply asks for non-readable; in Unity such a
        /// texture reports false.
        /// </summary>
        public bool isReadable { get { return true; } }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp || wrapMode == TextureWrapMode.MirrorOnce)
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) { return m_Pixels.Length == 0 ? new Color(0f, 0f, 0f, 0f) : (Color)m_Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
                }
            }
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    m_Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
                }
            }
        }

        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, m_Width, m_Height, colors); }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, m_Pixels, (y + j) * m_Width + x, blockWidth);
            }
        }

        /// <summary>
        /// Apply uploads nothing here: reads and writes all go to the pixel array, so changes show
        /// at once, while Unity's GPU copy lags until Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // Unity leaves the contents undefined after Resize; here they are cleared.
        public bool Resize(int width, int height) { Allocate(width, height, m_Format, m_MipChain); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Allocate(width, height, format, hasMipMap); return true; }

        // Nothing is rendered, so there is nothing to read: the pixels stay as they are.
        // The screen shows what the camera sees: the playing WebCamTexture's frame, centred at its own size.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            WebCamTexture cam = WebCamTexture.s_Current;
            if (cam == null || !cam.isPlaying) return;
            int ox = (Screen.width - cam.width) / 2, oy = (Screen.height - cam.height) / 2;
            for (int y = 0; y < (int)source.height && destY + y < m_Height; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < m_Width; x++)
                {
                    int fx = (int)source.x + x - ox, fy = (int)source.y + y - oy;
                    bool inFrame = fx >= 0 && fy >= 0 && fx < cam.width && fy < cam.height;
                    m_Pixels[(destY + y) * m_Width + destX + x] = inFrame ? cam.m_Frame[fy * cam.width + fx] : new Color32(0, 0, 0, 255);
                }
            }
        }

        /// <summary>
        /// Only the top level is laid out, even with a mip chain, and formats not listed below take
        /// four RGBA bytes per texel. Unity's raw data follows the real format and includes every
        /// mip level.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            int bpp = BytesPerPixel(m_Format);
            byte[] data = new byte[m_Pixels.Length * bpp];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                int o = i * bpp;
                switch (m_Format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.R8: data[o] = c.r; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            int bpp = BytesPerPixel(m_Format);
            if (data == null || data.Length < m_Pixels.Length * bpp)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                switch (m_Format)
                {
                    case TextureFormat.Alpha8: m_Pixels[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.R8: m_Pixels[i] = new Color32(data[o], 0, 0, 255); break;
                    case TextureFormat.RGB24: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: m_Pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: m_Pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
            }
        }

        private static int BytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.R8:
                    return 1;
                case TextureFormat.RGB24:
                    return 3;
                default:
                    return 4;
            }
        }

        // PNG/JPG bytes -> pixels; the texture takes the image's size. False (texture untouched) on bad data.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            Color32[] pixels;
            int w, h;
            bool alpha;
            if (!Decode(data, out pixels, out w, out h, out alpha))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            // A PNG without alpha ends up RGB24 here; Unity loads every PNG as ARGB32 and JPGs as
            // RGB24.
            m_Format = alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            m_Pixels = pixels;
            return true;
        }

        internal static bool Decode(byte[] data, out Color32[] pixels, out int width, out int height, out bool alpha)
        {
            pixels = null;
            width = height = 0;
            alpha = false;
            if (data == null || data.Length == 0)
            {
                return false;
            }
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            alpha = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++, src += 4)
                {
                    pixels[y * width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }

        // Top row first RGBA bytes, as the encoders want them.
        private byte[] TopDownRgba()
        {
            byte[] data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
            {
                int dst = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++, dst += 4)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    data[dst] = c.r;
                    data[dst + 1] = c.g;
                    data[dst + 2] = c.b;
                    data[dst + 3] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, Mathf.Clamp(quality, 1, 100));
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_Active;
        private bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary only clears its created flag; Unity
        /// pools temporaries and reuses them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }

        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                return null;
            }
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture.name };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        // In pixels, as Unity reports it.
        public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Vector4 border { get { return Vector4.zero; } }
        public Bounds bounds { get { return new Bounds(new Vector3((0.5f - m_Pivot.x) * m_Rect.width, (0.5f - m_Pivot.y) * m_Rect.height) / m_PixelsPerUnit, new Vector3(m_Rect.width, m_Rect.height) / m_PixelsPerUnit); } }
    }

    public static class ScreenCapture
    {
        // Nothing is rendered: writes a blank (black) PNG of the screen's size to the file.
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

        public static void CaptureScreenshot(string filename, int superSize)
        {
            // The file is written at once, inside the call; Unity writes it only after the frame
            // has rendered.
            int scale = Math.Max(1, superSize);
            Texture2D shot = CaptureScreenshotAsTexture(scale);
            File.WriteAllBytes(filename, shot.EncodeToPNG());
        }

        public static Texture2D CaptureScreenshotAsTexture() { return CaptureScreenshotAsTexture(1); }

        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            int scale = Math.Max(1, superSize);
            Texture2D shot = new Texture2D(Screen.width * scale, Screen.height * scale, TextureFormat.RGB24, false);
            Color32[] black = new Color32[shot.width * shot.height];
            for (int i = 0; i < black.Length; i++)
            {
                black[i] = new Color32(0, 0, 0, 255);
            }
            shot.SetPixels32(black);
            return shot;
        }
    }

    public struct WebCamDevice
    {
        internal string m_Name;
        internal bool m_IsFrontFacing;

        public string name { get { return m_Name; } }
        public bool isFrontFacing { get { return m_IsFrontFacing; } }
    }

    public sealed class WebCamTexture : Texture
    {
        private const string DeviceName = "StandIn Camera";
        internal static WebCamTexture s_Current;
        internal Color32[] m_Frame = new Color32[16 * 16];
        private bool m_Playing;

        public WebCamTexture() : this(DeviceName, 0, 0, 0) { }
        public WebCamTexture(string deviceName) : this(deviceName, 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this(DeviceName, requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) : this(DeviceName, requestedWidth, requestedHeight, requestedFPS) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 0) { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) ? DeviceName : deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            this.requestedFPS = requestedFPS;
            m_Width = 16;
            m_Height = 16;
        }

        public static WebCamDevice[] devices
        {
            // One fixed device is listed whatever cameras exist, unlike Unity, which lists the
            // machine's cameras.
            get { return new[] { new WebCamDevice { m_Name = DeviceName, m_IsFrontFacing = false } }; }
        }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// True on every frame while playing; Unity reports true only on frames that brought a new
        /// camera image.
        /// </summary>
        public bool didUpdateThisFrame { get { return m_Playing; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }

        // Frames are the pixels of the image file Host.WebCamImagePath; no file -> a blank 640x480 frame.
        public void Play()
        {
            string path = Host.WebCamImagePath;
            Color32[] pixels;
            int w, h;
            bool alpha;
            // The requested width, height and frame rate are ignored and the frame takes the
            // image's size, while Unity picks a camera mode near the request.
            if (!string.IsNullOrEmpty(path) && File.Exists(path) && Texture2D.Decode(File.ReadAllBytes(path), out pixels, out w, out h, out alpha))
            {
                m_Width = w;
                m_Height = h;
                m_Frame = pixels;
            }
            else
            {
                m_Width = 640;
                m_Height = 480;
                m_Frame = new Color32[640 * 480];
            }
            m_Playing = true;
            s_Current = this;
        }

        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }

        public Color GetPixel(int x, int y) { return m_Frame[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        public Color32[] GetPixels32() { return (Color32[])m_Frame.Clone(); }

        public Color32[] GetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Frame.Length)
            {
                return GetPixels32();
            }
            Array.Copy(m_Frame, colors, m_Frame.Length);
            return colors;
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[m_Frame.Length];
            for (int i = 0; i < m_Frame.Length; i++)
            {
                result[i] = m_Frame[i];
            }
            return result;
        }
    }
}
