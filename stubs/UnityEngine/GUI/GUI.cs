// Stand-in for the game engine: the immediate-mode GUI (GUI.*). Controls answer the events of
// GUIHost as the engine does (hot control on MouseDown, click on MouseUp inside, keyboard focus
// for text fields) and record what they draw during Repaint.
namespace UnityEngine {
    public static partial class GUI {
        static GUISkin skinValue;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static string tooltip { get; set; } = "";
        public static int depth { get => GUIHost.Depth; set => GUIHost.Depth = value; }
        public static GUISkin skin { get => skinValue ?? GUIHost.DefaultSkin; set => skinValue = value; }

        internal static void Reset() {
            ScrollState.Reset();
            skinValue = null; matrix = Matrix4x4.identity;
            color = backgroundColor = contentColor = Color.white;
            enabled = true; changed = false; tooltip = "";
        }

        static GUIContent C(string text) => new GUIContent(text);
        static GUIContent C(Texture image) => new GUIContent(image);
        static void Tip(Rect r, GUIContent c) { if (!string.IsNullOrEmpty(c?.tooltip) && GUIHost.Hit(r)) tooltip = c.tooltip; }

        public static void Label(Rect position, string text) => Label(position, C(text), skin.label);
        public static void Label(Rect position, Texture image) => Label(position, C(image), skin.label);
        public static void Label(Rect position, GUIContent content) => Label(position, content, skin.label);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, C(text), style);
        public static void Label(Rect position, Texture image, GUIStyle style) => Label(position, C(image), style);
        public static void Label(Rect position, GUIContent content, GUIStyle style) {
            Tip(position, content);
            GUIHost.Record("Label", position, content, style, style?.normal, null);
        }

        public static void Box(Rect position, string text) => Box(position, C(text), skin.box);
        public static void Box(Rect position, GUIContent content, GUIStyle style) {
            Tip(position, content);
            GUIHost.Record("Box", position, content, style, style?.normal, null);
        }

        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => DrawTexture(position, image, scaleMode, true, 0f);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => DrawTexture(position, image, scaleMode, alphaBlend, 0f);
        // ScaleToFit draws the texture at its aspect, centred in the rect.
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) {
            if (image == null) { Debug.LogError("DrawTexture: texture is null"); return; }
            if (imageAspect == 0f && image.height > 0) imageAspect = (float)image.width / image.height;
            if (scaleMode == ScaleMode.ScaleToFit && imageAspect > 0f && position.height != 0f) {
                float rectAspect = position.width / position.height;
                if (rectAspect > imageAspect) { float w = position.height * imageAspect; position = new Rect(position.x + (position.width - w) / 2, position.y, w, position.height); }
                else { float h = position.width / imageAspect; position = new Rect(position.x, position.y + (position.height - h) / 2, position.width, h); }
            }
            GUIHost.Record("DrawTexture", position, C(image), null, null, scaleMode == ScaleMode.StretchToFill ? null : scaleMode.ToString());
        }

        public static bool Button(Rect position, string text) => Button(position, C(text), skin.button);
        public static bool Button(Rect position, Texture image) => Button(position, C(image), skin.button);
        public static bool Button(Rect position, GUIContent content) => Button(position, content, skin.button);
        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, C(text), style);
        public static bool Button(Rect position, Texture image, GUIStyle style) => Button(position, C(image), style);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Pressable(position, content, style, false, "Button", null);

        public static bool Toggle(Rect position, bool value, string text) => Toggle(position, value, C(text), skin.toggle);
        public static bool Toggle(Rect position, bool value, GUIContent content) => Toggle(position, value, content, skin.toggle);
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Toggle(position, value, C(text), style);
        public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) => Toggle(position, value, C(image), style);
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) =>
            Pressable(position, content, style, value, "Toggle", value ? "on" : "off") ? !value : value;

        // A button or toggle: true on the MouseUp inside its rect after the MouseDown landed in it.
        static bool Pressable(Rect position, GUIContent content, GUIStyle style, bool on, string kind, string value) {
            int id = GUIHost.NextControlId();
            Tip(position, content);
            var e = Event.current;
            bool clicked = false;
            if (enabled)
                switch (e.GetTypeForControl(id)) {
                    case EventType.MouseDown:
                        if (GUIHost.Hit(position)) { GUIUtility.hotControl = id; e.Use(); }
                        break;
                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == id) e.Use();
                        break;
                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == id) {
                            GUIUtility.hotControl = 0;
                            e.Use();
                            clicked = GUIHost.Hit(position);
                            if (clicked) changed = true;
                        }
                        break;
                }
            if (GUIHost.Recording)
                GUIHost.Record(kind, position, content, style, style?.State(GUIHost.Hit(position), GUIUtility.hotControl == id, on), value);
            return clicked;
        }

        public static string TextField(Rect position, string text) => TextField(position, text, -1, skin.textField);
        public static string TextField(Rect position, string text, int maxLength) => TextField(position, text, maxLength, skin.textField);
        public static string TextField(Rect position, string text, GUIStyle style) => TextField(position, text, -1, style);
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => Editable(position, text, maxLength, style, '\0', "TextField");
        public static string PasswordField(Rect position, string password, char maskChar) => PasswordField(position, password, maskChar, -1, skin.textField);
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength) => PasswordField(position, password, maskChar, maxLength, skin.textField);
        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) => PasswordField(position, password, maskChar, -1, style);
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) => Editable(position, password, maxLength, style, maskChar, "PasswordField");

        // A click gives the field keyboard focus; then typed characters are added and Backspace removes the last.
        static string Editable(Rect position, string text, int maxLength, GUIStyle style, char mask, string kind) {
            int id = GUIHost.NextControlId();
            text = text ?? "";
            var e = Event.current;
            if (enabled)
                switch (e.GetTypeForControl(id)) {
                    case EventType.MouseDown:
                        if (GUIHost.Hit(position)) { GUIUtility.hotControl = GUIUtility.keyboardControl = id; e.Use(); }
                        break;
                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == id) e.Use();
                        break;
                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
                        break;
                    case EventType.KeyDown:
                        if (GUIUtility.keyboardControl != id) break;
                        char c = e.character;
                        if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                        else if (c >= ' ' && c != (char)127) { if (maxLength < 0 || text.Length < maxLength) text += c; }
                        else if (e.keyCode == KeyCode.Escape) GUIUtility.keyboardControl = 0;
                        else break;
                        changed = true;
                        e.Use();
                        break;
                }
            if (GUIHost.Recording) {
                bool focus = GUIUtility.keyboardControl == id;
                GUIHost.Record(kind, position, C(mask != '\0' ? new string(mask, text.Length) : text), style,
                    style?.State(GUIHost.Hit(position), GUIUtility.hotControl == id, false), focus ? "focused" : null);
            }
            return text;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) =>
            HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) =>
            Slider(position, value, leftValue, rightValue, slider, thumb);

        // The value follows the pointer from the MouseDown in the track until the MouseUp.
        static float Slider(Rect position, float value, float start, float end, GUIStyle slider, GUIStyle thumb) {
            int id = GUIHost.NextControlId();
            var e = Event.current;
            float size = thumb == null ? 0f : thumb.fixedWidth > 0 ? thumb.fixedWidth : thumb.padding.horizontal;
            float At() => start + Mathf.Clamp01((e.mousePosition.x - position.x - size / 2) / Mathf.Max(1f, position.width - size)) * (end - start);
            if (enabled)
                switch (e.GetTypeForControl(id)) {
                    case EventType.MouseDown:
                        if (!GUIHost.Hit(position)) break;
                        GUIUtility.hotControl = id;
                        value = At(); changed = true; e.Use();
                        break;
                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl != id) break;
                        value = At(); changed = true; e.Use();
                        break;
                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
                        break;
                }
            value = Mathf.Clamp(value, Mathf.Min(start, end), Mathf.Max(start, end));
            if (GUIHost.Recording) {
                GUIHost.Record("HorizontalSlider", position, GUIContent.none, slider, slider?.normal, value.ToString("0.###"));
                float t = end == start ? 0f : (value - start) / (end - start);
                var tr = new Rect(position.x + t * (position.width - size), position.y, size, position.height);
                GUIHost.Record("SliderThumb", tr, GUIContent.none, thumb, thumb?.State(false, GUIUtility.hotControl == id, false), null);
            }
            return value;
        }

        public static void BeginGroup(Rect position) => GUIHost.PushGroup(position, Vector2.zero);
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) {
            if (style != null && (style.normal.background != null || !string.IsNullOrEmpty(content?.text) || content?.image != null))
                GUIHost.Record("Group", position, content, style, style.normal, null);
            GUIHost.PushGroup(position, Vector2.zero);
        }
        public static void EndGroup() => GUIHost.PopGroup();

        // A scroll view clips to position and shows viewRect moved by the scroll position; a drag
        // that starts inside it or the scroll wheel scrolls it (the new position is returned from the next call).
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            int id = GUIHost.NextControlId();
            var state = ScrollState.Of(id);
            if (state.moved) { scrollPosition = state.position; state.moved = false; changed = true; }
            state.position = scrollPosition; state.rect = position; state.view = viewRect; state.id = id;
            ScrollState.open.Push(state);
            GUIHost.PushGroup(position, new Vector2(-scrollPosition.x - viewRect.x, -scrollPosition.y - viewRect.y));
            return scrollPosition;
        }
        public static void EndScrollView() => EndScrollView(true);
        public static void EndScrollView(bool handleScrollWheel) {
            GUIHost.PopGroup();
            if (ScrollState.open.Count == 0) return;
            var s = ScrollState.open.Pop();
            var e = Event.current;
            Vector2 move = Vector2.zero;
            var t = e.GetTypeForControl(s.id);
            if (t == EventType.MouseDown && GUIHost.Hit(s.rect) && enabled) GUIUtility.hotControl = s.id;
            else if (t == EventType.MouseDrag && GUIUtility.hotControl == s.id) { move = GUIUtility.ScreenToGUIPoint(e.screenPosition - e.delta) - e.mousePosition; e.Use(); }
            else if (t == EventType.MouseUp && GUIUtility.hotControl == s.id) { GUIUtility.hotControl = 0; e.Use(); }
            else if (t == EventType.ScrollWheel && handleScrollWheel && GUIHost.Hit(s.rect)) { move = e.delta * 20f; e.Use(); }
            if (move == Vector2.zero) return;
            s.position = new Vector2(Mathf.Clamp(s.position.x + move.x, 0, Mathf.Max(0, s.view.width - s.rect.width)),
                                     Mathf.Clamp(s.position.y + move.y, 0, Mathf.Max(0, s.view.height - s.rect.height)));
            s.moved = true;
        }

        sealed class ScrollState {
            internal static readonly System.Collections.Generic.Stack<ScrollState> open = new System.Collections.Generic.Stack<ScrollState>();
            static readonly System.Collections.Generic.Dictionary<int, ScrollState> all = new System.Collections.Generic.Dictionary<int, ScrollState>();
            public Vector2 position; public Rect rect, view; public bool moved; public int id;
            public static ScrollState Of(int id) => all.TryGetValue(id, out var s) ? s : all[id] = new ScrollState();
            public static void Reset() { open.Clear(); all.Clear(); }
        }
    }
}
