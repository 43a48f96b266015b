/*
 * PlayMaker action that plays an audio clip through SoundMgr as music or as an effect, optionally
 * looping. A positive delay hands playback to a coroutine on CoHelper. The action finishes at once
 * in both cases and does not wait for the sound.
 */
using System.Collections;
using UnityEngine;
using HutongGames.PlayMaker;

namespace fortress.PlayMaker.Actions
{
	/// <summary>
	/// Plays the AudioClip. 
	/// Optionally loops it.
	/// </summary>
	[ActionCategory("SELSAREN")]
	[Tooltip("Plays the Audio Clip.")]
	public  class SELSARENPlaySound : FsmStateAction
	{
		[ObjectType(typeof(AudioClip))]
		[Tooltip("Audio Clip to be played")]
		public FsmObject audioClip;

        public FsmBool isLoop = false;

        public FsmBool isMusic = false;

        public FsmFloat delay;

        public override void OnEnter()
        {
            // Only a delay above zero is deferred; zero or a negative value plays at once.
            if (delay.Value > 0)
            {
				CoHelper.Instance.StartCo(CoPlaySound(audioClip.Value as AudioClip, isLoop.Value, isMusic.Value, delay.Value));
            }
            else
            {
				Play(audioClip.Value as AudioClip, isLoop.Value, isMusic.Value);
            }
            Finish();
		}

		/// <summary>
		/// Runs on CoHelper rather than on this action, so the wait continues after the action has
		/// finished.
		/// </summary>
		private IEnumerator CoPlaySound(AudioClip audioClip, bool loop, bool isMusic, float delay)
		{
			yield return new WaitForSeconds(delay);
			Play(audioClip, loop, isMusic);
		}

		/// <summary>
		/// Does nothing when no SoundMgr instance is available at the time of playback.
		/// </summary>
		private static void Play(AudioClip clip, bool loop, bool isMusic)
		{
			SoundMgr soundMgr = SoundMgr.instance();
			if(soundMgr != null)
			{
				if(isMusic)
					soundMgr.PlayMusic(clip, loop);
				else
					soundMgr.PlayEffect(clip, loop);
			}
		}
	}
}
