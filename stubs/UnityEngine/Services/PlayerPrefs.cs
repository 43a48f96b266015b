// Stand-in for the game engine: PlayerPrefs, ints, floats and strings kept in a file below
// Application.persistentDataPath. Save() writes the file; a new process (or another DataRoot) reads it back.
// EngineHost.Reset() leaves both the file and the unsaved values in memory alone, as a device's storage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class PlayerPrefs {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        // The values of the current file; read again when DataRoot has moved to another folder.
        static Dictionary<string, object> Values {
            get {
                var path = FilePath;
                if (values != null && path == loadedFrom) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path)) {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) {
            lock (gate) return Values.TryGetValue(key ?? "", out var v) && v is T t ? t : defaultValue;
        }
        static void Set(string key, object value) {
            lock (gate) Values[key ?? ""] = value;
        }

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key) {
            lock (gate) return Values.ContainsKey(key ?? "");
        }
        public static void DeleteKey(string key) {
            lock (gate) Values.Remove(key ?? "");
        }
        public static void DeleteAll() {
            lock (gate) Values.Clear();
        }

        /// <summary>
        /// Only Save writes the file here; Unity also writes the prefs when the application quits,
        /// so values never saved are lost with the process.
        /// </summary>
        public static void Save() {
            lock (gate) {
                var lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key)
                    + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
                var tmp = FilePath + ".tmp";
                File.WriteAllLines(tmp, lines);
                File.Move(tmp, FilePath, true);
            }
        }
    }
}
