/*
 * Lets the player pick one of up to five of their cities as a radio-style choice. The selection
 * lives in each CityInfo's Selected flag. When an item's toggle turns on, selectedIndexChanged
 * first clears the flag on every city, and then the item sets its own city's flag. Each item
 * copies that flag back into its toggle when drawn. SetData must run before SelectedCity or Draw
 * so that each slot holds its city.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class CitySelector : UIObject
{
	public CitySelectorItem city0;
	public CitySelectorItem city1;
	public CitySelectorItem city2;
	public CitySelectorItem city3;
	public CitySelectorItem city4;
	private CitySelectorItem[] citiesUI;
	public CitySelector()
	{
		citiesUI = new CitySelectorItem[]
		{
			city0,
			city1,
			city2,
			city3,
			city4
		};
	}
	public override void Init()
	{
		citiesUI = new CitySelectorItem[]
		{
			city0,
			city1,
			city2,
			city3,
			city4
		};
		int i = 0;
		while (i < Extensions.get_length(citiesUI))
		{
			citiesUI[i].On_SelectedIndexChanged = new AEA(selectedIndexChanged);
			citiesUI[i].Init();
			i++;
		}
	}
	public virtual void selectedIndexChanged(ToggleButton tb, bool val)
	{
		// Clearing every city before the item marks its own leaves the newly chosen city as the
		// only one marked.
		UnityScript.Lang.Array cities = MyCitiesController.MyCities();
		int i = 0;
		while (i < cities.length)
		{
			(cities[i] as CityInfo).Selected = false;
			i++;
		}
	}
	public virtual CityInfo SelectedCity()
	{
		CityInfo result = null;
		UnityScript.Lang.Array cities = MyCitiesController.MyCities();
		int i = 0;
		int slotCount = Extensions.get_length(citiesUI);
		// Only slots backed by a city are checked; returns null when none is selected.
		while (i < cities.length && i < slotCount)
		{
			if (this.citiesUI[i].Selected)
			{
				result = this.citiesUI[i].City;
				break;
			}
			i++;
		}
		return result;
	}
	public virtual void SetData()
	{
		UnityScript.Lang.Array cities = MyCitiesController.MyCities();
		// The first city is selected by default.
		if (cities.length > 0)
		{
			(cities[0] as CityInfo).Selected = true;
		}
		int i = 0;
		int slotCount = Extensions.get_length(citiesUI);
		while (i < cities.length && i < slotCount)
		{
			CitySelectorItem item = this.citiesUI[i];
			object city = cities[i];
			if (!(city is CityInfo))
			{
				// Entries that are not already CityInfo are converted at runtime.
				city = RuntimeServices.Coerce(city, typeof(CityInfo));
			}
			item.SetData((CityInfo)city);
			i++;
		}
	}
	public override void Update()
	{
	}
	public override int Draw()
	{
		UnityScript.Lang.Array cities = MyCitiesController.MyCities();
		int i = 0;
		int slotCount = Extensions.get_length(this.citiesUI);
		// A player with three cities sees three slots; with more than five cities, only the first
		// five are shown.
		while (i < cities.length && i < slotCount)
		{
			citiesUI[i].Draw();
			i++;
		}
		return 0;
	}
}
