/*
 * Draws the description and select button inside the slot's rect; a hidden slot reports itself for
 * removal.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ShortcutSlot:ListItem
{
	public override bool willBeRemoved()
	{
		return !this.visible;
	}
	public override int Draw()
	{

		GUI.BeginGroup(rect);
		
		this.description.Draw();
		this.btnSelect.Draw();		

		GUI.EndGroup();

		return 0;
	}
}
