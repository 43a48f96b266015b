// Stand-in for the game engine: the host side of the engine, which the start program and the tests drive.
// One Frame() call is one frame; Reset() drops everything; LevelLoader builds the objects of a level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class EngineHost {
        // Seconds of game time per frame.
        public static float FrameTime = 1f / 30f;
        // Called with (level number, level name, additive) when a level load requested by Application
        // is carried out, at the start of the next Frame(); the number is -1 (or the name "") when unknown.
        public static Action<int, string, bool> LevelLoader;
        // Called with the path of a GameObject that Resources.Load is asked for ("Prefabs/menu/LoginMenu"),
        // before a blank placeholder is made: the host builds what the prefab holds (a prefab-like object,
        // see CreatePrefab), or returns null for the blank one. Null: every prefab is blank.
        public static Func<string, GameObject> PrefabBuilder;
        // Called with a Java call's method and arguments (AndroidJavaObject.Call): a device's plug-in, where the
        // host stands in for one. Null: no Java is there.
        public static Action<string, object[]> JavaCall;
        // Level names by number, to answer LoadLevel by name or by number.
        public static string[] LevelNames = new string[0];
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static bool IsEditor;
        public static SystemLanguage Language = SystemLanguage.English;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // What SystemInfo tells of the device: its id, its system and its memory in megabytes.
        public static string DeviceId = "host-device";
        public static string OperatingSystem = Environment.OSVersion.ToString();
        public static int SystemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        // Application's persistentDataPath, temporaryCachePath and dataPath are folders below this one.
        public static string DataRoot = Path.Combine(Path.GetTempPath(), "game-client");
        // An exception in a game message is logged and the frame goes on, as the engine does; tests may rethrow it.
        public static bool RethrowExceptions;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }
        // The WWW requests still running: the host may wait for them before the next frame, since game
        // time (and so a request's time-out) follows the frames, not the clock.
        public static int PendingDownloads => WWW.pending;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(int index, string name, bool additive, AsyncOperation op)> levelQueue = new List<(int, string, bool, AsyncOperation)>();

        internal static void Register(GameObject go) => objects.Add(go);
        internal static GameObject[] SceneObjects() => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.asset).ToArray();
        // The live objects of the scene (active or not), and those without a parent.
        public static GameObject[] Objects => SceneObjects();
        public static GameObject[] RootObjects => SceneObjects().Where(g => g.transform.parent == null).ToArray();
        // A prefab-like object: outside the scene (no messages, not found), to be copied by Instantiate.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        static int mainThread;
        internal static bool OnMainThread => mainThread == 0 || mainThread == Environment.CurrentManagedThreadId;

        public static void Frame() {
            mainThread = Environment.CurrentManagedThreadId;
            // What the host's input destroyed between frames takes no update of this frame.
            DestroyQueued();
            LoadQueuedLevels();
            Time.Advance(FrameTime);
            Starts();
            FixedUpdates();
            Call("Update");
            Scheduler.RunTimers();
            Scheduler.Run(false);
            Call("LateUpdate");
            // What the frame's updates, Invokes and coroutines activated starts before the frame ends (the engine's delayed
            // Start calls run after LateUpdate, before it renders), not only at the next frame.
            Starts();
            // What the frame destroyed goes before the GUI draws (the engine's destroys are done
            // before it renders), and what the GUI and the frame's end destroyed after it.
            DestroyQueued();
            GUIHost.Frame();
            Scheduler.Run(true);
            DestroyQueued();
        }

        static void Starts() {
            foreach (var b in behaviours.ToArray())
                if (Runs(b) && !b.started) {
                    b.started = true;
                    if (Messages.Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
        }

        internal static bool Runs(MonoBehaviour b) => !b.destroyed && b.live;
        // Calls a message without parameters on every started, enabled behaviour of an active object.
        public static void Call(string message) {
            foreach (var b in behaviours.ToArray())
                if (Runs(b) && b.started) Messages.Call(b, message);
        }

        static void FixedUpdates() {
            float dt = Time.deltaTime;
            for (int n = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time; n++) {
                if (n == 10) { Time.fixedTime = Time.time; break; }
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
            }
            Time.deltaTime = dt;
        }

        // Sends OnApplicationPause/OnApplicationFocus, as a device does when the game goes to the background.
        public static void ApplicationPause(bool paused) => SendAll("OnApplicationPause", paused);
        public static void ApplicationFocus(bool focused) => SendAll("OnApplicationFocus", focused);
        public static void Quit() {
            QuitRequested = true;
            SendAll("OnApplicationQuit", null);
        }
        static void SendAll(string message, object arg) {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.awoken && Messages.Find(b.GetType(), message, arg, arg != null) is var m && m != null)
                    Messages.Invoke(b, m, arg, arg != null);
        }

        public static void Reset() {
            foreach (var g in objects) {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            Scheduler.coroutines.Clear();
            Scheduler.timers.Clear();
            destroyQueue.Clear();
            levelQueue.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            IsEditor = false;
            mainThread = Environment.CurrentManagedThreadId;
            Time.Reset();
            Application.Reset();
            GUIHost.Reset();
            Resources.Reset();
        }

        public static void Report(Exception e) {
            Debug.LogException(e);
            if (RethrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }

        // Awake, OnEnable and OnDisable of the behaviours of an object and all below it, after a change
        // of their active state; the coroutines of an object that left the scene stop.
        internal static void Refresh(GameObject go) {
            foreach (var g in go.Tree().ToList())
                foreach (var c in g.components.ToArray()) RefreshOne(c);
        }
        internal static void RefreshOne(Component c) {
            if (!(c is MonoBehaviour b) || b.destroyed || b.go == null) return;
            bool inScene = b.go.InScene;
            if (inScene && !b.awoken) {
                b.awoken = true;
                Messages.Call(b, "Awake");
                if (b.destroyed) return;
                inScene = b.go.InScene;
            }
            SetLive(b, inScene && b.enabledFlag);
            if (!inScene) Scheduler.Stop(b, _ => true);
        }
        static void SetLive(MonoBehaviour b, bool live) {
            if (b.live == live) return;
            b.live = live;
            Messages.Call(b, live ? "OnEnable" : "OnDisable");
        }

        internal static IEnumerable<Object> FindObjects(Type type) {
            var active = SceneObjects().Where(g => g.activeInHierarchy);
            if (type.IsAssignableFrom(typeof(GameObject))) return active;
            return active.SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        // A garbage collection in which the objects outside the scene (prefabs) stay only if something else
        // holds them: the engine's lists let go of them meanwhile and take the held ones back in their place.
        internal static void Collect() {
            var objs = Loosen(objects, g => g.transform.root.gameObject.asset);
            var behs = Loosen(behaviours, b => b.go.transform.root.gameObject.asset);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            objects.AddRange(objs.Select(h => h is WeakReference w ? w.Target as GameObject : (GameObject)h).Where(g => g != null));
            behaviours.AddRange(behs.Select(h => h is WeakReference w ? w.Target as MonoBehaviour : (MonoBehaviour)h).Where(b => b != null));
        }
        static List<object> Loosen<T>(List<T> list, Func<T, bool> outside) where T : class {
            var held = list.Select(x => outside(x) ? new WeakReference(x) : (object)x).ToList();
            list.Clear();
            return held;
        }

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));
        static void DestroyQueued() {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            Sweep();
        }
        static void Sweep() {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // OnDisable and OnDestroy run, then the object counts as null. A loaded asset is refused, as the engine does.
        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (Resources.Holds(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            switch (obj) {
                case GameObject go:
                    var tree = go.Tree().ToList();
                    foreach (var g in tree)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour b && !b.destroyed) SetLive(b, false);
                    foreach (var g in tree) {
                        foreach (var c in g.components.ToArray()) DestroyComponent(c);
                        g.destroyed = true;
                    }
                    go.transform.SetParentRaw(null);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.go?.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }
        static void DestroyComponent(Component c) {
            if (c.destroyed) return;
            if (c is MonoBehaviour b) {
                SetLive(b, false);
                if (b.awoken) Messages.Call(b, "OnDestroy");
                Scheduler.Stop(b, _ => true);
                Scheduler.CancelTimers(b, null);
            }
            c.destroyed = true;
        }

        internal static AsyncOperation RequestLevel(int index, string name, bool additive) {
            if (index < 0) index = Array.IndexOf(LevelNames, name);
            if (name == null) name = index >= 0 && index < LevelNames.Length ? LevelNames[index] : "";
            var op = new AsyncOperation();
            levelQueue.Add((index, name, additive, op));
            return op;
        }
        // A level that is not additive first destroys the objects not kept by DontDestroyOnLoad.
        static void LoadQueuedLevels() {
            while (levelQueue.Count > 0) {
                var r = levelQueue[0];
                levelQueue.RemoveAt(0);
                if (!r.additive) {
                    foreach (var g in RootObjects) if (!g.keepOnLoad) DestroyNow(g);
                    Sweep();
                    Application.loadedLevelName = r.name;
                }
                try { LevelLoader?.Invoke(r.index, r.name, r.additive); } catch (Exception e) { Report(e); }
                r.op.progress = 1f;
                r.op.isDone = true;
            }
        }
    }
}
