using UnityEngine;
using System;
using System.Collections.Generic;
using fortress;

/// <summary>
/// My item full info.
/// </summary>
[Serializable]
public class KnightItemFullInfo : UIObject
{
		
	#region UI

	/// <summary>
	/// The background.
	/// </summary>
	public Button backgroundBtn;

	/// <summary>
	/// The background label.
	/// </summary>
	public Label backgroundLabel;

	/// <summary>
	/// The item icon.
	/// </summary>
	public KnightItemIcon itemIcon;

	/// <summary>
	/// The item name.
	/// </summary>
	public Label itemName;

	/// <summary>
	/// The item prop life.
	/// </summary>
	public Label itemPropLife;

	/// <summary>
	/// The item prop attack.
	/// </summary>
	public Label itemPropAttack;

	/// <summary>
	/// The item prop troops limit.
	/// </summary>
	public Label itemPropTroopsLimit;

	/// <summary>
	/// The skill props.
	/// </summary>
	public ItemSkillProperty[] skillProps;

	#endregion


	#region data

	/// <summary>
	/// Has item icon inited
	/// </summary>
	private bool hasItemIconInited = false;
	
	/// <summary>
	/// The data.
	/// </summary>
	private Arm data;

	#endregion
	
	#region EquipGearBtn core functions

	/// <summary>
	/// The background is sized before its click handler is attached, so the whole panel area is the
	/// clickable close target.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		InitBackground ();
		RegisterGUIEvents ();
		InitVariables ();
	}

	/// <summary>
	/// Inits the background.
	/// </summary>
	private void InitBackground () {
		// The button and label cover the full panel, so a click anywhere on it hides the panel.
		backgroundBtn.rect.width = this.rect.width;
		backgroundBtn.rect.height = this.rect.height;
		backgroundLabel.rect.width = this.rect.width;
		backgroundLabel.rect.height = this.rect.height;
	}

	/// <summary>
	/// Inits the variables.
	/// </summary>
	private void InitVariables () {
		// Resetting the flag makes the item icon initialise again on the next non-null data after
		// each Init.
		hasItemIconInited = false;
	}

	/// <summary>
	/// Registers the GUI events.
	/// </summary>
	private void RegisterGUIEvents () {
		backgroundBtn.OnClick = new Action(OnClickBackgroundBtn);
	}

	/// <summary>
	/// Draw this instance.
	/// </summary>
	public override int Draw () {
		if (!visible) {
			return 0;
		}
		GUI.BeginGroup(this.rect);
		// The background button is drawn first so every other element sits above it.
		backgroundBtn.Draw ();
		backgroundLabel.Draw ();
		itemIcon.Draw ();
		itemName.Draw ();
		itemPropLife.Draw ();
		itemPropAttack.Draw ();
		itemPropTroopsLimit.Draw ();
		// skillProps may be null, and then no skill rows exist.
		if (null != skillProps) {
			for (int i = 0; i < skillProps.Length; ++i) {
				skillProps [i].Draw ();
			}			
		}
		GUI.EndGroup ();
		return 0;
	}

	/// <summary>
	/// Ons the clear.
	/// </summary>
	public override void OnClear ()
	{
		base.OnClear ();
	}

	#endregion

	#region IDataProcessableGUIObject interface

	/// <summary>
	/// Gets or sets the data.
	/// </summary>
	public virtual object Data {
		[Boo.Lang.DuckTyped()]
		get {
			return data;
		}
		set {
			// Any value that is not an Arm is treated the same as null.
			data = value as Arm;
			if (null == data) {
				NullEquipItemData();
			} else {
				SetEquipItemData(data);
			}
		}
	}

	/// <summary>
	/// Nulls the data of the equip item.
	/// </summary>
	private void NullEquipItemData () {
		itemIcon.Data = null;
		itemName.txt = string.Empty;
		ShowBaseData(false);
		ShowSkillsData(false);
	}

	/// <summary>
	/// Sets the data of the equip item.
	/// </summary>
	/// <param name="data">Data.</param>
	private void SetEquipItemData (Arm data) {
		// The icon is initialised only once, on the first non-null data.
		if (!hasItemIconInited) {
			itemIcon.Init();
			hasItemIconInited = true;
		}
		itemIcon.Data = data;
		itemName.txt = fortress.Data.getArString("gearName.g" + data.GDSID);
		GearSysHelpUtils.SetItemProp (itemPropLife, 2, data.HP);
		GearSysHelpUtils.SetItemProp (itemPropAttack, 1, data.Attack);
		GearSysHelpUtils.SetItemProp (itemPropTroopsLimit, 3, data.TroopLimit);
		this.ShowSkillsData(true);
		this.SetSkillData (data);
	}

	/// <summary>
	/// Sets the skill data.
	/// </summary>
	/// <param name="data">Data.</param>
	private void SetSkillData (Arm data) {
		if (null == skillProps) {
			return;
		}
		int index = 0;
		// All slots are cleared first so that slots beyond this item's skill count do not keep an
		// earlier item's skill.
		for (index = 0; index < skillProps.Length; ++index) {
			skillProps[index].Data = null;
		}
		if (null != data) {
			index = 0;
			foreach (KeyValuePair<int /* index */, ArmSkill> element in data.ArmSkills) {
				// Skills beyond the number of slots are dropped. Slots fill in the enumeration
				// order of ArmSkills.
				if (index >= skillProps.Length) break;
				skillProps [index].Data = element.Value;
				index ++;
			}
		}
	}

	/// <summary>
	/// Shows the base data.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void ShowBaseData (bool show) {
		itemPropLife.SetVisible (show);
		itemPropAttack.SetVisible (show);
		itemPropTroopsLimit.SetVisible (show);
	}

	/// <summary>
	/// Shows the skills data.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void ShowSkillsData (bool show) {
		if (null != skillProps) {
			for (int index = 0; index < skillProps.Length; ++index) {
				skillProps[index].SetVisible(show);
			}
		}
	}
	#endregion
	
	#region On click events
	
	/// <summary>
	/// Ons the click
	/// </summary>
	private void OnClickBackgroundBtn () {
		// Only hides the panel. The current data is kept.
		visible = false;
	}

	#endregion
}
