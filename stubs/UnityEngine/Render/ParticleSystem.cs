// Stand-in for the game engine: ParticleSystem (no particles are drawn: it keeps its settings and its play
// state over game time; a system that does not loop stops once its duration has passed).
namespace UnityEngine {
    public class ParticleSystem : Component {
        bool playing, paused;
        float startedAt, pos, clearedAt = float.MinValue;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;

        bool Running => playing && !paused;
        float Elapsed => Running ? Time.time - startedAt : pos;
        public bool isPlaying => Running && (loop || Elapsed < duration);
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        // The playback position within the current loop.
        public float time {
            get { float e = Elapsed; return loop && duration > 0f ? e % duration : Mathf.Min(e, duration); }
            set { pos = value; startedAt = Time.time - value; }
        }
        // Particles emitted since the start or the last Clear, as many as the rate gives, up to the maximum.
        public int particleCount => isPlaying && enableEmission
            ? Mathf.Min(maxParticles, (int)(emissionRate * (Time.time - Mathf.Max(startedAt, clearedAt)))) : 0;

        public void Play() {
            if (isPlaying) return;
            if (Running) pos = 0f; // it ran out
            startedAt = Time.time - pos;
            playing = true; paused = false;
        }
        public void Pause() {
            if (!isPlaying) return;
            pos = Elapsed;
            paused = true;
        }
        public void Stop() {
            playing = paused = false;
            pos = 0f;
        }
        public void Clear() => clearedAt = Time.time;
    }
}
