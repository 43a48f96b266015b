// Stand-in for the game engine: Instantiate's copy of a GameObject tree with its components.
// Game classes copy their public and [SerializeField] fields of serializable types (the engine's
// serializable classes as copies), as the engine serializes them; stand-in classes copy all their
// fields. References into the copied tree point to the copies.
// Defaults: what the engine's serializer gives a new component of a game class (AddComponent): its
// serialized fields of [Serializable] classes, the engine's serializable classes (GUIStyle, RectOffset,
// GUIContent, AnimationCurve), strings, arrays and lists are never null; fields of engine objects stay null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// CloneTree creates every copy first, recording original-to-copy pairs in map, then places the
    /// root, and only then copies fields, so a field pointing anywhere in the tree finds its copy.
    /// </summary>
    internal static class Cloner {
        static readonly HashSet<string> standIns = new HashSet<string> { "UnityEngine", "UnityScript", "NGUI", "PlayMaker", "tk2d", "HOTween", "iTween", "StoreSDK", "AnalyticsSDK" };
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Component c, Action<Transform> place) {
            var map = CloneTree(c.gameObject, place);
            return map[c];
        }
        internal static Object Clone(GameObject go, Action<Transform> place) => CloneTree(go, place)[go];

        static Dictionary<Object, Object> CloneTree(GameObject src, Action<Transform> place) {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = Copy(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            place?.Invoke(root.transform);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            EngineHost.Refresh(root);
            return map;
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
            map[src] = go;
            map[src.transform] = go.transform;
            var t = go.transform;
            t.SetParentRaw(parent);
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var c in src.components.ToArray()) {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children.ToArray()) Copy(child.gameObject, t, map, pairs);
            return go;
        }

        internal static void Defaults(Component c) {
            for (var t = c.GetType(); !IsEngineBase(t) && !IsStandIn(t); t = t.BaseType)
                FillNulls(c, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), 0);
        }
        static readonly Dictionary<Type, Func<object>> engineData = new Dictionary<Type, Func<object>> {
            { typeof(GUIStyle), () => new GUIStyle() }, { typeof(RectOffset), () => new RectOffset() },
            { typeof(GUIContent), () => new GUIContent("") }, { typeof(AnimationCurve), () => new AnimationCurve() },
        };
        static bool Element(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || engineData.ContainsKey(t) || GameData(t);
        static void FillNulls(object target, IEnumerable<FieldInfo> fields, int depth) {
            foreach (var f in fields) {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray && t.GetArrayRank() == 1 && Element(t.GetElementType())) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Element(t.GetGenericArguments()[0])) v = Activator.CreateInstance(t);
                else if (engineData.TryGetValue(t, out var make)) v = make();
                else if (depth < 7 && GameData(t) && !t.IsAbstract) {
                    // Nesting stops after seven levels here, while Unity's serializer goes down to
                    // ten levels.
                    v = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                    FillNulls(v, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static bool IsStandIn(Type t) => standIns.Contains(t.Assembly.GetName().Name);
        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
            for (var t = from.GetType(); !IsEngineBase(t); t = t.BaseType) {
                bool all = IsStandIn(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (all ? f.IsInitOnly : !Serialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
            }
        }

        static bool Serialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType, 0);

        static bool Serializable(Type t, int depth) {
            // Any struct counts as serializable here, while Unity serializes a custom struct only
            // when it is marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || engineData.ContainsKey(t)) return true;
            // An array's or list's element may be a serializable class, not another array or list.
            if (depth > 0) return !t.IsArray && GameData(t);
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], 1);
            return GameData(t);
        }
        static bool GameData(Type t) {
            // An engine object (a component marked [Serializable]) is a reference, never made by the serializer.
            if (!t.IsClass || !t.IsDefined(typeof(SerializableAttribute), false) || IsStandIn(t) || typeof(Object).IsAssignableFrom(t)) return false;
            var asm = t.Assembly.GetName().Name;
            return !(asm.StartsWith("System") || asm.StartsWith("Microsoft") || asm == "mscorlib" || asm == "netstandard");
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
            switch (v) {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                // The engine's serializable classes are copied as values.
                case GUIStyle style: return new GUIStyle(style);
                case RectOffset r: return new RectOffset(r.left, r.right, r.top, r.bottom);
                case GUIContent content: return new GUIContent(content.text, content.image, content.tooltip);
                case AnimationCurve curve: return new AnimationCurve(curve.keys);
                case Array a when a.Rank == 1: {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return copy;
                }
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            // A plug-in's serializable class (a button's call of a method of a component of the tree) is copied too.
            if (depth < 7 && (GameData(type) || IsStandIn(type) && type.IsDefined(typeof(SerializableAttribute), false) && !(v is ICollection))) {
                var copy = memberwise.Invoke(v, null);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
