// Stand-in for the game engine: the immediate-mode GUI (GUI.*). Controls answer the events of
// GUIHost as the engine does (hot control on MouseDown, click on MouseUp inside, keyboard focus
// for text fields) and record what they draw during Repaint.
namespace UnityEngine {
    public static partial class GUI {
        /// <summary>
        /// Only the four states normal, hover, active and onNormal exist here, while Unity's styles
        /// also have focused, onHover, onActive and onFocused. So a toggle that is on always draws
        /// onNormal or normal, whatever the pointer does, and a focused text field never draws a
        /// focused state.
        /// </summary>
        static GUISkin skinValue;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static string tooltip { get; set; } = "";
        public static bool enabled { get; set; } = true;
        public static int depth { get => GUIHost.Depth; set => GUIHost.Depth = value; }
        public static GUISkin skin { get => skinValue ?? GUIHost.DefaultSkin; set => skinValue = value; }

        internal static void Reset() {
            skinValue = null; matrix = Matrix4x4.identity;
            color = Color.white; tooltip = ""; enabled = true;
        }

        static GUIContent C(string text) => new GUIContent(text);
        static GUIContent C(Texture image) => new GUIContent(image);
        static void Tip(Rect r, GUIContent c) { if (!string.IsNullOrEmpty(c?.tooltip) && GUIHost.Hit(r)) tooltip = c.tooltip; }

        public static void Label(Rect position, Texture image) => Label(position, C(image), skin.label);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, C(text), style);
        public static void Label(Rect position, GUIContent content, GUIStyle style) {
            Tip(position, content);
            GUIHost.Record("Label", position, content, style, style?.normal, null);
        }

        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
        // ScaleToFit draws the texture at its aspect, centred in the rect.
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) {
            if (image == null) { Debug.LogError("DrawTexture: texture is null"); return; }
            if (imageAspect == 0f && image.height > 0) imageAspect = (float)image.width / image.height;
            if (scaleMode == ScaleMode.ScaleToFit && imageAspect > 0f && position.height != 0f) {
                float rectAspect = position.width / position.height;
                if (rectAspect > imageAspect) { float w = position.height * imageAspect; position = new Rect(position.x + (position.width - w) / 2, position.y, w, position.height); }
                else { float h = position.width / imageAspect; position = new Rect(position.x, position.y + (position.height - h) / 2, position.width, h); }
            }
            // ScaleAndCrop leaves the rect whole and only names the mode in the record. Unity
            // instead scales the texture to cover the rect and crops what overflows.
            GUIHost.Record("DrawTexture", position, C(image), null, null, scaleMode == ScaleMode.StretchToFill ? null : scaleMode.ToString());
        }

        public static bool Button(Rect position, string text) => Button(position, text, skin.button);
        public static bool Button(Rect position, string text, GUIStyle style) => Pressable(position, C(text), style, false, "Button", null);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Pressable(position, content ?? GUIContent.none, style, false, "Button", null);

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) =>
            Pressable(position, C(text), style, value, "Toggle", value ? "on" : "off") ? !value : value;

        // A MouseDown in the rect makes the control hot until the MouseUp; those events and the drags
        // between them are the control's (used): answers which one it got, else Ignore.
        static EventType Pointer(Event e, int id, Rect position) {
            var t = e.GetTypeForControl(id);
            if (!enabled) return EventType.Ignore;
            bool mine = t == EventType.MouseDown ? GUIHost.Hit(position) : (t == EventType.MouseDrag || t == EventType.MouseUp) && GUIUtility.hotControl == id;
            if (!mine) return EventType.Ignore;
            GUIUtility.hotControl = t == EventType.MouseUp ? 0 : id;
            e.Use();
            return t;
        }

        // A button or toggle: true on the MouseUp inside its rect after the MouseDown landed in it.
        static bool Pressable(Rect position, GUIContent content, GUIStyle style, bool on, string kind, string value) {
            int id = GUIHost.NextControlId();
            Tip(position, content);
            bool clicked = Pointer(Event.current, id, position) == EventType.MouseUp && GUIHost.Hit(position);
            if (GUIHost.Recording)
                GUIHost.Record(kind, position, content, style, style?.State(GUIHost.Hit(position), GUIUtility.hotControl == id, on), value);
            return clicked;
        }

        public static string TextField(Rect position, string text) => Editable(position, text, skin.textField, '\0', "TextField");
        public static string TextField(Rect position, string text, GUIStyle style) => Editable(position, text, style, '\0', "TextField");
        public static string PasswordField(Rect position, string password, char maskChar) => Editable(position, password, skin.textField, maskChar, "PasswordField");

        // A click gives the field keyboard focus; then typed characters are added and Backspace removes the last.
        static string Editable(Rect position, string text, GUIStyle style, char mask, string kind) {
            int id = GUIHost.NextControlId();
            text = text ?? "";
            var e = Event.current;
            if (Pointer(e, id, position) == EventType.MouseDown) GUIUtility.keyboardControl = id;
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id) {
                char c = e.character;
                // Edits happen only at the end of the text. Unity's fields keep a cursor and a
                // selection, but here typed characters are always appended and Backspace always
                // drops the last one. Arrow keys, Delete and selection are not handled.
                if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); e.Use(); }
                else if (c >= ' ' && c != (char)127) { text += c; e.Use(); }
                else if (e.keyCode == KeyCode.Escape) { GUIUtility.keyboardControl = 0; e.Use(); }
            }
            if (GUIHost.Recording) {
                bool focus = GUIUtility.keyboardControl == id;
                GUIHost.Record(kind, position, C(mask != '\0' ? new string(mask, text.Length) : text), style,
                    style?.State(GUIHost.Hit(position), GUIUtility.hotControl == id, false), focus ? "focused" : null);
            }
            return text;
        }

        // The value follows the pointer from the MouseDown in the track until the MouseUp.
        public static float HorizontalSlider(Rect position, float value, float start, float end, GUIStyle slider, GUIStyle thumb) {
            int id = GUIHost.NextControlId();
            var e = Event.current;
            float size = thumb == null ? 0f : thumb.fixedWidth > 0 ? thumb.fixedWidth : thumb.padding.horizontal;
            float At() => start + Mathf.Clamp01((e.mousePosition.x - position.x - size / 2) / Mathf.Max(1f, position.width - size)) * (end - start);
            var got = Pointer(e, id, position);
            if (got == EventType.MouseDown || got == EventType.MouseDrag) value = At();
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
        public static void EndGroup() => GUIHost.PopGroup();
        // Clips to position and shows viewRect moved by the scroll position.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            // No scrollbars are drawn and no input moves the view. Unity draws scrollbars and lets
            // them and the mouse wheel change the position, but here the scroll position always
            // comes back exactly as it went in.
            GUIHost.PushGroup(position, -scrollPosition - viewRect.position);
            return scrollPosition;
        }
        public static void EndScrollView() => GUIHost.PopGroup();
    }
}
