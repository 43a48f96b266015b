/*
 * Turns presses inside a screen rect into single-click and double-click callbacks. Init builds a
 * LongPressGesture with a near-zero hold time and routes its press and release events to OnPress
 * and OnRelease. Update advances two timers, drives the long-press gesture and then runs
 * UpdateClick, which fires a pending single click once the double-click window has run out. Init
 * must run before Enable is set, because the setter writes to the gesture Init creates.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ClickGesture
{
    public ICallable OnClicked = default;

    public ICallable OnDoubleClicked = default;

    public Rect area = default;

    private bool mIsEnable = default;

    private bool pressed = false;

    private LongPressGesture longPressGuesture = default;

    private double doubleClickTime = 0;

    private double doubleClickTimeSpan = default;

    private double releaseTime = 0;

    private bool shouldClick = default;

    private Vector2 origin = default;

    public ClickGesture()
    {

    }

    public virtual bool Enable
    {
        get { return mIsEnable; }

        set
        {
            longPressGuesture.Enable = value;

            mIsEnable = value;

            shouldClick = false;

            pressed = false;

            doubleClickTime = 0;
        }
    }

    public virtual void Init(Rect area)
    {
        longPressGuesture = new LongPressGesture();

        longPressGuesture.Init();

        longPressGuesture.OnLongPress = new DelegateCallable(OnPress);

        longPressGuesture.OnLongPressRelease = new DelegateCallable(OnRelease);

        longPressGuesture.timeSpan = 0.001f;

        longPressGuesture.area = area;

        this.area = area;

        pressed = false;

        mIsEnable = false;

        doubleClickTime = 0;

        // A second qualifying release within 0.33 s of the previous release counts as a double
        // click.
        doubleClickTimeSpan = 0.33f;

        shouldClick = false;
    }

    private void OnPress(LongPressGesture sender, double time)
    {
        if (!Enable) return;

        pressed = true;

        origin = Input.mousePosition;

        releaseTime = 0;
    }

    private bool Near(Vector2 p1, Vector2 p2)
    {
        int dx = (int)(p1.x - p2.x);

        int dy = (int)(p1.y - p2.y);

        // Two points are near when both offsets, truncated to whole pixels, lie within ±50; a dx
        // of 50.9 truncates to 50 and still counts.
        return dx > 50 || dx < -50 || dy > 50 || dy < -50 ? false : true;
    }

    private void OnRelease(LongPressGesture sender, double time)
    {
        if (!Enable) return;

        if (pressed)
        {
            pressed = false;

            // A tap qualifies only if it is released within 0.3 s of the press and close to where
            // the press began.
            if (releaseTime <= 0.3f && Near(origin, Input.mousePosition))
            {
                shouldClick = true;

                if (doubleClickTime <= doubleClickTimeSpan)
                {
                    shouldClick = false;

                    if (OnDoubleClicked != null) OnDoubleClicked.Call(new object[] { this });
                }
            }

            doubleClickTime = 0;
        }
    }

    private void UpdateClick()
    {
        if (!Enable) return;

        // A single click is delivered only after the double-click window runs out without a second
        // release, so OnClicked lags the release by about 0.33 s.
        if (shouldClick && doubleClickTime > doubleClickTimeSpan)
        {
            shouldClick = false;

            if (OnClicked != null) OnClicked.Call(new object[] { this });
        }
    }

    public virtual void Update()
    {
        if (!Enable) return;

        doubleClickTime += Time.deltaTime;

        releaseTime += Time.deltaTime;

        longPressGuesture.Update();

        UpdateClick();
    }
}
