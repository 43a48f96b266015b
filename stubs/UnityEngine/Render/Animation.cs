// Stand-in for the game engine: the legacy Animation component (nothing moves: each named state keeps
// its speed).
using System.Collections.Generic;

namespace UnityEngine {
    public class AnimationState {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // The state of the named clip; with no art shipped, a state of that name is made on first use.
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public bool Play(string animation) => this[animation] != null;
    }
}
