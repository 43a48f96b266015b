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

    [System.Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed class Event {
        internal Vector2 screenPosition;            // screen pixels, top-left origin
        EventType typeValue;

        public Event() { }
        public Event(Event other) {
            typeValue = other.typeValue; rawType = other.rawType; screenPosition = other.screenPosition; delta = other.delta;
            button = other.button; keyCode = other.keyCode; character = other.character; clickCount = other.clickCount; modifiers = other.modifiers;
        }
        internal Event(EventType type, Vector2 screenPos) {
            typeValue = rawType = type; screenPosition = screenPos;
            if (type == EventType.MouseDown || type == EventType.MouseUp) clickCount = 1;
        }

        public static Event current {
            get => GUIHost.dispatching != null ? GUIHost.dispatching : GUIHost.FrameEvent;
            set => GUIHost.dispatching = value;
        }

        public EventType type { get => typeValue; set => typeValue = value; }
        public EventType rawType { get; private set; }
        // In GUI space: after GUI.matrix and the open groups, as the controls see it.
        public Vector2 mousePosition {
            get => GUIUtility.ScreenToGUIPoint(screenPosition);
            set => screenPosition = GUIUtility.GUIToScreenPoint(value);
        }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public string commandName { get; set; } = "";
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool isMouse => typeValue == EventType.MouseDown || typeValue == EventType.MouseUp || typeValue == EventType.MouseDrag || typeValue == EventType.MouseMove;
        public bool isKey => typeValue == EventType.KeyDown || typeValue == EventType.KeyUp;

        public void Use() {
            if (typeValue == EventType.Repaint || typeValue == EventType.Layout) return;
            typeValue = EventType.Used;
        }
        // A mouse event while another control holds the mouse reads as Ignore to this one.
        public EventType GetTypeForControl(int controlID) {
            if (typeValue == EventType.Used || !isMouse || GUIUtility.hotControl == 0 || GUIUtility.hotControl == controlID) return typeValue;
            return typeValue == EventType.MouseDown ? typeValue : EventType.Ignore;
        }
        public override string ToString() => "Event:" + typeValue + (isMouse ? " " + screenPosition : isKey ? " " + keyCode + " '" + character + "'" : "");
    }
}
