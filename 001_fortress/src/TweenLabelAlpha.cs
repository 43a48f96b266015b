/*
 * Pulses a Label's alpha from from to to and back, taking duration seconds each way. It loops by
 * starting a fresh coroutine on CoHelper after each round trip. Init must run before Play or Stop,
 * because it caches the label and its starting alpha. Stop sets a flag that the coroutine checks
 * each frame, and restores that starting alpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress ;

[RequireComponent (typeof (Label))]
public class TweenLabelAlpha : MonoBehaviour
{
	Label target;
	public float from = 1.0f ;
	public float to;
	public float duration  = 1.0f;
	public bool autoPlay = false;
	private float alphaInit;
	
	private bool breakCo = false;

	public void Play(){
		breakCo = false;
		CoHelper.Instance.StartCo(Co_AlphaAnimation());
	}

	public void Stop(){
		breakCo = true;
		target.alpha = alphaInit;
	}

	public void Init(){
		target = this.GetComponent <Label>();
		alphaInit = target.alpha;
		target.alphaEnable = true;
		target.alpha = from; 

		if( autoPlay ){
			Play();
		}
	}
	
	IEnumerator Co_AlphaAnimation () {
		float time = 0.0f ;
		while( time < duration ){
			var alpha = Mathf.Lerp(from , to, time/duration );
			target.alpha = alpha;
			time += Time.deltaTime;
			if( breakCo == true ){
				target.alpha = alphaInit;
				yield break;
			}
			yield return 0;
		}
		time = 0.0f ;
		while( time < duration ){
			var alpha = Mathf.Lerp(to , from, time /duration );
			target.alpha = alpha;
			time += Time.deltaTime;
			if( breakCo == true ){
				target.alpha = alphaInit;
				yield break;
			}
			yield return 0;
		}

		CoHelper.Instance.StartCo ( Co_AlphaAnimation ());
	}
}
