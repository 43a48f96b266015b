// Stand-in for the game engine: coroutines, yield instructions and the Invoke timers of MonoBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object wait;
        internal float resumeAt;
        internal int stepFrame;
        internal bool done;
        internal Coroutine waiter;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A coroutine that yields one of these waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction {
        /// <summary>
        /// Unity's AsyncOperation also has allowSceneActivation, priority and a completed event;
        /// this stub has only these two values, and nothing in it sets them.
        /// </summary>
        public bool isDone { get; protected internal set; }
        public float progress { get; protected internal set; }
    }

    internal static class Scheduler {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal sealed class Timer { public MonoBehaviour owner; public string method; public float at, repeat; public bool cancelled; }

        static bool CanRun(MonoBehaviour b) => !b.destroyed && (b.go == null || b.go.InScene);

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method) {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
            if (!CanRun(owner)) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            return Launch(owner, routine, method);
        }
        public static Coroutine Start(MonoBehaviour owner, string method) {
            var m = Messages.Find(owner.GetType(), method, null, false);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Debug.LogError("Coroutine '" + method + "' couldn't be started!");
                return null;
            }
            return Start(owner, (IEnumerator)Messages.Invoke(owner, m, null, false), method);
        }
        // The first step runs at once, as the engine does.
        static Coroutine Launch(MonoBehaviour owner, IEnumerator routine, string method) {
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c) {
            bool more;
            try { more = c.routine.MoveNext(); } catch (Exception e) { EngineHost.Report(e); more = false; }
            if (!more || c.done) {
                c.done = true;
                // The coroutine that waits for this one goes on in the same frame.
                var w = c.waiter;
                if (w != null && w.wait == c && !w.done && CanRun(w.owner)) Step(w);
                return;
            }
            object y = c.routine.Current;
            c.stepFrame = Time.frameCount;
            if (y is IEnumerator inner && !(y is CustomYieldInstruction)) y = Launch(c.owner, inner, null);
            if (y is WaitForSeconds s) c.resumeAt = Time.time + s.seconds;
            if (y is Coroutine co) co.waiter = c;
            c.wait = y;
        }

        static bool Ready(Coroutine c, bool endOfFrame) {
            switch (c.wait) {
                case WaitForEndOfFrame _: return endOfFrame;
                case var _ when endOfFrame: return false;
                case Coroutine inner: return inner.done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; } catch (Exception e) { EngineHost.Report(e); return true; }
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return Time.frameCount > c.stepFrame && Time.time >= c.resumeAt;
                default: return Time.frameCount > c.stepFrame;
            }
        }

        internal static void Run(bool endOfFrame) {
            foreach (var c in coroutines.ToArray()) {
                if (c.done) continue;
                if (!CanRun(c.owner)) c.done = true;
                else if (Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> which) {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && which(c)) c.done = true;
        }

        public static void AddTimer(MonoBehaviour owner, string method, float delay, float repeat) =>
            timers.Add(new Timer { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        public static void CancelTimers(MonoBehaviour owner, string method) {
            foreach (var t in timers)
                if (t.owner == (object)owner && (method == null || t.method == method)) t.cancelled = true;
        }
        public static bool HasTimer(MonoBehaviour owner, string method) =>
            timers.Exists(t => !t.cancelled && t.owner == (object)owner && t.method == method);

        // Due timers fire once per frame, as the engine's do on inactive objects and prefabs too; a repeating one moves on by its rate.
        internal static void RunTimers() {
            foreach (var t in timers.ToArray()) {
                if (t.cancelled) continue;
                if (t.owner.destroyed) { t.cancelled = true; continue; }
                if (Time.time < t.at) continue;
                // A repeat of zero here fires the method every frame; Unity's InvokeRepeating
                // rejects a repeat rate that small with an exception.
                if (t.repeat >= 0) t.at += t.repeat; else t.cancelled = true;
                var m = Messages.Find(t.owner.GetType(), t.method, null, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                else Messages.Invoke(t.owner, m, null, false);
            }
            timers.RemoveAll(t => t.cancelled);
        }
    }
}
