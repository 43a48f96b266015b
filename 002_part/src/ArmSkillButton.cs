using System;
using UnityEngine;

/// <summary>
/// A skill slot of a gear piece on the level up and strengthen screens: the skill's label (back) on
/// the slot, or the slot's default picture while it is empty (IsDefault). It takes touches itself
/// (a click shows the skill's tip), and lights its frame while its tip shows (Hilighten).
/// </summary>
[Serializable]
public class ArmSkillButton : UIObject
{
	public ArmSkillLabel back;
	// The empty slot.
	public Label defaultLabel;
	// The frame lit while the skill's tip shows.
	public Label hilight;

	private ArmSkill skill;
	private bool isDefault;
	private bool isShowSkill = true;

	public override void Init()
	{
		back.Init();
		if (hilight != null)
			hilight.SetVisible(false);
		SetName("armskill");
		GestureManager.Instance().RegistTouchable(this);
	}

	public virtual ArmSkill Skill
	{
		get
		{
			return skill;
		}
		set
		{
			skill = value;
			back.Skill = value;
		}
	}

	public virtual bool Active
	{
		get
		{
			return back.Active;
		}
		set
		{
			back.Active = value;
		}
	}

	public virtual object UseNewUI
	{
		set
		{
			back.UseNewUI = value;
		}
	}

	public virtual bool IsDefault
	{
		get
		{
			return isDefault;
		}
		set
		{
			isDefault = value;
		}
	}

	public virtual bool IsShowSkill
	{
		get
		{
			return isShowSkill;
		}
		set
		{
			isShowSkill = value;
		}
	}

	public virtual void Hilighten()
	{
		if (hilight != null)
			hilight.SetVisible(true);
	}

	public virtual void Darken()
	{
		if (hilight != null)
			hilight.SetVisible(false);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		if (isDefault && defaultLabel != null)
			defaultLabel.Draw();
		if (isShowSkill)
			back.Draw();
		if (hilight != null)
			hilight.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void OnPopOver()
	{
		GestureManager.Instance().RemoveTouchable(this);
		back.OnPopOver();
	}
}
