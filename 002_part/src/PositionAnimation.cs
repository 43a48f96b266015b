/*
 * Moves a UIObject in a straight line from a start point to an end point at a fixed speed, with
 * both axes arriving together. PlayAnim stores the points and calls CalcRealSpeed to split
 * moveSpeed into per-axis velocities. Each Update either steps the position or, once the end is
 * reached, snaps to it and writes it to the rect, then restarts from the start when looping or
 * stops otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class PositionAnimation : IAnimation
{
    private Vector2 startPos = new Vector2();

    private Vector2 endPos = new Vector2();

    private Vector2 currPos = new Vector2();

    private float moveSpeed = default;

    private UIObject uiObject = default;

    bool isCenter = true;

    private Vector2 realSpeed = new Vector2();

    public PositionAnimation()
    {
        moveSpeed = 200f;
    }

    public static PositionAnimation StartAnim(UIObject obj, Vector2 startPos, Vector2 endPos, Boo.Lang.ICallable endDel)
    {
        PositionAnimation anim = (PositionAnimation)obj.gameObject.GetComponent(typeof(PositionAnimation));

        if (null == (UnityEngine.Object)anim) anim = (PositionAnimation)obj.gameObject.AddComponent(typeof(PositionAnimation));

        anim.PlayAnim(startPos, endPos, endDel);

        return anim;
    }

    [Boo.Lang.DuckTyped()]
    public static object StopAnim(UIObject obj, bool destroy)
    {
        PositionAnimation anim = (PositionAnimation)obj.gameObject.GetComponent(typeof(PositionAnimation));

        if (null == (UnityEngine.Object)anim) return null;

        anim.StopAnim(destroy);

        return null;
    }

    public override void PlayAnim(Vector2 startPos, Vector2 endPos, Boo.Lang.ICallable endDel)
    {
        base.PlayAnim(true, endDel);

        this.startPos = startPos;

        this.endPos = endPos;

        uiObject = (UIObject)this.gameObject.GetComponent(typeof(UIObject));

        currPos = startPos;

        CalcRealSpeed();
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

        bool isOver = false;

        // Arrival is judged on x while x is moving and on y only when the x speed is zero; the
        // check runs before the step, so a step that passes the end is snapped back on the
        // following Update.
        if ((realSpeed.x > 0 && currPos.x >= endPos.x) || (realSpeed.x < 0 && currPos.x <= endPos.x)
            || (realSpeed.x == 0 && ((realSpeed.y >= 0 && currPos.y >= endPos.y) || (realSpeed.y <= 0 && currPos.y <= endPos.y))))
        {
            currPos.x = endPos.x;

            currPos.y = endPos.y;

            isOver = true;
        }
        else
        {
            currPos.x = currPos.x + realSpeed.x * UnityEngine.Time.deltaTime;

            currPos.y = currPos.y + realSpeed.y * UnityEngine.Time.deltaTime;
        }

        uiObject.rect.x = currPos.x;

        uiObject.rect.y = currPos.y;

        // Shifting by half the size makes currPos the rect's centre rather than its top-left
        // corner.
        if (isCenter)
        {
            uiObject.rect.x = uiObject.rect.x - 0.5f * uiObject.rect.width;

            uiObject.rect.y = uiObject.rect.y - 0.5f * uiObject.rect.height;
        }

        if (!isOver) return;

        if (isLoop)
        {
            currPos = startPos;

            return;
        }

        this.StopAnim(true);
    }

    /// <summary>
    /// 按xy轴大者计算xy轴真实速度
    /// </summary>
    private void CalcRealSpeed()
    {
        float xItemAxis = UnityEngine.Mathf.Abs(endPos.x - startPos.x) / moveSpeed;

        float yItemAxis = UnityEngine.Mathf.Abs(endPos.y - startPos.y) / moveSpeed;

        // The slower axis sets the trip time: start (0,0), end (300,100) and moveSpeed 200 give
        // 1.5 s, so realSpeed is (200, 66.7).
        float timeCounter = xItemAxis < yItemAxis ? yItemAxis : xItemAxis;

        // When start equals end the time is zero, so speed is set to zero instead of dividing, and
        // Update finishes on its first frame.
        if (timeCounter <= 0)
        {
            realSpeed = Vector2.zero;

            return;
        }

        realSpeed.x = (endPos.x - startPos.x) / timeCounter;

        realSpeed.y = (endPos.y - startPos.y) / timeCounter;
    }

    public override float MoveSpeed
    {
        get { return moveSpeed; }

        set
        {
            moveSpeed = value;

            // Speed is recomputed only once PlayAnim has found the UIObject, and always from the
            // start and end points, not the current position.
            if (null != (UnityEngine.Object)uiObject) CalcRealSpeed();
        }
    }
}
