// Stand-in for the game engine: the base of every engine object (identity, name, copy, destroy, lookup).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        static int nextId;
        int id = System.Threading.Interlocked.Increment(ref nextId);
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // A plain object is copied field by field; GameObjects and components copy their whole tree.
        // place positions the copied root before its Awake.
        internal virtual Object CloneObject(Action<Transform> place) {
            var copy = (Object)MemberwiseClone();
            copy.id = System.Threading.Interlocked.Increment(ref nextId);
            copy.objName = objName + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original) => Copy(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Copy(original, t => { t.position = position; t.rotation = rotation; });
        static Object Copy(Object original, Action<Transform> place) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return original.CloneObject(place);
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) {
            if (!IsNull(obj)) EngineHost.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyImmediate(Object obj) {
            if (!IsNull(obj)) EngineHost.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks its whole root here; Unity applies DontDestroyOnLoad only to
            // root GameObjects and only warns for a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type).FirstOrDefault();
        // The array has the asked element type, so "as T[]" on the result works.
        public static Object[] FindObjectsOfType(Type type) {
            var found = EngineHost.FindObjects(type).ToList();
            var arr = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
            return arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T)).Cast<T>().ToArray();
    }

    /// <summary>
    /// Unity also defines NotEditable, DontSaveInEditor, DontSaveInBuild and DontUnloadUnusedAsset,
    /// the bits behind DontSave and HideAndDontSave; this stub lacks them as named flags.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
}
