using System;
using UnityEngine;

/// <summary>
/// A row of the wall's defences (WallTroops): the defence, its description and how many the player
/// owns; its button opens the defence's training in the wall's menu.
/// </summary>
[Serializable]
public class WallTroopItem : ListItem
{
	public Label owned;

	protected Walls.TroopInfo troopInfo;

	public override void SetRowData(object data)
	{
		troopInfo = data as Walls.TroopInfo;
		title.txt = troopInfo.troopName;
		description.txt = troopInfo.description;
		owned.txt = fortress.Data.getArString("Common.Owned") + ": " + fortress.Global.NumSimlify(troopInfo.owned);
		btnSelect.txt = fortress.Data.getArString("Common.Train");
		btnSelect.clickParam = troopInfo;
		btnSelect.OnClick = new Action<object>(delegate(object param)
		{
			WallMenu wallMenu = MenuMgr.getInstance().getMenu("WallMenu") as WallMenu;
			if (wallMenu) wallMenu.ClickTroop(param);
		});
	}

	public override void UpdateData()
	{
		troopInfo.owned = Walls.instance().getUnitCountForType(troopInfo.typeId);
		owned.txt = fortress.Data.getArString("Common.Owned") + ": " + fortress.Global.NumSimlify(troopInfo.owned);
	}

	public override int Draw()
	{
		if (!visible || troopInfo == null)
			return 0;
		GUI.BeginGroup(rect);
		title.Draw();
		description.Draw();
		owned.Draw();
		btnSelect.Draw();
		GUI.EndGroup();
		return -1;
	}
}
