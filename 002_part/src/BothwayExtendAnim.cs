/*
 * Grows a UIObject's rect from zero size back to its original size around a fixed centre,
 * vertically, horizontally or both. PlayAnim records the current rect as the target, collapses it
 * to 0×0 and works out per-second growth from the duration. Update enlarges the size and recentres
 * it, and once both sides reach the target it restores the exact original rect and finishes.
 * StartAnim reuses or adds the component on the object's GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class BothwayExtendAnim : IAnimation
{
    [Serializable]
    public enum ExtendStyle
    {
        UpDown,
        LeftRight,
        FourWay
    }

    private BothwayExtendAnim.ExtendStyle style = default;

    private float duration = default;

    private UIObject uiObject = default;

    private Vector2 moveSpeed = new Vector2();

    private Rect origRect = default;

    private Vector2 centerPos = new Vector2();

    public BothwayExtendAnim()
    {
        style = BothwayExtendAnim.ExtendStyle.UpDown;
    }

    public static BothwayExtendAnim StartAnim(UIObject obj, BothwayExtendAnim.ExtendStyle style, float duration, Boo.Lang.ICallable endDel)
    {
        BothwayExtendAnim anim = (BothwayExtendAnim)obj.gameObject.GetComponent(typeof(BothwayExtendAnim));

        if (null == (UnityEngine.Object)anim) anim = (BothwayExtendAnim)obj.gameObject.AddComponent(typeof(BothwayExtendAnim));

        anim.PlayAnim(style, duration, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        BothwayExtendAnim anim = (BothwayExtendAnim)obj.gameObject.GetComponent(typeof(BothwayExtendAnim));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    public override void PlayAnim(BothwayExtendAnim.ExtendStyle style, float duration, Boo.Lang.ICallable endDel)
    {
        // If an earlier extend is still running, the full rect is put back first, so the rect
        // captured below is the original size and not a partly grown one.
        if (!isFinish && null != (UnityEngine.Object)uiObject) uiObject.rect = origRect;

        base.PlayAnim(true, endDel);

        this.style = style;

        this.duration = duration;

        uiObject = (UIObject)this.gameObject.GetComponent(typeof(UIObject));

        origRect = new Rect(uiObject.rect);

        centerPos = origRect.center;

        // The rates cover the full size in duration seconds: a 200×100 rect over 0.5 s grows 400
        // px/s wide and 200 px/s high.
        moveSpeed.x = origRect.width / duration;
        moveSpeed.y = origRect.height / duration;

        uiObject.rect.width = 0f;
        uiObject.rect.height = 0f;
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

        switch (style)
        {
            case BothwayExtendAnim.ExtendStyle.UpDown:

                // UpDown sets the width to full on the first frame, so only the height visibly
                // grows; LeftRight does the same for height.
                uiObject.rect.width = origRect.width;

                uiObject.rect.height = uiObject.rect.height + (UnityEngine.Time.deltaTime * moveSpeed.y);

                break;

            case BothwayExtendAnim.ExtendStyle.LeftRight:

                uiObject.rect.width = uiObject.rect.width + (UnityEngine.Time.deltaTime * moveSpeed.x);

                uiObject.rect.height = origRect.height;

                break;

            case BothwayExtendAnim.ExtendStyle.FourWay:

                uiObject.rect.width = uiObject.rect.width + (UnityEngine.Time.deltaTime * moveSpeed.x);

                uiObject.rect.height = uiObject.rect.height + (UnityEngine.Time.deltaTime * moveSpeed.y);

                break;

            default:
                break;
        }

        // Completion needs both sides at full size; the overshoot from the last step is dropped by
        // restoring origRect, and the base OnFinish is called rather than StopAnim.
        if ((uiObject.rect.width >= origRect.width) && (uiObject.rect.height >= origRect.height))
        {
            uiObject.rect = origRect;

            base.OnFinish();

            return;
        }

        // The rect is recentred on the centre captured at start, so it grows equally in both
        // directions.
        uiObject.rect.x = centerPos.x - (0.5f * uiObject.rect.width);

        uiObject.rect.y = centerPos.y - (0.5f * uiObject.rect.height);
    }
}
