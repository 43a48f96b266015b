/*
 * Spins the object about its local Z axis forever, adding speed times frame time each frame, so
 * speed is in degrees per second.
 */
using UnityEngine;
using System.Collections;
public class AniRotation : MonoBehaviour {
	
	[SerializeField]
	private float speed = 1.0f;
	
	// Use this for initialization
	IEnumerator Start () {
		
		Transform cachedTransform = transform;
		
		float rotation = 0;
		
		while(true)
		{
			rotation += Time.deltaTime * speed;
			
			cachedTransform.localEulerAngles = new Vector3(0,0,rotation);
			
			yield return 0;
		}
		
	}
}
