// Stand-in for the game engine: audio (no device: sources keep their clip, settings and play state over time).
namespace UnityEngine {
    public class AudioClip : Object {
        public float length { get; set; }
    }
}
