using System;
using UnityEngine;

/// <summary>
/// A prize row of the event award menus: an item (InventoryInfo) as SubItem shows it, or the
/// glory of the prize (GloryEventReward) with the glory icon and its count.
/// </summary>
[Serializable]
public class NewSubItem : SubItem
{
	public override void SetRowData(object data)
	{
		GloryEventReward glory = data as GloryEventReward;
		if (glory == null)
		{
			base.SetRowData(data);
			return;
		}
		m_data = null;
		pic.SetVisible(false);
		frame.SetVisible(false);
		gearItemColor.SetVisible(false);
		icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		icon.TileName = "buff_icon_glory";
		icon.SetVisible(true);
		title.txt = fortress.Data.getArString("Glory.TabTitle");
		title.SetVisible(true);
		description.txt = string.Empty + glory.gloryCount;
		description.SetVisible(true);
	}
}
