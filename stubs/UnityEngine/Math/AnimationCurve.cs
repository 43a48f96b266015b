// Stand-in for the game engine: AnimationCurve, a curve through keyframes (value and tangents at a time), evaluated as cubic Hermite segments.
using System;

namespace UnityEngine {
    public struct Keyframe {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve {
        Keyframe[] mKeys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys {
            get => (Keyframe[])mKeys.Clone();
            set { mKeys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0]; Array.Sort(mKeys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => mKeys.Length;

        // Before the first key and after the last the curve keeps their values.
        public float Evaluate(float time) {
            if (mKeys.Length == 0) return 0f;
            if (time <= mKeys[0].time) return mKeys[0].value;
            for (int i = 1; i < mKeys.Length; i++) {
                var a = mKeys[i - 1]; var b = mKeys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return mKeys[mKeys.Length - 1].value;
        }
    }
}
