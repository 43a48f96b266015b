// Stand-in for the game engine: textures. No art is shipped: a texture keeps its size, name and pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, RGB565 = 4, ARGB4444 = 5 }

    public class Texture : Object {
        protected int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        // How many times Apply was called (what a device would upload).
        public int appliedCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            w = Math.Max(width, 0); h = Math.Max(height, 0);
            this.format = format;
            pixels = new Color[w * h];
        }
        public override int width { get => w; set { } }
        public override int height { get => h; set { } }

        static int Wrap(int v, int n, TextureWrapMode m) => n == 0 ? 0 : m == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, n - 1) : ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Wrap(y, h, wrapMode) * w + Wrap(x, w, wrapMode)];
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)Mathf.Floor(u * w), (int)Mathf.Floor(v * h));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int bw, int bh) {
            var r = new Color[bw * bh];
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(int x, int y, int bw, int bh, Color[] colors) {
            if (colors == null || colors.Length < bw * bh) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]);
        }
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        public void Apply() => appliedCount++;
        public void Apply(bool updateMipmaps) => Apply();
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => Apply();
        public bool Resize(int width, int height) {
            w = width; h = height; pixels = new Color[w * h];
            return true;
        }
        // Copies from the active render target: no renderer draws, so the area reads as the clear colour.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, Color.clear);
        }
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        // PNG images are decoded; of other images (JPEG) only the size is read.
        public bool LoadImage(byte[] data) {
            var img = ImageCodec.Decode(data);
            if (img == null) return false;
            w = img.Value.w; h = img.Value.h; pixels = img.Value.pixels;
            return true;
        }
        public byte[] EncodeToPNG() => ImageCodec.EncodePng(w, h, pixels);
    }

    public class RenderTexture : Texture {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isCreated { get; private set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() => isCreated = true;
        public void Release() => isCreated = false;
        public bool IsCreated() => isCreated;
    }

    public partial class Font : Object {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; }
        public string[] fontNames { get; set; } = new string[0];
    }
}
