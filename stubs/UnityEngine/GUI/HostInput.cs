// Stand-in for the game engine, host side: input for the coming frames. Each call queues the input
// of one or more frames (screen pixels, top-left origin like the GUI); each Frame() takes the next.
// Finger 0 is also the mouse's left button.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class HostInput {
        // Frames of input still queued.
        public static int Pending => InputState.queue.Count;
        public static void Clear() => InputState.queue.Clear();
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

        static InputState.Step Add() {
            var before = InputState.queue.Count > 0 ? InputState.queue.Last().fingers : InputState.Now.held;
            var s = new InputState.Step { fingers = new Dictionary<int, Vector2>(before) };
            InputState.queue.Enqueue(s);
            return s;
        }

        // One frame each: a finger goes down, moves, goes up.
        public static void Press(float x, float y, int finger = 0) => Add().fingers[finger] = new Vector2(x, y);
        public static void Move(float x, float y, int finger = 0) => Press(x, y, finger);
        public static void Release(int finger = 0) => Add().fingers.Remove(finger);
        // Two frames: the press (MouseDown, TouchPhase.Began) and the release (MouseUp, TouchPhase.Ended).
        public static void Click(float x, float y) { Press(x, y); Release(); }
        public static void Click(Vector2 p) => Click(p.x, p.y);
        public static void Click(GUIRecord r) => Click(r.Center);
        // steps+2 frames: press at the start, steps moves to the end, release; a finger on the touchscreen
        // on any platform (Input.touches), which the mouse follows.
        public static void Drag(float x0, float y0, float x1, float y1, int steps = 4) {
            int from = Pending;
            Press(x0, y0);
            for (int i = 1; i <= steps; i++) Move(x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
            Release();
            foreach (var s in InputState.queue.Skip(from)) s.touch = true;
        }
        // One frame with fingers 0..n-1 held at the points (none: all fingers up), for pinches.
        public static void Touches(params Vector2[] points) {
            var s = Add();
            s.fingers.Clear();
            for (int i = 0; i < points.Length; i++) s.fingers[i] = points[i];
        }
        // One frame with the key pressed (Input.GetKeyDown, a KeyDown event). Return finishes an open
        // TouchScreenKeyboard, Escape cancels it.
        public static void Key(KeyCode key) => Add().keys.Add(key);
        // One frame with the characters typed: KeyDown events for a focused text field and the text of an
        // open TouchScreenKeyboard.
        public static void Type(string text) => Add().text = text ?? "";
    }
}
