/*
 * Loops the alpha of a named color on the renderer's shared material from from to to and back.
 * Each leg lasts duration seconds, and the coroutine restarts on this component after each round
 * trip.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (MeshRenderer))]
public class TweenMeshRendererAlpha : MonoBehaviour
{
	MeshRenderer target;
	Material targetMaterial;
	public float from = 1.0f ;
	public float to;
	public float duration  = 1.0f;
	public string colorName;

	private float alphaInit;

	public void Play(){
		StartCoroutine( Co_AlphaAnimation());
	}

	public void Start(){
		target = this.GetComponent <MeshRenderer>();
		// The shared material is the one changed, so every renderer that uses it shows the same
		// alpha.
		targetMaterial = target.sharedMaterial;

		alphaInit = targetMaterial.GetAlpha( colorName );
		targetMaterial.SetAlpha( colorName , from );

		Play();
	}
	
	IEnumerator Co_AlphaAnimation () {
		float time = 0.0f ;
		while( time < duration ){
			var alpha = Mathf.Lerp(from , to, time/duration );
			targetMaterial.SetAlpha(colorName , alpha);
			time += Time.deltaTime;
			if( targetMaterial == null ){
				yield break;
			}
			yield return 0;
		}
		time = 0.0f ;
		while( time < duration ){
			var alpha = Mathf.Lerp(to , from, time /duration );
			targetMaterial.SetAlpha(colorName , alpha);
			time += Time.deltaTime;
			if( targetMaterial == null ){
				yield break;
			}
			yield return 0;
		}
		yield return 0;
		StartCoroutine ( Co_AlphaAnimation ());
	}
}
