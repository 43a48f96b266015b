using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// Helpers the gear screens share: the figure labels, item and gear icons, a plain message dialog,
/// and the legendary gear's bonus for the hero it is made for.
/// </summary>
public static class GearSysHelpUtils
{
	/// <summary>
	/// The pictures of the knight's empty gear slots, slot by slot (gear category - 1: sword,
	/// pants, helmet, shield, armour).
	/// </summary>
	public static string[] NullEquipImageNames = new string[] {
		"equip_null_sword", "equip_null_pants", "equip_null_helmet", "equip_null_shield", "equip_null_armer"
	};

	/// <summary>
	/// The texts shown in the empty slots, in the same order.
	/// </summary>
	public static string[] NullEquipPrompts = new string[] {
		"Gear.NullEquipSword", "Gear.NullEquipPants", "Gear.NullEquipHelmet", "Gear.NullEquipShield", "Gear.NullEquipArmer"
	};

	/// <summary>
	/// A message with an OK button; cancelAble adds a cancel button, closeAble a close one.
	/// </summary>
	public static void PopupDefaultDialog(string title, string content, bool cancelAble, bool closeAble)
	{
		ConfirmDialog dialog = MenuMgr.instance.getConfirmDialog();
		dialog.setDefautLayout();
		dialog.setDefaultButtonText();
		dialog.SetCancelAble(cancelAble);
		dialog.SetCloseAble(closeAble);
		MenuMgr.instance.PushConfirmDialog(content, title, null, null);
	}

	/// <summary>
	/// An item's figure: the kind's icon and the value.
	/// </summary>
	public static void SetItemProp(Label label, int kind, int value)
	{
		label.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(kind);
		label.txt = value.ToString();
	}

	/// <summary>
	/// A knight's figure: the kind's icon and the value; Null and Perfect show no number.
	/// </summary>
	public static void SetKnightProp(Label label, int kind, object value)
	{
		label.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(kind);
		if (kind == ItemPropertyKind.Null || kind == ItemPropertyKind.Perfect)
			label.txt = string.Empty;
		else
			label.txt = Convert.ToString(value);
	}

	public static void SetLabelTexture(Label label, string name, string path)
	{
		label.mystyle.normal.background = TextureMgr.instance().LoadTexture(name, path);
	}

	public static void SetLabelTexture(Label label, Texture2D texture)
	{
		label.mystyle.normal.background = texture;
	}

	/// <summary>
	/// The item's icon, from the item sprites.
	/// </summary>
	public static void SetMyItemIcon(Label label, int itemId)
	{
		label.useTile = true;
		label.tile.spt = TextureMgr.instance().ItemSpt();
		label.TileName = ((fortress.Data)Datas.instance()).getImageName(itemId);
	}

	/// <summary>
	/// The arm's icon; no icon for null.
	/// </summary>
	public static void SetEquipItemIcon(Label label, Arm arm)
	{
		if (arm == null)
		{
			label.useTile = false;
			label.TileName = string.Empty;
			label.mystyle.normal.background = null;
			return;
		}
		label.useTile = true;
		label.tile.spt = TextureMgr.instance().BackgroundSpt();
		label.TileName = GearManager.Instance().GetImageName(arm);
	}

	/// <summary>
	/// The order of the city of the arm's wearer; 0 when it is not known.
	/// </summary>
	private static int CityOrderOf(Knight knight)
	{
		if (knight == null)
			return 0;
		return GameMain.instance().getCityOrderWithCityId(knight.CityID);
	}

	private static bool WornByHero(Arm arm, Knight knight, string knightName)
	{
		if (arm == null || !arm.IsArmed)
			return false;
		string heroes = GearGDS.instance().GetHeroGearInfo(arm.GDSID);
		return GearManagerCommon.IsEnhanceHero(heroes, CityOrderOf(knight), knightName);
	}

	/// <summary>
	/// The legendary bonus the arm gives when worn by its hero (knightName: the wearer's name id).
	/// </summary>
	public static int AddLegendaryGearForAttack(string knightName, Arm arm)
	{
		Knight knight = arm == null ? null : GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		return WornByHero(arm, knight, knightName) ? GearGDS.instance().GetEnhanciveAttack(arm.GDSID) : 0;
	}

	public static int AddLegendaryGearForLife(string knightName, Arm arm)
	{
		Knight knight = arm == null ? null : GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		return WornByHero(arm, knight, knightName) ? GearGDS.instance().GetEnhanciveLife(arm.GDSID) : 0;
	}

	public static int AddLegendaryGearForTroop(string knightName, Arm arm)
	{
		Knight knight = arm == null ? null : GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		return WornByHero(arm, knight, knightName) ? GearGDS.instance().GetEnhanciveTroop(arm.GDSID) : 0;
	}

	/// <summary>
	/// The same for a knight of a war report, which wore the arm.
	/// </summary>
	public static int AddLegendaryGearAttackForWarReport(Knight knight, Arm arm)
	{
		return ReportHero(knight, arm) ? GearGDS.instance().GetEnhanciveAttack(arm.GDSID) : 0;
	}

	public static int AddLegendaryGearLifeForWarReport(Knight knight, Arm arm)
	{
		return ReportHero(knight, arm) ? GearGDS.instance().GetEnhanciveLife(arm.GDSID) : 0;
	}

	public static int AddLegendaryGearTroopForWarReport(Knight knight, Arm arm)
	{
		return ReportHero(knight, arm) ? GearGDS.instance().GetEnhanciveTroop(arm.GDSID) : 0;
	}

	private static bool ReportHero(Knight knight, Arm arm)
	{
		if (knight == null || arm == null)
			return false;
		string heroes = GearGDS.instance().GetHeroGearInfo(arm.GDSID);
		return GearManagerCommon.IsEnhanceHero(heroes, CityOrderOf(knight), knight.Name);
	}
}
