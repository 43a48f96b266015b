// Stand-in for the game engine: Time, advanced by EngineHost.Frame by a fixed step per frame.
namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        // Follows the frames, so that a run is the same each time.
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime => 0.02f;
        internal static float fixedTime;

        internal static void Advance(float step) {
            frameCount++;
            deltaTime = step;
            time += step;
        }
        internal static void Reset() {
            time = deltaTime = fixedTime = 0f;
            frameCount = 0;
        }
    }

    public static partial class Mathf {
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) =>
            SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
    }
}
