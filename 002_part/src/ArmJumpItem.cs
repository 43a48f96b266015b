/*
 * A list row labelled for one of three gear actions, chosen by curDest. Init fills the inherited
 * title and description with localized strings for that action. When the row is visible, Draw
 * paints the icon background and line in the row's rect, then lets the base class draw the rest.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class ArmJumpItem:ListItem
{

	public Label line;
	public Label iconBg;

	[System.Serializable]
	public enum Destination
	{
		upgrade = 0,
		enhance,
		embed
	}

	public  Destination curDest;

	public ArmJumpItem ():base ()
	{
	}


	public override void Init ()
	{

		switch (curDest) {
				
		case Destination.upgrade:
			title.txt = fortress.Data.getArString ("Gear.Upgrade");
			description.txt = fortress.Data.getArString ("Gear.UpgradeDesc");
			break;

		case Destination.enhance:
			title.txt = fortress.Data.getArString ("Gear.Enhance");
			description.txt = fortress.Data.getArString ("Gear.EnhanceDesc");
			break;

		case Destination.embed:
			title.txt = fortress.Data.getArString ("Gear.Embed");
			description.txt = fortress.Data.getArString ("Gear.EmbedDesc");
			break;
		}
		
	}




	//and Draw () Function
	public override int Draw ()
	{
		
		if (!visible) {

			return 0;
		}


		GUI.BeginGroup (rect);
		
		iconBg.Draw ();
		
		GUI.EndGroup ();


		GUI.BeginGroup (rect);

		line.Draw ();

		GUI.EndGroup ();


		// Runs after both groups close, so whatever the base draws is painted over the icon
		// background and line.
		base.Draw ();
		

		return 0;
	}
}
