// Stand-in for the tween library: HOTween.To/Shake, TweenParms, EaseType and Tweener. A tween moves named fields
// or properties of its target (numbers, and structs of floats such as Vector3 or Color) by reflection over
// the engine's frames, with its ease, and then calls its OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
    public enum EaseType { EaseInSine, EaseOutQuart }

    public class TweenParms {
        internal readonly List<(string name, object value)> props = new List<(string, object)>();
        internal EaseType ease = EaseType.EaseOutQuart;
        internal int loops = 1;
        internal Action onComplete;

        public TweenParms Prop(string propertyName, object endValue) { props.Add((propertyName, endValue)); return this; }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        // Plays the tween this many times from its start (-1: for ever).
        public TweenParms Loops(int loops) { this.loops = loops; return this; }
        public TweenParms OnComplete(Action callback) { onComplete = callback; return this; }
    }

    public class Tweener {
        class Track { public Action<object> set; public Type type; public object from, to; }
        readonly List<Track> tracks = new List<Track>();
        readonly TweenParms parms;
        readonly Func<float, float> ease;
        float elapsed;
        int loopsDone;
        readonly float duration;
        internal bool destroyed;

        internal Tweener(object target, float duration, TweenParms parms, bool from, Func<float, float> ease) {
            this.duration = duration;
            this.parms = parms;
            this.ease = ease ?? Eases.Of(parms.ease);
            foreach (var (name, value) in parms.props) {
                const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                var type = target.GetType();
                var track = new Track();
                if (type.GetProperty(name, all) is PropertyInfo p) {
                    track.type = p.PropertyType;
                    track.set = v => p.SetValue(target, v);
                    track.from = p.GetValue(target);
                } else if (type.GetField(name, all) is FieldInfo f) {
                    track.type = f.FieldType;
                    track.set = v => f.SetValue(target, v);
                    track.from = f.GetValue(target);
                } else throw new ArgumentException($"{type.Name} has no field or property '{name}' to tween");
                track.to = track.type.IsPrimitive ? Convert.ChangeType(value, track.type) : value;
                if (from) (track.from, track.to) = (track.to, track.from);
                tracks.Add(track);
            }
            Apply(0f);
        }

        public void Kill() => destroyed = true;

        // Moves the tween on by dt seconds; true when it has ended and calls OnComplete.
        internal bool Advance(float dt) {
            if (destroyed) return false;
            elapsed += dt;
            while (duration <= 0f || elapsed >= duration) {
                loopsDone++;
                if (parms.loops >= 0 && loopsDone >= parms.loops || duration <= 0f) {
                    Apply(1f);
                    destroyed = true;
                    parms.onComplete?.Invoke();
                    return true;
                }
                elapsed -= duration;
            }
            Apply(elapsed / duration);
            return false;
        }

        void Apply(float t) {
            float k = t >= 1f ? 1f : ease(t);
            foreach (var track in tracks) track.set(Lerp(track.type, track.from, track.to, k));
        }

        // Numbers directly, structs field by float field (Vector2/3/4, Color, Rect, Quaternion).
        static object Lerp(Type type, object a, object b, float k) {
            if (type.IsPrimitive) {
                double v = Convert.ToDouble(a) + (Convert.ToDouble(b) - Convert.ToDouble(a)) * k;
                return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? v : Math.Round(v), type);
            }
            // A fresh box: setting fields on a itself would move the tween's start value.
            object result = System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(a);
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(float))) {
                float x = (float)f.GetValue(a), y = (float)f.GetValue(b);
                f.SetValue(result, x + (y - x) * k);
            }
            return result;
        }
    }

    public static class HOTween {
        // Moves the properties named in the parms from their current values to the given ones.
        public static Tweener To(object target, float duration, TweenParms parms) => TweenRunner.Add(new Tweener(target, duration, parms, false, null));
        // The properties jump to the given values and shake back to their current ones with an elastic ease.
        public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude, float period) =>
            TweenRunner.Add(new Tweener(target, duration, parms, true, t => Eases.Elastic(t, amplitude, period)));
    }

    static class Eases {
        public static Func<float, float> Of(EaseType ease) => ease switch {
            EaseType.EaseInSine => t => 1f - (float)Math.Cos(t * Math.PI / 2),
            _ => t => 1f - (float)Math.Pow(1f - t, 4),
        };
        // The elastic ease-out of the classic easing equations: overshoots and settles at 1.
        public static float Elastic(float t, float amplitude, float period) {
            if (t <= 0f) return 0f;
            if (period <= 0f) period = 0.3f;
            double a = amplitude, s;
            if (a < 1) { a = 1; s = period / 4; } else s = period / (2 * Math.PI) * Math.Asin(1 / a);
            return (float)(a * Math.Pow(2, -10 * t) * Math.Sin((t - s) * 2 * Math.PI / period) + 1);
        }
    }
}

namespace Holoville.HOTween.Core {
    using UnityEngine;

    // The hidden object whose Update advances all tweens by the frame's time; made on the first tween of a scene.
    public class TweenRunner : MonoBehaviour {
        static TweenRunner instance;
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener tweener) {
            if (instance == null) {
                tweens.Clear();
                var go = new GameObject("HOTween");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tweener);
            return tweener;
        }

        void Update() {
            foreach (var t in tweens.ToArray())
                if (t.destroyed || t.Advance(Time.deltaTime)) tweens.Remove(t);
        }
    }
}
