// Stand-in for the game engine: ParticleSystem (no particles are drawn: it keeps its settings and its play
// state over game time; a system that does not loop stops once its duration has passed).
namespace UnityEngine {
    public class ParticleSystem : Component {
        bool playing;
        float startedAt, pos;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;

        float Elapsed => playing ? Time.time - startedAt : pos;
        public bool isPlaying => playing && (loop || Elapsed < duration);
        public bool isStopped => !isPlaying;
        // The playback position within the current loop.
        public float time {
            get { float e = Elapsed; return loop && duration > 0f ? e % duration : Mathf.Min(e, duration); }
            set { pos = value; startedAt = Time.time - value; }
        }

        public void Play() {
            if (isPlaying) return;
            if (playing) pos = 0f; // it ran out
            startedAt = Time.time - pos;
            playing = true;
        }
        public void Stop() {
            playing = false;
            pos = 0f;
        }
        // No particles are kept, so there are none to clear.
        public void Clear() { }
    }
}
