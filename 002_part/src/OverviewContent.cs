using System;
using UnityEngine;

/// <summary>
/// The castle's overview tab: one row per founded city, on the first sub-tab with the city's
/// stock and hourly output of each resource (gold to ore), on the second with its population and
/// happiness. The rows stand in a navigator, whose root the menu goes back to when it closes.
/// </summary>
[Serializable]
public class OverviewContent : UIObject
{
	public ToolBar toolBar;
	public UIList cityList;
	public ListItem rowTemplate;
	public NavigatorController navigatorController;

	protected int shownTab = -1;

	public override void Init()
	{
		toolBar.Init();
		toolBar.toolbarStrings = new string[] { fortress.Data.getArString("Common.Resources"), fortress.Data.getArString("Common.Population") };
		toolBar.selectedIndex = 0;
		cityList.growDown = true;
		cityList.Init();
		navigatorController = new NavigatorController();
		navigatorController.push(cityList);
	}

	/// <summary>
	/// Fills the rows for the selected sub-tab from the seed.
	/// </summary>
	public virtual void setData()
	{
		Clear();
		shownTab = toolBar.selectedIndex;
		HashObject seed = GameMain.instance().getSeed();
		Resource resource = Resource.instance();
		for (int i = 0; seed["cities"][fortress.Global.ap + i] != null; i++)
		{
			HashObject city = seed["cities"][fortress.Global.ap + i];
			int cityId = fortress.Global.INT32(city[fortress.Global.ap + 0]);
			ListItem row = UnityEngine.Object.Instantiate(rowTemplate) as ListItem;
			row.title.txt = fortress.Global.GetString(city[fortress.Global.ap + 1])
				+ " (" + fortress.Global.INT32(city[fortress.Global.ap + 2]) + "," + fortress.Global.INT32(city[fortress.Global.ap + 3]) + ")";
			string text = string.Empty;
			if (shownTab == 0)
			{
				for (int type = 0; type <= 4; type++)
				{
					text += fortress.Data.getArString("ResourceName." + fortress.Global.ap + type) + ": "
						+ fortress.Global.NumFormat((long)resource.getCountForType(type, cityId))
						+ " (" + (type == 0 ? resource.TaxRevenue(cityId) : resource.getFinalResourceProductivity(cityId, type)) + "/h)\n";
				}
			}
			else
			{
				text = fortress.Data.getArString("Common.Population") + ": " + (long)resource.populationCount(cityId) + "/" + (long)resource.populationCap(cityId)
					+ "\n" + fortress.Data.getArString("Common.Happiness") + ": " + resource.populationHappiness(cityId);
			}
			row.description.txt = text;
			row.SetID(cityId);
			cityList.AddItem(row);
		}
	}

	public override void Update()
	{
		if (toolBar.selectedIndex != shownTab)
			setData();
		navigatorController.u_Update();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		toolBar.Draw();
		navigatorController.DrawItems();
		GUI.EndGroup();
		return -1;
	}

	public override void Clear()
	{
		for (int i = 0; i < cityList.items.length; i++)
			UIObject.TryDestroy(cityList.items[i] as UIObject);
		cityList.Clear();
	}
}
