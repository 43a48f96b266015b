// Stand-in for the widget UI plug-in: EventDelegate, a call kept by a widget (a delegate, or a target and method name).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate {
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public bool isValid => mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName));

    // A call by name finds a method without parameters on the target, whatever its access.
    public bool Execute() {
        if (mCallback != null) { mCallback(); return true; }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        for (var t = mTarget.GetType(); t != null; t = t.BaseType) {
            var m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (m == null) continue;
            try { m.Invoke(mTarget, null); } catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
        return false;
    }

    // Calls each valid delegate of the list in order; one-shot delegates leave the list.
    public static void Execute(List<EventDelegate> list) {
        if (list == null) return;
        for (int i = 0; i < list.Count; ) {
            var d = list[i];
            if (d != null && d.isValid) {
                d.Execute();
                if (i >= list.Count || list[i] != d) continue;
                if (d.oneShot) { list.RemoveAt(i); continue; }
            }
            i++;
        }
    }

    public static bool IsValid(List<EventDelegate> list) {
        if (list == null) return false;
        foreach (var d in list) if (d != null && d.isValid) return true;
        return false;
    }

    // A callback already in the list is not added again (a second Play of a UIPlayTween must not count a tween twice).
    internal static void Add(List<EventDelegate> list, Callback call, bool oneShot) {
        if (list == null || call == null) return;
        foreach (var d in list) if (d != null && d.mCallback == call) return;
        list.Add(new EventDelegate(call) { oneShot = oneShot });
    }
}
