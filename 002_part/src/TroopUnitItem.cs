/*
 * Shows one troop cell, a unit icon with its localized unit name, drawn inside the cell's rect.
 */
using System;
using UnityEngine;
using fortress;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class TroopUnitItem : UIObject
{
	public UnitIcon unitIcon;

	public Label troopName;

	public virtual void SetData(int _id)
	{
		unitIcon.ID = _id;
		// Id 99 hides both the icon and the name, though the name text is still set below.
		if (_id == 99)
		{
			unitIcon.SetVisible(false);
			troopName.SetVisible(false);
		}
		else
		{
			unitIcon.ChangeTypeToTex();
			int levelX = 82;
			UnityEngine.Rect region = unitIcon.level.Region;
			// Moves the icon's level region to x 82, keeping its other coordinates.
			region.x = levelX;
			unitIcon.level.Region = region;
			unitIcon.SetVisible(true);
			troopName.SetVisible(true);
		}
		// The key is "unitName.u" + id; for example, id 5 gives "unitName.u5".
		troopName.txt = fortress.Data.getArString(RuntimeServices.op_Addition(RuntimeServices.op_Addition("unitName.", "u"), _id));
	}

	public override int Draw()
	{
		GUI.BeginGroup(base.rect);
		unitIcon.Draw();
		troopName.Draw();
		GUI.EndGroup();
		return 0;
	}
}
