/*
 * Base type for one guide step. Subclasses start their work in Begin, and Done marks the step
 * finished and passes the step to doneDelegate, so whoever set the delegate hears about
 * completion.
 */
using UnityEngine;
using System;

public abstract class FteStepAction
{
    protected NewFteDisplayData displayData;
    protected bool isDone;
    public Action<FteStepAction> doneDelegate;    
    public FteStepAction(NewFteDisplayData data)
    {
        displayData = data;
        isDone = false;
        doneDelegate = null;
    }
    public virtual void Begin(int fteID){}    
    public virtual void PreDone() { }
    protected virtual void OnBeginDone() { }
    protected virtual void Done()
    {
        isDone = true;
        if (null != doneDelegate)
        {
            doneDelegate(this);
        }
    }
    /// <summary>
    /// Runs the normal completion path, so doneDelegate is still called.
    /// </summary>
    public virtual void ForceComplete() { Done(); }
    public bool IsDone { get { return isDone; } }
    public virtual void Active(bool isActive) { }
}
