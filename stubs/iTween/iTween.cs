// Stand-in for the iTween tween script: MoveTo (a component on the moved object that eases its
// position over "time", then sends "oncomplete" to "oncompletetarget"), Stop, Hash and
// PutOnPath (a point of a curve through the given points).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
    Hashtable args;
    Vector3 from, to;
    float time, elapsed;
    bool local;

    public static Hashtable Hash(params object[] args) {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) {
        var tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.local = args["islocal"] is bool b && b;
        tween.time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
    }

    public static void Stop(GameObject target) {
        foreach (var tween in target.GetComponents<iTween>()) Destroy(tween);
    }

    // The curve passes through every point (Catmull-Rom), the ends continued in a straight line;
    // percent 0 is the first point and 1 the last.
    public static void PutOnPath(GameObject target, Vector3[] path, float percent) {
        int sections = path.Length - 1;
        if (sections < 1) { if (path.Length == 1) target.transform.position = path[0]; return; }
        percent = Mathf.Clamp01(percent);
        int i = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
        float u = percent * sections - i;
        Vector3 a = i > 0 ? path[i - 1] : path[0] - (path[1] - path[0]);
        Vector3 b = path[i], c = path[i + 1];
        Vector3 d = i + 2 <= sections ? path[i + 2] : c + (c - b);
        target.transform.position = .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    Vector3 Position {
        get => local ? transform.localPosition : transform.position;
        set { if (local) transform.localPosition = value; else transform.position = value; }
    }

    void Start() {
        from = to = Position;
        if (args["position"] is Vector3 p) to = p;
        if (args["x"] != null) to.x = Convert.ToSingle(args["x"]);
    }

    void Update() {
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        // The default ease, easeOutExpo.
        float eased = t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        Position = Vector3.LerpUnclamped(from, to, eased);
        if (t < 1f) return;
        Destroy(this);
        if (args["oncomplete"] is string method)
            (args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }
}
