// Stand-in for the game engine: immediate drawing of meshes (nothing is drawn; each draw is kept for the frame).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static partial class Graphics {
        internal static Material activeMaterial;
        static readonly List<(Mesh mesh, Matrix4x4 matrix, Material material)> meshDraws = new List<(Mesh, Matrix4x4, Material)>();
        static int meshDrawFrame = -1;

        // The meshes drawn with DrawMeshNow in this frame, with their matrix and the material of the last SetPass.
        internal static List<(Mesh mesh, Matrix4x4 matrix, Material material)> MeshDraws {
            get {
                if (meshDrawFrame != Time.frameCount) { meshDraws.Clear(); meshDrawFrame = Time.frameCount; }
                return meshDraws;
            }
        }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            MeshDraws.Add((mesh, matrix, activeMaterial));
        }
    }
}
