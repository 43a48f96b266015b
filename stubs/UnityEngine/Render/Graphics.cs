// Stand-in for the game engine: immediate drawing of meshes (nothing is drawn) and its matrices.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static partial class Graphics {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
        }
    }

    // The projection immediate drawing uses, kept on a stack as the engine does.
    public static class GL {
        static readonly Stack<Matrix4x4> saved = new Stack<Matrix4x4>();
        static Matrix4x4 projection = Matrix4x4.identity;

        public static void PushMatrix() => saved.Push(projection);
        public static void PopMatrix() => projection = saved.Count > 0 ? saved.Pop() : Matrix4x4.identity;
        public static void LoadProjectionMatrix(Matrix4x4 mat) => projection = mat;
    }
}
