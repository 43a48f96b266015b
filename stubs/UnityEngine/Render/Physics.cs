// Stand-in for the game engine: colliders and ray casts against them.
namespace UnityEngine {
    public class Collider : Component {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
