// Stand-in for the widget UI plug-in: the host side of its input. The start program and the tests
// press, click, drag and type on UI objects here; the events reach them as the plug-in's UICamera sends them.
using UnityEngine;

public static class NGUIHost {
    // An object takes UI events while it is active, its collider (if any) is enabled and the UICamera
    // above it (if any) takes input.
    public static bool CanReceive(GameObject go) {
        if (!NGUITools.GetActive(go)) return false;
        var col = go.GetComponent<Collider>();
        if (col != null && !col.enabled) return false;
        // A disabled button with no collider (UIButtonColor.isEnabled turned its component off) takes none either.
        if (go.GetComponent<UIButtonColor>() is UIButtonColor button && !button.enabled) return false;
        var cam = go.transform.root.GetComponentInChildren<UICamera>();
        return cam == null || cam.takesInput;
    }

    static UICamera.MouseOrTouch Touch() => UICamera.currentTouch ?? (UICamera.currentTouch = new UICamera.MouseOrTouch());

    // A press and release on the object, then OnClick: UIEventListener.onClick, UIButton.onClick, UIToggle and the object's own OnClick.
    public static bool Click(GameObject go) {
        if (!Press(go, true)) return false;
        UICamera.selectedObject = go;
        Press(go, false);
        if (!CanReceive(go)) return false;
        UICamera.Notify(go, "OnClick", null);
        return true;
    }

    public static bool Press(GameObject go, bool pressed) {
        if (!CanReceive(go)) return false;
        Touch().pressed = pressed ? go : null;
        UICamera.Notify(go, "OnPress", pressed);
        return true;
    }

    // A drag by delta pixels on a pressed object (pressed first if it is not).
    public static bool Drag(GameObject go, Vector2 delta) {
        if (!CanReceive(go)) return false;
        var t = Touch();
        if (t.pressed != go) Press(go, true);
        t.delta = delta;
        UICamera.Notify(go, "OnDrag", delta);
        return true;
    }

    public static bool Hover(GameObject go, bool over) {
        if (!CanReceive(go)) return false;
        UICamera.hoveredObject = over ? go : null;
        UICamera.Notify(go, "OnHover", over);
        return true;
    }

    // Types text into the input on the object (selects it, sets its value) and submits it; an exception of what the submit
    // calls is reported as the engine does for a handler (see EngineHost.Report), and the program goes on.
    public static bool Type(GameObject go, string text) {
        var input = go != null ? go.GetComponent<UIInput>() : null;
        if (input == null || !CanReceive(go)) return false;
        UICamera.selectedObject = go;
        input.value = text;
        try { input.Submit(); } catch (System.Exception e) { EngineHost.Report(e); }
        return true;
    }

    // Forgets the pointer, hover and selection (tests call it with EngineHost.Reset).
    public static void Reset() => UICamera.ResetState();
}
