/*
 * Builds on SmoothScreenplay: the start phase records S. In the acceleration step, S is set to 1
 * and deceleration then finish run when S has moved away from zero since the last step, or when
 * Global.FLOAT(S) is below 1 in magnitude.
 */
using System;
using UnityEngine;
using fortress;

[Serializable()]
public class TweenScaleScreenplay : SmoothScreenplay 
{
    protected override void UpdateStart()
    {
        if (!IsValid())
            return;

        base.UpdateStart();

        lastValueS = (float)data.S;
    }

    protected override void UpdateFinish()
    {
        data.V = 0.0f;
        data.A = 0.0f;
    
        base.UpdateFinish();
    }

    protected override void UpdateAcc()
    {
        if ((lastValueS <= 0 && lastValueS > data.S) ||
            (lastValueS >= 0 && lastValueS < data.S) ||
            Mathf.Abs(Global.FLOAT(data.S)) < 1.0f)
        {
            data.S = 1.0f;
            UpdateDes();
            UpdateFinish();
        }

        lastValueS = (float)data.S;
    }

    double mRate;
    float lastValueS;
}
