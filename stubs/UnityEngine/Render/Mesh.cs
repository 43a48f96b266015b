// Stand-in for the game engine: Mesh and MeshFilter (geometry kept as given; bounds computed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object {
        List<(int[] indices, MeshTopology topology)> subMeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };
        internal MeshFilter owner;

        /// <summary>
        /// Stored and returned as the same array, so writing mesh.vertices[i] changes this mesh;
        /// Unity copies the array both in and out.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public int subMeshCount {
            get => subMeshes.Count;
            set {
                while (subMeshes.Count > Math.Max(1, value)) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add((new int[0], MeshTopology.Triangles));
            }
        }
        // Setting the triangles leaves one submesh.
        public int[] triangles {
            // Unity recomputes bounds when triangles are assigned or set with SetTriangles; this
            // stub keeps the old bounds until RecalculateBounds runs.
            set { subMeshes = new List<(int[], MeshTopology)> { ((int[])(value ?? new int[0]).Clone(), MeshTopology.Triangles) }; }
        }
        public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) {
            if (submesh < 0 || submesh >= subMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (indices.Any(i => i < 0 || i >= vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            subMeshes[submesh] = ((int[])indices.Clone(), topology);
        }

        public void Clear() {
            vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0];
            subMeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };
            bounds = default;
        }
        public void RecalculateBounds() {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        // Normals only light a drawn mesh: none are kept.
        public void RecalculateNormals() { }

        internal override Object CloneObject(Action<Transform> place) { var m = Copy(); m.name = name + "(Clone)"; return m; }
        internal Mesh Copy() {
            var m = new Mesh { name = name + " Instance", vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(),
                colors = (Color[])colors.Clone(), bounds = bounds };
            m.subMeshes = subMeshes.Select(s => ((int[])s.indices.Clone(), s.topology)).ToList();
            return m;
        }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh { get; set; }
        // Reading mesh gives this filter its own copy of the shared mesh, as the engine does.
        public Mesh mesh {
            get {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) { var m = sharedMesh.Copy(); m.owner = this; sharedMesh = m; }
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }
}
