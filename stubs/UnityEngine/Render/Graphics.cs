// Stand-in for the game engine: immediate drawing of meshes (nothing is drawn).
using System;

namespace UnityEngine {
    public static partial class Graphics {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
        }
    }
}
