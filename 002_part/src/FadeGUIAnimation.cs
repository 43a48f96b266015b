/*
 * Fades a UIObject's alpha from one value to another, following the progress value S of its
 * screenplay.
 */
using System;

[Serializable]
public class FadeGUIAnimation : IGUIAnimation
{
    private double alpha = default;

    private double from = default;

    private double to = default;

    public FadeGUIAnimation()
    {

    }

    public override void Init()
    {
        if (uiobject != null) uiobject.alphaEnable = true;
        // Init resets both ends to 1, so From and To set before Init are lost, and alpha stays at
        // 1 until they are set again.
        from = 1;
        to = 1;
    }

    protected override void OnUpdate()
    {
        // The blend is linear in S: from 0, to 1 and S 0.25 give alpha 0.25.
        uiobject.alpha = (float)(from + (to - from) * screenplay.data.S);
    }

    protected override bool IsValid()
    {
        return base.IsValid();
    }

    public override void SetDefault(bool isDefault)
    {
        base.SetDefault(isDefault);

        if (isDefault)
        {
            ((IGUIAnimation)this).Screenplay = new ArcOutScreenplay();

            if (uiobject != null) uiobject.alphaEnable = true;
        }
    }

    public virtual object From
    {
        set { from = (double)Boo.Lang.Runtime.RuntimeServices.UnboxDouble(value); }
    }

    public virtual object To
    {
        set { to = (double)Boo.Lang.Runtime.RuntimeServices.UnboxDouble(value); }
    }
}
