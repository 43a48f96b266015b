// Stand-in for the game engine: Graphics.DrawTexture (in GUI coordinates during OnGUI), recorded
// as the GUI's DrawTexture; the renderer's part of Graphics is in another file.
namespace UnityEngine {
    public static partial class Graphics {
        public static void DrawTexture(Rect screenRect, Texture texture) => Record(screenRect, texture, null);
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) =>
            Record(screenRect, texture, null);
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) => Record(screenRect, texture, mat != null ? mat.name : null);
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) =>
            Record(screenRect, texture, mat != null ? mat.name : null);

        static void Record(Rect r, Texture texture, string material) {
            if (texture == null) { Debug.LogError("Graphics.DrawTexture: texture is null"); return; }
            GUIHost.Record("DrawTexture", r, new GUIContent(texture), null, null, material);
        }
    }
}
