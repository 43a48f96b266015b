using System;
using UnityEngine;

/// <summary>
/// Fades alpha along a keyframe table: timeArr holds ascending times in seconds and alphaArr the
/// alpha at each time, and both need the same length.
/// </summary>
[Serializable()]
public class FTEStoryText : SimpleLabel
{
    protected Int32 flag = 0;
    protected double dtime = 0;

    public Int32[] timeArr;
    public Int32[] alphaArr;
    protected Int32 curIdx = 0;
    protected float timeSum = 0;
    public FTEStoryText()
    {
    }

    public virtual void  Init(ElementVO evo)
    {
        timeArr = (Int32[])evo.getValue("timeArr");
        alphaArr = (Int32[])evo.getValue("alphaArr");
    }

    public virtual void  startEffect()
    {
        flag = 1;
        dtime = 0;
        curIdx = 0;
        alpha = alphaArr[0];
    }

    public virtual void  endEffect()
    {
        flag = 2;
    }

    public override void  Update()
    {
        if (flag == 1)
        {
            dtime += Time.deltaTime;
            calcStep();
        }
    }

    /// <summary>
    /// Moves curIdx to the first key time at or after dtime, then steps back one so the segment is
    /// [curIdx, curIdx+1]. Past the last key the effect ends. If dtime is still at or before the
    /// first key, curIdx stays 0 and alpha keeps its current value.
    /// </summary>
    protected virtual void  calcStep()
    {
        while (flag == 1)
        {
            if (dtime <= timeArr[curIdx])
            {
                break;
            }
            else
            {
                curIdx++;
            }
            if (curIdx >= timeArr.Length)
            {
                endEffect();
            }
        }
        if (flag == 1 && curIdx > 0)
        {
            curIdx--;
            this.doStepEffect(curIdx, (float)(dtime - timeArr[curIdx]));
        }
    }

    protected virtual void  doStepEffect(Int32 eIdx, float stepTime)
    {
        // Two equal adjacent times give zero here and make alpha infinite or NaN. Example: keys 0
        // and 2 with alphas 0 and 1, at stepTime 0.5 alpha is 0.25.
        float time = timeArr[eIdx + 1] - timeArr[eIdx];
        alpha = alphaArr[eIdx] + ((alphaArr[eIdx + 1] - alphaArr[eIdx]) * stepTime / time);
    }

    public override Int32 Draw()
    {
        Color oldColor = GUI.color;
        if (alpha < 0.9999f)
        {
            GUI.color = new Color(1, 1, 1, alpha);
        }
        base.Draw();
        GUI.color = oldColor;
        return 0;
    }
}
