// Stand-in for the game engine, host side: what the GUI drew in the last frame's Repaint, for the
// host to print the screen and find what to click.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public sealed class GUIRecord {
        public string Kind;          // Label, Button, Toggle, TextField, PasswordField, HorizontalSlider, SliderThumb, DrawTexture, GUIText
        public Rect Rect;            // screen pixels, top-left origin (after groups and GUI.matrix), cut to the open groups
        public string Text;          // the text shown (masked for a password field)
        public string TextureName;   // the drawn texture or the content's image
        public string Background;    // the background of the style's state in use
        public string Style;
        public int Depth;
        public Color Color;
        public string Value;         // toggle on/off, slider value, "focused" text field
        public string Owner;         // the class whose OnGUI drew it
        public Vector2 Center => Rect.center;

        public override string ToString() {
            var b = new StringBuilder();
            b.Append(Kind).Append(" [").Append(Rect.x.ToString("0")).Append(',').Append(Rect.y.ToString("0")).Append(' ')
             .Append(Rect.width.ToString("0")).Append('x').Append(Rect.height.ToString("0")).Append(']');
            if (!string.IsNullOrEmpty(Text)) b.Append(" \"").Append(Text.Replace("\n", "\\n")).Append('"');
            if (TextureName != null) b.Append(" tex=").Append(TextureName);
            if (Background != null) b.Append(" bg=").Append(Background);
            if (Value != null) b.Append(" (").Append(Value).Append(')');
            if (Depth != 0) b.Append(" depth=").Append(Depth);
            if (Owner != null) b.Append(" <").Append(Owner).Append('>');
            return b.ToString();
        }
    }

    public static class GUIRecorder {
        // Back to front, as drawn.
        public static IReadOnlyList<GUIRecord> Records => GUIHost.last;
        // The frame (Time.frameCount) the records were taken in; -1 before the first.
        public static int Frame => GUIHost.lastFrame;

        // The topmost record whose text or texture name contains the given text (any kind, or the given kind).
        public static GUIRecord Find(string text, string kind = null) => FindAll(text, kind).LastOrDefault();
        public static IEnumerable<GUIRecord> FindAll(string text, string kind = null) =>
            GUIHost.last.Where(r => (kind == null || r.Kind == kind) &&
                ((r.Text ?? "").Contains(text) || (r.TextureName ?? "").Contains(text)));

        public static string Print() {
            var w = new StringWriter();
            Print(w);
            return w.ToString();
        }
        public static void Print(TextWriter w) {
            w.WriteLine("frame " + Frame + ", screen " + Screen.width + "x" + Screen.height + ", " + GUIHost.last.Count + " drawn");
            foreach (var r in GUIHost.last) w.WriteLine("  " + r);
        }
    }
}
