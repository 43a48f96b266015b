// The engine's part for prefabs, done by the host: no prefab files ship, so what a menu's prefab holds
// is built in code when the game loads it (EngineHost.PrefabBuilder). The object holds the menu class,
// and each empty GUI part the menu names (a public or [SerializeField] field of a UIObject type) gets a
// component of that type on the same object, as the prefab holds its labels and buttons.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameHost {
    public static class Prefabs {
        static readonly Assembly game = typeof(UIObject).Assembly;

        // Makes Resources.Load build menu prefabs.
        public static void Install() => EngineHost.PrefabBuilder = Build;

        // "Prefabs/menu/Embassy/EmbassyMenu": a prefab-like object (outside the scene, copied by
        // Instantiate) holding the class that MenuMgr's prefabs table names for "menu/Embassy/EmbassyMenu",
        // or else the class named as the path's last segment; null (a blank placeholder) when there is none.
        public static GameObject Build(string path) {
            string key = path.StartsWith("Prefabs/") ? path.Substring("Prefabs/".Length) : path;
            string name = key.Substring(key.LastIndexOf('/') + 1);
            Type type = ComponentType(TableName(key)) ?? ComponentType(name);
            if (type == null) return null;
            GameObject go = EngineHost.CreatePrefab(name);
            Wire(go, go.AddComponent(type), 0);
            return go;
        }

        // The name whose path is key in MenuMgr's prefabs table, once MenuMgr has made it.
        static string TableName(string key) {
            object mgr = game.GetType("MenuMgr")?.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            var table = mgr?.GetType().GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(mgr) as Hashtable;
            return table?.Cast<DictionaryEntry>().Where(e => Equals(e.Value, key)).Select(e => e.Key as string).FirstOrDefault();
        }

        static Type ComponentType(string name) {
            Type t = name == null ? null : game.GetType(name);
            return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        // Each empty GUI part gets its component, and that component's own parts theirs (a few levels deep).
        static void Wire(GameObject go, Component c, int depth) {
            if (depth > 3) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!typeof(UIObject).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    Component part = go.AddComponent(f.FieldType);
                    f.SetValue(c, part);
                    Wire(go, part, depth + 1);
                }
        }
    }
}
