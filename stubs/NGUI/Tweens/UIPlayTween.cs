// Stand-in for the widget UI plug-in: UIPlayTween, which plays the tweens of a target object (of one tween
// group, children too if asked) when clicked or called, and calls onFinished when all of them are done.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour {
    public enum Trigger { OnClick, OnPress, OnRelease, OnActivate, Manual }

    public GameObject tweenTarget;
    public int tweenGroup;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren, resetOnPlay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int mActive;

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Play(true); }
    void OnPress(bool isPressed) {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Play(true);
    }

    public void Play(bool forward) {
        var go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeSelf) NGUITools.SetActive(go, true);
        var tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        mActive = 0;
        foreach (var tw in tweens) {
            if (tw.tweenGroup != tweenGroup) continue;
            mActive++;
            tw.Play(forward);
            if (resetOnPlay) tw.ResetToBeginning();
            EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
        }
        if (mActive == 0) EventDelegate.Execute(onFinished);
    }

    void OnTweenFinished() {
        if (--mActive == 0) EventDelegate.Execute(onFinished);
    }
}
