// Stand-in for the game engine: textures and fonts. No art is shipped and nothing is drawn: a
// texture keeps its name and size.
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
        public Texture2D(int width, int height) { w = Math.Max(width, 0); h = Math.Max(height, 0); }
        // What a device would upload or read back: no pixels are kept.
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
    }

    public class RenderTexture : Texture {
        public static RenderTexture active { get; set; }
    }

    public partial class Font : Object {
    }
}
