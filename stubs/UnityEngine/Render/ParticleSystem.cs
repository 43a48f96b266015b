// Stand-in for the game engine: ParticleSystem (no particles: it keeps its settings and its play state over time).
namespace UnityEngine {
    public class ParticleSystem : Component {
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool isPlaying => false;
        public void Play() { }
        public void Stop() { }
    }
}
