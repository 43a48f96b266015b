/*
 * Holds the details of one incoming attack as a queue item, and builds a target label from the
 * city name, a tile-type string from March and the coordinates.
 */
using System;

using UnityEngine;

[Serializable]
public class AttackInfo : QueueItem
{
	public string cityName;
	public int marchScore;
	public int generalLevel;
	public string armySize;
	public UnityScript.Lang.Array troops;
	public UnityScript.Lang.Array techs;
	public string allianceName;
	public string attackerName;

	public string marchKey;

	public int race;
	
	public int x, y; // Attacking location
	public int cityId; // The city attacked
	public int type;
	
	public AttackInfo() : base()
	{
		// Troop and tech lists start empty rather than null.
		troops = new UnityScript.Lang.Array();
		techs = new UnityScript.Lang.Array();
	}
	
	public virtual string getTargetName()
	{
		string typeStr = March.getTileTypeString(type);
		// For example, city "Oak" at x 3, y 7 gives "Oak-<type string> (3,7)".
		return String.Format("{0}-{1} ({2},{3})", cityName, typeStr, x, y);
	}
}
