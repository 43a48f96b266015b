// Stand-in for the game engine: the GUI event. Inside OnGUI, Event.current is the event being
// handled (input events, then Layout and Repaint, see GUIHost); outside OnGUI it describes the
// pointer input of the current frame (MouseDown, MouseDrag or MouseUp, else Repaint).
namespace UnityEngine {
    public enum EventType {
        MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, Repaint = 7, Layout = 8, Ignore = 11, Used = 12,
        repaint = 7
    }

    public sealed class Event {
        internal Vector2 screenPosition;            // screen pixels, top-left origin

        internal Event(Event other) {
            type = other.type; rawType = other.rawType; screenPosition = other.screenPosition;
            keyCode = other.keyCode; character = other.character;
        }
        internal Event(EventType type, Vector2 screenPos) { this.type = rawType = type; screenPosition = screenPos; }

        public static Event current => GUIHost.dispatching ?? GUIHost.FrameEvent;

        public EventType type { get; private set; }
        internal EventType rawType;
        // In GUI space: after GUI.matrix and the open groups, as the controls see it.
        public Vector2 mousePosition => GUIUtility.ScreenToGUIPoint(screenPosition);
        internal KeyCode keyCode;
        internal char character;
        internal bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag;

        public void Use() {
            if (type == EventType.Repaint || type == EventType.Layout) return;
            type = EventType.Used;
        }
        // A mouse event while another control holds the mouse reads as Ignore to this one.
        internal EventType GetTypeForControl(int controlID) {
            if (type == EventType.Used || !isMouse || GUIUtility.hotControl == 0 || GUIUtility.hotControl == controlID) return type;
            return type == EventType.MouseDown ? type : EventType.Ignore;
        }
        public override string ToString() => "Event:" + type + (isMouse ? " " + screenPosition : type == EventType.KeyDown ? " " + keyCode + " '" + character + "'" : "");
    }
}
