/*
 * Builds one show tween and one hide tween at runtime by copying two scale tween templates from
 * Resources onto RootUIPrefab. It switches the base class over to the separate hide tween only
 * after the zoom-in has finished.
 */
using UnityEngine;

public class NGUIPaneAnimationComInOut : NGUIPaneAnimationCom {

    public GameObject RootUIPrefab;
	bool enableOutAni = false;

    protected override void AwakeInternal()
    {
		//first: do zoom in
        hasDifferentHideTweeners = false;
		// enableOutAni stays false until both tweens exist, so a disable during setup makes
		// OnDisableAni do nothing.
		enableOutAni = false;

		tweeners = new UITweener[1];
		hideTweeners = new UITweener[1];

        TweenScale zoomInReference = Resources.Load<GameObject>("Animation/PopZoomIn").GetComponent<TweenScale>();
        TweenScale zoomIn = RootUIPrefab.AddComponent<TweenScale>();
        cloneProperty(zoomInReference, zoomIn);

		TweenScale zoomOutReference = Resources.Load<GameObject>("Animation/PopZoomOut").GetComponent<TweenScale>();
        TweenScale zoomOut = RootUIPrefab.AddComponent<TweenScale>();    
		cloneProperty(zoomOutReference, zoomOut);
		
		zoomIn.AddOnFinished(OnZoomInFinished);
        // Both copies start disabled, and the base OnEnable is what plays zoomIn forward.
        zoomIn.enabled = false;
        zoomOut.enabled = false;
		
		tweeners[0] = zoomIn;
		hideTweeners[0] = zoomOut;

		duration = zoomIn.duration;
        hideDuration = zoomOut.duration;
		
		enableOutAni = true;
	}

    public void OnZoomInFinished()
    {
        //then: do zoom out
        hasDifferentHideTweeners = true;
    }

    protected override void OnDisableAni()
    {
		if (enableOutAni) {
			base.OnDisableAni();
		}
    }
	
	void cloneProperty(TweenScale from, TweenScale to) {
		to.animationCurve = from.animationCurve;
		to.style = from.style;
		to.from = from.from;
		to.to = from.to;
		to.duration = from.duration;
	}

}
