// Stand-in for the game engine: Input (mouse, touches, keys). It answers from what the host
// injected for the current frame through HostInput; finger 0 is also the mouse (left button). The
// fingers are touches on a phone's platform only: a desktop player has the mouse alone, but for a
// drag (HostInput.Drag), a finger on a touchscreen, by which the game pans its maps.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input {
        public static Vector3 mousePosition { get { var p = InputState.Now.mouse; return new Vector3(p.x, Screen.height - p.y, 0f); } }
        /// <summary>
        /// Only the left button is known: buttons 1 and 2 are always false here, unlike Unity,
        /// which reports the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && InputState.Now.mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && InputState.Now.mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && InputState.Now.mouseUp;
        public static Touch[] touches => Touchscreen ? (Touch[])InputState.Now.touches.Clone() : new Touch[0];
        public static int touchCount => Touchscreen ? InputState.Now.touches.Length : 0;
        public static Touch GetTouch(int index) => (Touchscreen ? InputState.Now.touches : new Touch[0])[index];
        static bool Touchscreen => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || InputState.Now.touch;
        public static bool GetKeyDown(KeyCode key) => InputState.Now.keys.Contains(key);
    }

    // The input of one frame, taken from the host's queue the first time the frame asks.
    sealed class InputState {
        internal class Step {
            public Dictionary<int, Vector2> fingers;
            public List<KeyCode> keys = new List<KeyCode>();
            public string text = "";
            public bool touch;
        }
        internal static readonly Queue<Step> queue = new Queue<Step>();
        static InputState now = new InputState();
        static int syncedFrame = -1;

        public Dictionary<int, Vector2> held = new Dictionary<int, Vector2>();
        public Vector2 mouse;                      // screen pixels, top-left origin
        public bool mouseHeld, mouseDown, mouseUp, touch;
        public Touch[] touches = new Touch[0];
        public HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public List<Event> events = new List<Event>();

        internal static void Reset() {
            queue.Clear();
            now = new InputState();
            syncedFrame = -1;
        }

        internal static InputState Now {
            get {
                if (syncedFrame != Time.frameCount) {
                    syncedFrame = Time.frameCount;
                    now = Next(now, queue.Count > 0 ? queue.Dequeue() : null);
                }
                return now;
            }
        }

        static InputState Next(InputState prev, Step step) {
            var s = new InputState { mouse = prev.mouse, touch = step != null && step.touch };
            s.held = step?.fingers != null ? new Dictionary<int, Vector2>(step.fingers) : new Dictionary<int, Vector2>(prev.held);
            var list = new List<Touch>();
            foreach (var id in s.held.Keys.Union(prev.held.Keys).OrderBy(i => i)) {
                bool was = prev.held.TryGetValue(id, out var from), on = s.held.TryGetValue(id, out var to);
                if (!on) to = from;
                var phase = !was ? TouchPhase.Began : !on ? TouchPhase.Ended : to != from ? TouchPhase.Moved : TouchPhase.Stationary;
                var pos = new Vector2(to.x, Screen.height - to.y);
                list.Add(new Touch { position = pos, phase = phase });
            }
            s.touches = list.ToArray();
            bool wasDown = prev.held.TryGetValue(0, out var m0);
            s.mouseHeld = s.held.TryGetValue(0, out var m1);
            s.mouseDown = s.mouseHeld && !wasDown;
            s.mouseUp = wasDown && !s.mouseHeld;
            if (s.mouseHeld) s.mouse = m1; else if (wasDown) s.mouse = m0;
            if (s.mouseDown) s.events.Add(new Event(EventType.MouseDown, s.mouse));
            else if (s.mouseHeld && m1 != m0) s.events.Add(new Event(EventType.MouseDrag, s.mouse));
            if (s.mouseUp) s.events.Add(new Event(EventType.MouseUp, s.mouse));
            if (step != null) {
                foreach (var k in step.keys) {
                    s.keys.Add(k);
                    s.events.Add(new Event(EventType.KeyDown, s.mouse) { keyCode = k, character = CharOf(k) });
                }
                foreach (char c in step.text) {
                    var k = KeyOf(c);
                    if (k != KeyCode.None) s.keys.Add(k);
                    s.events.Add(new Event(EventType.KeyDown, s.mouse) { keyCode = k, character = c });
                }
                TouchScreenKeyboard.Input(step.keys, step.text);
            }
            return s;
        }

        static char CharOf(KeyCode k) => k == KeyCode.Space ? ' ' : k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 || k >= KeyCode.A && k <= KeyCode.Z ? (char)k : '\0';
        static KeyCode KeyOf(char c) {
            c = char.ToLowerInvariant(c);
            if (c == '\n' || c == '\r') return KeyCode.Return;
            if (c == '\b') return KeyCode.Backspace;
            return c == ' ' || c >= '0' && c <= '9' || c >= 'a' && c <= 'z' ? (KeyCode)c : KeyCode.None;
        }
    }
}
