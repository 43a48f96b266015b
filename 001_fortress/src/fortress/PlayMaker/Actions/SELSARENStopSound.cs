/*
 * PlayMaker action that stops either music or effects through SoundMgr. It stops them at once, or
 * after a positive delay through a CoHelper coroutine, and finishes immediately either way.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;

namespace fortress.PlayMaker.Actions
{
	[ActionCategory("SELSAREN")]
	[Tooltip("Stop music.")]
	public class SELSARENStopSound : FsmStateAction
	{
		public FsmBool isMusic = false;
		
		public FsmFloat delay;
		
		public override void OnEnter()
		{
			if (delay.Value > 0)
			{
				CoHelper.Instance.StartCo(CoStopMusic(isMusic.Value, delay.Value));
			}
			else
			{
				Stop(isMusic.Value);
			}
			Finish();
		}
		
		private IEnumerator CoStopMusic(bool isMusic, float delay)
		{
			yield return new WaitForSeconds(delay);
			Stop(isMusic);
		}
		
		/// <summary>
		/// Silently does nothing when SoundMgr.instance() returns null.
		/// </summary>
		private static void Stop(bool isMusic)
		{
			SoundMgr soundMgr = SoundMgr.instance();
			if (soundMgr != null)
			{
				if (isMusic)
					soundMgr.StopMusic();
				else
					soundMgr.StopEffect();
			}
		}
	}
}
