using System;
using UnityEngine;

/// <summary>
/// A page of the city tab of the player info: a founded city with its tile and a field to rename
/// it (with the rename item), or a slot still to found with the level it asks for and, once that
/// is met, a button that founds it.
/// </summary>
[Serializable]
public class CityItem : ListItem
{
	public TextField txtField;
	protected City city;

	public override void Init()
	{
		base.Init();
		txtField.Init();
		txtField.maxChar = LocaleHelper.GetMaxNameLimit();
	}

	public override void SetRowData(object data)
	{
		city = data as City;
		txtField.ClearField();
		UpdateData();
	}

	public override void UpdateData()
	{
		if (city == null)
			return;
		bool founded = city.state == CityState.ALIVE;
		txtField.SetVisible(founded);
		btnSelect.SetVisible(true);
		if (founded)
		{
			title.txt = city.cityName;
			description.txt = fortress.Data.getArString("Common.Coordinates") + ": " + city.x + "," + city.y;
			btnSelect.txt = fortress.Data.getArString("itemName.i923");
			btnSelect.OnClick = new Action(Rename);
			return;
		}
		title.txt = fortress.Data.getArString(city.citySequence == CityQueue.instance().LakeTownSequence ? "Mycity.CreateLakeTown" : "Mycity.CreateNew");
		if (city.state == CityState.INCOMING)
		{
			description.txt = fortress.Data.getArString("Mycity.Soon");
			btnSelect.SetVisible(false);
			return;
		}
		int playerLevel = fortress.Global.INT32(GameMain.instance().getSeed()["player"]["title"]);
		description.txt = fortress.Data.getArString("Common.YourLevel") + ": " + fortress.Data.getArString("Common.Lv") + " " + playerLevel
			+ " / " + fortress.Data.getArString("Common.Lv") + " " + CityQueue.instance().RequiredLevel(city);
		btnSelect.SetVisible(city.bCreat);
		btnSelect.txt = fortress.Data.getArString("Mycity.CreateNew");
		btnSelect.OnClick = new Action(Found);
	}

	protected virtual void Rename()
	{
		MyItems.instance().setNewCityName(txtField.txt, city.cityId);
	}

	protected virtual void Found()
	{
		// With no plain chosen, the found menu starts from choosing one.
		MenuMgr.instance.PushMenu("CreatNewCity", new Boo.Lang.Hash() { { "plainId", null }, { "buildCity", city } }, "trans_pop");
		city.flash = false;
		CityQueue.instance().StopNote();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		base.Draw();
		GUI.BeginGroup(rect);
		txtField.Draw();
		GUI.EndGroup();
		return -1;
	}
}
