/*
 * Eases a float from a start value toward an end value on a UIObject's GameObject and reports each
 * intermediate value to a Boo callable. StartAnim reuses or adds the component and calls PlayAnim,
 * which stores the range, the update callable and the sibling UIObject. Update then moves the
 * value each frame until it is close enough to stop.
 */
using System;

[Serializable]
public class AdvancedValueAnim : IAnimation
{
    private float startVal = default;

    private float endVal = default;

    private float currTiming = 0;

    private UIObject uiObject = default;

    private float currVal = default;

    private float mulSpeed = 0f;

    protected Boo.Lang.ICallable OnUpdateDel = default;

    public AdvancedValueAnim()
    {
        mulSpeed = 4f;
    }

    public static AdvancedValueAnim StartAnim(UIObject obj, float startVal, float endVal, Boo.Lang.ICallable updateDel, Boo.Lang.ICallable endDel)
    {
        AdvancedValueAnim anim = (AdvancedValueAnim)obj.gameObject.GetComponent(typeof(AdvancedValueAnim));

        if (null == (UnityEngine.Object)anim) anim = (AdvancedValueAnim)obj.gameObject.AddComponent(typeof(AdvancedValueAnim));

        anim.PlayAnim(startVal, endVal, updateDel, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        AdvancedValueAnim anim = (AdvancedValueAnim)obj.gameObject.GetComponent(typeof(AdvancedValueAnim));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    public override void PlayAnim(float startVal, float endVal, Boo.Lang.ICallable updateDel, Boo.Lang.ICallable endDel)
    {
        base.PlayAnim(false, endDel);

        this.startVal = startVal;

        this.endVal = endVal;

        currTiming = 0;

        isFinish = false;

        uiObject = (UIObject)this.gameObject.GetComponent(typeof(UIObject));

        currVal = startVal;

        OnUpdateDel = updateDel;
    }

    public override void StopAnim(bool destroy)
    {
        base.StopAnim(destroy);
    }

    public override void Update()
    {
        if (isFinish) return;

        if (null == (UnityEngine.Object)uiObject) return;

        // Lerp closes mulSpeed × deltaTime of the remaining gap, giving an ease-out: with mulSpeed
        // 4 at 60 fps t is about 0.067, so going from 0 toward 1 the value reads 0.067, then
        // 0.129, and so on; Mathf.Lerp clamps t to 1, so a frame longer than 0.25 s jumps straight
        // to endVal.
        currVal = UnityEngine.Mathf.Lerp(currVal, endVal, (mulSpeed * UnityEngine.Time.deltaTime));

        // Within 0.001 of the target the component stops, and on that frame the update callable is
        // not called.
        if (UnityEngine.Mathf.Abs(currVal - endVal) < 0.001f)
        {
            this.StopAnim(true);
            return;
        }

        base.Update();

        if (null != OnUpdateDel) OnUpdateDel.Call(new object[] { currVal });
    }

    public override float MulSpeed
    {
        get { return mulSpeed; }

        set { mulSpeed = value; }
    }
}
