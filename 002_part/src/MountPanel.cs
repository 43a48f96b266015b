/*
 * Shows one arm's equipment item together with an array of StonePanel skill slots. Init
 * initializes each slot and registers it with GestureManager as touchable, and Update and Draw
 * forward to every slot; Draw draws the item first, inside this panel's rect. The arm comes either
 * from UI data in SetUIData or from GearData's current arm in OnPush. SetPanels then copies that
 * arm's skills into the slots.
 */
using System;
using UnityEngine;
using fortress;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = System.Array;

[System.Serializable]
public class MountPanel : UIObject
{
	public KnightInfoEquipItem item;

	public StonePanel[] panels;

	public override void Init()
	{
		MountPanel mountPanel = this;
		mountPanel.InitPanel();
	}

	private void InitPanel()
	{
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length((Array)panels); i++)
		{
			panels[i].Init();
			GestureManager.Instance().RegistTouchable((ITouchable)panels[i]);
		}
	}

	private void UpdatePanels()
	{
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length((Array)panels); i++)
		{
			panels[i].Update();
		}
	}

	private void DrawPanels()
	{
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length((Array)panels); i++)
		{
			panels[i].Draw();
		}
	}

	public override void Update()
	{
		MountPanel mountPanel = this;
		mountPanel.UpdatePanels();
	}

	public override int Draw()
	{
		MountPanel mountPanel = this;
		GUI.BeginGroup(base.rect);
		mountPanel.DrawArmInformation();
		mountPanel.DrawPanels();
		GUI.EndGroup();
		return 0;
	}

	private void DrawArmInformation()
	{
		item.Draw();
	}

	public virtual void SetUIData(object data)
	{
		KnightInfoEquipItem.UIData uIData = data as KnightInfoEquipItem.UIData;
		// Non-null data goes to the equip item whole, and the arm used for the slots comes from
		// its UIData form.
		if (!RuntimeServices.EqualityOperator(data, null))
		{
			item.SetUIData(data);
			SetPanels(uIData.arm);
		}
	}

	public override void OnPopOver()
	{
		item.OnPopOver();
		if (!RuntimeServices.EqualityOperator(panels, null))
		{
			for (int i = 0; i < UnityScript.Lang.Extensions.get_length((Array)panels); i++)
			{
				panels[i].OnPopOver();
			}
		}
		// Child panels are popped over first, then this object is destroyed.
		UIObject.TryDestroy((UIObject)this);
	}

	public virtual void OnPush(object param)
	{
		Arm currentArm = GearData.Instance().CurrentArm;
		SetPanels(currentArm);
	}

	public virtual void SetPanels(Arm arm)
	{
		if (!RuntimeServices.EqualityOperator(arm, null))
		{
			// Only as many slots as both the skills and panels allow are filled. For example, 3
			// skills and 4 panels fill slots 0 to 2, and slot 3 keeps whatever it held before.
			int shownCount = Mathf.Min(arm.Skills.Count, UnityScript.Lang.Extensions.get_length((Array)panels));
			for (int i = 0; i < shownCount; i++)
			{
				panels[i].Skill = arm.Skills[i];
				// A slot is marked active when GearManager reports the skill ready for the mount,
				// and every filled slot starts with SkillActive off.
				panels[i].Active = GearManager.Instance().IsReadyForMount(arm, arm.Skills[i]);
				panels[i].SkillActive = false;
			}
		}
	}
}
