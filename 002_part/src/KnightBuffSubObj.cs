/*
 * Builds and draws the battle report's buff comparison as a sub-object held inside a scroll view,
 * with one column for the viewer's side and one for the opposing side. setData reads the "header"
 * HashObject from a Hashtable parameter and loads both knights from GearReport. It then works out
 * which of the report's "s0"/"s1" sides belongs to the viewer and fills three buff rows per side
 * from the header's "boxContent". Unlike KnightBuff, it also places a viewer who fought in neither
 * role by alliance, and it adds debuff values to the user-boost rows. Draw renders the filled
 * parts inside rect.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using Boo.Lang;

[Serializable]
public class KnightBuffSubObj : UIObject
{
	/// <summary>
	/// Uses the "P2" format under the invariant culture: the value is scaled by 100 and printed
	/// with two decimals and a percent sign, so 0.05 gives 5.00 with a percent sign whatever the
	/// device locale.
	/// </summary>
	public virtual string ToPercentString(double input){
		return input.ToString("P2",CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Handles values typed as object by converting them to double first, then formats them the
	/// same way.
	/// </summary>
	public virtual string ToPercentString(object input){
		return System.Convert.ToDouble(input).ToString("P2",CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Integers are also scaled by 100, so 2 prints as 200.00 percent.
	/// </summary>
	public virtual string ToPercentString(int input){
		return input.ToString("P2",CultureInfo.InvariantCulture);
	}

	public ReportKnightInfo myInfo;
	public ReportKnightInfo enemyInfo;
	public Label myGuardianBuff;
	public Label myAtkBuff;
	public Label myDefBuff;

	public Label enemyGuardianBuff;
	public Label enemyAtkBuff;
	public Label enemyDefBuff;

	public Label myEdgeBg;
	public Label enemyEdgeBg;
	public ReportBuffItem[] mybuffItems;
	public ReportBuffItem[] enemybuffItems;

	public Label mySideTitle;
	public Label enemySideTitle;

	/// <summary>
	/// Returns without touching any UI element if the parameter is not a Hashtable or has no
	/// HashObject under "header"; both knight panels are set before the boost check, so they update
	/// even when the rows do not.
	/// </summary>
	public virtual void setData(object param){
		Hashtable data_param = param as Hashtable;
		if(data_param == null)
			return ;
		HashObject data = data_param["header"] as HashObject;
		if(data == null)
			return ;

		Knight myData = GearReport.Instance().Self;
		Knight enemyData = GearReport.Instance().Enemy;
		myInfo.SetUIData(myData);
		enemyInfo.SetUIData(enemyData);

		// isMine is the index of the viewer's side within the "s0"/"s1" boost keys, and 1 - isMine
		// is the other side's.
		int isMine = 0;

		int mydefencderUid = ((fortress.Data) Datas.instance()).tvuid();
		int defenderUid = fortress.Global.INT32(data["defid"]);
		int attackerUid = fortress.Global.INT32(data["attackid"]);
		// When the viewer's uid matches neither attackid nor defid, the side is chosen by alliance
		// membership instead of by uid; any alliance id other than side0AllianceId gives side 1.
		if(attackerUid != mydefencderUid && defenderUid != mydefencderUid)
		{
			int alliance1_aid = fortress.Global.INT32(data["side0AllianceId"]);
			// Side 0 is the defender's, so belonging to its alliance gives 0, as the defender gets
			// in the direct case below.
			if(Alliance.getInstance().MyAllianceId == alliance1_aid)
			{
				isMine = 0;
			}
			else
			{
				isMine = 1;
			} 
		}
		else if(mydefencderUid == defenderUid)
		{
			isMine = 0;
		}
		else
		{
			// Reached when the viewer is the attacker: with uid 7, attackid 7 and defid 9, isMine
			// becomes 1, so the own rows read "s1" keys and the enemy rows read "s0" keys.
			isMine = 1;
		}

		HashObject boxContent = data["boxContent"] as HashObject;
		// Returns before any row is rewritten when one of these three entries is absent, so the
		// rows keep their earlier data.
		if(boxContent["s0atkUserBoost"] == null || boxContent["s0atkCityBoost"] == null || boxContent["s1atkUserBoost"] == null)
			return ;
		Hashtable datum;
		// Row 0 holds the user boosts: the "up" fields show the attack value and the "down" fields
		// the defense value, each with a localized caption from getArString.
		Hash __tempHash0 = new Hash();
        __tempHash0.Add( "nameKey" , "Common.BattleBuff" );
        __tempHash0.Add( "iconType" , 0 );
        __tempHash0.Add( "upimage" , "i261" );
        __tempHash0.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash0.Add( "upnum" , ToPercentString( boxContent["s" + isMine + "atkUserBoost"].Value ) );
        __tempHash0.Add( "downimage" , "i271" );
        __tempHash0.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash0.Add( "downnum" , ToPercentString( boxContent["s" + isMine + "defUserBoost"].Value ) );

        // Only the user-boost rows get these extra debuff fields, read from the same side's
        // "deatkUserBoost" and "dedefUserBoost" keys; rows 1 and 2 carry none.
        __tempHash0.Add( "debuffupimage" , "buff_292");
        __tempHash0.Add( "debuffupname" , fortress.Data.getArString( "Common.AttackDebuff" ) );
        __tempHash0.Add( "debuffupnum" , ToPercentString( boxContent["s" + isMine + "deatkUserBoost"].Value ) );
        __tempHash0.Add( "debuffdownimage" , "buff_312" );
        __tempHash0.Add( "debuffdownname" , fortress.Data.getArString( "Common.DefenseDebuff" ) );
        __tempHash0.Add( "debuffdownnum" , ToPercentString( boxContent["s" + isMine + "dedefUserBoost"].Value ) );
		datum = __tempHash0;

		mybuffItems[0].SetData(datum);
		// Row 1 shows the tech boosts, marked with iconType 1, and has no debuff fields.
		Hash __tempHash1 = new Hash();
        __tempHash1.Add( "nameKey" , "Common.ResearchBuff" );
        __tempHash1.Add( "iconType" , 1 );
        __tempHash1.Add( "upimage" , "timg_8" );
        __tempHash1.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash1.Add( "upnum" , ToPercentString( boxContent["s" + isMine + "atkTechBoost"].Value ) );
        __tempHash1.Add( "downimage" , "timg_15" );
        __tempHash1.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash1.Add( "downnum" , ToPercentString( boxContent["s" + isMine + "defTechBoost"].Value ) );
		datum = __tempHash1;

		mybuffItems[1].SetData(datum);
		// Row 2 shows the city boosts, marked with iconType 2; each buff array is indexed from 0
		// to 2, so it needs at least three items.
		Hash __tempHash2 = new Hash();
        __tempHash2.Add( "nameKey" , "Common.CityBuff" );
        __tempHash2.Add( "iconType" , 2 );
        __tempHash2.Add( "upimage" , "buff_icon_attack" );
        __tempHash2.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash2.Add( "upnum" , ToPercentString( boxContent["s" + isMine + "atkCityBoost"].Value ) );
        __tempHash2.Add( "downimage" , "buff_icon_defend" );
        __tempHash2.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash2.Add( "downnum" , ToPercentString( boxContent["s" + isMine + "defCityBoost"].Value ) );
		datum = __tempHash2;
		mybuffItems[2].SetData(datum);

		// The opposing side's rows repeat the same three layouts, including the debuff fields on
		// row 0, but take the prefix 1 - isMine.
		Hash __tempHash3 = new Hash();
        __tempHash3.Add( "nameKey" , "Common.BattleBuff" );
        __tempHash3.Add( "iconType" , 0 );
        __tempHash3.Add( "upimage" , "i261" );
        __tempHash3.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash3.Add( "upnum" , ToPercentString( boxContent["s" + (1-isMine) + "atkUserBoost"].Value ) );
        __tempHash3.Add( "downimage" , "i271" );
        __tempHash3.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash3.Add( "downnum" , ToPercentString( boxContent["s" + (1-isMine) + "defUserBoost"].Value ) );

        __tempHash3.Add( "debuffupimage" , "buff_292");
        __tempHash3.Add( "debuffupname" , fortress.Data.getArString( "Common.AttackDebuff" ) );
        __tempHash3.Add( "debuffupnum" , ToPercentString( boxContent["s" + (1-isMine) + "deatkUserBoost"].Value ) );
        __tempHash3.Add( "debuffdownimage" , "buff_312" );
        __tempHash3.Add( "debuffdownname" , fortress.Data.getArString( "Common.DefenseDebuff" ) );
        __tempHash3.Add( "debuffdownnum" , ToPercentString( boxContent["s" + (1-isMine) + "dedefUserBoost"].Value ) );
		datum = __tempHash3;

		enemybuffItems[0].SetData(datum);
		Hash __tempHash4 = new Hash();
        __tempHash4.Add( "nameKey" , "Common.ResearchBuff" );
        __tempHash4.Add( "iconType" , 1 );
        __tempHash4.Add( "upimage" , "timg_8" );
        __tempHash4.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash4.Add( "upnum" , ToPercentString( boxContent["s" + (1-isMine) + "atkTechBoost"].Value ) );
        __tempHash4.Add( "downimage" , "timg_15" );
        __tempHash4.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash4.Add( "downnum" , ToPercentString( boxContent["s" + (1-isMine) + "defTechBoost"].Value ) );
		datum = __tempHash4;

		enemybuffItems[1].SetData(datum);
		Hash __tempHash5 = new Hash();
        __tempHash5.Add( "nameKey" , "Common.CityBuff" );
        __tempHash5.Add( "iconType" , 2 );
        __tempHash5.Add( "upimage" , "buff_icon_attack" );
        __tempHash5.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash5.Add( "upnum" , ToPercentString( boxContent["s" + (1-isMine) + "atkCityBoost"].Value ) );
        __tempHash5.Add( "downimage" , "buff_icon_defend" );
        __tempHash5.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash5.Add( "downnum" , ToPercentString( boxContent["s" + (1-isMine) + "defCityBoost"].Value ) );
		datum = __tempHash5;
		enemybuffItems[2].SetData(datum);
	}

	public override int Draw()
	{

		// BeginGroup makes each child's rect relative to rect and must be matched by the EndGroup
		// below; both buff arrays are drawn by the fixed indices 0 to 2.
		GUI.BeginGroup(rect);

		mySideTitle.Draw();
		enemySideTitle.Draw();
		myInfo.Draw();
		enemyInfo.Draw();
		myEdgeBg.Draw();
		enemyEdgeBg.Draw();
		mybuffItems[0].Draw();
		mybuffItems[1].Draw();
		mybuffItems[2].Draw();
		enemybuffItems[0].Draw();
		enemybuffItems[1].Draw();
		enemybuffItems[2].Draw();

		GUI.EndGroup();

		return 0;
	}

}
