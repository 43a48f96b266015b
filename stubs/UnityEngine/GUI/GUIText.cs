// Stand-in for the game engine: GUIText, a component that shows a text at its object's position
// in viewport coordinates (0..1, bottom-left origin) plus pixelOffset; recorded with the GUI.
namespace UnityEngine {
    public class GUIText : Behaviour {
        public string text { get; set; } = "";
        public int fontSize { get; set; }
        public Vector2 pixelOffset { get; set; }

        internal static void RecordAll() {
            var m = GUI.matrix;
            GUI.matrix = Matrix4x4.identity;
            foreach (var t in Object.FindObjectsOfType<GUIText>()) {
                if (!t.enabled || string.IsNullOrEmpty(t.text)) continue;
                var style = new GUIStyle { fontSize = t.fontSize, name = "GUIText" };
                var size = style.CalcSize(new GUIContent(t.text));
                var p = t.transform.position;
                var r = new Rect(p.x * Screen.width + t.pixelOffset.x, (1f - p.y) * Screen.height - t.pixelOffset.y - size.y, size.x, size.y);
                GUIHost.Record("GUIText", r, new GUIContent(t.text), style, null, null);
            }
            GUI.matrix = m;
        }
    }

    public partial class GameObject {
        public GUIText guiText => GetComponent<GUIText>();
    }
}
