/*
 * A single shared FIFO queue of callbacks. AddQueue appends one, and each ExecMethodForQueue call
 * runs only the oldest, so the queue needs one call per callback to empty it.
 */
using fortress;
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[System.Serializable]
public class CallBackUiThread
{
    private Queue<CallBackBase> callBack;
    private CallBackUiThread()
    {
        callBack = new Queue<CallBackBase>();
    }

    [System.NonSerialized]
    private static CallBackUiThread instance = new CallBackUiThread();

    public static CallBackUiThread GetInstance()
    {
        return instance;
    }

    public virtual void AddQueue(CallBackBase callBackInfo)
    {
        callBack.Enqueue(callBackInfo);
    }

    /// <summary>
    /// Does nothing on an empty queue. The callback is dequeued before it runs, so one that throws
    /// is not run again.
    /// </summary>
    public virtual void ExecMethodForQueue()
    {
        if (!(RuntimeServices.EqualityOperator(callBack, null)) && callBack.Count > 0)
        {
            CallBackBase callBackInfo = callBack.Dequeue();
            callBackInfo.CallBackMethodForQueue();
        }
    }
}
