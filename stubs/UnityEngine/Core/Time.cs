// Stand-in for the game engine: Time, advanced by EngineHost.Frame by a fixed step per frame.
namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        // Follows the frames (unscaled), so that a run is the same each time.
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        internal static float levelLoadTime;

        internal static void Advance(float step) {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
