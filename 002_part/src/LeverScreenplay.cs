/*
 * SetValue derives mA, mT and mV from the "a" value. The start phase zeroes V and sets A to minus
 * twice mA, so V falls. The deceleration phase waits until V drops to minus five times mV, then
 * zeroes V and A and calls the base. Until "a" is set, mA is 0, so A stays 0.
 */
using System;
using UnityEngine;

[Serializable()]
public class LeverScreenplay : IScreenplay 
{
    protected override void UpdateStart()
    {
        if (!IsValid())
            return; 

        data.V = 0.0f;
        data.A = -2 * mA;
        base.UpdateStart();
    }

    protected override void UpdateFinish()
    {
        base.UpdateFinish();
    }

    protected override void UpdateAcc()
    {
        base.UpdateAcc();
    }

    protected override void UpdateDes()
    {
        // Above the threshold the method returns without calling the base. With a = 5, mV ≈ 116,
        // so V must fall to about -579.
        if(data.V <= (-1*mV*5))
        {
            data.V = 0.0f;
            data.A = 0.0f;
        }
        else
            return;
        base.UpdateDes();
    }

    protected override void UpdateIdle()
    {
        base.UpdateIdle();
    }

    protected override void UpdateNone()
    {
        base.UpdateNone();
    }

    public override void SetValue(string name, object o)
    {
        base.SetValue(name, o);
        if(name == "a")
        {
            mA = Convert.ToDouble(o);

            // Runs only when "a" is set. a = 5 gives mA 50, mT ≈ 2.32, mV ≈ 116; a below 4.5 makes mT NaN.
            mA = mA * 100 - 450;
            mT = Math.Sqrt(268 / mA);
            mV = mA * mT;
        }
    }

    protected override bool IsValid()
    {
        if(!base.IsValid())
        {
            return false;
        }

        return true;
    }

    double mA;
    double mT;
    double mV;
}
