// Stand-in for the game engine: the legacy Animation component and its states (nothing moves: each state
// keeps its speed and plays over game time; one that does not loop ends after its length).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState {
        internal bool playing;
        float startedAt, pos;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
        // A state started from Play runs on game time at its speed.
        public float time {
            get => playing ? pos + (Time.time - startedAt) * speed : pos;
            set { pos = value; startedAt = Time.time; }
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        internal bool Running => playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length);
        internal void Start() { playing = true; pos = 0f; startedAt = Time.time; }
    }

    public class Animation : Behaviour {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        // The state of the named clip; with no art shipped, a clip of that name is made on first use.
        public AnimationState this[string name] {
            get {
                if (!states.TryGetValue(name, out var s)) {
                    var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                    states[name] = s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
                }
                return s;
            }
        }
        public bool isPlaying => states.Values.Any(s => s.Running);
        public bool IsPlaying(string name) => states.TryGetValue(name, out var s) && s.Running;
        // Plays the named state from its start and stops the others.
        public bool Play(string animation) {
            var state = this[animation];
            foreach (var s in states.Values) s.playing = false;
            state.Start();
            return true;
        }
    }
}
