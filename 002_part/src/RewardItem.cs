/*
 * List row for one LevelUp.Reward. SetRowData picks the icon sheet by type (8 generic, 7 item, any
 * other left unchanged) and sets the tile name from texturePath. Draw renders the labels inside
 * the row's rect.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardItem : ListItem
{
	public Label backLabel;
	public Label frame;

	public RewardItem()
	{
	}

	public override void SetRowData(object data)
	{
		icon.useTile = true;
		int type = (data as LevelUp.Reward).type;
		if (type == 8)
		{
			icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		}
		else if (type == 7)
		{
			icon.tile.spt = TextureMgr.instance().ItemSpt();
		}
		icon.tile.name = (data as LevelUp.Reward).texturePath;
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		backLabel.Draw();
		title.Draw();
		icon.Draw();
		frame.Draw();
		description.Draw();
		GUI.EndGroup();
		return 0;
	}
}
