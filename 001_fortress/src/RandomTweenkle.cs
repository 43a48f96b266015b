/*
 * Repeatedly flashes the flashTex object. It stays hidden for an idle period, then shows it while
 * fading its alpha and growing its scale, and hides and resets it once alpha falls below 0.01.
 * Turning enableAnim off hides it at once.
 */
using UnityEngine;

public class RandomTweenkle : MonoBehaviour {
	public bool enableAnim =true;
	public float MinIdleTime ;
	public float MaxIdleTime ;
	public GameObject flashTex ;
	float idleTimeLengh;
	float pastIdleTime;
	
	public float IdleTimeLengh{
		set{idleTimeLengh = value;}
		get{return idleTimeLengh;}
	}
	bool anmating = false;
	float playTime = 0;
	float curARate = 0 ;
	float curSRate =0;
	public Vector3 baseScale ;
	public float baseSRate;
	public float alphaSpeed;
	public float scaleSpeed;
	public float rotateSpeed;
    // Use this for initialization
    void Start()
    {
        playTime = 0;
        pastIdleTime = 0;
        anmating = false;
        curSRate = baseSRate;
        flashTex.SetActive(false);
        curARate = 1f;
    }
	
	// Update is called once per frame
	void Update () {
		if((flashTex == null ))
			return;
		if(!enableAnim){
			if(flashTex.activeSelf)
				flashTex.SetActive(false);
			return;
		}
		if(anmating)
		{
			if(flashTex.activeSelf == false)
				flashTex.SetActive(true);
			// Each fade step is proportional to the current alpha but never uses a factor below
			// 0.2, so the fade eases out yet still ends in finite time.
			curARate -= alphaSpeed*Time.deltaTime *Mathf.Max(0.2f,curARate);
			curSRate += scaleSpeed*Time.deltaTime ;
			flashTex.transform.localScale = baseScale*curSRate;
			MeshRenderer mr = flashTex.GetComponent<MeshRenderer>();
			 // Reading renderer.material gives this renderer its own material instance, so the
			 // alpha change does not reach other objects that share the material.
			 mr.material.SetColor("_Color",new Color(1f,1f,1f,curARate));
			if(curARate <0.01f){
				curSRate = baseSRate;
				playTime =0;
				pastIdleTime =0;
				anmating = false;
				flashTex.SetActive(false);
				curARate = 1f;
			}
		}else{
			pastIdleTime+= Time.deltaTime;
			if(pastIdleTime >=idleTimeLengh){
				// The next gap is read when a flash starts, so it applies after this flash.
				// idleTimeLengh starts at 0, so the first flash begins on the first frame unless
				// it is set through IdleTimeLengh.
				idleTimeLengh = renderTextureTest.PathFLashInterval;
				anmating = true;
			}
		}
	}
}
