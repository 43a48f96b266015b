// Stand-in for the game engine: Mesh and MeshFilter (geometry kept as given; bounds and normals computed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object {
        List<(int[] indices, MeshTopology topology)> subMeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };
        internal MeshFilter owner;

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public int subMeshCount {
            get => subMeshes.Count;
            set {
                while (subMeshes.Count > Math.Max(1, value)) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add((new int[0], MeshTopology.Triangles));
            }
        }
        // All triangle lists, one after another; setting it leaves one submesh.
        public int[] triangles {
            get => subMeshes.Where(s => s.topology == MeshTopology.Triangles).SelectMany(s => s.indices).ToArray();
            set { subMeshes = new List<(int[], MeshTopology)> { ((int[])(value ?? new int[0]).Clone(), MeshTopology.Triangles) }; }
        }
        public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) {
            if (submesh < 0 || submesh >= subMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (indices.Any(i => i < 0 || i >= vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            subMeshes[submesh] = ((int[])indices.Clone(), topology);
        }

        public void Clear() {
            vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0];
            subMeshes = new List<(int[], MeshTopology)> { (new int[0], MeshTopology.Triangles) };
            bounds = default;
        }
        public void RecalculateBounds() {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        // Each vertex gets the normalized sum of the (area-weighted) normals of its triangles.
        public void RecalculateNormals() {
            var n = new Vector3[vertices.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3) {
                var face = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
                n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        internal override Object CloneObject(Action<Transform> place) { var m = Copy(); m.name = name + "(Clone)"; return m; }
        internal Mesh Copy() {
            var m = new Mesh { name = name + " Instance", vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(),
                colors = (Color[])colors.Clone(), normals = (Vector3[])normals.Clone(), bounds = bounds };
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
