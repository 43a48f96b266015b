/*
 * Popup that lists the prizes attached to one score goal. OnPush turns each entry of the passed
 * HashObject's "reward" field into an InventoryInfo with an id and a quantity, then hands the list
 * to the scroll list. OnPopOver clears the list, and the close button pops the menu.
 */
using System;
using fortress;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class EventGoalAwardPreviewMenu : PopMenu
{
	public Label bg_Line;

	public Label description;

	public ScrollList prizeList;

	public NewSubItem subItem;

	private Array m_prizeDataList;

	public EventGoalAwardPreviewMenu()
	{
		// One reusable Array backs the list and is emptied on each push, so prizes from an earlier
		// goal do not carry over.
		m_prizeDataList = new Array();
	}

	public override void Init()
	{
		base.Init();
		prizeList.Init(subItem);
		title.txt = Data.getArString("EventCenter.Awards");
		description.txt = Data.getArString("Allianceboss.list");
		btnClose.OnClick = new Action(CloseMenu);
	}

	public override void DrawItem()
	{
		bg_Line.Draw();
		prizeList.Draw();
		btnClose.Draw();
		description.Draw();
	}

	public override void OnPush(object param)
	{
		HashObject hashObject = param as HashObject;
		m_prizeDataList.Clear();
		if (hashObject["reward"] != null)
		{
			// Reward entries are read as the values of the "reward" object. Each entry has "id"
			// and "num", which become the item id and the quantity.
			Array objectValues = Global.GetObjectValues(hashObject["reward"]);
			if (objectValues.length > 0)
			{
				HashObject hashObject2 = null;
				for (int i = 0; i < objectValues.length; i++)
				{
					hashObject2 = (objectValues[i] as HashObject);
					InventoryInfo inventoryInfo = new InventoryInfo();
					inventoryInfo.id = Global.INT32(hashObject2["id"]);
					inventoryInfo.quant = Global.INT32(hashObject2["num"]);
					m_prizeDataList.Push(inventoryInfo);
				}
			}
		}
		// The scroll list gets data only when at least one prize was built.
		if (m_prizeDataList.Count > 0)
		{
			prizeList.SetData(m_prizeDataList);
		}
	}

	public override void OnPopOver()
	{
		prizeList.Clear();
	}

	public override void Update()
	{
		prizeList.Update();
	}

	public virtual void CloseMenu()
	{
		MenuMgr.instance.PopMenu(string.Empty);
	}
}
