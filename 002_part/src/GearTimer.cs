/*
 * Frame-driven repeating timer: Begin stores an interval and argument, Update accumulates Unity's
 * frame delta and calls OnTime with a tick index and that argument, Stop disarms it.
 */
using System;
using Boo.Lang;

[System.SerializableAttribute()]
public class GearTimer : System.Object {
    private double mTime;
    
    private double mInterval;
    
    private int mTimes;
    
    public Boo.Lang.ICallable OnTime;
    
    public object @params;
    
    public GearTimer() {
    }

    public virtual void Begin(double interval, object ps) 
    {
        Init();
        mInterval = interval;
        @params = ps;
    }
    
    public virtual void Stop() {
        Init();
    }
    
    public virtual void Init() 
    {
        mInterval = ((float) (0));
        mTime = ((float) (0));
        mTimes = 0;
    }
    
    public virtual void Update() {
        if (!(mInterval > 0)) {
            return;
        }
        // Fires on the first Update, then when accumulated time reaches the interval, once per
        // call; interval 1 with 0.6 s frames fires on Updates 1, 3 and 5.
        if ((mTime >= mInterval) || (mTime == 0)) {
            if (mTime != 0) {
                // Keeping the overshoot avoids drift.
                mTime -= mInterval;
            }
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(OnTime, null)) {
                Boo.Lang.ICallable callback = OnTime;
                object[] args = new object[2];
                args[0] = mTimes++;
                args[1] = @params;
                callback.Call(args);
            }
        }
        mTime += UnityEngine.Time.deltaTime;
    }
}
