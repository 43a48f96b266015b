// Stand-in for the game engine: the GUI pass of a frame. OnGUI runs once per input event of the
// frame (each after a Layout event, lowest GUI.depth first), then for Layout and Repaint (highest
// depth first); what Repaint draws is recorded (see GUIRecorder). It also keeps the state of one
// OnGUI call: the open groups, the control ids and the owner whose GUI.depth is set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    static class GUIHost {
        internal static Event dispatching;
        internal static MonoBehaviour owner;
        static Event frameEvent; static int frameEventFrame = -1;

        struct Group { public Vector2 offset; public Rect clip; }
        static readonly List<Group> groups = new List<Group>();
        static int controlBase, controlCounter;
        static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        static int looseDepth;
        static List<GUIRecord> building = new List<GUIRecord>();
        internal static List<GUIRecord> last = new List<GUIRecord>();
        internal static int lastFrame = -1;
        static GUISkin defaultSkin;
        internal static GUISkin DefaultSkin => defaultSkin ??= new GUISkin { name = "DefaultSkin" };

        // Outside OnGUI, an event made from the frame's pointer input.
        internal static Event FrameEvent {
            get {
                var input = InputState.Now;
                if (frameEventFrame != Time.frameCount || frameEvent == null) {
                    frameEventFrame = Time.frameCount;
                    // Unity has no event outside OnGUI, where Event.current is null. This one is
                    // the frame's first input event when that is a mouse event, otherwise a
                    // Repaint at the pointer, and it is built once per frame.
                    frameEvent = input.events.Count > 0 && input.events[0].isMouse ? new Event(input.events[0]) : new Event(EventType.Repaint, input.mouse);
                }
                return frameEvent;
            }
        }

        internal static Vector2 GroupOffset => groups.Count > 0 ? groups[groups.Count - 1].offset : Vector2.zero;
        internal static Rect Clip => groups.Count > 0 ? groups[groups.Count - 1].clip : new Rect(0, 0, Screen.width, Screen.height);
        // Ids count up within each OnGUI call, so the same control gets the same id in every event.
        internal static int NextControlId() => controlBase + ++controlCounter;

        internal static int Depth {
            get => owner != null ? (depths.TryGetValue(owner, out var d) ? d : 0) : looseDepth;
            set { if (owner != null) depths[owner] = value; else looseDepth = value; }
        }

        // The bounding box on screen of a rect in GUI space (groups, then GUI.matrix).
        internal static Rect ToScreen(Rect r) {
            var a = GUIUtility.GUIToScreenPoint(new Vector2(r.xMin, r.yMin));
            var b = GUIUtility.GUIToScreenPoint(new Vector2(r.xMax, r.yMin));
            var c = GUIUtility.GUIToScreenPoint(new Vector2(r.xMin, r.yMax));
            var d = GUIUtility.GUIToScreenPoint(new Vector2(r.xMax, r.yMax));
            float x0 = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), x1 = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
            float y0 = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)), y1 = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
            return Rect.MinMaxRect(x0, y0, x1, y1);
        }
        static Rect Intersect(Rect a, Rect b) {
            float x0 = Mathf.Max(a.xMin, b.xMin), y0 = Mathf.Max(a.yMin, b.yMin);
            return Rect.MinMaxRect(x0, y0, Mathf.Max(x0, Mathf.Min(a.xMax, b.xMax)), Mathf.Max(y0, Mathf.Min(a.yMax, b.yMax)));
        }

        internal static void PushGroup(Rect r, Vector2 contentOffset) {
            var clip = Intersect(Clip, ToScreen(r));
            groups.Add(new Group { offset = GroupOffset + r.position + contentOffset, clip = clip });
        }
        internal static void PopGroup() {
            if (groups.Count == 0) { Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced."); return; }
            groups.RemoveAt(groups.Count - 1);
        }

        // Whether the current event's pointer is over the rect, and inside the open groups.
        internal static bool Hit(Rect r) {
            var e = Event.current;
            return r.Contains(e.mousePosition) && Clip.Contains(e.screenPosition);
        }

        internal static bool Recording => dispatching == null || dispatching.rawType == EventType.Repaint;
        internal static void Record(string kind, Rect guiRect, GUIContent content, GUIStyle style, GUIStyleState state, string value) {
            if (!Recording) return;
            var screen = ToScreen(guiRect);
            var clip = Clip;
            if (!screen.Overlaps(clip)) return;
            screen = Intersect(screen, clip);
            building.Add(new GUIRecord {
                Kind = kind, Rect = screen, Text = style != null ? style.Plain(content?.text) : content?.text ?? "",
                TextureName = content?.image != null ? content.image.name : null, Background = state?.background != null ? state.background.name : null,
                Style = style?.name, Depth = Depth, Color = GUI.color, Value = value,
                Owner = owner != null ? owner.GetType().Name : null,
            });
        }

        // In place of the engine's one OnGUI call per frame.
        internal static void Frame() {
            var input = InputState.Now;
            var all = EngineHost.behaviours.Where(b => EngineHost.Runs(b) && b.started && Messages.Message(b.GetType(), "OnGUI") != null).ToList();
            foreach (var k in depths.Keys.Where(b => b.destroyed).ToList()) depths.Remove(k);
            int DepthOf(MonoBehaviour b) => depths.TryGetValue(b, out var d) ? d : 0;
            var topFirst = all.OrderBy(DepthOf).ToList();
            var backFirst = all.OrderByDescending(DepthOf).ToList();
            try {
                foreach (var e in input.events) {
                    Dispatch(new Event(EventType.Layout, input.mouse), backFirst);
                    Dispatch(new Event(e), topFirst);
                    if (e.rawType == EventType.MouseUp) GUIUtility.hotControl = 0;
                }
                Dispatch(new Event(EventType.Layout, input.mouse), backFirst);
                Dispatch(new Event(EventType.Repaint, input.mouse), backFirst);
                GUIText.RecordAll();
            } finally {
                dispatching = null; owner = null; groups.Clear();
                last = building; lastFrame = Time.frameCount;
                building = new List<GUIRecord>();
            }
        }

        static void Dispatch(Event e, List<MonoBehaviour> list) {
            foreach (var b in list) {
                if (b.destroyed || !b.live) continue;
                dispatching = e;
                owner = b;
                controlBase = b.GetInstanceID() << 12; controlCounter = 0;
                groups.Clear();
                GUI.matrix = Matrix4x4.identity;
                GUI.skin = null;
                GUI.enabled = true;
                if (e.rawType == EventType.Repaint) GUI.tooltip = "";
                Messages.Call(b, "OnGUI");
                if (groups.Count > 0) Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
            }
            owner = null;
        }

        internal static void Reset() {
            dispatching = null; owner = null; frameEvent = null; frameEventFrame = -1;
            groups.Clear(); depths.Clear(); looseDepth = 0;
            building = new List<GUIRecord>(); last = new List<GUIRecord>(); lastFrame = -1;
            defaultSkin = null;
            GUI.Reset();
            GUIUtility.hotControl = GUIUtility.keyboardControl = 0;
            InputState.Reset();
            Screen.Reset();
            TouchScreenKeyboard.Reset();
        }
    }
}
