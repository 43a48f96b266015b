/*
 * Fills and draws a two-column battle report tab that compares the viewer's side with the opposing
 * side. OnPush reads the report header from its Hashtable parameter and loads both knights from
 * the GearReport singleton. It then decides which of the report's two sides, "s0" or "s1", belongs
 * to the viewer, and builds one row of attack and defense boost values for each of three buff
 * categories per side. Draw renders the titles, knight panels, edge backgrounds and the six buff
 * rows inside the tab's rect. The rows show real data only after OnPush has filled them, and both
 * buff arrays need at least three items.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using Boo.Lang;

[Serializable]
public class KnightBuff : TabContentUIObject
{
	/// <summary>
	/// Formats with the "P2" specifier under the invariant culture, so the value is multiplied by
	/// 100 and shown with two decimals and a percent sign whatever the device locale; 0.125 yields
	/// 12.50 with a percent sign.
	/// </summary>
	public virtual string ToPercentString(double input){
		return input.ToString("P2",CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Handles values typed as object by converting them to double first, then formats them the
	/// same way as the typed overloads.
	/// </summary>
	public virtual string ToPercentString(object input){
		return System.Convert.ToDouble(input).ToString("P2",CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// An integer is also treated as a fraction, so 1 yields 100.00 percent rather than 1 percent.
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
	/// Leaves every label and row untouched when the parameter is not a Hashtable or has no
	/// HashObject under "header".
	/// </summary>
	public override void OnPush(object param){
		Hashtable data_param = param as Hashtable;
		if(data_param == null)
			return ;
		HashObject data = data_param["header"] as HashObject;
		if(data == null)
			return ;
		// The knight panels are filled from the GearReport singleton rather than from the header,
		// so they update even if the boost check below returns early.
		Knight myData = GearReport.Instance().Self;
		Knight enemyData = GearReport.Instance().Enemy;
		myInfo.SetUIData(myData);
		enemyInfo.SetUIData(enemyData);

		// isMine is the index of the viewer's side in the "s0"/"s1" boost keys: 0 when the current
		// user's id equals defid, otherwise 1. Example: a viewer who defended gets 0, so the own
		// rows read "s0atkUserBoost" and the enemy rows read "s1atkUserBoost" through 1 - isMine.
		int defenderUid = fortress.Global.INT32(data["defid"]);
		int isMine;
		if( ((fortress.Data) Datas.instance()).tvuid() == defenderUid)
		{
			isMine = 0;
		}
		else
		{
			isMine = 1;
		}

		HashObject boxContent = data["boxContent"] as HashObject;
		// Returns before any buff row is rewritten when one of these three entries is absent, so
		// the rows keep the data they held before.
		if(boxContent["s0atkUserBoost"] == null || boxContent["s0atkCityBoost"] == null || boxContent["s1atkUserBoost"] == null)
			return ;

		Hashtable datum;
		// Row 0 of each side holds the user boosts: the "up" fields carry the attack value and the
		// "down" fields the defense value, each with a localized caption from getArString.
		Hash __tempHash0 = new Hash();
        __tempHash0.Add( "nameKey" , "Common.BattleBuff" );
        __tempHash0.Add( "iconType" , 0 );
        __tempHash0.Add( "upimage" , "i261" );
        __tempHash0.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash0.Add( "upnum" , ToPercentString( boxContent["s" + isMine + "atkUserBoost"].Value ) );
        __tempHash0.Add( "downimage" , "i271" );
        __tempHash0.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash0.Add( "downnum" , ToPercentString( boxContent["s" + isMine + "defUserBoost"].Value ) );
		datum = __tempHash0;

		mybuffItems[0].SetData(datum);
		// Row 1 carries the tech boosts, marked with iconType 1.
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
		// Row 2 carries the city boosts, marked with iconType 2.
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

		// The enemy rows mirror the viewer's rows field for field but read the other side's
		// prefix, 1 - isMine.
		Hash __tempHash3 = new Hash();
        __tempHash3.Add( "nameKey" , "Common.BattleBuff" );
        __tempHash3.Add( "iconType" , 0 );
        __tempHash3.Add( "upimage" , "i261" );
        __tempHash3.Add( "upname" , fortress.Data.getArString( "Common.Upname" ) );
        __tempHash3.Add( "upnum" , ToPercentString( boxContent["s" + (1-isMine) + "atkUserBoost"].Value ) );
        __tempHash3.Add( "downimage" , "i271" );
        __tempHash3.Add( "downname" , fortress.Data.getArString( "Common.Downname" ) );
        __tempHash3.Add( "downnum" , ToPercentString( boxContent["s" + (1-isMine) + "defUserBoost"].Value ) );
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

		// BeginGroup makes the children's rects relative to this tab's rect and must be paired
		// with the EndGroup below; later calls draw over earlier ones, so the buff rows sit above
		// the titles and panels.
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
