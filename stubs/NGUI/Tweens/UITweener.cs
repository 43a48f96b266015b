// Stand-in for the widget UI plug-in: UITweener, the base of the tweens. Each frame (its Update) a tween moves
// its factor from 0 to 1 over duration seconds after delay, once, looping or back and forth (its style), shapes
// it by its method and curve and hands it to OnUpdate; a tween played once then stops and calls its onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    // Shapes the factor after the method (a straight line from 0 to 1 unless set).
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mStartTime, mFactor, mDirection = 1f;

    // Factor change per second, signed by the direction of play.
    public float amountPerDelta => (duration > 0f ? 1f / duration : 1000f) * mDirection;

    float Now => ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
    void StartClock() {
        mStarted = true;
        mStartTime = Now + delay;
    }
    // The tween shows its start at once (without delay); its first step is in this frame's Update.
    protected virtual void Start() {
        if (!mStarted) StartClock();
        if (delay <= 0f) Sample(mFactor, false);
    }

    void Update() {
        float delta = ignoreTimeScale ? EngineHost.FrameTime : Time.deltaTime;
        if (!mStarted) StartClock();
        if (Now < mStartTime) return;
        mFactor += amountPerDelta * delta;
        if (style == Style.Loop) {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
        } else if (style == Style.PingPong) {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDirection = -mDirection; }
        }
        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        } else {
            Sample(mFactor, false);
        }
    }

    // Shapes the factor by the method and applies it.
    public void Sample(float factor, bool isFinished) {
        float v = Mathf.Clamp01(factor);
        const float pi = Mathf.PI;
        switch (method) {
            case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * pi * (1f - v)); break;
            case Method.EaseOut: v = Mathf.Sin(0.5f * pi * v); break;
            case Method.EaseInOut: v = v - Mathf.Sin(2f * pi * v) / (2f * pi); break;
            case Method.BounceIn: v = Bounce(v); break;
            case Method.BounceOut: v = 1f - Bounce(1f - v); break;
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(v) : v, isFinished);
    }
    static float Bounce(float v) {
        if (v < 0.363636f) return 7.5625f * v * v;
        if (v < 0.727272f) { v -= 0.545454f; return 7.5625f * v * v + 0.75f; }
        if (v < 0.909090f) { v -= 0.818181f; return 7.5625f * v * v + 0.9375f; }
        v -= 0.9545454f;
        return 7.5625f * v * v + 0.984375f;
    }

    public void Play() => Play(true);
    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);
    public void Play(bool forward) {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }
    // Back to the start of the current direction of play (the factor's 0 forward, its 1 in reverse), to run again after delay.
    public void ResetToBeginning() {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del) => EventDelegate.Add(onFinished, del, false);

    protected abstract void OnUpdate(float factor, bool isFinished);
    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }
}
