/*
 * Builds lists of Requirement rows that say what a target needs and whether the current player and
 * city meet it, and checks such lists. checkreq hands types b, u and f to other singletons. For t
 * it builds level, building, research, resource and population rows from the research data,
 * scaling costs by target level. init must run first: it stores the seed and loads the labels
 * checkreq writes into rows. instance() keeps one shared object that a restart callback clears.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Utility : System.Object
{
	[System.NonSerialized]
	private static Utility singleton = null;
	
	private HashObject seed;
	/// <summary>
	/// Localized labels set by init and used as prefixes in level and population rows; they stay
	/// null until init runs.
	/// </summary>
	private string LV;
	private string YourLv;
	private string Population;

	public static Utility instance()
	{
		if (RuntimeServices.EqualityOperator(singleton, null))
		{
			singleton = new Utility();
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
		Datas d = Datas.instance();
		this.Population = fortress.Data.getArString("Common.Population");
		this.LV = fortress.Data.getArString("Common.Lv");
		this.YourLv = fortress.Data.getArString("Common.YourLevel");
	}

	/// <summary>
	/// True only when every entry's ok flag is set; an empty array yields true.
	/// </summary>
	public static bool areRequimentsAllOk(Array requirements)
	{
		bool result;
		bool isAllOk = true;
		for (int requirement = 0; requirement < requirements.length; requirement++)
		{
			if (!(requirements[requirement] as Requirement).ok)
			{
				isAllOk = false;
				break;
			}
		}
		result = isAllOk;
		return result;
	}

	/// <summary>
	/// Only the first unmet requirement matters, because of the break, and its locked flag is the
	/// result. An empty or fully met list gives false. With rows [met, unmet and unlocked, unmet
	/// and locked] the result is false.
	/// </summary>
	public static bool AreRequireMentsLocked(Array requirements)
	{
		bool result;
		bool isLocked = false;
		for (int requirement = 0; requirement < requirements.length; requirement++)
		{
			if (!(requirements[requirement] as Requirement).ok)
			{
				if (!isLocked)
				{
					isLocked = (requirements[requirement] as Requirement).locked;
					break;
				}
			}
		}
		result = isLocked;
		return result;
	}

	/// <summary>
	/// Types b, u and f return at once with lists built elsewhere; type t goes on to read the
	/// research data.
	/// </summary>
	public virtual Array checkreq(string type, int targetId, int targetLevel)
	{
		HashObject tmpData = null;
		switch (type)
		{
			case "t":
				tmpData = Datas.instance().researchData();
				break;
			case "b":
				return GDS_Building.instance().getBuildCheckReqs(targetId, targetLevel);
			case "u":
				return GDS_Troop.instance().GetAllCheckReqs("u", targetId);
			case "f":
				return GDS_Troop.instance().GetAllCheckReqs("f", targetId);
		}
		Datas d = Datas.instance();
		// Cost multiplier that doubles per level: targetLevel 1 gives 1 and targetLevel 4 gives 8.
		// Every cost and population value read from the c table below is multiplied by it.
		float f = Mathf.Pow((float)2, (float)(targetLevel - 1));

		Array arr = new Array();

		Requirement req = null;
		int curLevel;
		int playerLevel = fortress.Global.INT32(seed["player"]["title"]);
		HashObject playerLevelReq = tmpData[type + targetId]["r"]["r11"]["p2"];

		if (playerLevelReq != null)
		{
			// A first value of 1 makes the second value an absolute level. Otherwise the second
			// value is an offset added to the player's level, so offset 2 at player level 5 asks
			// for 7. Results of 0 or less add no row.
			if (fortress.Global.INT32(playerLevelReq[fortress.Global.ap + 0]) == 1)
			{
				curLevel = fortress.Global.INT32(playerLevelReq[fortress.Global.ap + 1]);
			}
			else
			{
				curLevel = playerLevel + fortress.Global.INT32(playerLevelReq[fortress.Global.ap + 1]);
			}

			if (curLevel > 0)
			{
				req = new Requirement();
				req.type = YourLv;
				req.required = LV + " " + curLevel;
				req.need = curLevel;
				req.own = LV + " " + playerLevel;
				req.ok = playerLevel >= curLevel;
				req.locked = true;
				arr.Push(req);
			}
		}

		int buildingType;
		int buildingMaxLevel;
		
		HashObject buildingReq = tmpData[type + targetId]["r"]["r1"];
		int researchType;
		int resMaxLevel;
		if (buildingReq.Table.Count != 0)
		{
			Array keys1 = _Global.GetObjectKeys(buildingReq);
			for (int i = 0; i < keys1.length; i++)
			{
				curLevel = 0;
				// Keys hold the building type after the letter b; the text after the first b is
				// parsed as the type.
				buildingType = fortress.Global.INT32((keys1[i] as string).Split("b"[0])[1]);
				// In city order 99, building type 9 is swapped for type 25 before its highest
				// level in the city is looked up.
				if (GameMain.instance().getCurCityOrder() == 99 && buildingType == 9)
				{
					buildingType = 25;
				}
				buildingMaxLevel = Building.instance().getMaxLevelForType(buildingType, GameMain.instance().getCurCityId());
				if (fortress.Global.INT32(buildingReq[keys1[i] as string][fortress.Global.ap + 0]) == 1)
				{
					curLevel = fortress.Global.INT32(buildingReq[keys1[i] as string][fortress.Global.ap + 1]);
				}
				else
				{
					// Relative building levels add to the target level, so offset -1 at
					// targetLevel 3 needs level 2.
					curLevel = targetLevel + fortress.Global.INT32(buildingReq[keys1[i] as string][fortress.Global.ap + 1]);
				}

				if (type == "t" && buildingType == 11)
				{
					// For research targets, building type 11 is never required below the target
					// level itself.
					curLevel = Mathf.Max(curLevel, targetLevel);
				}

				if (curLevel > 0)
				{
					// The displayed levels come from the prestige table, but ok compares raw
					// levels: the city's highest level against curLevel.
					HashObject reqBuildingPres = GDS_Building.instance().getPrestigeDataFromRealLv(buildingType, curLevel);
					HashObject ownBuildingPres = GDS_Building.instance().getPrestigeDataFromRealLv(buildingType, buildingMaxLevel);

					req = new Requirement();
					req.buildingTypeId = buildingType;
					req.type = fortress.Data.getArString("buildingName." + "b" + buildingType);
					req.reqPrestige = fortress.Global.INT32(reqBuildingPres["prestige"]);
					req.ownPrestige = fortress.Global.INT32(ownBuildingPres["prestige"]);
					req.required = LV + " " + fortress.Global.INT32(reqBuildingPres["level"]);
					req.own = LV + " " + fortress.Global.INT32(ownBuildingPres["level"]);
					req.ok = buildingMaxLevel >= curLevel;
					req.locked = true;
					req.need = curLevel;
					arr.Push(req);
				}
			}
		}

		HashObject researchReq = tmpData[type + targetId]["r"]["r2"];

		if (researchReq.Table.Count != 0)
		{
			Array keys2 = _Global.GetObjectKeys(researchReq);
			for (int i = 0; i < keys2.length; i++)
			{
				curLevel = 0;
				// Research keys hold the type after the letter t. Levels are absolute or relative
				// to targetLevel, as for buildings.
				researchType = fortress.Global.INT32((keys2[i] as string).Split("t"[0])[1]);

				resMaxLevel = Research.instance().getMaxLevelForType(researchType);

				if (fortress.Global.INT32(researchReq[keys2[i] as string][fortress.Global.ap + 0]) == 1)
				{
					curLevel = fortress.Global.INT32(researchReq[keys2[i] as string][fortress.Global.ap + 1]);
				}
				else
				{
					curLevel = targetLevel + fortress.Global.INT32(researchReq[keys2[i] as string][fortress.Global.ap + 1]);
				}

				if (curLevel > 0)
				{
					req = new Requirement();
					req.type = fortress.Data.getArString("techName." + "t" + researchType);
					req.required = LV + " " + curLevel;
					req.need = curLevel;
					req.own = LV + " " + resMaxLevel;
					req.ok = resMaxLevel >= curLevel;
					req.locked = true;
					arr.Push(req);
				}
			}
		}
		Resource r = Resource.instance();
		// resource 0
		var ownRes = (long)r.getCountForType(0, GameMain.instance().getCurCityId());
		// Base cost times f, truncated to long; a base of 500 at targetLevel 3 needs 2000.
		long needRes = (long)(fortress.Global.INT32(tmpData[type + targetId]["c"][fortress.Global.ap + 0]) * f);

		if (needRes > 0)
		{
			req = new Requirement();
			req.type = fortress.Data.getArString("ResourceName.a0");
			req.typeId = 0;
			req.required = fortress.Global.NumFormat(needRes);
			req.need = (int)needRes;
			req.own = fortress.Global.NumOnlyToMillion(ownRes);
			req.ok = ownRes >= needRes;
			req.locked = false;
			arr.Push(req);
		}

		long curNeeded;
		long curOwn;

		// Other resource
		for (int i = (int)ResourceType.Wood; i <= (int)ResourceType.Gold; i++)
		{
			curNeeded = (long)(fortress.Global.INT32(tmpData[type + targetId]["c"][fortress.Global.ap + i]) * f);
			// Resource 0 is read with getCountForType, while these types use
			// getCountForTypeInSeed. Each type from Wood to Gold with a positive scaled cost adds
			// a row.
			curOwn = r.getCountForTypeInSeed(i, GameMain.instance().getCurCityId());
			if (curNeeded > 0)
			{
				req = new Requirement();
				req.type = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", new object[]{fortress.Global.ap, i}));
				req.typeId = i;
				req.required = fortress.Global.NumFormat(curNeeded);
				req.need = (int)curNeeded;
				req.own = fortress.Global.NumOnlyToMillion(curOwn);
				req.ok = curOwn >= curNeeded;
				req.locked = false;
				arr.Push(req);
			}
		}

		// garrson stone
		if (targetId == 18)
		{
			// Only targetId 18 adds this extra resource row. Its label and typeId use 7, the same
			// index CanBuy accepts.
			curNeeded = (long)(fortress.Global.INT32(tmpData[type + targetId]["c"][fortress.Global.ap + (int)ResourceType.GarrisonStone]) * f);
			curOwn = r.getCountForTypeInSeed((int)ResourceType.GarrisonStone, GameMain.instance().getCurCityId());
			if (curNeeded > 0)
			{
				req = new Requirement();
				req.type = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", new object[]{fortress.Global.ap, 7}));
				req.typeId = 7;
				req.required = fortress.Global.NumFormat(curNeeded);
				req.need = (int)curNeeded;
				req.own = fortress.Global.NumOnlyToMillion(curOwn);
				req.ok = curOwn >= curNeeded;
				req.locked = false;
				arr.Push(req);
			}
		}

		long nd;
		if (type == "u")
		{
			// troop require people 9
			nd = (long)(fortress.Global.INT64(tmpData[type + targetId]["c"][fortress.Global.ap + (int)ResourceType.TroopPopulation]) * f);
		}
		else
		{
			// other require people 5
			nd = (long)(fortress.Global.INT64(tmpData[type + targetId]["c"][fortress.Global.ap + (int)ResourceType.Population]) * f);
		}
		// Idle population is cast to int. This row keeps locked at its default false and passes
		// only when idle people are at least nd.
		int people = (int)r.populationIdle(GameMain.instance().getCurCityId());
		if (nd > 0)
		{
			req = new Requirement();
			req.type = this.Population;
			req.required = fortress.Global.NumFormat(nd);
			req.need = (int)nd;
			req.own = fortress.Global.NumOnlyToMillion((long)people);
			req.ok = people >= nd;
			arr.Push(req);
		}
		return arr;
	}

	private bool checkBuildNeedDI(int btype)
	{
		return btype >= 1 && btype <= 5;
	}

	public virtual int CalResourceToGems(long count, float rate)
	{
		// A rate of zero or less falls back to 1. With count 10000 and rate 1 the product is about
		// 2.2, which rounds up to 3 gems.
		if (!(rate > 0)) rate = 1;
		double toGemRate = 0.00022f;
		float r = (float)(count * rate * toGemRate);
		return r <= 0 ? 0 : (int)Mathf.Ceil(r);
	}

	public virtual int CalResourceGems(long count)
	{
		double shopGemsRate = 0.00022f;
		// Same conversion without a rate; any count of zero or less gives 0 gems.
		float r = (float)(count * shopGemsRate);
		return r <= 0 ? 0 : (int)Mathf.Ceil(r);
	}

	#region TypeDefinitions
	[System.Serializable]
	public class Requirement : System.Object
	{
		public string type;
		/// <summary>
		/// A value of -1 marks typeId, need and buildingTypeId as unset. Need() reports an unset or
		/// negative need as 0.
		/// </summary>
		public int typeId = -1;
		public int need = -1;
		public string required;
		public int buildingTypeId = -1;
		public string own;
		public bool ok = true;
		public bool locked;
		public bool bSale = false;
		public int reqPrestige;
		public int ownPrestige;

		public virtual int Need()
		{
			return (need > 0 ? need : 0);
		}
		
		public virtual bool CanBuy()
		{
			// Buying is allowed only when typeId is in this list, so the default of -1 gives
			// false.
			int[] resTypes = new int[]{
				0, 1, 2, 3, 4, 7	// food wood stone iron gold garrisonStone
			};
			bool bCanBuy = false;

			foreach(int i in resTypes)
			{
				if (i == typeId)
				{
					bCanBuy = true;
					break;
				}
			}

			return bCanBuy;
		}
	}
	#endregion
}
