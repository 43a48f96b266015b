/*
 * List row for one LevelUp.UnlockItem. SetRowData uses the building sheet for type 11 and the
 * default sheet otherwise. It resolves the tile name through TextureConfig, with the type cast to
 * TextureType, and copies the name and description. Draw renders the labels inside the row's rect.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockItem : ListItem
{
	public Label backLabel;

	public UnlockItem()
	{
	}

	public override void SetRowData(object data)
	{
		icon.useTile = true;
		LevelUp.UnlockItem item = data as LevelUp.UnlockItem;
		if (item.type == 11)
		{
			icon.tile.spt = TextureMgr.instance().BuildingSpt();
		}
		else
		{
			icon.tile.spt = TextureMgr.instance().DefaultSpt();
		}
		icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting((data as LevelUp.UnlockItem).texturePath, (TextureType)item.type);
		title.txt = item.name;
		description.txt = item.description;
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		backLabel.Draw();
		title.Draw();
		icon.Draw();
		description.Draw();
		GUI.EndGroup();
		return 0;
	}
}
