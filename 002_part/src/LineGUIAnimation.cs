/*
 * Moves and resizes a UIObject by blending each component of its rect between From and To by the
 * screenplay's progress S, and installs an ArcOutScreenplay when made default.
 */
using System;
using UnityEngine;

[Serializable]
public class LineGUIAnimation : IGUIAnimation
{
    protected Rect from = default;

    protected Rect to = default;

    private double distance = default;

    private Rect rect = default;

    public LineGUIAnimation()
    {

    }

    public override void Init()
    {
        base.Init();
    }

    public override void SetDefault(bool isDefault)
    {
        base.SetDefault(isDefault);

        if (isDefault)
        {
            ((IGUIAnimation)this).Screenplay = new ArcOutScreenplay();
        }
    }

    protected override void OnUpdate()
    {
        if (!IsValid()) return;

        // Each field blends on its own: from.x 0, to.x 100 and S 0.5 give x 50.
        rect.x = (float)(from.x + screenplay.data.S * (to.x - from.x));

        rect.y = (float)(from.y + screenplay.data.S * (to.y - from.y));

        rect.width = (float)(from.width + screenplay.data.S * (to.width - from.width));

        rect.height = (float)(from.height + screenplay.data.S * (to.height - from.height));

        uiobject.SetRect(rect);
    }

    protected override bool IsValid()
    {
        // Identical From and To make the animation invalid, so OnUpdate leaves the rect untouched.
        return from == to ? false : base.IsValid();
    }

    public virtual object From
    {
        set { from = (Rect)value; }
    }

    public virtual object To
    {
        set { to = (Rect)value; }
    }
}
