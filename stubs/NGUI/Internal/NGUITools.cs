// Stand-in for the widget UI plug-in: NGUITools, the helpers for objects (children, activation, lookup, colliders).
using UnityEngine;

public static class NGUITools {
    // A new empty child (or a copy of prefab, named as Instantiate names it: "<name>(Clone)", which the
    // game's panes menu cuts off) placed at the parent's origin, on the parent's layer.
    public static GameObject AddChild(GameObject parent) => Place(new GameObject("GameObject"), parent);
    public static GameObject AddChild(GameObject parent, GameObject prefab) => Place((GameObject)Object.Instantiate(prefab), parent);
    static GameObject Place(GameObject go, GameObject parent) {
        if (parent == null) return go;
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    // Activating an object whose children are all inactive activates them too, down the tree.
    public static void SetActive(GameObject go, bool state) {
        if (go == null) return;
        if (!state) { go.SetActive(false); return; }
        Activate(go.transform);
    }
    static void Activate(Transform t) {
        t.gameObject.SetActive(true);
        foreach (Transform child in t) if (child.gameObject.activeSelf) return;
        foreach (Transform child in t) Activate(child);
    }
    public static void SetActiveSelf(GameObject go, bool state) {
        if (go != null) go.SetActive(state);
    }
    public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;
    public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

    public static T FindInParents<T>(GameObject go) where T : Component {
        for (var t = go != null ? go.transform : null; t != null; t = t.parent) {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
    public static GameObject GetRoot(GameObject go) => go != null ? go.transform.root.gameObject : null;

    // A destroyed object leaves its parent at once, so that layouts no longer count it.
    public static void Destroy(Object obj) {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }

    // The first active camera that draws the layer.
    public static Camera FindCameraForLayer(int layer) {
        int mask = 1 << layer;
        foreach (var cam in Object.FindObjectsOfType<Camera>())
            if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
        return null;
    }

    // Fits the object's box collider to its widgets.
    public static void UpdateWidgetCollider(GameObject go) {
        if (go == null) return;
        var box = go.GetComponent<BoxCollider>();
        if (box == null) return;
        var b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, false);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }
}
