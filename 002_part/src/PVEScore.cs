/*
 * Animates a score counting up from a current value toward a target, and shows it either as text
 * on one label or as one digit texture per label slot. Init loads ten digit textures and creates
 * MAXBIT labels, so it must run before setScore, setValue, Draw or Update touch Numbers. setScore
 * sets a per-frame step, the target and the digit count. Begin starts counting, and each Update
 * advances the current value and repaints the digits until isFinished reports the target reached.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

using fortress;


[System.Serializable()]
public class PVEScore : UIObject{
	public UnityScript.Lang.Array Numbers;
	public GameObject numberPrefab;	//数字图片
	UnityScript.Lang.Array textures;
	public Label test2;

	public float duration;	//数字变化时间
	public float baseTime;	// 基础变化时间
	float numPerFrame;	//每帧刷新的数字
	bool isBegin;
	int totalBit;	// 当前有几位
	long _CurScore;	// 数字大小
	long destScore;	//目标数字大小
	float offset = 30;	//间隔 
	float numWidth = 36;		//数字图片大小
	float numHeight = 47;
	[System.Serializable()]
	public enum Mode{
		txtNum,
		imageNumSmall,
		imageNumBig
	}

	Mode numMode;
	bool showZero;

	public int MAXBIT = 18;	// 数字最大位

	public bool forcedCenter;	//是否强制全屏居中
	/// <summary>
	/// The width reserves MAXBIT full digit widths, and showZero is reset so a zero score draws
	/// nothing until SetshowZero(true) is called.
	/// </summary>
	public virtual void InitBigNumber(float os,float nw,float nh,Mode mode){
		offset = os;
		numWidth = nw;
		numHeight = nh;
		this.rect.width = MAXBIT*numWidth;
		this.rect.height = numHeight;
		numMode = mode;
		showZero =false;
	}

/// <summary>
/// Digits are square and start offset apart, so the width is the last digit's start plus one digit
/// width; offset 30, width 36 and MAXBIT 18 give 30*17+36 = 546.
/// </summary>
public virtual void InitOffset(float os,float nw,Mode mode){
		offset = os;
		numWidth = nw;
		numHeight = nw;
		this.rect.width = offset*(MAXBIT-1)+numWidth;
		this.rect.height = numWidth;
		numMode = mode;
	}
	public virtual void SetshowZero(bool param)
	{
		showZero = param;
	}
	
	public override void Clear ()
	{
		for (int i=0;i<Numbers.length;i++) {
			TryDestroy(Numbers[i] as Label);
		}
		textures.Clear();
		Numbers.Clear ();
	}
	public virtual void Init(Mode type)
	{
		// MAXBIT is reset to 18 so the number of labels created below matches what later loops
		// index.
		MAXBIT = 18;
		totalBit = 0;
		_CurScore = 0;
		duration = baseTime;
		isBegin = false ;
		textures = new UnityScript.Lang.Array();
		Numbers = new UnityScript.Lang.Array ();	
		numMode = type;
		// Text mode creates no labels or textures, and Draw and Update then use test2 instead.
		if(type == Mode.txtNum) return;
		if(numMode == Mode.imageNumBig){
			for (int i =0;i<10;i++) {
				Texture texture = Resources.Load("Textures/UI/Characters/p"+i) as Texture;
				textures.Add(texture);
			}
		}else{
			for (int i =0;i<10;i++) {
				Texture texture = Resources.Load("Textures/UI/icon/"+i) as Texture;
				textures.Add(texture);
			}
		}
		// Labels are placed left to right at i*offset, so index 0 holds the most significant
		// digit.
		for (int i = 0; i<MAXBIT; i++) {
			GameObject newNumbers = (GameObject)UnityEngine.Object.Instantiate (numberPrefab);
			Label aNumber = newNumbers.GetComponent<Label> ();
			aNumber.rect	= 	new Rect(i*offset,0,numWidth,numHeight);
			Numbers.Add (aNumber);
		}
	}

	void updateILrects(long destScore,bool ifUpLabel){
		totalBit = 0;
		// Counts decimal digits: 1234 gives 4, while 0 gives 0.
		for(long a = destScore;a>0;a/=10){
			totalBit ++;
		}
		if(!ifUpLabel) return;
		// Blanking every slot first stops a previously longer number from leaving stray digits.
		if(numMode == Mode.imageNumSmall || numMode == Mode.imageNumBig){
			for (int i = 0; i<MAXBIT; i++) {
				(Numbers[i] as Label).mystyle.normal.background = null;
			}
		}

		if (forcedCenter){
			this.ModifyRectInScreenCenter(destScore);
		}
	}

	/// <summary>
	/// Centers on a 640-unit-wide screen: 3 digits with offset 30 and width 36 span 96, so x = 272.
	/// </summary>
	void ModifyRectInScreenCenter(long destScore){
		string str_l = destScore.ToString();
		int const_NumCount = str_l.Length;
		float const_Totalwdth = offset*(const_NumCount-1) + numWidth;
		this.rect.x =  (640-const_Totalwdth)/2;
	}
	
	public override int Draw(){
		GUI.BeginGroup(rect);	
		if(numMode == Mode.imageNumSmall || numMode == Mode.imageNumBig){
			for (int i = 0; i<MAXBIT; i++) {
				(Numbers[i] as Label).Draw();
			}
		}else test2.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	//数字是否更新完毕
	public virtual bool isFinished(){
		return _CurScore >= destScore ? true:false;	
	}
	public virtual void setScore (ulong score)
    {
        // The remaining difference is spread over duration seconds at the target frame rate,
        // passed through fortress.Global.INT64, and 1 is added.
        numPerFrame = (fortress.Global.INT64(((long)score -_CurScore) / duration / Application.targetFrameRate))+1;
		destScore = (long)score;
		updateILrects(destScore,true);
	}

	public override void Update(){
		if(isBegin){
			_CurScore = (long)(_CurScore + numPerFrame);
			// Clamping stops a large step from overshooting the target.
			if(_CurScore >= destScore){
				_CurScore = destScore;
				isBegin = false;
			}
		}
		if(numMode == Mode.imageNumSmall || numMode == Mode.imageNumBig)setCurImage();
		else 	test2.txt = ""+_CurScore;
	}
	public virtual void setValue (ulong param)
	{
		// Jumps straight to the value with no animation, and stops any count in progress.
		numPerFrame = 0;
		_CurScore = (long)param;
		if(numMode == Mode.imageNumSmall || numMode == Mode.imageNumBig){
			for (int i = 0; i<MAXBIT; i++) {
				(Numbers[i] as Label).mystyle.normal.background = null;
			}
		}
		updateILrects(_CurScore,true);
		isBegin = false;
		if(numMode == Mode.imageNumSmall || numMode == Mode.imageNumBig)setCurImage();
		else 	test2.txt = ""+_CurScore;
	}

	public virtual void ResetSocre()
	{
		_CurScore = 0;
		for (int i = 0; i<MAXBIT; i++) {
			(Numbers[i] as Label).mystyle.normal.background = null;
		}
	}


	public virtual void Begin(){
        duration = baseTime;
		isBegin = true;
	}

	void setCurImage(){
		if((int)_CurScore == 0 && !showZero) return;
		int bit = 1;
		// Fills slots from the least significant digit: with totalBit 3 and 472, the 2 goes to
		// slot 2, the 7 to slot 1 and the 4 to slot 0. The loop condition j>=0 stays true once j
		// reaches zero, so only the bit check ends the loop.
		for(long j =_CurScore;j>=0;j/=10){
			if(bit > totalBit){
				break;
			}
			if(totalBit - bit >= MAXBIT)
				//MAXBIT 级撑爆，max = MAXBIT-1
				break;
			(Numbers[ totalBit - bit] as Label).mystyle.normal.background = textures[(int)(j%10)] as Texture2D;
			bit ++;
		}
	}
}
