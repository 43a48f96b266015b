/*
 * Shows one arm skill as an icon plus a value text. Data accepts an ArmSkill. A null value, a
 * value of another type, or a skill with NullID hides the icons and clears the text. Otherwise the
 * icon gets the new or old image according to UseNewUI, and the text comes from
 * GearManager.GetSkillData when ArmData is set. Because the Data setter reads both, UseNewUI and
 * ArmData must be set before Data.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class ItemSkillProperty : UIObject
{
	public Label		apertureStarLabel		= null;
	
	public Label		propLabel				= null;
	
	public Label		jobLabel				= null;
	
	public Label		valLabel				= null;
	
	
	private readonly	Rect BaseRect			= new Rect(0, 0, 105f, 105f);
	
	private readonly	Rect ApStarBaseRect		= new Rect(0, 0, 105f, 105f);
	
	private readonly	Rect PropBaseRect		= new Rect(18.59f, 18.27f, 70, 70);
	
	private readonly	Rect JobBaseRect		= new Rect(70.63f, 56.78f, 38f, 38f);
	
	private readonly	Rect ValBaseRect		= new Rect(52.5f, 125f, 38f, 38f);
	
	private				Rect lastRect;
	
	private				String lastValText;
	
	private				object	armData;
	
	private 			ArmSkill armSkillData;
	
	private			bool 	useNewUI;

	public override void Awake()
	{
		base.Awake();
		
		this.lastRect			= this.BaseRect;
		this.lastValText		= string.Empty;
		this.armData			= null;
		this.armSkillData		= null;
		this.valLabel.mystyle.normal.textColor = Constant.ColorValue.ToRGBA(209, 192, 165);
	}
	
	
	public override int Draw()
	{
		if(!this.visible) return 0;
	
		// valLabel is drawn after EndGroup, so its rect is in the parent's coordinates, not this
		// control's.
		GUI.BeginGroup(this.rect);
						
		apertureStarLabel.Draw();
		
		propLabel.Draw();
		
		jobLabel.Draw();
		
		GUI.EndGroup();
		
		valLabel.Draw();
		return 0;
	}
	
	public virtual object UseNewUI {
		set{useNewUI = (bool)value;}
	}
	
	
	public virtual object Data
	{
		set
		{
			// The "as" cast turns a value of any other type into null, which takes the
			// hide-and-clear path.
			this.armSkillData = value as ArmSkill;
			if (null == this.armSkillData || ArmSkill.NullID == this.armSkillData.ID )
			{
				this.NullItemPropData();
			}
			else 
			{
				SetItemPropData( this.armSkillData );
			}
		}
	}

   	public virtual object ArmData {
		set {
			armData = value;
		}
	}

	private void NullItemPropData()
	{
		this.jobLabel.SetVisible(false);
	 	this.propLabel.SetVisible(false);
	 	this.apertureStarLabel.SetVisible(false);

		valLabel.txt = string.Empty;
	}
	
	
	private void SetItemPropData( ArmSkill data )
	{			
		// The icon rect is reset on every assignment, overriding any layout set earlier.
		this.apertureStarLabel.rect 	= new Rect( 2, 3, 45, 52);
		this.jobLabel.SetVisible(false);
	 	this.propLabel.SetVisible(false); 	
	 	this.apertureStarLabel.SetVisible(true);
	 	
		String newIconName			= GearManager.Instance().GetSkillNewImageName(data, true);
		String oldIconName			= GearManager.Instance().GetSkillNewImageName(data, false);
		
	 	if( useNewUI ){
			GearSysHelpUtils.SetLabelTexture(this.apertureStarLabel, newIconName, TexturePath.GEAR);
		}
		else {
			GearSysHelpUtils.SetLabelTexture(this.apertureStarLabel, oldIconName, TexturePath.GEAR);
		}

		if(null != armData)
			this.valLabel.txt = GearManager.Instance().GetSkillData( (Arm)armData, data );
		else
			this.valLabel.txt = string.Empty;
	}
	
	public virtual void ShowValLabel(bool show)
	{
		this.valLabel.SetVisible(show);
	}
	
	/// <summary>
	/// Reads the skill from the last Data assignment, so Data must be set first.
	/// </summary>
	public virtual void SetPropLabelLight(bool light, bool _showIcon)
	{
		String newIconName			= GearManager.Instance().GetSkillNewImageName(this.armSkillData, true);
		String oldIconName			= GearManager.Instance().GetSkillNewImageName(this.armSkillData, false);
		
		this.apertureStarLabel.SetVisible(_showIcon);
		
		if(light)
		{
			GearSysHelpUtils.SetLabelTexture(this.apertureStarLabel,	newIconName,	TexturePath.GEAR);
			// The blue component 0/255 is integer division and gives 0, so the lit text is orange.
			this.valLabel.mystyle.normal.textColor = new Color(1,0.71372549f,0/255);
		}
		else{
			GearSysHelpUtils.SetLabelTexture(this.apertureStarLabel,	oldIconName,	TexturePath.GEAR);
			// The dim text uses the float divisions 118/255, 79/255 and 47/255, a brown tone.
			this.valLabel.mystyle.normal.textColor = new Color(118/255f,79/255f,47/255f);
		}
	}
}
