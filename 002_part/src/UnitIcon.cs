using System;
using UnityEngine;

/// <summary>
/// A troop's badge as the troop lists and the gear skill targets show it: the troop's picture (the
/// tile "ui_" + its id), its type icon ("troop_type" + its act type), and its level as stars over a
/// ribbon, golden for the troops of category 9.
/// </summary>
[Serializable]
public class UnitIcon : UIObject
{
	public Label icon;
	public Label ribbon;
	public Label type;
	public StarRating level;

	private int unitId;
	private int unitType;
	private int unitLevel;
	private int unitCategory;

	public override void Init()
	{
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().UnitSpt();
		type.useTile = true;
		type.tile.spt = TextureMgr.instance().UnitUISpt();
		ribbon.useTile = true;
		ribbon.tile.spt = TextureMgr.instance().UnitUISpt();
		ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg", TextureType.RESEARCH_UI);
		level.Text = string.Empty;
		DrawTileByGraphics = true;
	}

	public virtual int UnitId
	{
		get
		{
			return unitId;
		}
		set
		{
			unitId = value;
			icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting("ui_" + value, TextureType.TEXTURE_UNIT);
		}
	}

	public virtual int UnitType
	{
		get
		{
			return unitType;
		}
		set
		{
			unitType = value;
			type.TileName = TextureConfig.instance().LoadTileNameFromSetting("troop_type" + value, TextureType.RESEARCH_UI);
		}
	}

	/// <summary>
	/// The stars are centred over the ribbon: 3 stars of 14 over a 70 wide ribbon start 14 in.
	/// </summary>
	public virtual int UnitLevel
	{
		get
		{
			return unitLevel;
		}
		set
		{
			unitLevel = value;
			level.Rate = value;
			level.rect.x = ribbon.rect.x + (ribbon.rect.width - level.starWidth * value) / 2;
		}
	}

	public virtual int UnitCategory
	{
		get
		{
			return unitCategory;
		}
		set
		{
			unitCategory = value;
			string ribbonName = value == 9 ? "level_system_bg_golden" : "level_system_bg";
			ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting(ribbonName, TextureType.RESEARCH_UI);
		}
	}

	/// <summary>
	/// The troop by its id alone: its type, level and category come from the troop data. An id the
	/// troop data does not hold (99 stands for every troop) sets the picture only.
	/// </summary>
	public virtual object ID
	{
		set
		{
			int id = fortress.Global.INT32(value);
			UnitId = id;
			if (GDS_Troop.instance().IsTroop("u", id))
			{
				UnitType = GDS_Troop.instance().GetAttributeFromAttrType("u", id, 11);
				UnitLevel = GDS_Troop.instance().GetAttributeFromAttrType("u", id, 7);
				UnitCategory = GDS_Troop.instance().GetAttributeFromAttrType("u", id, 12);
			}
		}
	}

	/// <summary>
	/// Tiles drawn by Graphics are quick but ignore the GUI's groups and clipping; a row partly out
	/// of its list draws them through the GUI instead.
	/// </summary>
	public virtual object DrawTileByGraphics
	{
		set
		{
			bool byGraphics = (bool)value;
			icon.drawTileByGraphics = byGraphics;
			type.drawTileByGraphics = byGraphics;
			ribbon.drawTileByGraphics = byGraphics;
			level.drawTileByGraphics = byGraphics;
		}
	}

	/// <summary>
	/// For an icon drawn inside a scaled card (the gear tip): its tiles are drawn as textures
	/// through the GUI, which follows the card's matrix, and never by Graphics.
	/// </summary>
	public virtual void ChangeTypeToTex()
	{
		DrawTileByGraphics = false;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		icon.Draw();
		ribbon.Draw();
		type.Draw();
		level.Draw();
		GUI.EndGroup();
		return 0;
	}
}
