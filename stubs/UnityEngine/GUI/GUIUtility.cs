// Stand-in for the game engine: GUIUtility (control ids, hot and keyboard control, GUI/screen points).

namespace UnityEngine {
    public static class GUIUtility {
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        // A GUI point goes through the open groups (their offsets) and then GUI.matrix.
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) {
            var p = guiPoint + GUIHost.GroupOffset;
            Vector3 s = GUI.matrix.MultiplyPoint(new Vector3(p.x, p.y, 0f));
            return new Vector2(s.x, s.y);
        }
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) {
            Vector3 g = GUI.matrix.inverse.MultiplyPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return new Vector2(g.x, g.y) - GUIHost.GroupOffset;
        }
    }
}
