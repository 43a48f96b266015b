/*
 * Shows a war-report comparison of gear effects for two knights read from the GearReport
 * singleton. OnPush builds each side's troop data with Calculate and then Format, passes both to
 * Minus with the self side first, and gives that one result to two tables, one in buff mode and
 * one in debuff mode. The toolbar index decides which table is visible through OnTabChanged and
 * which one Update advances, while Draw draws both and leaves hiding to visibility. Init has to
 * run before OnPush, because it initializes both tables and hooks the toolbar callback.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;
using fortress.DataClasses.Mount;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class GearDataReport : TabContentUIObject
{
	public ReportKnightInfo myInfo;

	public ReportKnightInfo enemyInfo;

	public GearTroopTable tableBuff;

	public GearTroopTable tableDebuff;

	public ToolBar buffToolbar;

	private Dictionary<int, GearTroopItemData> mData;

	public override void Init()
	{
		tableBuff.Init();
		tableDebuff.Init();
		buffToolbar.SetOnNormalTxtColor(FontColor.Brown);
		buffToolbar.Init();
		// The toolbar calls OnTabChanged with the new index, so switching tabs flips which table
		// is visible.
		buffToolbar.indexChangedFunc = OnTabChanged;
		buffToolbar.toolbarStrings = new string[2]
		{
			fortress.Data.getArString("Gear.BuffTab"),
			fortress.Data.getArString("Gear.DebuffTab")
		};
		buffToolbar.selectedIndex = 0;
	}

	public override void OnPush(object param)
	{
		GearDataReport gearDataReport = this;
		Knight self = GearReport.Instance().Self;
		Knight enemy = GearReport.Instance().Enemy;
		// If either knight is missing, nothing is set up, so mData and the tables keep whatever
		// they held from an earlier push.
		if (!RuntimeServices.EqualityOperator((object)self, (object)null) && !RuntimeServices.EqualityOperator((object)enemy, (object)null))
		{
			MountBatReport selfMount = GearReport.Instance().SelfMount;
			MountBatReport enemyMount = GearReport.Instance().EnemyMount;
			enemyInfo.isWarReport = true;
			myInfo.isWarReport = true;
			myInfo.SetUIData(self);
			enemyInfo.SetUIData(enemy);
			// The true flag and the mount are passed the same way for both sides, so the two
			// results can be compared by Minus.
			Dictionary<int, GearTroopItemData> data = GearReport.Instance().Format(GearReport.Instance().Calculate((ICollection)self.Arms, self.Name, true, self, selfMount));
			Dictionary<int, GearTroopItemData> data2 = GearReport.Instance().Format(GearReport.Instance().Calculate((ICollection)enemy.Arms, enemy.Name, true, enemy, enemyMount));
			mData = GearReport.Instance().Minus(data, data2);
			// Both tables get the same dictionary, and the bool picks whether a table presents it
			// as buffs (true) or debuffs (false).
			tableBuff.SetDatas(mData, true);
			tableDebuff.SetDatas(mData, false);
			tableBuff.OnPush();
			tableDebuff.OnPush();
			tableBuff.attack.txt = fortress.Data.getArString("Gear.EquipmentAttributeAttack");
			tableBuff.life.txt = fortress.Data.getArString("Gear.EquipmentAttributeLife");
			tableBuff.speed.txt = fortress.Data.getArString("Gear.EquipmentAttributeSpeed");
			tableBuff.load.txt = fortress.Data.getArString("Gear.EquipmentAttributeLoad");
			// The buff table leaves its debuff columns blank, and the debuff table gets only the
			// two debuff headings.
			tableBuff.deattack.txt = string.Empty;
			tableBuff.delife.txt = string.Empty;
			tableDebuff.deattack.txt = fortress.Data.getArString("Gear.EquipmentAttributeAtkdebuff");
			tableDebuff.delife.txt = fortress.Data.getArString("Gear.EquipmentAttributeLifdebuff");
			// This always opens on the buff table, whatever tab was last chosen.
			gearDataReport.OnTabChanged(0);
		}
	}

	public override void OnPop()
	{
	}

	public override void OnPopOver()
	{
		tableBuff.DestroyResource();
		tableDebuff.DestroyResource();
	}

	public override void OnSelect()
	{
	}

	public override void Update()
	{
		// Only the table on the selected tab is updated. Index 0 is buffs, and any other index
		// goes to debuffs.
		if (buffToolbar.selectedIndex == 0)
		{
			tableBuff.Update();
		}
		else
		{
			tableDebuff.Update();
		}
	}

	private void OnTabChanged(int index)
	{
		tableBuff.SetVisible(index == 0);
		tableDebuff.SetVisible(index == 1);
	}

	public override int Draw()
	{
		GUI.BeginGroup(base.rect);
		buffToolbar.Draw();
		enemyInfo.Draw();
		myInfo.Draw();
		tableBuff.Draw();
		tableDebuff.Draw();
		GUI.EndGroup();
		return 0;
	}
}
