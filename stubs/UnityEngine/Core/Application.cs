// Stand-in for the game engine: Application (platform, paths, level loading through EngineHost, log callback).
using System;
using System.IO;

namespace UnityEngine {
    /// <summary>
    /// Only a few RuntimePlatform and SystemLanguage members exist here, with Unity's numbers;
    /// platform, language and reachability come from EngineHost.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage {
        Arabic = 1, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35,
        Thai = 36, Turkish = 37, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback logCallback;
        public static void RegisterLogCallback(LogCallback handler) => logCallback = handler;
        internal static bool HasLogCallback => logCallback != null;
        internal static void Notify(string text, string trace, LogType type) {
            logCallback?.Invoke(text, trace, type);
        }
        static Application() => Reset();
        // Drops what the game set, for EngineHost.Reset.
        internal static void Reset() {
            logCallback = null;
            loadedLevelName = "";
            targetFrameRate = -1;
            runInBackground = false;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
        }

        /// <summary>
        /// Always true here, while in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => EngineHost.IsEditor;
        public static RuntimePlatform platform => EngineHost.Platform;
        public static SystemLanguage systemLanguage => EngineHost.Language;
        public static NetworkReachability internetReachability => EngineHost.Reachability;
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>
        /// Each path is a folder under EngineHost.DataRoot, created on every read, instead of the
        /// platform folders Unity reports.
        /// </summary>
        static string Dir(string name) {
            var d = Path.Combine(EngineHost.DataRoot, name);
            Directory.CreateDirectory(d);
            return d;
        }
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => Dir("data");

        public static string loadedLevelName { get; internal set; }
        public static void LoadLevel(int index) => EngineHost.RequestLevel(index, null, false);
        public static void LoadLevelAdditive(int index) => EngineHost.RequestLevel(index, null, true);
        public static void LoadLevelAdditive(string name) => EngineHost.RequestLevel(-1, name, true);
        public static AsyncOperation LoadLevelAdditiveAsync(int index) => EngineHost.RequestLevel(index, null, true);

        // No browser here: the address is written out and kept in EngineHost.OpenedUrls.
        public static void OpenURL(string url) {
            EngineHost.OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
        public static void Quit() => EngineHost.Quit();
    }
}
