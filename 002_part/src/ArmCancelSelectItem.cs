/*
 * Draws one list row for an Arm: a bottom line, a name background, the name and a gear item, all
 * inside the row's rect. SetRowData hands the object to Data, which fills the gear item and the
 * name text and colours the name by the arm's rarity.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class ArmCancelSelectItem : ListItem
{

	public GearScrollViewItem mainItem;

	public Label bottomLine;
	public Label nameBg;
	public Label armName;

	private Arm mData;

	private int maxSkillNumber;

	public ArmCancelSelectItem ():base ()
	{ 
		maxSkillNumber = 4;
	}


	//and Draw () Function
	public override int Draw ()
	{

		GUI.BeginGroup (rect);
		
		bottomLine.Draw ();

		nameBg.Draw ();
		armName.Draw ();

		mainItem.Draw ();

		GUI.EndGroup ();

		return 0;
	}

	public override void SetRowData (object aObject)
	{
		Data = aObject;
	}

	public virtual object Data { 
		set { 
			mData = value as Arm;

			// Null or non-Arm input returns early and leaves the previous row content shown.
			if (null == mData)
				return;


			mainItem.SetRowData (mData);
			armName.txt = GearManager.Instance ().GetArmName (mData).ToString ();


			int aArmRare = 0;
			if (null != mData)
				aArmRare = mData.Rare;

				
			Color aColor = GearManagerCommon.GetRareColor (aArmRare);
            armName.SetTextColor(aColor);
			
		}
	}

	public override void Update ()
	{

	}

	public override void Init ()
	{
		mainItem.Init ();
	}
}
