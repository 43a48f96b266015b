/*
 * Settings screen with three on/off switches: client map, graphics and day/night. Init labels each
 * switch and loads its starting state, and each click handler stores the new value and may show a
 * notice about visual changes. The map switch keeps its own copy of the state in mapClientSetValue
 * and flips it itself, while the other two handlers read the switch's on flag.
 */
using System;

using UnityEngine;
using fortress;
using Map = fortress.Map;

[System.Serializable]
public class MapSwitchMenu : SubMenu
{
	public Label map_bg;
	public SoundItem itemMap;
	public Label gfx_bg;
	public SoundItem itemGfx;
	public Label dayNight_bg;
	public SoundItem itemDayNight;
	public Label labelNotice;
	/// <summary>
	/// Mirrors the client map setting, where 1 means on; it is seeded in Init and flipped on every
	/// map click.
	/// </summary>
	bool mapClientSetValue = false;
	
	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		title.txt = Data.getArString("Settings.Display");
		labelNotice.txt = string.Empty;
		itemMap.l_text.txt = Data.getArString("Settings.Map");
		itemMap.b_switch.OnClick = new Action<object>(itemMap_Click);
		itemMap.b_switch.textOn = Data.getArString("Settings.On");
		itemMap.b_switch.textOff = Data.getArString("Settings.Off");
		itemMap.b_switch.SetOn( Data.GetClientMapSetting() == 1);
		mapClientSetValue = Data.GetClientMapSetting() == 1;
		
		itemGfx.l_text.txt = Data.getArString("Settings.Gfx");
		itemGfx.b_switch.OnClick = new Action<object>(itemGfx_Click);
		itemGfx.b_switch.textOn = Data.getArString("Settings.On");
		itemGfx.b_switch.textOff = Data.getArString("Settings.Off");
		itemGfx.b_switch.SetOn(Map.GfxSwitch.IsEnabled);
		
		itemDayNight.l_text.txt = Data.getArString("Settings.DayNight");
		itemDayNight.b_switch.OnClick = new Action<object>(itemDayNight_Click);
		itemDayNight.b_switch.textOn = Data.getArString("Settings.On");
		itemDayNight.b_switch.textOff = Data.getArString("Settings.Off");
		itemDayNight.b_switch.SetOn(Map.DayNightSwitch.IsEnabled);
		
	}
	
	public virtual void itemMap_Click(object param)
	{
		bool mapClientSetOnValue = true;
		// Flipping the cached value, for example from true to false, turns the switch off and
		// stores 0.
		mapClientSetValue = !mapClientSetValue;
		itemMap.b_switch.SetOn(mapClientSetValue);
		if(mapClientSetValue == mapClientSetOnValue){
			Data.SetClientMapSetting( 1 );
		}
		else{
			Data.SetClientMapSetting( 0 );
		}
		// Stores 1 through SetOpenClientMapSetting after either choice.
		Data.SetOpenClientMapSetting( 1 );
		ShowNotice();
	}
	
	public virtual void itemGfx_Click(object param)
	{
		bool on = itemGfx.b_switch.on;
		Map.GfxSwitch.SetPlayerPref(on);
		ShowNotice();
	}
	
	public virtual void itemDayNight_Click(object param)
	{
		bool on = itemDayNight.b_switch.on;
		Map.DayNightSwitch.SetPlayerPref(on);
		// Turning day/night off stores the preference but shows no notice.
		if (on) ShowNotice();
	}	
	
	public override void DrawItem()
	{
		map_bg.Draw();
		gfx_bg.Draw();
		dayNight_bg.Draw();
		itemMap.Draw();
		itemGfx.Draw();
		itemDayNight.Draw();
		title.Draw();		
		btnBack.Draw();
		labelNotice.Draw();
	}
	
	void ShowNotice()
	{
		labelNotice.txt = Data.getArString("Settings.VisualSettingsChangeNotice");
	}
}
