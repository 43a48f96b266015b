using System;
using UnityEngine;

/// <summary>
/// A skill slot of the gear on the stone (embed) screen: the skill's picture, and the stone mounted
/// on that skill, if any, which can be dragged off again. While a stone is dragged, the slots that
/// can take it show a ring (ShowCircle) and what the stone would add (addition); otherwise
/// addition tells what the mounted stone adds.
/// </summary>
[Serializable]
public class StonePanel : UIObject
{
	public ArmSkillLabel skillLabel;
	// What a stone adds to the skill.
	public Label addition;
	// The ring around a slot that can take the dragged stone.
	public Label circle;
	// The frame lit while the skill's tip shows.
	public Label hilight;
	// The place of the mounted stone in the slot.
	public Rect stoneRect;

	private ArmSkill skill;
	private bool active;
	private bool skillActive;
	private StoneItem stone;

	public override void Init()
	{
		skillLabel.Init();
		skillLabel.UseNewUI = true;
		addition.Init();
		addition.txt = string.Empty;
		HideCircle();
		Darken();
	}

	/// <summary>
	/// The skill the slot shows; the stone mounted on it is shown with it.
	/// </summary>
	public virtual ArmSkill Skill
	{
		get
		{
			return skill;
		}
		set
		{
			skill = value;
			skillLabel.Skill = value;
			ShowStone();
			SetAdditionText(this);
		}
	}

	/// <summary>
	/// Whether the gear is ready to take a stone on this skill (the skill is active).
	/// </summary>
	public virtual bool Active
	{
		get
		{
			return active;
		}
		set
		{
			active = value;
			skillLabel.Active = value;
		}
	}

	/// <summary>
	/// Whether the stone being dragged can be mounted here.
	/// </summary>
	public virtual bool SkillActive
	{
		get
		{
			return skillActive;
		}
		set
		{
			skillActive = value;
		}
	}

	private static bool HasStone(ArmSkill s)
	{
		return s != null && s.Stone != Constant.Gear.InValidStoneID && s.Stone > 0;
	}

	/// <summary>
	/// addition back to what the mounted stone adds to the skill (nothing without a stone).
	/// </summary>
	public static void SetAdditionText(StonePanel panel)
	{
		if (!HasStone(panel.skill))
		{
			panel.addition.txt = string.Empty;
			panel.addition.SetVisible(false);
			return;
		}
		panel.addition.SetVisible(true);
		panel.addition.txt = GearManager.Instance().GetCompareSkillData(GearData.Instance().CurrentArm, panel.skill, panel.skill.Stone);
		panel.addition.mystyle.normal.textColor = Color.white;
	}

	/// <summary>
	/// Mounts the stone id on the skill, over whatever was there (Drop it first to keep that).
	/// </summary>
	public virtual void Mount(int id, int count)
	{
		if (skill == null)
			return;
		skill.Stone = id;
		ShowStone(count);
		SetAdditionText(this);
	}

	/// <summary>
	/// Takes the stone off the skill; returns its id, or -1 when the slot had none.
	/// </summary>
	public virtual int Drop()
	{
		if (!HasStone(skill))
			return -1;
		int id = skill.Stone;
		skill.Stone = Constant.Gear.InValidStoneID;
		ShowStone();
		SetAdditionText(this);
		return id;
	}

	private void ShowStone()
	{
		ShowStone(1);
	}

	// The mounted stone as an item a long press drags off (its tag names this slot).
	private void ShowStone(int count)
	{
		RemoveStone();
		if (!HasStone(skill))
			return;
		stone = GearItems.Instance().CreateMoveStoneItem(skill.Stone, count);
		stone.tagItem.type = StoneItem.ItemType.Mount;
		stone.tagItem.mountPanel = this;
		stone.rect = stoneRect;
		GestureManager.Instance().RegistTouchable(stone);
	}

	private void RemoveStone()
	{
		if (stone == null)
			return;
		GestureManager.Instance().RemoveTouchable(stone);
		stone.OnPopOver();
		stone = null;
	}

	public virtual void ShowCircle()
	{
		circle.SetVisible(true);
	}

	public virtual void HideCircle()
	{
		circle.SetVisible(false);
	}

	public virtual void Hilighten()
	{
		hilight.SetVisible(true);
	}

	public virtual void Darken()
	{
		hilight.SetVisible(false);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		skillLabel.Draw();
		circle.Draw();
		if (stone != null)
			stone.Draw();
		hilight.Draw();
		addition.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void OnPopOver()
	{
		RemoveStone();
		GestureManager.Instance().RemoveTouchable(this);
		skillLabel.OnPopOver();
	}
}
