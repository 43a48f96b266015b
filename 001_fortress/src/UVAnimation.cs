/*
 * Scrolls material's main texture offset by uSpeed and vSpeed per second, from a CoHelper
 * coroutine, until Stop sets breakCo.
 */
using UnityEngine;
using System.Collections;
using fortress ;

public class UVAnimation : MonoBehaviour
{	
	public  float uSpeed = 0.1f;
	public  float vSpeed = 0.1f;
	
	public Material  material;
	
	private bool breakCo = false ;
	
	public void Play() {
		breakCo = false ;
		CoHelper.Instance.StartCo( Co_ChangeUVOffset() );
	}
	
	public void Stop() {
		breakCo = true ;
	}
	
	IEnumerator Co_ChangeUVOffset() {
		float u = 0.0f ;
		float v = 0.0f ;
		
		while( breakCo == false) {
			material.mainTextureOffset = new Vector2( u , v );
			u += uSpeed * Time.deltaTime ;
			v += vSpeed * Time.deltaTime ;
			
			// Wraps the offset so it stays below one. For example, 0.95 plus 0.1 becomes 0.05.
			u = u % 1.0f ;
			v = v % 1.0f ;
			
			yield return 0;
		}
	}
}
