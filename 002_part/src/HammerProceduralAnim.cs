/*
 * Swings a label back and forth like a hammer between beginAngle and endAngle, in phaseCount equal
 * steps that speed up each step. StartAnim reuses or adds the component on a UI object and calls
 * PlayAnim, which must run before Update because it creates the Rotate helper. Each Update
 * advances the rotation. On reaching a phase target it either starts the next step faster or,
 * after the last step, reverses direction when looping.
 */
using UnityEngine;
using System;
using Boo.Lang;


[System.Serializable]
public class HammerProceduralAnim : IAnimation
{
	public Single beginAngle;

	public Single endAngle;

	public int phaseCount;

	public Single accelerateRate;

	Label uiObject ;

	Rotate rotate = null;

	Single anglePerPhase;

	int phaseIndex;

	Single phaseTargetAngle;

	Single phaseAccelerate;

	bool isForward;

	public HammerProceduralAnim ()
	{
		this.beginAngle = 20f;
		this.endAngle = 320f;
		this.phaseCount = 3;
		this.accelerateRate = 1.4f;
		this.phaseAccelerate = 1f;
	}

	public static HammerProceduralAnim StartAnim (UIObject obj, bool isLoop, ICallable endDel)
	{
		HammerProceduralAnim anim = (HammerProceduralAnim)obj.gameObject.GetComponent (typeof(HammerProceduralAnim));
		if(null == anim)
			anim = (HammerProceduralAnim)obj.gameObject.AddComponent (typeof(HammerProceduralAnim));
		anim.PlayAnim (isLoop, endDel);

		return anim;
	}

	/// <summary>
	/// Always returns null, and does nothing when the object has no such component.
	/// </summary>
	public static object StopAnim (UIObject obj, bool destroy)
	{
		object result = null;
		HammerProceduralAnim anim = (HammerProceduralAnim)obj.gameObject.GetComponent (typeof(HammerProceduralAnim));

		if(null != anim)
			anim.StopAnim (destroy); 

		return result;
	}

	public override void PlayAnim (bool isLoop, ICallable endDel)
	{ 
		base.PlayAnim(isLoop,endDel);

		uiObject = (Label)gameObject.GetComponent(typeof(Label));

		// With the defaults: 20 - 320 = -300, plus 360 gives 60, divided by 3 gives 20 degrees per
		// phase, so the first target is 20 - 20 = 0.
		this.anglePerPhase = beginAngle - endAngle;
		if (! (this.anglePerPhase >= 0))
		{
			this.anglePerPhase += 360;
		}
		this.anglePerPhase /= this.phaseCount;
		
		this.phaseIndex = 0;
		this.phaseTargetAngle = this.beginAngle - this.anglePerPhase;
		this.phaseAccelerate = 1f;
		this.isForward = true;

		this.rotate = new Rotate ();
		this.rotate.init (uiObject, 1, 1, beginAngle, anglePerPhase);
		this.rotate.createPivotPoint (5);
		this.rotate.playEffect ();
		this.rotate.rotateMultiple = 50;
	}


	public override void StopAnim(bool destroy)
	{
		base.StopAnim (destroy);
	}

	public override void Update()
	{
		if (this.isFinish) {
			Debug.LogWarning("missing call of PlayAMim!");
			return;
		}
		
		if (null == this.uiObject)
			return;
		
		if (null == this.rotate)
			return;
		
		// A phase counts as finished once the current angle is within 1 degree of its target.
		if (!(Mathf.Abs(this.rotate.currentAngle - this.phaseTargetAngle) > 1f)) {
			this.phaseIndex ++; 

			// Without looping, the method returns before updateEffect, so the rotation stops after
			// the last phase.
			if(this.phaseIndex >= phaseCount && isLoop == false){
				return;
			}
			
			if(this.phaseIndex >= phaseCount){
				if(isForward==true){					
					BeginBackwardRotate();					
				}else{
					BeginForwardRotate();					
				}

				this.phaseIndex = 0;				      
				isForward = !isForward;
				
				// The speed goes back to 50 at each direction change.
				this.rotate.rotateMultiple = 50;
			}else{
				// The speed grows by accelerateRate with int truncation: 50, then 70, then 98 with
				// the default 1.4.
				this.rotate.rotateMultiple = (int)(this.rotate.rotateMultiple * this.accelerateRate);
				this.rotate.setBeginAndRotateAngle(this.rotate.currentAngle, this.anglePerPhase);
				if(isForward==true)
					this.phaseTargetAngle -= this.anglePerPhase;
				else 
					this.phaseTargetAngle += this.anglePerPhase;
			}
		}    
		this.rotate.updateEffect ();
	}
	public override void Draw()
	{
		if (null != this.rotate)
			this.rotate.drawItems ();
	}

	private void BeginForwardRotate()
	{
		phaseIndex = 0;
		
		this.phaseTargetAngle = this.beginAngle - this.anglePerPhase;
		this.phaseAccelerate = 1f;
		this.rotate.setRotateDirection(1);
		this.rotate.setBeginAndRotateAngle(this.beginAngle, 
		        this.anglePerPhase);
		this.rotate.playEffect();
	}
	
	private void BeginBackwardRotate()
	{
		phaseIndex = 0;
		
		// The backward swing starts at endAngle and aims upward, for example 320 + 20 = 340 with
		// the defaults.
		this.phaseTargetAngle = this.endAngle + this.anglePerPhase;
		this.phaseAccelerate = 1f;
		this.rotate.setRotateDirection(0);
		this.rotate.setBeginAndRotateAngle(this.endAngle, 
		        this.anglePerPhase);
		this.rotate.playEffect();
	}

}
