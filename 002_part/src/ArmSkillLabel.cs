using System;
using UnityEngine;

/// <summary>
/// A gear skill drawn as its level picture (the new look's or the old one's) with the name of the
/// attribute it raises under it; the picture is dimmed while the skill is not active yet. Alpha
/// fades the whole label.
/// </summary>
[Serializable]
public class ArmSkillLabel : UIObject
{
	public Label icon;
	public Label attrName;

	private ArmSkill skill;
	private bool useNewUI;
	private bool active = true;
	private float labelAlpha = 1f;

	public override void Init()
	{
		icon.Init();
		attrName.Init();
		labelAlpha = 1f;
		Refresh();
	}

	public virtual object UseNewUI
	{
		set
		{
			useNewUI = (bool)value;
			Refresh();
		}
	}

	public virtual object Skill
	{
		get
		{
			return skill;
		}
		set
		{
			skill = value as ArmSkill;
			Refresh();
		}
	}

	public virtual bool Active
	{
		get
		{
			return active;
		}
		set
		{
			active = value;
			Refresh();
		}
	}

	public virtual object Alpha
	{
		set
		{
			labelAlpha = Convert.ToSingle(value);
		}
	}

	private bool HasSkill()
	{
		return skill != null && skill.ID != ArmSkill.NullID;
	}

	/// <summary>
	/// The skill's picture as drawn when active (the one a highlight flashes over it).
	/// </summary>
	public virtual string GetActiveTexName()
	{
		if (!HasSkill())
			return string.Empty;
		return GearManager.Instance().GetSkillNewImageName(skill, useNewUI);
	}

	private void Refresh()
	{
		if (icon == null || attrName == null)
			return;
		icon.SetVisible(HasSkill());
		attrName.SetVisible(HasSkill());
		if (!HasSkill())
		{
			attrName.txt = string.Empty;
			return;
		}
		icon.useTile = false;
		icon.mystyle.normal.background = TextureMgr.instance().LoadTexture(GetActiveTexName(), TexturePath.GEAR);
		icon.alphaEnable = !active;
		icon.alpha = 0.5f;
		attrName.txt = fortress.Data.getArString("Gear.EquipmentAttribute" + GearManager.Instance().GetIconSkill(skill));
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		Color old = GUI.color;
		GUI.color = new Color(old.r, old.g, old.b, old.a * labelAlpha);
		GUI.BeginGroup(rect);
		icon.Draw();
		attrName.Draw();
		GUI.EndGroup();
		GUI.color = old;
		return 0;
	}

	public override void OnPopOver()
	{
		icon.OnPopOver();
		attrName.OnPopOver();
	}
}
