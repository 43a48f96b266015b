// Stand-in for the widget UI plug-in: UICamera, the camera component that turns input into UI events
// (OnPress, OnClick, OnDrag, OnSelect, OnHover messages). There is no pointer here: NGUIHost sends the events.
using UnityEngine;

public class UICamera : MonoBehaviour {
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

    // One pointer: its last move and the object it pressed.
    public class MouseOrTouch {
        public Vector2 delta;
        public GameObject pressed;
    }

    public EventType eventType = EventType.UI_3D;
    public bool useMouse = true, useTouch = true;

    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;
    static GameObject mSelected;

    // Input reaches the objects of this camera only while touch or mouse input is on.
    public bool takesInput => enabled && gameObject.activeInHierarchy && (useMouse || useTouch);

    // Selecting an object tells the old one OnSelect(false) and the new one OnSelect(true).
    public static GameObject selectedObject {
        get => mSelected;
        set {
            if (mSelected == value) return;
            var old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    // Sends the message to the components of an active object, as the plug-in does for every UI event.
    public static void Notify(GameObject go, string funcName, object obj) {
        if (!NGUITools.GetActive(go)) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    internal static void ResetState() {
        currentScheme = ControlScheme.Touch;
        currentTouch = null;
        hoveredObject = null;
        mSelected = null;
    }
}
