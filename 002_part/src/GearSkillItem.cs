/*
 * Fills one list row that describes an arm skill: its value, its effect tip, its type name,
 * whether it is active, and a two-column grid of troop icons cloned from targetUnit for each
 * target. SetRowData accepts either an ArmSkill or an int skill id, which it wraps in a new
 * ArmSkill. Both then go through SetData, which fills the labels in a fixed order. A skill with ID
 * 0 is treated as a random entry, so Draw shows randomText in place of the type, active, tip and
 * affected-troops texts and the target icons. The cloned icons are kept in created, and OnClear
 * destroys them.
 */
using System;
using UnityEngine;
using fortress;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System.Collections.Generic;
using Array = System.Array;

[System.Serializable]
public class GearSkillItem : ListItem
{
	public Label BG;

	public Label titleBg;

	public Label numBg;

	public Label effectDesc;

	public Label blackShadow;

	public Label skillText;

	public ArmSkillLabel skillInfo;

	public Label activeText;

	public Label typeText;

	public Label affectStrText;

	public Label effectTip;

	public TroopUnitItem targetUnit;

	public Label typeText2;

	public Label randomText;

	private ArmSkill mdata;

	private Arm arm;

	private ArmSkill skill;

	private List<UIObject> created;

	public float initY;

	public float initX;

	public float baseWidth;

	public float baseHeight;

	public float rectWidth;

	public float rectHeight;

	public RotateUI shineRight;

	public virtual void BeginRotation()
	{
		// SetData hides shineRight, so call this after SetData for the shine to stay visible.
		shineRight.InitSpeed(20f, 1);
		shineRight.SetVisible(true);
		shineRight.Begin();
	}

	public override void SetRowData(object data)
	{
		ArmSkill armSkill = data as ArmSkill;
		if (!RuntimeServices.EqualityOperator((object)armSkill, (object)null))
		{
			// Rows always count as active with order 0 and no arm. So the value text comes from
			// the skill's initial percent, not from arm data.
			SetData(true, 0, armSkill, null);
		}
		else
		{
			// Any row data that is not an ArmSkill is read as an unboxed int skill id.
			int skillID = RuntimeServices.UnboxInt32(data);
			armSkill = new ArmSkill();
			armSkill.ID = skillID;
			SetData(true, 0, armSkill, null);
		}
	}

	public virtual void SetData(bool _active, int _order, ArmSkill _skill, Arm _arm)
	{
		GearSkillItem gearSkillItem = this;
		skillInfo.Init();
		// SetData starts a fresh list for this row's cloned target icons. Draw and OnClear work
		// from this list.
		created = new List<UIObject>();
		arm = _arm;
		skill = _skill;
		skillInfo.UseNewUI = true;
		skillInfo.Skill = _skill;
		skillInfo.Active = _active;
		gearSkillItem.SetActiveText(_active, _order);
		// This must run before SetTargets, because it puts affectStrText at y 36.4 and a target of
		// 99 in SetTargets moves it to 89.3.
		gearSkillItem.DealWithNotNullSkill(_skill, _order);
		gearSkillItem.SetTargets(_skill, _order, _active);
		shineRight.SetVisible(false);
		if (_skill.ID == 0)
		{
			randomText.txt = fortress.Data.getArString("GearExchange.RandomDesc");
		}
	}

	public override int Draw()
	{
		GUI.BeginGroup(base.rect);
		blackShadow.Draw();
		BG.Draw();
		titleBg.Draw();
		numBg.Draw();
		effectDesc.Draw();
		skillInfo.Draw();
		skillText.Draw();
		typeText2.Draw();
		if (skill.ID != 0)
		{
			typeText.Draw();
			activeText.Draw();
			effectTip.Draw();
			affectStrText.Draw();
			foreach (UIObject item in created)
			{
				// The Unity cast makes this comparison treat destroyed clones as null, so they are
				// skipped.
				if ((UnityEngine.Object)item != (UnityEngine.Object)null)
				{
					item.Draw();
				}
			}
		}
		else
		{
			randomText.Draw();
		}
		GUI.EndGroup();
		return 0;
	}

	public override void Update()
	{
		shineRight.Update();
	}

	private void DealWithNotNullSkill(ArmSkill _skill, int i)
	{
		if (!RuntimeServices.EqualityOperator((object)_skill, (object)null))
		{
			skillInfo.Alpha = 1f;
			string valueText = null;
			// Without an arm, the value is the skill's initial percent from GearManager; with an
			// arm, it is the arm-specific skill data.
			valueText = ((RuntimeServices.EqualityOperator((object)arm, (object)null)) ? GearManager.Instance().GetInitSkillPercent(_skill) : GearManager.Instance().GetSkillData(arm, _skill));
			skillText.txt = RuntimeServices.op_Addition("+", valueText);
			string iconSkill = GearManager.Instance().GetIconSkill(_skill);
			// The tip's key is "Gear." + icon name + "Effect", followed by a space and the value.
			// For example, icon name "X" gives key "Gear.XEffect".
			effectTip.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Gear.", iconSkill), "Effect")), " "), valueText);
			if (_skill.ID == 0)
			{
				typeText2.txt = (typeText.txt = fortress.Data.getArString("GearExchange.Random"));
			}
			else
			{
				// Both type labels get the same localized attribute name, keyed
				// "Gear.EquipmentAttribute" + icon name.
				typeText2.txt = (typeText.txt = fortress.Data.getArString(RuntimeServices.op_Addition("Gear.EquipmentAttribute", iconSkill)));
			}
			affectStrText.txt = fortress.Data.getArString("Gear.AffectTroops");
			affectStrText.rect.y = 36.4f;
		}
	}

	private void SetActiveText(bool isActive, int i)
	{
		if (!isActive)
		{
			activeText.txt = fortress.Data.getArString("Gear.EquipmentInactiveDesc");
			activeText.normalTxtColor = FontColor.Gray;
		}
		else
		{
			activeText.txt = fortress.Data.getArString("Gear.EquipmentActiveDesc");
			activeText.normalTxtColor = FontColor.White;
		}
		activeText.SetNormalTxtColor();
	}

	private void SetTargets(ArmSkill skill, int i, bool active)
	{
		int[] targets = GearManager.Instance().GetTargets(skill);
		// A skill with no targets adds no icons, and affectStrText keeps its default position.
		if (RuntimeServices.op_Equality((Array)targets, (Array)null))
		{
			return;
		}
		for (int j = 0; j < UnityScript.Lang.Extensions.get_length(targets); j++)
		{
			TroopUnitItem troopUnitItem = (TroopUnitItem)UnityEngine.Object.Instantiate((UnityEngine.Object)targetUnit);
			created.Add(troopUnitItem);
			// Icons fill two columns, left to right and then down. j=0 is at (initX, initY), j=1
			// at (initX+baseWidth, initY), j=2 at (initX, initY+baseHeight), and j=3 one column to
			// its right.
			troopUnitItem.rect = new Rect(initX + baseWidth * (float)(j % 2), initY + (float)(j / 2) * baseHeight, rectWidth, rectHeight);
			troopUnitItem.SetData(targets[j]);
			// For a target of 99, TroopUnitItem hides its own icon and name. Instead, the
			// affected-troops label shows the "unitName.u99" text in bold, lower down.
			if (targets[j] == 99)
			{
				affectStrText.txt = fortress.Data.getArString("unitName.u99");
				affectStrText.rect.y = 89.3f;
				affectStrText.font = FontType.Bold17;
			}
		}
	}

	public override void OnClear()
	{
		// Guards OnClear when it is called before any SetData.
		if (RuntimeServices.EqualityOperator((object)created, (object)null))
		{
			return;
		}
		foreach (UIObject item in created)
		{
			item.OnPopOver();
			// Each clone is popped over and then destroyed before the list is emptied, so a later
			// Draw has nothing stale to draw.
			UIObject.TryDestroy(item);
		}
		created.Clear();
	}
}
