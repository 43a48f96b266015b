/*
 * Horizontal slider drawn with Unity's immediate-mode GUI that holds a long value between a
 * minimum and an optional limit below the maximum, and reports changes, presses and over-limit
 * drags through Boo callables. Init must run first because it resets the minimum and limit and
 * builds the release area and thumb hit box, so SetMinValue and SetLimit go after it. Each Draw
 * reads the GUI slider, detects a fresh press, clamps the reading and decides whether to accept
 * it.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Slider : UIObject, ITouchable
{
    protected long m_max;
    protected long m_min;
    /// <summary>
    /// Cap at or below m_max; values dragged past it are held at the limit.
    /// </summary>
    protected long m_limit;
    protected long m_curValue;
    public GUIStyle sliderStyle;
    public GUIStyle thumbStyle;
    public Rect actRect;
    /// <summary>
    /// Hit box around the thumb: a press inside it makes the slider draggable, and
    /// UpdateTrackBeginRect moves its x with the value.
    /// </summary>
    private Rect trackBeginRect;
    public RectOffset actRectExtrude;
    public int holderSize;
    public bool disableClickOnTrack;
    protected bool isDown;
    private bool draggable;
    public ICallable valueChangedFunc;
    public ICallable touchDownFunc;
    public ICallable overLimitFunc;

    public override int Draw()
    {
        // Disabled sliders still paint but ignore input events.
        if ((Event.current.type != EventType.Repaint) && this.disabled)
        {
            return 0;
        }
        bool pressed = false;
        bool onThumb = this.trackBeginRect.Contains(Event.current.mousePosition);
        EventType type = Event.current.type;
        this.CheckTouchUp();
        long sliderValue = 0L;
        // With a positive minimum equal to the maximum the range would be empty, so the slider
        // spans 0 to max instead: min = max = 5 puts the thumb at the right end, and Clamp still
        // yields 5.
        if (this.m_min > 0L && this.m_min == this.m_max)
        {
            sliderValue = (long)GUI.HorizontalSlider(this.rect, (float)this.m_curValue, 0f, (float)this.m_max, this.sliderStyle, this.thumbStyle);
        }
        else
        {
            sliderValue = (long)GUI.HorizontalSlider(this.rect, (float)this.m_curValue, (float)this.m_min, (float)this.m_max, this.sliderStyle, this.thumbStyle);
        }
        // The type captured before drawing was MouseDown but the event no longer is, so the GUI
        // slider used the press; isDown keeps this from firing again until release.
        if ((!this.isDown && Event.current.type != EventType.MouseDown) && (type == EventType.MouseDown))
        {
            pressed = true;
            this.isDown = true;
            if (!this.disableClickOnTrack || onThumb)
            {
                this.OnTouchDown();
            }
        }
        if (pressed && onThumb)
        {
            this.draggable = true;
        }
        long maxValue = this.m_max;
        bool overLimit = false;
        // Example: max 100, limit 60, a reading of 80 clamps to 60 and flags overLimit.
        if (this.m_limit < this.m_max)
        {
            if (sliderValue > this.m_limit)
            {
                overLimit = true;
            }
            maxValue = this.m_limit;
        }
        long minValue = this.m_min;
        long molecular = Clamp(sliderValue, minValue, maxValue);
        if (molecular != this.m_curValue)
        {
            bool changeValue = true;
            // With track clicks disabled, a press off the thumb does not move the value.
            if (pressed && this.disableClickOnTrack)
            {
                changeValue = false;
                Debug.Log("clickedValue:" + sliderValue);
                Debug.Log("m_max:" + this.m_max);
                if (onThumb)
                {
                    Debug.Log("changeValue:true");
                    changeValue = true;
                }
            }
            if (changeValue && (this.draggable || !this.disableClickOnTrack))
            {
                this.OnValueChange(molecular);
            }
            else if ((sliderValue == this.m_min) || (sliderValue == this.m_max))
            {
                // The value still applies when the raw reading lands exactly on m_min or m_max.
                this.OnValueChange(molecular);
            }
        }
        // Fires only during a drag that began on the thumb.
        if (overLimit && (this.draggable && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.overLimitFunc, null)))
        {
            this.overLimitFunc.Call(new object[] { this });
        }
        return 0;
    }

    public virtual long GetCurValue()
    {
        return this.m_curValue;
    }

    public virtual void Init(long maxValue)
    {
        this.m_max = maxValue;
        // Starts full at the maximum, with minimum 0 and no limit below the maximum.
        this.m_curValue = this.m_max;
        this.m_min = 0L;
        this.m_limit = this.m_max;
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.actRectExtrude, null))
        {
            // Release area is rect grown by actRectExtrude, plus 30 extra pixels of height.
            this.actRect = new Rect(this.rect.x - this.actRectExtrude.left, this.rect.y - this.actRectExtrude.top, this.rect.width + this.actRectExtrude.horizontal, (this.rect.height + 30f) + this.actRectExtrude.vertical);
        }
        else
        {
            this.actRect = this.rect;
        }
        if (this.disableClickOnTrack)
        {
            this.trackBeginRect = new Rect(0f, this.rect.y + ((this.rect.height - this.holderSize) / 2), (float)this.holderSize, (float)this.holderSize);
        }
        this.SetCurValue(this.m_max);
    }

    public virtual void SetMinValue(long minValue)
    {
        this.m_min = minValue;
    }

    public virtual void SetLimit(long limit)
    {
        if (limit < 0L)
        {
            limit = 0L;
        }
        // Negative limits become 0 and limits above m_max fall back to m_max; the current value is
        // not clamped here.
        if (limit <= this.m_max)
        {
            this.m_limit = limit;
        }
        else
        {
            this.m_limit = this.m_max;
        }
    }

    public virtual void SetCurValue(long v)
    {
        // Sets the value with no clamping or callback, and moves the thumb hit box.
        this.m_curValue = v;
        this.UpdateTrackBeginRect();
    }

    public virtual void CheckTouchUp()
    {
        if (this.isDown && (!this.actRect.Contains(Event.current.mousePosition) || (Event.current.type == EventType.MouseUp)))
        {
            this.isDown = false;
            this.OnTouchUp();
        }
        // On iPhone and Android a press also ends when no touches remain.
        if ((this.isDown && ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))) && (Input.touchCount < 1))
        {
            this.OnTouchUp();
        }
    }

    public virtual void OnTouchUp()
    {
        // Release is reported through touchDownFunc with false; clearing draggable means later
        // value changes need a fresh press on the thumb.
        this.isDown = false;
        if (this.touchDownFunc != null)
        {
            this.touchDownFunc.Call(new object[] { false, this });
        }
        this.UpdateTrackBeginRect();
        this.draggable = false;
        Debug.Log("Set Draggable to false");
    }

    public virtual void OnTouchDown()
    {
        if (this.touchDownFunc != null)
        {
            this.touchDownFunc.Call(new object[] { true, this });
        }
    }

    public virtual void OnValueChange(long value)
    {
        // The callback runs before m_curValue is updated, so GetCurValue inside it still returns
        // the old value.
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.valueChangedFunc, null))
        {
            this.valueChangedFunc.Call(new object[] { value });
        }
        this.m_curValue = value;
    }

    public virtual void UpdateTrackBeginRect()
    {
        if (this.holderSize != 0)
        {
            // Travel is width minus 123, offset 35: width 323, value 50 of max 100 gives trackOffset =
            // 100.
            long lo = (this.m_min > 0L && this.m_min == this.m_max) ? 0L : this.m_min;
            float trackOffset = ((this.m_curValue - lo) / (float)(this.m_max - lo)) * (this.rect.width - 35 - 30 - 58);
            // Centers the hit box on the thumb: holderSize 60 and thumb width 40 shift it 10
            // pixels left.
            this.trackBeginRect.x = (trackOffset + this.rect.x) + 35f - ((this.holderSize - this.thumbStyle.fixedWidth) / 2);
        }
    }

    public static long Clamp(long current, long min, long max)
    {
        // max is applied before min, so when min exceeds max the result is min: Clamp(7, 10, 5)
        // gives 10.
        if (current > max)
        {
            current = max;
        }
        if (current < min)
        {
            current = min;
        }
        return current;
    }
}
