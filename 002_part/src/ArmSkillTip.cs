using System;
using UnityEngine;

/// <summary>
/// The card that tells what a skill of a gear piece does: its picture, the attribute it raises and
/// by how much on this gear (its value at the gear's enhancement level; the skill's first value
/// when no gear is given), what that means, and whether the skill is active yet (a skill is
/// active once the gear's star level has passed its slot). Show brings it in and Hide takes it
/// away as the other cards do.
/// </summary>
[Serializable]
public class ArmSkillTip : TipBar
{
	public Label background;
	public ArmSkillLabel skillLabel;
	public Label skillName;
	public Label skillValue;
	public Label state;
	public Label description;

	private ArmSkill skill;
	private Rect baseRect;

	public override void Init()
	{
		base.Init();
		baseRect = rect;
		skillLabel.Init();
		OnScaleOutFinish = new Action(OnOut);
		OnLineOutFinish = new Action(OnOut);
		SetVisible(false);
	}

	private void OnOut()
	{
		if (!isShow)
			SetVisible(false);
	}

	public override Arm TheArm
	{
		get
		{
			return theArm;
		}
		set
		{
			theArm = value;
			Refresh();
		}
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
			Refresh();
		}
	}

	public virtual bool IsActive()
	{
		return theArm == null || skill == null || theArm.StarLevel > skill.Position;
	}

	private void Refresh()
	{
		if (skill == null || skill.ID == ArmSkill.NullID)
		{
			skillLabel.Skill = null;
			skillName.txt = string.Empty;
			skillValue.txt = string.Empty;
			state.txt = string.Empty;
			description.txt = string.Empty;
			return;
		}
		bool active = IsActive();
		skillLabel.UseNewUI = true;
		skillLabel.Skill = skill;
		skillLabel.Active = active;
		string iconSkill = GearManager.Instance().GetIconSkill(skill);
		string value = theArm == null ? GearManager.Instance().GetInitSkillPercent(skill) : GearManager.Instance().GetSkillData(theArm, skill);
		skillName.txt = fortress.Data.getArString("Gear.EquipmentAttribute" + iconSkill);
		skillValue.txt = "+" + value;
		state.txt = fortress.Data.getArString(active ? "Gear.EquipmentActiveDesc" : "Gear.EquipmentInactiveDesc");
		state.normalTxtColor = active ? FontColor.Green : FontColor.Grey;
		state.SetNormalTxtColor();
		description.txt = fortress.Data.getArString("Gear." + iconSkill + "Effect") + " " + value;
	}

	public override void Show()
	{
		SetVisible(true);
		base.Show();
	}

	/// <summary>
	/// Drawn at the card's scale about the centre of its place, as it grows in and shrinks away.
	/// </summary>
	public override int Draw()
	{
		if (!visible || skill == null)
			return 0;
		prot_calcScreenRect();
		Matrix4x4 oldMat = GUI.matrix;
		float scale = m_scale > 0 ? m_scale : 1f;
		GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1f)) * oldMat;
		rect.x = (baseRect.x + (1 - scale) * baseRect.width / 2) / scale;
		rect.y = (baseRect.y + (1 - scale) * baseRect.height / 2) / scale;
		GUI.BeginGroup(rect);
		background.Draw();
		skillLabel.Draw();
		skillName.Draw();
		skillValue.Draw();
		state.Draw();
		description.Draw();
		GUI.EndGroup();
		GUI.matrix = oldMat;
		return 0;
	}

	public override void OnPopOver()
	{
		skillLabel.OnPopOver();
	}
}
