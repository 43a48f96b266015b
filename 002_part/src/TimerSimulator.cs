using System;

/// <summary>
/// A one-shot timer for the tutorial steps, handed to NewFteDisplayMgr.AddTimer: the manager moves
/// it on by each frame's time, and once the given seconds have passed the callback runs, once.
/// </summary>
[Serializable]
public class TimerSimulator
{
	public float leftTime;
	public Action onTimerDone;

	public TimerSimulator(float time, Action callback)
	{
		leftTime = time;
		onTimerDone = callback;
	}

	/// <summary>
	/// Takes deltaTime seconds off; when none are left, runs the callback and returns true, so the
	/// holder drops the timer.
	/// </summary>
	public virtual bool Update(float deltaTime)
	{
		leftTime -= deltaTime;
		if(leftTime > 0)
			return false;
		onTimerDone();
		return true;
	}
}
