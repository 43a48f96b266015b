/*
 * Shows one city as a label plus a toggle inside a composite sized to the item. When the toggle
 * turns on, the item notifies the selector and then marks its own city selected. Draw copies the
 * city's flag back to the toggle, so the CityInfo flag, not the toggle, holds the selection.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class CitySelectorItem : UIObject
{
	public Label lblCityName;
	public ToggleButton rb;
	public ComposedUIObj com;
	public ICallable On_SelectedIndexChanged;
	private CityInfo cityInfo;
	public virtual bool Selected
	{
		get
		{
			return this.rb.selected;
		}
	}
	public virtual CityInfo City
	{
		get
		{
			return this.cityInfo;
		}
	}
	public override void Init()
	{
		this.com.rect = this.rect;
		this.com.component = new SimpleUIObj[]
		{
			this.lblCityName,
			this.rb
		};
		this.rb.valueChangedFunc2 = selectedIndexChanged;
	}
	public virtual void SetData(CityInfo city)
	{
		int cityOrderWithCityId = GameMain.instance().getCityOrderWithCityId(city.Id);
		// Order 99 gets its own localised name looked up by key; other cities show the generic
		// city text followed by their order number, such as City 2.
		if (cityOrderWithCityId == 99)
		{
			this.lblCityName.txt = string.Format("{0} ", Data.getArString("Common.City" + cityOrderWithCityId));
		}
		else
		{
			this.lblCityName.txt = string.Format("{0} {1} ", Data.getArString("Common.City"), cityOrderWithCityId);
		}
		this.cityInfo = city;
	}
	public virtual void selectedIndexChanged(ToggleButton tb, bool val)
	{
		bool flag = true;
		// Turning a toggle off is ignored; a city is only deselected when another one is chosen.
		if (val == flag)
		{
			if (!RuntimeServices.EqualityOperator(this.On_SelectedIndexChanged, null))
			{
				this.On_SelectedIndexChanged.Call(new object[]
				{
					tb,
					val
				});
			}
			this.cityInfo.Selected = true;
		}
	}
	public override void Update()
	{
	}
	public override int Draw()
	{
		this.rb.selected = this.cityInfo.Selected;
		this.com.Draw();
		return 0;
	}
}
