/*
 * Shows the gear of the player's knight and the enemy knight side by side, using the knights and
 * mounts held by the GearReport singleton. Init resets every equipment slot and sets the localized
 * side titles. setData fills both info panels, then places each arm in the slot at its Category
 * minus one and gives any unclaimed slot empty data. It then moves the slots and resizes the
 * backgrounds depending on whether the mount system is switched on. Update refreshes the slots
 * each frame, and Draw renders all parts inside this component's rect.
 */
using System;

using fortress;
using fortress.Controllers.Mount;
using UnityEngine;

[Serializable]
public class GearKnightReport : UIObject
{
	/// <summary>
	/// One slot per arm category, indexed by Category minus one in setData, so there must be at
	/// least as many entries as the highest category value.
	/// </summary>
	public KnightInfoEquipItem[] myArms;
	public KnightInfoEquipItem[] enemyArms;

	public KnightInfoMountItem myMount;
	public KnightInfoMountItem enemyMount;
	public ReportKnightInfo myInfo;
	public ReportKnightInfo enemyInfo;

	public Label myInfoBg;
	public Label enemyInfoBg;

	public Label mySideTitle;
	public Label enemySideTitle;
	private int[] drawSequence; 
	
	override public void Init ()
	{
		drawSequence = new int[] {1,0,4,2,3};
		
		// Each slot gets its list position and starts with null Data, which the empty-slot pass in
		// setData treats as unfilled.
		for(int i = 0;i<myArms.Length;i++)
		{
			myArms[i].Init();
			myArms[i].SetIndexInList(i);
			myArms[i].Data = null;
		}
		
		for(int i = 0;i<enemyArms.Length;i++)
		{
			enemyArms[i].Init();
			enemyArms[i].SetIndexInList(i);
			enemyArms[i].Data = null;
		}
		
		mySideTitle.txt = Data.getArString("Gear.MySide");
		enemySideTitle.txt = Data.getArString("Gear.EnemySide");
	}
	
	override public void Update ()
	{
		for(int i = 0;i<myArms.Length;i++)
		{
			myArms[i].Update();
			// Star mode is forced off for each slot every frame, after the slot's own Update.
			myArms[i].SetStarMode(false);
		}
		
		for(int i = 0;i<enemyArms.Length;i++)
		{
			enemyArms[i].Update();
			enemyArms[i].SetStarMode(false);
		}
	}
	
	override public int Draw ()
	{
		// Child rects are relative to this group, so every part moves with this component's rect.
		GUI.BeginGroup(rect);
		mySideTitle.Draw();
		enemySideTitle.Draw();
		enemyInfoBg.Draw();
		myInfoBg.Draw();
		
		for(int i = 0;i<myArms.Length;i++)
		{
			myArms[i].Draw();
		}

		for(int i = 0;i<enemyArms.Length;i++)
		{
			enemyArms[i].Draw();
		}
		
		myInfo.Draw();
		enemyInfo.Draw();
		
		myMount.Draw();
		enemyMount.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}

	virtual public void setData(object param)
	{
		Knight me = GearReport.Instance().Self;
		Knight enemy = GearReport.Instance().Enemy;

		// The info panels are filled even when a knight is null; the arm slots below are filled
		// only when both knights exist and the enemy ID is valid.
		enemyInfo.isWarReport = true;
		myInfo.isWarReport = true;
		myInfo.SetUIData(me);
		enemyInfo.SetUIData(enemy);

		//do arm
		if(me==null)
			return;
		// On any of these early returns the slots keep the data from the previous call, because
		// the clearing happens only after these checks.
		if(enemy==null)
			return;
		if(!enemy.IsIDValid())
			return;
		// Clearing first stops arms from an earlier report from staying in slots this knight does
		// not fill.
		for(int i = 0;i<myArms.Length;i++)
			myArms[i].Data = null;
		for(int i = 0;i<enemyArms.Length;i++)
			enemyArms[i].Data = null;
		Arm[] myGear = me.Arms;
		int length = myGear.Length;
		
		KnightInfoEquipItem.UIData ud = null;
		for(int i = 0;i<length;i++)
		{
			if(myGear[i] != null)
			{
				// Category is 1-based: an arm with Category 3 goes to myArms[2], and a Category of
				// 0 or above myArms.Length throws IndexOutOfRangeException. If two arms share a
				// category, the later one replaces the earlier.
				ud = new KnightInfoEquipItem.UIData( myGear[i] , KnightInfoEquipItem.VisitSourceType.Mail );
				myArms[myGear[i].Category-1].isWarReport = true;
				myArms[myGear[i].Category-1].reportKnight = me;
				myArms[myGear[i].Category-1].SetUIData(ud);
			}
		}
		
		// Slots no arm claimed still get war-report settings and a UIData built with a null arm.
		for(int i = 0;i<myArms.Length;i++)
		{
			if(myArms[i].Data == null)
			{
				ud = new KnightInfoEquipItem.UIData( null , KnightInfoEquipItem.VisitSourceType.Mail );
				myArms[i].isWarReport = true;
				myArms[i].reportKnight = me;
				myArms[i].SetUIData(ud);
			}
		}
		
		// The enemy's arms follow the same Category minus one rule and the same empty-slot fill.
		Arm[] enemyGear = enemy.Arms;
		length = enemyGear.Length;
		
		for(int i = 0;i<length;i++)
		{
			if(enemyGear[i] != null)
			{
				ud = new KnightInfoEquipItem.UIData( enemyGear[i] , KnightInfoEquipItem.VisitSourceType.Mail );
				enemyArms[enemyGear[i].Category-1].isWarReport = true;
				enemyArms[enemyGear[i].Category-1].reportKnight = enemy;
				enemyArms[enemyGear[i].Category-1].SetUIData(ud);
			}
		}
		
		for(int i = 0;i<enemyArms.Length;i++)
		{
			if(enemyArms[i].Data == null)
			{
				ud = new KnightInfoEquipItem.UIData( null , KnightInfoEquipItem.VisitSourceType.Mail );
				enemyArms[i].isWarReport = true;
				enemyArms[i].reportKnight = enemy;
				enemyArms[i].SetUIData(ud);
			}
		}

		// With mounts on, the mount row pushes the slots down one 110-unit row. Slot i sits at
		// 450+110*i, so slot 2 is at 670, and the heights are 850 and 1010. With mounts off, slot
		// 2 is at 560 and the heights are 740 and 900.
		if (SingletonMonoBehaviour<MountManager>.Instance.MountSysSwitchOn){
			myMount.SetVisible(true);
			enemyMount.SetVisible(true);
			myMount.SetUIData(GearReport.Instance().SelfMount);
			enemyMount.SetUIData(GearReport.Instance().EnemyMount);
			for(int i = 0;i<myArms.Length;i++)
				{
					myArms[i].rect.y = 450+110*i;
				}
			for(int i = 0;i<enemyArms.Length;i++)
				{
				enemyArms[i].rect.y = 450+110*i;
				}
			myInfoBg.rect.height = 850;
			enemyInfoBg.rect.height = 850;
			// GearKnightReportPage runs AutoLayout on its scroll view right after setData, so the
			// layout uses this new height.
			rect.height = 1010;
		}else{
			myMount.SetVisible(false);
			enemyMount.SetVisible(false);
			for(int i = 0;i<myArms.Length;i++)
				{
				myArms[i].rect.y = 340+110*i;
				}
			for(int i = 0;i<enemyArms.Length;i++)
				{
				enemyArms[i].rect.y = 340+110*i;
				}
			myInfoBg.rect.height = 740;
			enemyInfoBg.rect.height = 740;
			rect.height = 900;
		}
		
	}
	

}
