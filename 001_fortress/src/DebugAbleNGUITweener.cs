/*
 * A UITweener with an empty update step, restarted by DebugPlay and stopped by DebugStop.
 */
using UnityEngine;


public class DebugAbleNGUITweener : UITweener
{
	override protected void OnUpdate(float factor, bool isFinished)
	{

	}

	virtual public void DebugPlay()
	{
		this.ResetToBeginning();
		this.Play();
	}

	virtual public void DebugStop()
	{
		this.enabled = false;
	}
}
