// Stand-in for the game engine: Debug writes each message as a line to standard output and hands it,
// with a stack trace, to the log callback of Application.
using System;

namespace UnityEngine {
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        [ThreadStatic] static bool inCallback;
        // The callback hears messages of the thread that runs the frames, as in the engine.
        static void Write(LogType type, object message) {
            string text = message is Exception e ? e.GetType().FullName + ": " + e.Message : message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            if (inCallback || !Application.HasLogCallback || !EngineHost.OnMainThread) return;
            string trace = message is Exception ex ? ex.StackTrace ?? "" : Environment.StackTrace;
            inCallback = true;
            try { Application.Notify(text, trace, type); } finally { inCallback = false; }
        }
    }
}
