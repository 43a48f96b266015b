/*
 * Shows the drop list for one PVE level, with an optional featured hero section above it. OnPush
 * takes the PVELevel, fills the hero panel when the level names a display hero, and lays out the
 * tip label and scroll list. The scroll list is then loaded with the level's drop item ids.
 * DrawItem shows the hero panel only while the time captured at push lies inside the level's start
 * and end window. Closing the pop-up clears the list and pushes PVEMarchMenu again for the same
 * level.
 */
using System;
using UnityScript.Lang;
using UnityScript;
using Boo.Lang;
using Boo.Lang.Runtime;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;
using UnityEngine;

[System.Serializable]
public class PVEDroplistPop : PopMenu
{
	public Label line;

	public Label tip;

	public ScrollList scroll;

	public ListItem item;

	public PVEDropItem curGenItem;

	public Label genTip;

	public Label requiredGearTitle;

	public Label requiredGearInfo;

	public GeneralIcon genIcon;

	public Label genBg;

	public Label heroName;

	private long localTime;

	private PVELevel currentLevelItem;

	public PVEDroplistPop()
	{
	}

	public override void Init()
	{
		base.Init();
		// The scroll list must be bound to its row template here, before OnPush calls
		// InitScrollList and SetData on it.
		scroll.Init(item);
		tip.txt = fortress.Data.getArString("PveDrop.Droplist");
		genIcon.Init();
	}

	public override void OnPopOver()
	{
		base.OnPopOver();
		scroll.Clear();
		// Passes the stored level back to PVEMarchMenu, so the march screen reopens on the level
		// this pop-up was showing.
		MenuMgr.instance.PushMenu("PVEMarchMenu", currentLevelItem, "trans_pop");
	}

	public override void OnPush(object param)
	{
		currentLevelItem = (param as PVELevel);
		// Captured once per push; both the layout choice below and every DrawItem call compare
		// this value, not the live clock, against the level's window.
		localTime = global::GameMain.unixtime();
		// The hero panel is filled whenever a display hero is set, even outside the time window;
		// the window only decides layout and drawing.
		if (!RuntimeServices.EqualityOperator(currentLevelItem, null) && currentLevelItem.displayHero != string.Empty)
		{
			curGenItem.SetRowData(currentLevelItem.displayItem);
			genTip.txt = fortress.Data.getArString("PveDrop.GenTip");
			requiredGearTitle.txt = fortress.Data.getArString("PveDrop.RequiredGearTitle");
			SetGearIcon();
			heroName.txt = fortress.GearManagerCommon.getHeroName(currentLevelItem.displayHero);
			string gearNames = string.Empty;
			int gearCount = 0;
			if (!RuntimeServices.EqualityOperator(currentLevelItem.displayGear, null))
			{
				gearCount = currentLevelItem.displayGear.Length;
			}
			// Joins the gear names with commas and no trailing comma, so three gear ids give
			// "A,B,C" and an absent displayGear array leaves the text empty.
			for (int i = 0; gearCount > i; i++)
			{
				Arm arm = new Arm();
				arm.GDSID = currentLevelItem.displayGear[i];
				gearNames = RuntimeServices.op_Addition(gearNames, global::GearManager.Instance().GetArmName(arm));
				if (gearCount - 1 > i)
				{
					gearNames = RuntimeServices.op_Addition(gearNames, ",");
				}
			}
			requiredGearInfo.txt = gearNames;
		}
		if (!RuntimeServices.EqualityOperator(currentLevelItem, null))
		{
			// Inside the window, the tip and list move down and the list shrinks to 350 so they
			// sit below the hero panel; otherwise the list starts near the top with height 650.
			if (currentLevelItem.displayHero != string.Empty && localTime >= currentLevelItem.startTime && localTime <= currentLevelItem.endTime)
			{
				tip.rect.y = 414;
				scroll.rect.y = 489;
				scroll.rect.height = 350;
			}
			else
			{
				tip.rect.y = 86;
				scroll.rect.y = 173.5f;
				scroll.rect.height = 650;
			}
			scroll.InitScrollList();
			scroll.Clear();
			scroll.SetData(currentLevelItem.DropItemIds);
			scroll.ResetPos();
			title.txt = string.Format(fortress.Data.getArString("PveDrop.Title"), currentLevelItem.Name);
		}
		else
		{
			scroll.Clear();
		}
	}

	public override void Start()
	{
	}

	public override void Update()
	{
		base.Update();
		scroll.Update();
	}

	public override void DrawItem()
	{
		tip.Draw();
		scroll.Draw();
		if (!RuntimeServices.EqualityOperator(currentLevelItem, null) && currentLevelItem.displayHero != string.Empty && localTime >= currentLevelItem.startTime && localTime <= currentLevelItem.endTime)
		{
			curGenItem.Draw();
			genTip.Draw();
			requiredGearTitle.Draw();
			requiredGearInfo.Draw();
			genIcon.Draw();
			genBg.Draw();
			heroName.Draw();
		}
	}

	private void SetGearIcon()
	{
		if (currentLevelItem.displayHero != string.Empty)
		{
			string separator = "_";
			// displayHero is read as "progress_level_id"; any other part count leaves an empty id
			// and zero level, progress and rarity.
			string[] parts = currentLevelItem.displayHero.Split(separator.ToCharArray());
			int rarity = 0;
			string gearDsId = string.Empty;
			int progress = 0;
			int level = 0;
			if (parts.Length == 3)
			{
				progress = int.Parse(parts[0]);
				level = int.Parse(parts[1]);
				gearDsId = parts[2];
				// Rarity is the id divided by 1000 with integer division, so an id of 12003 gives
				// 12.
				rarity = fortress.Global.INT32(parts[2]) / 1000;
			}
			genIcon.InitKnightData(gearDsId, level, progress, rarity);
		}
	}
}
