// Stand-in for the game engine: Renderer and its kinds (no drawing: they keep their materials and state).
using System;

namespace UnityEngine {
    public class Renderer : Component {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => SetFirst(value); }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        // Reading material(s) gives this renderer its own copies of the shared materials, as the engine does;
        // a renderer without one gets a default material.
        public Material material {
            get {
                if (shared.Length == 0) shared = new[] { new Material((Shader)null) { name = "Default-Material", owner = this } };
                return materials[0];
            }
            set => SetFirst(value);
        }
        public Material[] materials {
            get {
                for (int i = 0; i < shared.Length; i++)
                    if (shared[i] != null && shared[i].owner != this) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }
        void SetFirst(Material m) {
            if (shared.Length == 0) shared = new Material[1];
            shared[0] = m;
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }
}
