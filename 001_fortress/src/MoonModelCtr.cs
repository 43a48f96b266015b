/*
 * Plays a layered glow animation around a moon image drawn on the GUI. Update advances alpha and
 * scale for the current ShowState. Draw renders the rings, then either a full-moon texture or the
 * camera's render texture; it must be called from OnGUI because it reads Event.current and paints
 * only on Repaint. The move from bomb to loopEdge happens only inside Draw, so the sequence stalls
 * if Draw is not called. Init resets the counters and the state and sizes the draw rectangle, and
 * it runs again once the loop count is reached.
 */
using UnityEngine;

public class MoonModelCtr : MonoBehaviour {
	public Rect posRate;
	public Material testMat;
	public RenderTexture renderTexture;
	public float baseRate ;
	public enum ShowState
	{
		idle=0,
		bomb=1,
		loopEdge=2,
		allDone=3,
	}
	ShowState mState = ShowState.idle;
	public Material hilightMat;
	public Texture circleTex1;
	public Texture circleTex2;
	
	Material flashTextMat;
	public Texture flashTextBg;
	public float rectRate;
	public float textAlphaSpeedBomb;
    public float textAlphaSpeedLoop;
	int txtAlphaDir = -1;
	public float minTxtAlpha;
	public float maxTxtAlpha;
	float curTextAlpha;
	float refTxtAlpha;
	/// <summary>
	/// In loopEdge, true means the bomb fade runs again before the rings loop; it is set when the
	/// last loop finishes.
	/// </summary>
	bool showBomb;


	Material layer1Mat;
	Material layer2Mat;
	
	public float bombAlphaSpeed;
    public float bombScaleSpeed;
	public float maxbomblayer1scale;
	public float minbomblayer1scale;
	float refSpeed = 0f;
	float refLoop1Speed = 0f;
	float refLoop2Speed = 0f;
	float layer1alpha;
	float layer1scale;
	float layer2alpha;
	float layer2scale;
	
	public float loopAlphaSpeed;
    public float loopScaleSpeed;
	public float maxLoopScale;
	public float minLoopScale;
	
	public float IntervalAlpha; 
	public int loopTimes;
	/// <summary>
	/// Counts ring restarts and is compared against loopTimes, where -1 means repeat forever.
	/// </summary>
	int curLoopTime = 0;
	public float loopInterval;
	float curLoopInterval = 0;
	//full moon tex;
	public Texture fullMoonTex;
	Material fullMoonMat;
	public float fullMoonAlphaSpeed;
	float curFullMoonAlpha = 0;
	float refFullAlpha=0;
	bool showFullMoonTex = false;
	public float scaleFull;
	
	void Start () {
		renderTexture = camera.targetTexture;
		Init();
	}
	
	void Init(){
		
		if(hilightMat!=null)
		{
			// Each layer gets its own copy of hilightMat, so every layer can set its own _Color
			// alpha without touching the others; a copy is made only once, so calling Init again
			// reuses it.
			if(layer1Mat==null)
			{
			 	layer1Mat = new Material(hilightMat);
			}
			if(layer2Mat==null)
			{
				layer2Mat =new Material(hilightMat);
			}
			if(flashTextMat == null)
			{
				flashTextMat = new Material(hilightMat);
			}
			if(fullMoonMat == null)
			{
				fullMoonMat = new Material(hilightMat);
			}
		}
		
		layer1alpha =1f;
		curLoopTime =0;
		curLoopInterval=0;
		curFullMoonAlpha=0;
		
		
		mState =ShowState.idle;
		// Dividing by the screen size cancels the Screen.width factor in Draw. With baseRate 0.5
		// on a 1280x1920 screen, the width rate is 0.25, and Draw's width is 1280*0.25 = 320,
		// which is baseRate*640. The height rate is 0.5*960/1920 = 0.25, and Draw's height is also
		// 1280*0.25 = 320.
		posRate.width = (baseRate *(640f/Screen.width));
		posRate.height = (baseRate *(960f/Screen.height));

	}
	bool m_bDisable =false;
	void Update(){
		UpdateMoonModelEffect();
	}
	
	public ShowState MoonModelState{
		get{return mState;}
		set{mState=value;}
	}
	
	
	void UpdateMoonModelEffect(){
		switch(mState){
			case ShowState.idle:
				break;
			case ShowState.bomb:
			layer1alpha -= bombAlphaSpeed*Time.deltaTime;
		        // refSpeed carries the SmoothDamp velocity between frames, and bombScaleSpeed is
		        // the smoothing time, so a larger value makes the ring grow more slowly.
		        layer1scale = Mathf.SmoothDamp(layer1scale,maxbomblayer1scale,ref refSpeed,bombScaleSpeed);		    
			showFullMoonTex = true;
			// The full-moon alpha jumps to at least 0.6, then eases toward 1.
			if(curFullMoonAlpha <0.6f)
					curFullMoonAlpha =0.6f;

			curFullMoonAlpha  = Mathf.SmoothDamp(curFullMoonAlpha,1f,ref refFullAlpha,fullMoonAlphaSpeed);

				showBomb =false;
				break;
			case ShowState.loopEdge:
				if(showBomb){
					layer1alpha -= bombAlphaSpeed*Time.deltaTime;
            		layer1scale = Mathf.SmoothDamp(layer1scale,maxbomblayer1scale,ref refSpeed,bombScaleSpeed);
						
					if(layer1alpha>=1)
						showBomb = false;
				}
				else{
				
					if(curFullMoonAlpha <0.5f)
						curFullMoonAlpha = 1f;
					// Both rings have faded out, and layer2 ends last because it starts later.
					// After waiting loopInterval, both rings restart at full alpha and
					// minLoopScale.
					if(layer2alpha <=0f){
						curLoopInterval+=Time.deltaTime;
						if(curLoopInterval >= loopInterval){
							layer1alpha=1f;
							layer2alpha=1f;
							layer1scale = minLoopScale;
							layer2scale = minLoopScale;
							curLoopTime ++;
							// Forcing the count to -10 on each restart keeps curLoopTime >= -1
							// from ever holding, so the rings repeat indefinitely.
							if(loopTimes == -1)
							{
								curLoopTime = -10;
							}
							if(curLoopTime >=loopTimes){
								// Init sets mState back to idle, so after the last loop only the
								// full-moon texture is drawn, at alpha 1.
								Init();
								showBomb = true;
								showFullMoonTex =true;
								curFullMoonAlpha =1f;
							}
						}
					}else{
						layer1alpha -= loopAlphaSpeed*Time.deltaTime;
            			layer1scale = Mathf.SmoothDamp(layer1scale,maxLoopScale,ref refLoop1Speed,loopScaleSpeed);
						
						// The second ring trails the first: with IntervalAlpha 0.3, it starts
						// fading once layer1alpha drops below 0.7.
						if(1-layer1alpha > IntervalAlpha){
							layer2alpha -= loopAlphaSpeed*Time.deltaTime;
            				layer2scale = Mathf.SmoothDamp(layer2scale,maxLoopScale,ref refLoop2Speed,loopScaleSpeed);
						}
						
					}
				}
				break;
			case ShowState.allDone:
				
				break;
			default:break;
			}
	}
	
	public void Draw(){
		if(m_bDisable)
			return;
		// Other GUI events, such as layout and input, draw nothing.
		if(Event.current.type == EventType.Repaint && renderTexture!=null)
		{
			Rect r = new Rect(640f*posRate.x,960f*posRate.y,Screen.width*posRate.width,Screen.width*posRate.height);
			Vector2 centerPos = new Vector2(r.x+r.width/2,r.y+r.height/2);
			float flashBgRateHeight = r.height*rectRate;
			float flashBgRateWidth = r.width*rectRate * 1.45f;
			Rect flashBgRec = new Rect(centerPos.x-flashBgRateWidth/2,centerPos.y-flashBgRateHeight/2,flashBgRateWidth,flashBgRateHeight);

			switch(mState){
				case ShowState.idle:
					
					break;
				case ShowState.bomb:
					// The rectangle grows about r's center. With scale 1.5, rate is 0.5, so x
					// moves left by 0.25*r.width and the width becomes 1.5*r.width.
					float rate = layer1scale-1;
	            	Rect bombBgRect = new Rect(r.x-rate/2*r.width,r.y-rate/2*r.height,layer1scale*r.width,layer1scale*r.height);
					if(layer1Mat!=null)
					{
						Vector4 color = Vector4.one;
						color.w = layer1alpha ;
						layer1Mat.SetColor("_Color",color);
					}
					
					// The switch to loopEdge happens here, once the bomb ring has fully faded;
					// both rings restart at full alpha and minLoopScale.
					if(layer1alpha<=0f){
						layer1alpha =1f;
						layer2alpha=1f;
						layer1scale = minLoopScale;
						layer2scale = minLoopScale;
						mState = ShowState.loopEdge;
						
					}
					if(circleTex1!=null && layer1Mat!=null)
					{
						Graphics.DrawTexture(bombBgRect,circleTex2,layer1Mat);
					}
					break;
				case ShowState.loopEdge:
					float layer1rate = layer1scale-1;
					float layer2rate = layer2scale-1;
					
					Rect bg1Rect = new Rect(r.x-layer1rate/2*r.width,r.y-layer1rate/2*r.height,layer1scale*r.width,layer1scale*r.height);
					Rect bg2Rect = new Rect(r.x-layer2rate/2*r.width,r.y-layer2rate/2*r.height,layer2scale*r.width,layer2scale*r.height);
					if(circleTex1 !=null && layer1Mat !=null)
					{
						Vector4 color = Vector4.one;
						color.w = layer1alpha ;
						layer1Mat.SetColor("_Color",color);
					    Graphics.DrawTexture(bg1Rect,circleTex1,layer1Mat);
					}
					
					if(circleTex1 !=null && layer2Mat !=null)
					{			
						Vector4 color = Vector4.one;
						color.w = layer2alpha ;
						layer2Mat.SetColor("_Color",color);
					    Graphics.DrawTexture(bg2Rect,circleTex1,layer2Mat);
					}
					break;
				case ShowState.allDone:
					break;
				default:break;
			}
			
			if(showFullMoonTex)
			{
				
				if(fullMoonMat !=null)
				{			
					Vector4 color = Vector4.one;
					color.w = curFullMoonAlpha ;
					fullMoonMat.SetColor("_Color",color);
				}
				
				float fullrate = scaleFull-1;
				Rect full1Rect = new Rect(r.x-fullrate/2*r.width,r.y-fullrate/2*r.height,scaleFull*r.width,scaleFull*r.height);
				
				Graphics.DrawTexture(full1Rect,fullMoonTex,fullMoonMat);
				
			}else{
				// When the full-moon texture is hidden, the camera's render texture is shown only
				// while curFullMoonAlpha is below 0.8.
				if(curFullMoonAlpha<0.8f)
				    Graphics.DrawTexture(r,renderTexture,testMat);
			}
		}
		
	}
	/// <summary>
	/// Switches back to the camera image: it hides the full-moon texture and zeroes its alpha,
	/// which also passes the below-0.8 check in Draw.
	/// </summary>
	public void ShowFBX(){
		showFullMoonTex=false;
		curFullMoonAlpha =0;
	}
	public bool ShowFullMoonTex{
		set{showFullMoonTex=value;}
		get{return showFullMoonTex;}
	}                 
     
	/// <summary>
	/// Maps a screen pixel to the 640x960 reference space and flips y to run top-down. On a
	/// 1280x1920 screen, (640,480) becomes (320,720).
	/// </summary>
	Vector2 TransCoordFromScrren(Vector2 v2)
    {
        v2.x = v2.x / Screen.width * 640;
        v2.y = v2.y / Screen.height * 960;
        v2.y = 960 - v2.y;
        return v2;
    }
}
