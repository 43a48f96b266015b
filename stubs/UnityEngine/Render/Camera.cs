// Stand-in for the game engine: Camera (projection computed from its transform; nothing is drawn).
namespace UnityEngine {
    public class Camera : Behaviour {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
    }
}
