/*
 * Plays a pane's show tweens when the component is enabled. When it is disabled, it either plays a
 * separate set of hide tweens or runs the show tweens backwards. It also records the longest show
 * and hide durations, so callers can wait for the animation to finish before acting.
 */
using UnityEngine;

//需要动画的Pane可以挂载此组件
//此组件会获得一个Pane下的所有的动画的最大执行时间，供给延时函数，延时函数时间过后会关闭gameObject
//只会遍历动画的duration成员变量，所以对动画的执行时间进行设置时需使用duration或speed来设置
public class NGUIPaneAnimationCom : MonoBehaviour
{
    public UITweener[] tweeners;
	public bool hasDifferentHideTweeners = false;
    public UITweener[] hideTweeners;
	
    protected float duration = 0;
    protected float hideDuration = 0;
	
    /// <summary>
    /// The largest duration wins, so tweens of 0.3 and 0.5 give 0.5, and an empty array leaves 0.
    /// Without separate hide tweens, the hide time equals the show time.
    /// </summary>
    protected virtual void AwakeInternal()
    {
        foreach (UITweener t in tweeners)
        {
            if (t.duration > duration)
                duration = t.duration;
        }

		if (hasDifferentHideTweeners) {
	        foreach (UITweener t in hideTweeners)
	        {
				if (t.duration > hideDuration)
	                hideDuration = t.duration;
	        }
		} else {
			hideDuration = duration;
		}
    }

    protected void Awake()
    {
        AwakeInternal();
    }

    protected void OnEnable()
    {
        foreach (UITweener t in tweeners)
        {
            t.PlayForward();
        }
    }

    protected void OnDisable()
    {
        OnDisableAni();
    }
    
    protected virtual void OnDisableAni()
    {
		if (hasDifferentHideTweeners) {
            foreach (UITweener t in tweeners)
            {
                t.ResetToBeginning ();
            }
	        foreach (UITweener t in hideTweeners)
	        {
	            t.ResetToBeginning();
				t.PlayForward();
	        }
		} else {
			// Without separate hide tweens, the show tweens are played backwards, from their end.
			foreach (UITweener t in tweeners)
	        {
				t.PlayReverse();
	            t.ResetToBeginning();
	        }
		}
    }

    public float GetDuration(bool isHide)
    {
        return isHide ? hideDuration : duration;
    }

}
