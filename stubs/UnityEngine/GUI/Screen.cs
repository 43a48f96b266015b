// Stand-in for the game engine: the screen (a phone-like 640x960 unless the host sets another size).
namespace UnityEngine {
    public static class Screen {
        public const int DefaultWidth = 640, DefaultHeight = 960;
        public static int width { get; internal set; } = DefaultWidth;
        public static int height { get; internal set; } = DefaultHeight;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        internal static void Reset() {
            width = DefaultWidth; height = DefaultHeight;
            autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }
}
