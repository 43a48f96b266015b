// Stand-in for the game engine: Animation and its clips (no skinning: play state and times are kept).
namespace UnityEngine {
    public class Animation : Behaviour {
        public AnimationClip clip { get; set; }
    }

    public class AnimationClip : Object {
        public float length { get; set; } = 1f;
    }

    public class Animator : Behaviour {
        public float speed { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object { }
}
