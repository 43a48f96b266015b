// Stand-in for the game engine: runs OnGUI once per input event, then Layout and Repaint, and keeps
// the GUI state of the call (groups, control ids).
using System.Collections.Generic;

namespace UnityEngine {
    static class GUIHost {
        internal static Event dispatching;
        static Event frameEvent; static int frameEventFrame = -1;
        internal static readonly List<Vector2> groups = new List<Vector2>();
        static int controlCounter;

        internal static Event FrameEvent {
            get {
                var input = InputState.Now;
                if (frameEventFrame != Time.frameCount || frameEvent == null) {
                    frameEventFrame = Time.frameCount;
                    frameEvent = input.events.Count > 0 && input.events[0].isMouse ? new Event(input.events[0]) : new Event(EventType.Repaint, input.mouse);
                }
                return frameEvent;
            }
        }
        internal static Vector2 GroupOffset => groups.Count > 0 ? groups[groups.Count - 1] : Vector2.zero;
        internal static int NextControlId() => ++controlCounter;
    }
}
