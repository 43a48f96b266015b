// Stand-in for the game engine: the GUI event. Inside OnGUI, Event.current is the event being
// handled (input events, then Layout and Repaint, see GUIHost); outside OnGUI it describes the
// pointer input of the current frame (MouseDown, MouseDrag or MouseUp, else Repaint).
namespace UnityEngine {
    public enum EventType {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
        Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
        ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16,
        mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6,
        repaint = 7, layout = 8, used = 12
    }

    public sealed class Event {
        internal Vector2 screenPosition;            // screen pixels, top-left origin
        EventType typeValue;

        internal Event(Event other) {
            typeValue = other.typeValue; rawType = other.rawType; screenPosition = other.screenPosition;
            delta = other.delta; keyCode = other.keyCode; character = other.character;
        }
        internal Event(EventType type, Vector2 screenPos) { typeValue = rawType = type; screenPosition = screenPos; }

        public static Event current {
            get => GUIHost.dispatching != null ? GUIHost.dispatching : GUIHost.FrameEvent;
            set => GUIHost.dispatching = value;
        }

        public EventType type { get => typeValue; set => typeValue = value; }
        internal EventType rawType;
        // In GUI space: after GUI.matrix and the open groups, as the controls see it.
        public Vector2 mousePosition {
            get => GUIUtility.ScreenToGUIPoint(screenPosition);
            set => screenPosition = GUIUtility.GUIToScreenPoint(value);
        }
        internal Vector2 delta;
        internal KeyCode keyCode;
        internal char character;
        internal bool isMouse => typeValue == EventType.MouseDown || typeValue == EventType.MouseUp || typeValue == EventType.MouseDrag || typeValue == EventType.MouseMove;

        public void Use() {
            if (typeValue == EventType.Repaint || typeValue == EventType.Layout) return;
            typeValue = EventType.Used;
        }
        // A mouse event while another control holds the mouse reads as Ignore to this one.
        internal EventType GetTypeForControl(int controlID) {
            if (typeValue == EventType.Used || !isMouse || GUIUtility.hotControl == 0 || GUIUtility.hotControl == controlID) return typeValue;
            return typeValue == EventType.MouseDown ? typeValue : EventType.Ignore;
        }
        public override string ToString() => "Event:" + typeValue + (isMouse ? " " + screenPosition : typeValue == EventType.KeyDown ? " " + keyCode + " '" + character + "'" : "");
    }
}
