/*
 * Waits a fixed number of seconds and then stops itself, changing nothing on the UIObject; the end
 * callable is handed to the base PlayAnim. StartAnim reuses or adds the component. PlayAnim resets
 * the timer and finds the sibling UIObject. Update counts deltaTime until stayTime is reached.
 */
using System;

[Serializable]
public class TimeStayAnimation : IAnimation
{
    private float stayTime = default;

    private float currTiming = 0;

    private UIObject uiObject = default;

    public TimeStayAnimation()
    {

    }

    public static TimeStayAnimation StartAnim(UIObject obj, float stayTime, Boo.Lang.ICallable endDel)
    {
        TimeStayAnimation anim = (TimeStayAnimation)obj.gameObject.GetComponent(typeof(TimeStayAnimation));

        if (null == (UnityEngine.Object)anim) anim = (TimeStayAnimation)obj.gameObject.AddComponent(typeof(TimeStayAnimation));

        anim.PlayAnim(stayTime, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        TimeStayAnimation anim = (TimeStayAnimation)obj.gameObject.GetComponent(typeof(TimeStayAnimation));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    public override void PlayAnim(float stayTime, Boo.Lang.ICallable endDel)
    {
        base.PlayAnim(false, endDel);

        this.stayTime = stayTime;

        currTiming = 0;

        isFinish = false;

        // Without a UIObject on the same GameObject, Update returns early and the timer never
        // runs.
        uiObject = (UIObject)this.gameObject.GetComponent(typeof(UIObject));
    }

    public override void StopAnim(bool destroy)
    {
        base.StopAnim(destroy);
    }

    public override void Update()
    {
        if (isFinish) return;

        if (null == (UnityEngine.Object)uiObject) return;

        base.Update();

        currTiming += UnityEngine.Time.deltaTime;

        // A stayTime of zero or less ends on the first Update that runs.
        if(currTiming >= stayTime)
        {
            currTiming = 0;

            this.StopAnim(true);

            return;
        }
    }
}
