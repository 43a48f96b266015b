/*
 * Plays, forward or in reverse, every UIPlayTween on this GameObject whose tweenTarget is the
 * given object, so one trigger can drive a chosen subset of its tweens.
 */
using UnityEngine;

public class NGUIPlayTweenByTarget : MonoBehaviour
{
    public void PlayTweenForwardByTarget(GameObject target)
    {
        PlayTweenByTarget(target, true);
    }

    public void PlayTweenReverseByTarget(GameObject target)
    {
        PlayTweenByTarget(target, false);
    }

    public void PlayTweenByTarget(GameObject target, bool forward)
    {
        UIPlayTween[] items = gameObject.GetComponents<UIPlayTween>();
        foreach (UIPlayTween item in items)
        {
            if (item.tweenTarget == target)
            {
                item.Play(forward);
            }
        }
    }
}
