/*
 * Shows a whole text at once and then moves it vertically and fades it, each by linear
 * interpolation over its own duration. startTyping shows the full text and sets the starting
 * alpha. Update, inherited from TypingText, advances dtime and calls updateTxt each frame. Once
 * both durations have passed, endTyping snaps to the end values and fires the callback.
 */
using System;
using UnityEngine;

[Serializable()]
public class FloatText : TypingText
{
    protected float fy;
    protected float ty;
    protected float ftime;
    protected float fa;
    protected float ta;
    protected float atime;
    public FloatText()
    {
    }

    public virtual void  Init(ElementVO evo)
    {
        // This is TypingText.Init(), which sets the normal font and numPerSec before the float
        // settings are read.
        base.Init();
        fy = evo.getFloat("fy");
        ty = evo.getFloat("ty");
        ftime = evo.getFloat("ftime");
        fa = evo.getFloat("fa");
        ta = evo.getFloat("ta");
        atime = evo.getFloat("atime");
        delayTime = evo.getFloat("delayTime");
    }

    public override void  startTyping()
    {
        // A negative start holds the text at fy and fa until delayTime has passed, because
        // func_linear clamps negative percents to 0.
        dtime = -delayTime;
        txt = wholeText;
        flag = 1;
        setAlphaPercent(0);
    }

    public override Int32 Draw()
    {
        // m_color is applied only while alpha is below full, so a fully opaque label draws with
        // the caller's GUI color.
        Color oldColor = GUI.color;
        if (m_color.a < 0.9999f)
        {
            GUI.color = m_color;
        }
        base.Draw();
        GUI.color = oldColor;
        return 0;
    }

    protected override void  updateTxt()
    {
        setFloatPercent((float)(dtime / ftime));
        setAlphaPercent((float)(dtime / atime));
        // Ends only once both the move and the fade have finished, so the longer of ftime and
        // atime decides when the callback fires.
        if (dtime >= ftime && dtime >= atime)
        {
            this.endTyping();
        }
    }

    protected virtual void  setFloatPercent(float percent)
    {
        rect.y = func_linear(fy, ty, percent);
    }

    protected virtual void  setAlphaPercent(float percent)
    {
        m_color.a = func_linear(fa, ta, percent);
    }

    public override bool canEndType
    {
        get
        {
            return flag == 1;
        }

    }

    public override void  endTyping()
    {
        if (flag == 1)
        {
            flag = 2;
            setFloatPercent(1);
            setAlphaPercent(1);
            if (typeEndFunc != null)
            {
                // This passes no arguments, unlike TypingText.endTyping, which passes the element
                // itself.
                typeEndFunc.Call(new object[0]);
            }
        }
    }

    /// <summary>
    /// Clamps percent to [0, 1], so values past either end hold the end value; e.g. fy=100, ty=50,
    /// percent 0.4 gives 100*0.6+50*0.4 = 80.
    /// </summary>
    protected virtual float func_linear(float fromV, float toV, float percent)
    {
        percent = percent >= 0 ? percent : 0;
        percent = percent <= 1 ? percent : 1;
        return fromV * (1 - percent) + toV * percent;
    }
}
