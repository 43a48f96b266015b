// Stand-in for the game engine: GUI styles, contents and skins. Text is measured with a simple
// metric: a character is fontSize*0.55 wide (bold 0.6, wide East-Asian characters fontSize), a
// line fontSize*1.2 high; fontSize 0 means the font's size, taken as 14.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextClipping { Overflow, Clip }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIContent {
        public static readonly GUIContent none = new GUIContent("");
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";

        public GUIContent(string text) : this(text, null, "") { }
        public GUIContent(Texture image) : this("", image, "") { }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
    }

    public class GUIStyleState {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle {
        public static GUIStyle none => new GUIStyle { name = "none" };
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }

        public GUIStyle() { }
        public GUIStyle(GUIStyle other) {
            if (other == null) return;
            name = other.name;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); onNormal = Copy(other.onNormal);
            border = Copy(other.border); padding = Copy(other.padding); overflow = Copy(other.overflow);
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; clipping = other.clipping; imagePosition = other.imagePosition;
            contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
        }
        static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
        static RectOffset Copy(RectOffset r) => new RectOffset(r.left, r.right, r.top, r.bottom);

        float Size => fontSize > 0 ? fontSize : 14;
        public float lineHeight => Mathf.Round(Size * 1.2f);
        float CharWidth(char c) {
            if (c >= 0x1100 && (c <= 0x115F || c >= 0x2E80 && c <= 0xA4CF || c >= 0xAC00 && c <= 0xD7A3 || c >= 0xF900 && c <= 0xFAFF || c >= 0xFF00 && c <= 0xFF60 || c >= 0xFFE0 && c <= 0xFFE6)) return Size;
            return Size * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? 0.6f : 0.55f);
        }
        internal string Plain(string text) => text != null && text.IndexOf('<') >= 0 ? Regex.Replace(text, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "") : text ?? "";
        float Width(string line) { float w = 0; foreach (char c in line) w += CharWidth(c); return w; }

        // The lines of a text, broken at spaces (or anywhere in a word too long) to fit the width when wordWrap.
        internal List<string> Lines(string text, float width) {
            var lines = new List<string>();
            foreach (var para in Plain(text).Replace("\r", "").Split('\n')) {
                if (!wordWrap || width <= 0 || Width(para) <= width) { lines.Add(para); continue; }
                var line = new StringBuilder();
                float lw = 0;
                int i = 0;
                while (i < para.Length) {
                    int end = i;
                    while (end < para.Length && para[end] != ' ' && CharWidth(para[end]) < Size) end++;
                    if (end == i) end = i + 1;
                    string word = para.Substring(i, end - i);
                    float ww = Width(word);
                    if (lw + ww > width && line.Length > 0) {
                        lines.Add(line.ToString().TrimEnd());
                        line.Clear(); lw = 0;
                        if (word == " ") { i = end; continue; }
                    }
                    if (ww > width && word.Length > 1) {
                        foreach (char c in word) {
                            if (lw + CharWidth(c) > width && line.Length > 0) { lines.Add(line.ToString()); line.Clear(); lw = 0; }
                            line.Append(c); lw += CharWidth(c);
                        }
                    } else { line.Append(word); lw += ww; }
                    i = end;
                }
                lines.Add(line.ToString().TrimEnd());
            }
            return lines;
        }

        Vector2 ImageSize(GUIContent c) => c?.image != null && imagePosition != ImagePosition.TextOnly ? new Vector2(c.image.width, c.image.height) : Vector2.zero;
        bool HasText(GUIContent c) => c != null && !string.IsNullOrEmpty(c.text) && imagePosition != ImagePosition.ImageOnly;

        public Vector2 CalcSize(GUIContent content) {
            float w = 0, h = 0;
            if (HasText(content)) {
                var lines = Lines(content.text, 0);
                foreach (var l in lines) w = Mathf.Max(w, Width(l));
                h = lines.Count * lineHeight;
            }
            var img = ImageSize(content);
            if (imagePosition == ImagePosition.ImageAbove) { w = Mathf.Max(w, img.x); h += img.y; } else { w += img.x; h = Mathf.Max(h, img.y); }
            if (h == 0) h = lineHeight;
            return new Vector2(fixedWidth > 0 ? fixedWidth : Mathf.Ceil(w) + padding.horizontal, fixedHeight > 0 ? fixedHeight : Mathf.Ceil(h) + padding.vertical);
        }
        public float CalcHeight(GUIContent content, float width) {
            if (fixedHeight > 0) return fixedHeight;
            var img = ImageSize(content);
            float textWidth = width - padding.horizontal - (imagePosition == ImagePosition.ImageLeft ? img.x : 0);
            float h = HasText(content) ? Lines(content.text, textWidth).Count * lineHeight : 0;
            h = imagePosition == ImagePosition.ImageAbove ? h + img.y : Mathf.Max(h, img.y);
            return Mathf.Ceil(h > 0 ? h : lineHeight) + padding.vertical;
        }
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) {
            maxWidth = CalcSize(content).x;
            minWidth = maxWidth;
            if (wordWrap && fixedWidth <= 0 && HasText(content)) {
                float widest = 0;
                foreach (var word in Plain(content.text).Split(' ', '\n')) widest = Mathf.Max(widest, Width(word));
                minWidth = Mathf.Ceil(widest) + padding.horizontal + ImageSize(content).x;
            }
        }

        // The state drawn; a state without a background falls back to normal (or onNormal when on).
        internal GUIStyleState State(bool hover, bool active, bool on) {
            // Only the four states normal, hover, active and onNormal exist here, while Unity's
            // styles also have focused, onHover, onActive and onFocused. So a toggle that is on
            // always draws onNormal or normal, whatever the pointer does, and a focused text field
            // never draws a focused state.
            var s = on ? onNormal : active ? this.active : hover ? this.hover : normal;
            return s.background != null || on ? s : normal;
        }

        public override string ToString() => "GUIStyle '" + name + "'";
    }

    /// <summary>
    /// Only label, textField and button exist here. Unity's skins also carry box, toggle, window,
    /// slider, scroll and custom styles, a font and settings.
    /// </summary>
    public class GUISkin : Object {
        public GUIStyle label { get; set; } = Make("label", TextAnchor.UpperLeft, true, 3);
        public GUIStyle textField { get; set; } = Make("textfield", TextAnchor.UpperLeft, false, 3);
        public GUIStyle button { get; set; } = Make("button", TextAnchor.MiddleCenter, false, 4);

        static GUIStyle Make(string name, TextAnchor alignment, bool wrap, int pad) {
            var s = new GUIStyle { name = name, alignment = alignment, wordWrap = wrap, padding = new RectOffset(pad, pad, pad, pad) };
            s.normal.textColor = s.hover.textColor = s.active.textColor = s.onNormal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            return s;
        }
    }
}
