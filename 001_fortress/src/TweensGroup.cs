/*
 * Drives a serialized set of NGUI tweeners as one. Play restarts every tweener from its beginning,
 * Stop disables each one where it is, and the debug hooks call these two.
 */
using UnityEngine;

public class TweensGroup : DebugAbleNGUITweener 
{
	[SerializeField]
	UITweener[]	tweeners;

	public void Play()
	{
		if(tweeners != null)
		{
			for(int i = 0; i < tweeners.Length; i ++)
			{
				tweeners[i].ResetToBeginning();
				tweeners[i].Play();
			}
		}
	}

	public void Stop()
	{
		if(tweeners != null)
		{
			for(int i = 0; i < tweeners.Length; i ++)
			{
				tweeners[i].enabled = false;
			}
		}
	}

	public override void DebugPlay ()
	{
		this.Play();
	}

	public override void DebugStop ()
	{
		this.Stop();
	}
}
