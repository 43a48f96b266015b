/*
 * Each frame, pulses the object's scale and its material's _Color alpha between bounds by flipping
 * a direction sign whenever a bound is reached. Separate flags can instead grow the scale or lower
 * the alpha steadily. Start resets the rates and clears both of those flags.
 */
using UnityEngine;

public class TweenHilightRune : MonoBehaviour {

	public bool scaleControl = false;
	public bool alphaControl = false;
	
	public bool disapearSControl = false;
	public bool disapearAControl = false;
	
	public bool syncAS = false;
	
	public Vector3 basicScale;
	public float rateSFloat;
	public float scaleSpeed;
	
	public float basicAlpha;
	public float rateAFloat;
	public float alphaSpeed;
	public float initARate;
	
	float initSRate = 1.0f;
	
	float curSRate;
	float curARate;
	
	int sDir;
	int aDir;
	
	public float disapearSSpeed;
	public float disapearASpeed;
	
	// Use this for initialization
	void Start () {
	   initSRate = 1.0f; 	
		curSRate = initSRate;
		curARate = initARate;
		
		sDir = 1;
		aDir = 1;
		
		disapearSControl = false;
		disapearAControl = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(scaleControl)
		{
			// The direction flips only once the rate reaches a bound. With rateSFloat 0.2, the
			// scale factor swings between about 0.8 and 1.2 of basicScale.
			if(curSRate>=initSRate+rateSFloat)
			{
				sDir = -1;
			}else if(curSRate<=initSRate-rateSFloat)
			{
				sDir = 1;	
			}
			
			curSRate+=sDir*scaleSpeed*Time.deltaTime;	
			
			this.transform.localScale = basicScale*curSRate;
			
		}
		
		
		
		MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();		
		// This is the shared material, so the alpha change shows on every renderer that uses it.
		Material mm = mr.sharedMaterial;
		
		Color color = mm.GetColor("_Color");
		
		if(alphaControl)
		{
			if(curARate>=initARate+rateAFloat)
			{
				aDir = -1;
			}else if(curARate<=initARate-rateAFloat)
			{
				aDir = 1;	
			}
			
			// With syncAS set, alpha follows the scale direction sDir and aDir is ignored.
			if(syncAS)
			{
				curARate+=sDir*alphaSpeed*Time.deltaTime;
			}else
			{
				curARate+=aDir*alphaSpeed*Time.deltaTime;
			}
		
			mm.SetColor("_Color",new Color(color.r,color.g,color.b,curARate));
			
		}
		
		
		// Keeps adding to the scale rate for as long as the flag stays set.
		if(disapearSControl)
		{
			curSRate+=disapearSSpeed*Time.deltaTime;	
			
			this.transform.localScale = basicScale*curSRate;
		}
		
		// Lowers alpha each frame, keeping the RGB values read at the top of Update.
		if(disapearAControl)
		{
			curARate-=disapearASpeed*Time.deltaTime;
			
			mm.SetColor("_Color",new Color(color.r,color.g,color.b,curARate));
		}
		
		
		
		
	}
}
