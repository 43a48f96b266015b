// Stand-in for the game engine: GUIUtility (control ids, hot and keyboard control, GUI/screen points).
using System.Collections.Generic;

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
        // The pivot is moved by the groups but not by GUI.matrix, as in the engine.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
            var p = pivotPoint + GUIHost.GroupOffset;
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0f), Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.identity, Vector3.one) * GUI.matrix;
        }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) {
            var p = pivotPoint + GUIHost.GroupOffset;
            GUI.matrix = Matrix4x4.TRS(new Vector3(p.x, p.y, 0f), Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}
