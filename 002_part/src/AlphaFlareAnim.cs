/*
 * Makes a UIObject's alpha pulse between 0 and an upper limit, either for a set time or
 * indefinitely. StartAnim reuses or adds the component. PlayAnim turns on the object's alpha and
 * resets the timer. Update drives alpha from global time and, unless looping, stops the component
 * once stayTime has passed.
 */
using System;

[Serializable]
public class AlphaFlareAnim : IAnimation
{
    private float stayTime = default;

    private float currTiming = 0;

    private UIObject uiObject = default;

    private float mulSpeed = default;

    private float upperLimit = default;

    public AlphaFlareAnim()
    {
        mulSpeed = 1f;

        upperLimit = 1;
    }

    public static AlphaFlareAnim StartAnim(UIObject obj, float stayTime, Boo.Lang.ICallable endDel)
    {
        AlphaFlareAnim anim = (AlphaFlareAnim)obj.gameObject.GetComponent(typeof(AlphaFlareAnim));

        if (null == (UnityEngine.Object)anim) anim = (AlphaFlareAnim)obj.gameObject.AddComponent(typeof(AlphaFlareAnim));

        anim.PlayAnim(stayTime, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        AlphaFlareAnim anim = (AlphaFlareAnim)obj.gameObject.GetComponent(typeof(AlphaFlareAnim));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    public override void PlayAnim(float stayTime, Boo.Lang.ICallable endDel)
    {
        // Only a negative stayTime makes the first base argument true, and Update ends the flare
        // only while isLoop is false.
        base.PlayAnim(stayTime < 0 ? true : false, endDel);

        this.stayTime = stayTime;

        currTiming = 0;

        isFinish = false;

        uiObject = (UIObject)this.gameObject.GetComponent(typeof(UIObject));

        uiObject.alphaEnable = true;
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

        // PingPong runs on Time.time, not on time since the flare began, so the phase depends on
        // when it started; with mulSpeed 1 and upperLimit 1, alpha rises from 0 to 1 over one
        // second and falls back over the next.
        uiObject.alpha = UnityEngine.Mathf.PingPong(mulSpeed * UnityEngine.Time.time, upperLimit);

        currTiming += UnityEngine.Time.deltaTime;

        if (!isLoop && (currTiming >= stayTime))
        {
            currTiming = 0;

            this.StopAnim(true);

            return;
        }
    }

    public override object UpperLimit
    {
        set { upperLimit = Boo.Lang.Runtime.RuntimeServices.UnboxSingle(value); }
    }

    public override float MulSpeed
    {
        get { return mulSpeed; }

        set { mulSpeed = value; }
    }
}
