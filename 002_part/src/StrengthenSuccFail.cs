/*
 * Shows a strengthen result popup: SetSuccessOrFail makes it visible, picks the success or fail
 * texts and sound, then starts an up-down extend animation of 1.2 followed by a hold of 1, after
 * which the popup hides itself. Draw renders the labels inside rect at the object's own alpha.
 * SetMight fills the might line separately. Init must run first so the labels get their
 * backgrounds and the popup starts hidden.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class StrengthenSuccFail : UIObject
{

	public Label frameBackground;	
	public Label succFailPicLH, succFailPicRH, succFailText;	
	public Label succEffectBG, mightText, bottomText;	
	
	public override void Init()
	{
		InitLabel();		
		InitVariables();
		
		SetVisible(false);
	}
	
	private void InitLabel()
	{
		succEffectBG.useTile = true;
		succEffectBG.tile.spt = TextureMgr.instance().BackgroundSpt();
		succEffectBG.tile.name = "StrengthenSuccessBG";
		
		succFailPicLH.setBackground("StrengthenSuccess", TexturePath.GEAR);
		succFailPicRH.setBackground("StrengthenSuccess", TexturePath.GEAR);
	}
	
	private void InitVariables()
	{
	}
	
	public override int Draw () 
	{
		if (!visible) return 0;
		
		// Saved so the popup's alpha does not leak into later GUI drawing; it is restored after
		// EndGroup.
		float guiAlpha = GUI.color.a;

		float alpha = (float)this.alpha;		
		Color tmpColor = GUI.color;
		tmpColor.a = alpha;
		GUI.color = tmpColor;
		
		// Labels are positioned relative to rect, and mightText is drawn last so it sits on top.
		GUI.BeginGroup(rect);
		
		frameBackground.Draw();
		succEffectBG.Draw();
		succFailPicLH.Draw();
		succFailPicRH.Draw();
		succFailText.Draw();
		bottomText.Draw();
		
		mightText.Draw();
				
		GUI.EndGroup();
		
		float guiAlphaNew = guiAlpha;
		Color tmpColorNew = GUI.color;
		tmpColorNew.a = guiAlphaNew;
		GUI.color = tmpColorNew;		
		
		return 0;
	}
	
	public virtual void SetSuccessOrFail(bool success)
	{
		SetVisible(true);
		
		// The effect background shows only on success, while the fail popup keeps the frame and
		// pictures.
		succEffectBG.SetVisible(success);
		
		succFailText.txt = success ? Data.getArString("Gear.LvUpSuccessPopTitle") : Data.getArString("Gear.LvUpFailPopTitle");
				
		bottomText.txt = success ? Data.getArString("Gear.LvUpSuccessPopDesc") : Data.getArString("Gear.LvUpFailPopDesc");
		
        if (success)
            SoundMgr.instance().PlayRelativeToGear(Constant.GearSoundName.LevelUpGearSuccess);
        else
            SoundMgr.instance().PlayRelativeToGear(Constant.GearSoundName.LevelUpGearFail);		
		
		BeginExtendAnim();
		
	}
	
	public virtual void SetMight(int val)
	{
		mightText.txt = Data.getArString("Common.Might") + "+" + val;
	}
	
	private void ResetRect()
	{
		// The fixed 640 by 390 box at y 300 is set again before each animation starts.
		rect.x = 0;
		rect.y = 300;
		rect.width = 640;
		rect.height = 390;		
	}
	
	private void BeginExtendAnim()
	{
		ResetRect();
		
		BothwayExtendAnim.StartAnim (this, BothwayExtendAnim.ExtendStyle.UpDown, 1.2f, new CallableAction(delegate(){
			TimeStayAnimation.StartAnim (this, 1f, new CallableAction(delegate() {
				SetVisible (false);
			}));
		}));
	}
}
