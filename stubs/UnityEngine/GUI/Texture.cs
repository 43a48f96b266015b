// Stand-in for the game engine: textures and fonts. No art is shipped and nothing is drawn: a
// texture keeps its name, size and pixels.
using System;

namespace UnityEngine {
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object {
        protected int w, h;
        public int width => w;
        public int height => h;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture {
        Color[] pixels;

        public Texture2D(int width, int height) {
            w = Math.Max(width, 0); h = Math.Max(height, 0);
            pixels = new Color[w * h];
        }

        static int Wrap(int v, int n, TextureWrapMode m) => m == TextureWrapMode.Clamp ? Mathf.Clamp(v, 0, n - 1) : ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Wrap(y, h, wrapMode) * w + Wrap(x, w, wrapMode)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
        // What a device would upload.
        public void Apply() { }
        // Copies from the active render target: no renderer draws, so the area reads as the clear colour.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, Color.clear);
        }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
    }

    public partial class Font : Object {
    }
}
