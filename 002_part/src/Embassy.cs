/*
 * Builds, for the current city, a list of allied marches stationed there, using a shared seed
 * table. instance() creates one shared object on first use and registers a restart callback that
 * clears it, so the next call builds a fresh one. init must supply the seed before isInAlliance or
 * encampedAllies runs, because both read it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Embassy : System.Object
{
	[System.NonSerialized]
	private static Embassy singleton = null;
	
	private HashObject seed;

	#region TypeDefinitions
	[System.Serializable]
	public class EncampedAlliesInfo : System.Object
	{
		public string x;
		public string y;
		public string allyName;
		public int upkeep;
		public int raceId;
	}
	#endregion

	public static Embassy instance()
	{
		if (RuntimeServices.EqualityOperator(singleton, null))
		{
			singleton = new Embassy();
			(GameMain.instance() as GameMain).resgisterRestartFunc(new DelegateCallable(delegate() 
			{
				singleton = null;
			}));
		}
		return singleton;
	}

	public virtual void init(HashObject sd)
	{
		this.seed = sd;
	}

	public virtual bool isInAlliance()
	{
		var diplomacies = seed["allianceDiplomacies"];
		int id = 0;
		if (diplomacies != null)
			id = fortress.Global.INT32(diplomacies["allianceId"]);
		// A missing allianceDiplomacies entry leaves id at 0, which counts as not in an alliance.
		return id != 0;
	}

	//帮别人打，驻扎在本城的军队，返回其信息
	public virtual UnityScript.Lang.Array encampedAllies()
	{
		// Returns null outside an alliance, but an empty array when in one with no matching
		// marches.
		if (!isInAlliance())
			return null;

		var cityId = GameMain.instance().getCurCityId();

		Array rets = new Array();

		// 从前后端数据定义格式上看，在别的城市需要先有一个出兵的动作，再对方给出支援回执
		// 此处找到的是出兵动作
		if (seed["queue_atkinc"] != null)
		{
			var marchQueue = (Array)(object[])fortress.Global.GetObjectValues(seed["queue_atkinc"]);
			var troopData = GDS_Troop.instance().GetTroopData("u");
			var troopKeys = _Global.GetObjectKeys(troopData);
			EncampedAlliesInfo info = null;
			foreach(HashObject march in marchQueue)
			{
				// Keeps only marches aimed at the current city, with marchStatus 2 and a different
				// source city.
				if (march == null ||
					!(fortress.Global.INT32(march["toCityId"]) == cityId &&
					  march["marchStatus"] != null &&
					  fortress.Global.INT32(march["marchStatus"]) == 2 &&
					  fortress.Global.INT32(march["fromCityId"]) != cityId))
					continue;
				info = new EncampedAlliesInfo();
				foreach(string key in troopKeys)
				{
					// Drops the key's first character and uses the rest as the unit id, so key u5
					// reads unit5Count.
					var sub = key.Substring(1);
					if (march ["unit" + sub + "Count"] != null)
					{
						// Upkeep sums, over every troop type present, the unit count times that
						// type's Troops attribute.
						info.upkeep += fortress.Global.INT32 (march ["unit" + sub + "Count"]) * GDS_Troop.instance ().GetAttributeFromAttrType ("u", fortress.Global.INT32 (sub), (int)AttributeType.Troops);
					}
				}
				info.allyName = string.Empty;
				// The ally name stays empty unless the players table has an entry under u plus the
				// sender's id.
				if (seed ["players"] != null && seed ["players"]["u" + march ["fromPlayerId"].Value] != null)
				{
					info.allyName = seed ["players"]["u" + march ["fromPlayerId"].Value]["n"].Value as string;
				}
				info.x = march["fromXCoord"].Value as string;
				info.y = march["fromYCoord"].Value as string;
				info.raceId = fortress.Global.INT32(march["fromRace"]);
				rets.Push(info);
			}

		}
		return rets;
	}
}
