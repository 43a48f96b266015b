/*
 * Popup describing one troop type. Init sets the fixed parts once: the upkeep caption, the upkeep
 * value's x position 10 units after it, and the tiled icon, type and ribbon labels. OnPush takes a
 * Barracks.TroopInfo and fills the star ratings, stat texts, icon, ribbon, description and
 * optional win/lose character lines. It also lays those lines out vertically from their text
 * heights. DrawItem and DrawStats then draw everything in a fixed order.
 */
using System;
using UnityEngine;

[Serializable]
public class RallyTroopPopup : PopMenu
{
	public StarRating attack;
	public StarRating health;
	
	public Label load;
	public Label speed;
	
	public Label icon;
	public Label troopName;
	public SimpleLabel description;
	
	public Label propertyBack;
	
	public Label win;
	public Label lose;
	
	public Label upkeepTitle;
	public Label upkeep;

	public Label might;
	public StarRating level;
	
	public Label l_type;
	public Label l_ribbon;

	protected Barracks.TroopInfo troopInfo;
	public RallyTroopPopup ()
	{
	}

	public override void Start ()
	{
		
	}
	
	public override void Init ()
	{
		base.Init ();
		upkeepTitle.txt = fortress.Data.getArString("Common.UpKeep")+": ";
		// The upkeep value sits 10 units right of the caption's measured width, so the caption
		// text must be set first.
		upkeep.rect.x = upkeepTitle.rect.x+upkeepTitle.GetWidth ()+10;
		
		icon.useTile = true;
		l_type.useTile = true;
		l_type.drawTileByGraphics = true;
		l_type.tile.spt = TextureMgr.instance().UnitUISpt();
		level.Text = string.Empty;
		l_ribbon.useTile = true;
		l_ribbon.tile.spt = TextureMgr.instance().UnitUISpt();
		l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg",TextureType.HERO_CREST);
		l_ribbon.tile.SetSpriteEdge(1);
		l_ribbon.drawTileByGraphics = true;
	}
	
	public override void OnPush (object param)
	{
		troopInfo = param as Barracks.TroopInfo;
		
		attack.Text = fortress.Data.getArString("Common.Attack")+": ";
		// A zero rate appends "-" to the caption, so an empty star row reads as having no value.
		if (troopInfo.attackRate == 0)
			attack.Text = attack.Text + "-";
		attack.Rate = troopInfo.attackRate;
		
		health.Text = fortress.Data.getArString("Common.Life")+": ";
		if (troopInfo.lifeRate == 0)
			health.Text = health.Text + "-";
		health.Rate = troopInfo.lifeRate;
		
		load.txt = fortress.Data.getArString("Common.Load")+": "+troopInfo.load;
		speed.txt = fortress.Data.getArString("Common.Speed")+": "+troopInfo.speed;
		might.txt = fortress.Data.getArString("Common.Might")+": "+troopInfo.might;
		upkeep.txt = ""+troopInfo.upkeep;
		
		troopName.txt = troopInfo.troopName;
		string categoryStr = "ui_" + troopInfo.typeId;
		icon.tile.spt = TextureMgr.instance().UnitSpt();
		icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(categoryStr, TextureType.UNIT_PROPERTY);

		// Category 9 uses the golden ribbon background; all other categories use the plain one
		// also set in Init.
		if (troopInfo.category == 9) l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg_golden",TextureType.HERO_CREST);
		else l_ribbon.TileName = TextureConfig.instance().LoadTileNameFromSetting("level_system_bg",TextureType.HERO_CREST);
		
		description.txt = troopInfo.description;
		
		// When the lose string exists, the lose line grows to its text height and pushes the win
		// line down by that height plus 5. For example, lose at y 200 with height 30 puts win at y
		// 235. Without lose text, win takes lose's y.
		int start_y = (int)lose.rect.y;
		if (fortress.Data.IsExistString("UnitCharacter.u"+troopInfo.typeId+"_lose"))
		{
			lose.txt = fortress.Data.getArString("UnitCharacter.u"+troopInfo.typeId+"_lose");
			lose.rect.height = lose.GetTxtHeight();
			start_y = (int)(start_y + (lose.rect.height+5));
		}
		else
		{
			lose.txt = string.Empty;
		}
		
		if (fortress.Data.IsExistString("UnitCharacter.u"+troopInfo.typeId+"_win"))
		{
			win.txt = fortress.Data.getArString("UnitCharacter.u"+troopInfo.typeId+"_win");
			win.rect.y = start_y;
			win.rect.height = win.GetTxtHeight();
		}
		else
		{
			win.txt = string.Empty;
		}
		
		level.Rate = troopInfo.level;
		l_type.TileName = TextureConfig.instance().LoadTileNameFromSetting("troop_type" + troopInfo.actType,TextureType.HERO_CREST);
		// Centres the stars in a 70-wide band starting at x 45. For example, level 3 with 14-wide
		// stars gives 45 + (70-42)/2 = 59.
		level.rect.x = 45 + (70-level.starWidth * troopInfo.level) / 2;
	}
	
	public override void DrawItem ()
	{
		propertyBack.Draw ();
		troopName.Draw ();
		
		description.Draw ();
		DrawStats ();
		icon.Draw ();
		l_ribbon.Draw ();
		l_type.Draw();
		
		level.Draw();
	}
	
	public virtual void DrawStats ()
	{
		attack.Draw (); 
		health.Draw ();
		
		load.Draw ();
		speed.Draw ();
		upkeepTitle.Draw();
		upkeep.Draw();
		might.Draw();
		lose.Draw ();
		win.Draw ();
	}
}
