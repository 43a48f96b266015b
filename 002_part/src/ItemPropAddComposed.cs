/*
 * A panel of labels, one per skill of an Arm. Setting Data to null sets every label to the Null
 * kind. Otherwise the first labels are set to Perfect, one per skill, and skills beyond the label
 * count are ignored. Draw wraps the labels in a GUI group, so their rects are relative to this
 * panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boo.Lang;

[System.Serializable]
public class ItemPropAddComposed : UIObject
{
	public Label[]	itemPropAdditives;
	
	private Arm		data;
	
	public override void Awake()
	{
		base.Awake();
		this.data				= null;
	}
	
	
	public override void Init()
	{
		base.Init();
	}

	public override int Draw()
	{
		if(!this.visible) return 0;
	
		GUI.BeginGroup(this.rect);
		
		if(null != itemPropAdditives)
		{
			for(var i=0;i < itemPropAdditives.Length; i++)
				itemPropAdditives[i].Draw();
		}
							
		GUI.EndGroup();
		
		return 0;
	}
	
	public virtual Arm Data{
		set{
			data = value;
			if( null == data)
			{
				NullAdditiveData();
			}
			else {
				SetAdditiveData( data );
			}
		}
		get{ return data; }
	}
	
	public override void SetVisible(bool visible)
	{
		this.visible = visible;
	}
	
	public virtual void SetPosition(Vector2 pos)
	{
		this.rect.x = pos.x;
		this.rect.y = pos.y;
	}
	
	private void NullAdditiveData(){
		for(int i=0; i<itemPropAdditives.Length; ++i)
			GearSysHelpUtils.SetKnightProp(itemPropAdditives[i], ItemPropertyKind.Null, 0);
	}
	private void SetAdditiveData( Arm data )
	{
		int j=0;
		foreach( KeyValuePair<int, ArmSkill> pair in data.ArmSkills )
		{	
			// With 3 labels and 5 skills only 3 are set; with more labels than skills, the extra
			// labels keep their earlier state.
			if(j>=itemPropAdditives.Length)
				return;
			GearSysHelpUtils.SetKnightProp(itemPropAdditives[j++], ItemPropertyKind.Perfect, 0);
			
		}
	}
}
