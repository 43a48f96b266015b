// Stand-in for the game engine: the old shortcut properties to a GameObject's components.
namespace UnityEngine {
    public sealed partial class GameObject {
        public Renderer renderer => GetComponent<Renderer>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
    }

    public partial class Component {
        public Renderer renderer => go?.renderer;
        public Camera camera => go?.camera;
        public Collider collider => go?.collider;
        public ParticleSystem particleSystem => go?.particleSystem;
    }
}
