// Stand-in for the game engine: device services with no device behind them. SystemInfo (what the
// host sets in EngineHost), Caching (nothing is cached: downloads are plain), Social (no sign-in:
// every report fails, no achievements), the Java bridge (no Java here) and Profiler (the runtime's
// own memory numbers).
using System;

namespace UnityEngine {
    public static class SystemInfo {
        public static string deviceUniqueIdentifier => EngineHost.DeviceId;
        public static string operatingSystem => EngineHost.OperatingSystem;
        public static int systemMemorySize => EngineHost.SystemMemorySize;
    }

    public static class Caching {
        // LoadFromCacheOrDownload keeps nothing, so the cache is always clean.
        public static bool CleanCache() => true;
    }

    public static class Social {
        public static void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback) => callback?.Invoke(new SocialPlatforms.IAchievement[0]);
        public static void ShowLeaderboardUI() => Debug.Log("Social: no user signed in, no leaderboard shown");
        public static void ShowAchievementsUI() => Debug.Log("Social: no user signed in, no achievements shown");
    }

    // Calls reach no Java: they do nothing (a call without an answer goes to EngineHost.JavaCall, where the
    // host stands in for a device's plug-in); a call or field that answers a Java object answers an empty one,
    // any other answer is the type's default (null, 0, false).
    public class AndroidJavaObject {
        internal AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) => EngineHost.JavaCall?.Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
        public T GetStatic<T>(string fieldName) => Answer<T>();
        static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
    }
    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) { }
    }

    public static class Profiler {
        public static uint usedHeapSize => (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);
        public static uint GetMonoUsedSize() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
    }
}

namespace UnityEngine.SocialPlatforms {
    public interface IAchievement {
        string id { get; }
        bool completed { get; }
    }
}
