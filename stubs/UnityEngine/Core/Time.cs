// Stand-in for the game engine: Time, advanced by EngineHost.Frame by a fixed step per frame.
namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        static float unscaledTime;
        // Follows the frames (unscaled), so that a run is the same each time.
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float fixedTime;

        internal static void Advance(float step) {
            frameCount++;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() {
            time = deltaTime = unscaledTime = fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
