using System;
using UnityEngine;

/// <summary>
/// A gear skill drawn as its picture with the name of the attribute it raises under it. With the
/// new UI the picture is the skill's lit picture while the skill is active and its dim one while
/// not; the old UI draws the skill's icon, dimmed while not active. Alpha fades the whole label.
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
	/// The picture of the skill when lit (the one a highlight flashes over it).
	/// </summary>
	public virtual string GetActiveTexName()
	{
		if (!HasSkill())
			return string.Empty;
		return useNewUI ? GearManager.Instance().GetSkillNewImageName(skill, true) : GearManager.Instance().GetIconSkill(skill);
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
		string picture = useNewUI ? GearManager.Instance().GetSkillNewImageName(skill, active) : GearManager.Instance().GetIconSkill(skill);
		icon.useTile = false;
		icon.mystyle.normal.background = TextureMgr.instance().LoadTexture(picture, TexturePath.GEAR);
		icon.alphaEnable = !useNewUI && !active;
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
