// Stand-in for the game engine: Renderer and its kinds (no drawing: they keep their materials and state).
namespace UnityEngine {
    public class Renderer : Component {
        Material[] shared = new Material[0];
        bool ownCopies;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value != null ? (Material[])value.Clone() : new Material[0]; ownCopies = false; } }
        // The first read of material(s) gives this renderer its own copies, as the engine does.
        public Material material { get => materials.Length > 0 ? materials[0] : null; set { shared = new[] { value }; ownCopies = true; } }
        public Material[] materials {
            get {
                if (!ownCopies) {
                    for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    ownCopies = true;
                }
                return (Material[])shared.Clone();
            }
            set { shared = value != null ? (Material[])value.Clone() : new Material[0]; ownCopies = true; }
        }
    }

    public class MeshRenderer : Renderer { }
}
