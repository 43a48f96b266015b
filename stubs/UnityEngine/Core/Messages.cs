// Stand-in for the game engine: finds the game's message methods (Awake, Update, SendMessage targets ...)
// by name through reflection, whatever their access, base classes included; lookups are cached per type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    internal static class Messages {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        // Methods of that name with at most one parameter, the most derived first.
        static MethodInfo[] Candidates(Type type, string name) => cache.GetOrAdd((type, name), key => {
            var list = new List<MethodInfo>();
            for (var t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == key.Item2 && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return list.ToArray();
        });

        static bool Accepts(ParameterInfo p, object value) => value == null
            ? !p.ParameterType.IsValueType || Nullable.GetUnderlyingType(p.ParameterType) != null
            : p.ParameterType.IsInstanceOfType(value);

        // With an argument, a one-parameter method that takes it comes first; else a method without parameters.
        internal static MethodInfo Find(Type type, string name, object value, bool hasArg) {
            var all = Candidates(type, name);
            if (hasArg)
                foreach (var m in all) if (m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0], value)) return m;
            foreach (var m in all) if (m.GetParameters().Length == 0) return m;
            return all.Length > 0 ? all[0] : null;
        }
        internal static MethodInfo Message(Type type, string name) {
            foreach (var m in Candidates(type, name)) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        static object Arg(Type type, object value) {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (value is IConvertible && (type.IsPrimitive || type.IsEnum))
                return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
            return value;
        }

        // Calls the method; an exception is logged as the engine does (or rethrown, see EngineHost.RethrowExceptions).
        internal static object Invoke(object target, MethodInfo m, object value, bool hasArg) {
            var ps = m.GetParameters();
            try {
                return m.Invoke(target, ps.Length == 0 ? null : new[] { Arg(ps[0].ParameterType, value) });
            } catch (TargetInvocationException e) {
                EngineHost.Report(e.InnerException ?? e);
            } catch (Exception e) when (e is ArgumentException || e is InvalidCastException) {
                EngineHost.Report(e);
            }
            return null;
        }
        internal static object Call(MonoBehaviour b, string name) {
            var m = Message(b.GetType(), name);
            return m == null ? null : Invoke(b, m, null, false);
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, bool hasArg, SendMessageOptions options) {
            bool found = false;
            foreach (var go in targets)
                foreach (var c in go.components.ToArray()) {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = Find(c.GetType(), name, value, hasArg);
                    if (m == null) continue;
                    found = true;
                    Invoke(c, m, value, hasArg);
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
        // A component class by its name, in any loaded assembly.
        internal static Type FindType(string name) => types.GetOrAdd(name, n => {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                foreach (var t in ts)
                    if (t != null && (t.Name == n || t.FullName == n) && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        });
    }
}
