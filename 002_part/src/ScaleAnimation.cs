using System;

[Serializable]
public class ScaleAnimation : IGUIAnimation
{
    protected float from = default;

    protected float to = default;

    private double distance = default;

    private float curScale = 0;

    public ScaleAnimation()
    {

    }

    public virtual void LineGUIAnimation()
    {

    }

    public override void Init()
    {
        base.Init();

        // curScale starts at from, so From must be set before Init.
        curScale = from;
    }

    public override void SetDefault(bool isDefault)
    {
        base.SetDefault(isDefault);

        if (isDefault)
        {
            ((IGUIAnimation)this).Screenplay = new TweenScaleScreenplay();
        }
    }

    protected override void OnUpdate()
    {
        // With no screenplay running, the scale snaps straight to to.
        if (!IsValid())
        {
            curScale = to;

            uiobject.SetScale(curScale);

            return;
        }

        // From 0.5 to 1 at S 0.5 gives scale 0.75.
        curScale = (float)(from + screenplay.data.S * (to - from));

        uiobject.SetScale(curScale);
    }

    protected override bool IsValid()
    {
        return screenplay.GetState() == IScreenplay.State.None ? false : base.IsValid();
    }

    public virtual object From
    {
        set { from = (float)Boo.Lang.Runtime.RuntimeServices.UnboxSingle(value); }
    }

    public virtual object To
    {
        set { to = (float)Boo.Lang.Runtime.RuntimeServices.UnboxSingle(value); }
    }
}
