// Stand-in for the game engine: GUIText, a component that shows a text at its object's position
// in viewport coordinates (0..1, bottom-left origin) plus pixelOffset; recorded with the GUI.
namespace UnityEngine {
    public class GUIText : Behaviour {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 pixelOffset { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool richText { get; set; } = true;

        internal static void RecordAll() {
            foreach (var t in Object.FindObjectsOfType<GUIText>()) {
                if (!t.enabled || string.IsNullOrEmpty(t.text)) continue;
                var style = new GUIStyle { fontSize = t.fontSize, fontStyle = t.fontStyle, font = t.font, richText = t.richText, name = "GUIText" };
                var size = style.CalcSize(new GUIContent(t.text));
                var p = t.transform.position;
                float x = p.x * Screen.width + t.pixelOffset.x, y = (1f - p.y) * Screen.height - t.pixelOffset.y;
                int col = (int)t.anchor % 3, row = (int)t.anchor / 3;
                var r = new Rect(x - size.x * col / 2f, y - size.y * row / 2f, size.x, size.y);
                var m = GUI.matrix;
                GUI.matrix = Matrix4x4.identity;
                GUIHost.Record("GUIText", r, new GUIContent(t.text), style, null, null);
                GUI.matrix = m;
            }
        }
    }

    public enum TextAlignment { Left, Center, Right }

    public partial class GameObject {
        public GUIText guiText => GetComponent<GUIText>();
    }
    public partial class Component {
        public GUIText guiText => GetComponent<GUIText>();
    }
}
