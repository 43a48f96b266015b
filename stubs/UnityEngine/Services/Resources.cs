// Stand-in for the game engine: Resources, AssetBundle and TextAsset. No art ships, so a load gives a
// blank placeholder of the asked type and name (a GameObject prefab that Instantiate copies, a small
// blank Texture2D, an empty TextAsset), never null; the host may build a GameObject that a prefab holds
// (EngineHost.PrefabBuilder). A real file below ServiceHost.ResourcesRoot
// ("Data/x.txt", "Data/x.bytes", ...) gives its bytes to a TextAsset, so the game's data can ship later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    // The host side of the engine's services.
    public static class ServiceHost {
        // The folder that stands for the game's Resources folders; "Resources" beside the program by default.
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
    }

    public class TextAsset : Object {
        internal byte[] data = new byte[0];
        public byte[] bytes => data;
        public string text => Utf8(data);
        // UTF-8 without its byte-order mark.
        internal static string Utf8(byte[] b) {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    // Loaded assets are kept by path and type, so a second load gives the same object (until it is unloaded), as the engine does.
    internal sealed class AssetStore {
        readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        readonly bool files;
        internal AssetStore(bool files) { this.files = files; }

        internal Object Load(string path, Type type) {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var file = files ? FindFile(path) : null;
            type ??= Guess(path, file);
            if (loaded.TryGetValue((path, type), out var had) && had) return had;
            Object made = files && file == null && type.IsAssignableFrom(typeof(GameObject)) ? EngineHost.PrefabBuilder?.Invoke(path) : null;
            if (ReferenceEquals(made, null)) made = Make(Path.GetFileName(path), type, file);
            if (made) loaded[(path, type)] = made;
            return made;
        }
        internal IEnumerable<Object> All => loaded.Values;
        internal void Forget(Object asset) {
            foreach (var k in loaded.Where(kv => ReferenceEquals(kv.Value, asset)).Select(kv => kv.Key).ToList()) loaded.Remove(k);
        }
        internal void Clear() => loaded.Clear();
        // The assets that nothing but the store holds any more (no scene object, script or stack refers to
        // them, as the engine's collection finds) leave it; the others stay.
        internal void Sweep() {
            var held = loaded.ToDictionary(kv => kv.Key, kv => new WeakReference(kv.Value));
            loaded.Clear();
            EngineHost.Collect();
            foreach (var kv in held) if (kv.Value.Target is Object o) loaded[kv.Key] = o;
        }

        static readonly string[] textFiles = { ".txt", ".bytes", ".json", ".csv", ".xml", ".html", ".htm", ".yaml" };
        static string FindFile(string path) {
            var root = ServiceHost.ResourcesRoot;
            var dir = root == null ? null : Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (dir == null || !Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => textFiles.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        // An untyped load: a data file or a path under Data/ is text, one under Textures/ (or font/) an
        // image, one under Audio/ a sound; anything else (Prefabs/, sprites, ...) a GameObject.
        internal static Type Guess(string path, string file) {
            var p = "/" + path.ToLowerInvariant();
            if (file != null || p.StartsWith("/data/")) return typeof(TextAsset);
            if (p.Contains("/textures/") || p.StartsWith("/font/")) return typeof(Texture2D);
            if (p.StartsWith("/audio/") || p.Contains("/sound") || p.Contains("/music"))
                return typeof(AudioClip);
            return typeof(GameObject);
        }

        static Object Make(string name, Type type, string file) {
            Object made;
            if (type.IsAssignableFrom(typeof(GameObject))) made = EngineHost.CreatePrefab(name);
            else if (typeof(Component).IsAssignableFrom(type)) made = EngineHost.CreatePrefab(name).AddComponent(type);
            else if (type.IsAssignableFrom(typeof(Texture2D))) made = new Texture2D(8, 8);
            else if (type == typeof(TextAsset)) made = new TextAsset { data = file != null ? File.ReadAllBytes(file) : new byte[0] };
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                made = (Object)Activator.CreateInstance(type);
            else {
                Debug.LogWarning("No placeholder for a " + type.Name + " named " + name);
                return null;
            }
            made.name = name;
            return made;
        }
    }

    public static class Resources {
        static readonly AssetStore store = new AssetStore(true);
        // EngineHost.Reset() forgets the loaded assets, so a load after it reads the files again.
        internal static void Reset() => store.Clear();

        public static Object Load(string path) => store.Load(path, null);
        public static Object Load(string path, Type systemTypeInstance) => store.Load(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => store.Load(path, typeof(T)) as T;
        // A loaded asset, or a part of a loaded prefab.
        internal static bool Holds(Object o) {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            Object root = ReferenceEquals(go, null) ? o : go.transform.root.gameObject;
            return store.All.Any(a => ReferenceEquals(a, o) || ReferenceEquals((a as Component)?.gameObject ?? a, root));
        }

        // The asset leaves the loaded set (the next load makes a new one); references to it stay usable.
        public static void UnloadAsset(Object assetToUnload) {
            if (assetToUnload is GameObject || assetToUnload is Component) {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            if (!ReferenceEquals(assetToUnload, null)) store.Forget(assetToUnload);
        }
        // The loaded assets that nothing holds any more are let go: the next load makes them anew.
        public static AsyncOperation UnloadUnusedAssets() {
            store.Sweep();
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }

    // A downloaded bundle: its assets are placeholders named as asked.
    public class AssetBundle : Object {
        readonly AssetStore store = new AssetStore(false);
        bool unloaded;

        internal AssetBundle(string name) { this.name = name; }

        // The bundle's main asset: a blank texture named after the bundle (the game's texture bundles hold one).
        public Object mainAsset => unloaded ? null : store.Load(name, typeof(Texture2D));
        public Object Load(string name, Type type) {
            if (!unloaded) return store.Load(name, type);
            Debug.LogError("The AssetBundle '" + this.name + "' has been unloaded");
            return null;
        }
        // With unloadAllLoadedObjects the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects) {
            if (unloadAllLoadedObjects) foreach (var o in store.All.ToList()) Object.DestroyImmediate(o);
            store.Clear();
            unloaded = true;
        }
    }
}
