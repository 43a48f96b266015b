/*
 * The start phase sets V to 1600 and A to 100 before the base start, and the finish phase zeroes
 * both before the base finish. The remaining phases pass straight to the base, except
 * acceleration.
 */
using System;
using UnityEngine;

[Serializable()]
public class LastingScreenplay : IScreenplay 
{
    protected override void UpdateStart()
    {
        // A failed validity check returns before data is touched, so the base start is skipped.
        if (!IsValid())
            return;

        data.V = 1600.0f;
        data.A = 100.0f;
        base.UpdateStart();
    }

    protected override void UpdateFinish()
    {
        data.V = 0.0f;
        data.A = 0.0f;

        base.UpdateFinish();
    }

    /// <summary>
    /// An empty body means this phase never reaches the base acceleration step.
    /// </summary>
    protected override void UpdateAcc()
    {

    }

    protected override void UpdateDes()
    {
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
    }

    protected override bool IsValid()
    {
        if (!base.IsValid())
        {
            return false;
        }

        return true;
    }
}
