// Stand-in for the game engine: audio (no device: a source keeps its clip and settings and plays over real
// time; one that does not loop ends after the clip's length).
namespace UnityEngine {
    public class AudioClip : Object {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour {
        bool playing, paused;
        float startedAt, pos;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        static float Now => Time.realtimeSinceStartup;
        float Elapsed => playing && !paused ? Now - startedAt : pos;
        public bool isPlaying => playing && !paused && clip != null && (loop || Elapsed < clip.length);

        // Starts the clip from its beginning, or from where Pause left it.
        public void Play() {
            if (clip == null) return;
            if (!paused) pos = 0f;
            startedAt = Now - pos;
            playing = true; paused = false;
        }
        public void Pause() {
            if (!isPlaying) return;
            pos = Elapsed;
            paused = true;
        }
        public void Stop() { playing = paused = false; pos = 0f; }
    }
}
