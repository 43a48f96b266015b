/*
 * Keeps a per-city cache of resource, population and tax figures read from a shared HashObject
 * state tree, and projects the current city's stone, lumber and iron forward in time. init stores
 * the tree and calls UpdateRecInfo. UpdateRecInfo copies every city's figures into CityResource
 * entries, then snapshots the current city's counts and per-second rates and calls Update. Update
 * recomputes the live counters that getCountForType returns for the current city. The bonus
 * methods combine item, research, wilderness, leader, buff and race bonuses into the production
 * multiplier. The rest builds transport and donation lists and resource icons from the same
 * counts.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CityResource
{
	public ResourceInfo[]  resources;//current only for same data format on client
	public float population;
	public float populationCap;
	public string populationHappiness;
	public string baseHappiness;
	public string happiness1;
	public string happiness2;
	public float populationLabor;
	public float populationIdl;
	public long taxRate;
}
[System.Serializable]
public class ResourceInfo
{
	public int ID;
	public long count;
	public long baseProduct;
	public long upkeep;
	public long cap;
	public long trans;
	public long boostTime;
}
[System.Serializable]
public class Resource
{
	/// <summary>
	/// Shared instance handed out by instance(); GameMain's restart callback sets it back to null
	/// so the next call builds a new one.
	/// </summary>
	[System.NonSerialized]
	private static Resource singleton;

	/// <summary>
	/// State tree every reader here indexes into; it is null until init runs.
	/// </summary>
	private HashObject seed;
	/// <summary>
	/// Counts of the current city taken by UpdateRecInfo at recUpdateTime; Update starts each
	/// projection from these.
	/// </summary>
	private long goldBase;
	private long foodBase;
	private long pearlBase;
	private long lumberBase;
	private long ironBase;
	private long stoneBase;
	/// <summary>
	/// Per-second production rates of the current city: the hourly productivity divided by 3600.
	/// </summary>
	private float foodPro;
	private float lumberPro;
	private float ironPro;
	private float stonePro;
	private float tax;
	/// <summary>
	/// Live counts for the current city, rewritten by each Update call.
	/// </summary>
	private long goldCnt;
	private long foodCnt;
	private long lumberCnt;
	private long ironCnt;
	private long stoneCnt;
	private long pearlCnt;
	private long recUpdateTime;

	/// <summary>
	/// Maps a city key from seed["resources"] to its CityResource. Lookups elsewhere build the key
	/// as "city" + id, so a city is found only under that form, and a missing city throws when its
	/// entry is used.
	/// </summary>
	private Hashtable cityResourceHash;

	public Resource()
	{
		cityResourceHash = new Hashtable();
	}

	public static Resource instance()
	{
		if (singleton == null)
		{
			singleton = new Resource();

			GameMain.instance().resgisterRestartFunc(new DelegateCallable(delegate(){
				singleton = null;
			}));
		}
		return singleton;
	}

	/// <summary>
	/// Must run before any getter, since the cache and the base counts are built only by
	/// UpdateRecInfo.
	/// </summary>
	public virtual void init(HashObject sd)
	{
		seed = sd;
		
		UpdateRecInfo();
	}
	
	public virtual void InitAfterChangeCity()
	{
		UpdateRecInfo();
	}

	/// <summary>
	/// Writes current count plus amount back into the seed. Gold (0) and the population fields (5,
	/// 51, 53) are stored as is, while other resources are multiplied by 3600 to match the division
	/// in UpdateRecInfo. For example, adding 10 lumber to 200 stores 210 * 3600 = 756000.
	/// </summary>
	public virtual double addToSeed(int resourceId,int amount,int cityId)
	{
		switch(resourceId)
		{
			case 0:
				seed["citystats"]["city" + cityId]["gold"][fortress.Global.ap + "0"].Value = getCountForType(resourceId,cityId) + amount;
				break;
			case 5:
				seed["citystats"]["city" + cityId]["pop"][fortress.Global.ap + "0"].Value = populationCount(cityId) + amount;
				break;
			case 51:
				seed["citystats"]["city" + cityId]["pop"][fortress.Global.ap + "1"].Value = populationCap(cityId) + amount;
				break;
			case 53:
				seed["citystats"]["city" + cityId]["pop"][fortress.Global.ap + "3"].Value = populationLabor(cityId) + amount;
				break;
			default:
				seed["resources"]["city" + cityId]["rec" + resourceId][fortress.Global.ap + "0"].Value = (getCountForType(resourceId,cityId) + amount) * 3600;//use seconds as unit
				break;
		}
		
		// Reads the cache and live counters, which only change when UpdateRecInfo runs again.
		return getCountForType(resourceId,cityId);
	}

	/// <summary>
	/// Sets the gems value and rebuilds totalGems as the existing worldGems plus the new total,
	/// then notifies the menus.
	/// </summary>
	public virtual void updateHardCurrency(int newTotal)
	{
		int oldWorld = fortress.Global.INT32(seed["player"]["worldGems"]);

		seed["player"]["gems"].Value = ""+newTotal;
		seed["player"]["totalGems"].Value = oldWorld + newTotal;

		MenuMgr.getInstance().sendNotification("gems_updated", null);
	}

	/// <summary>
	/// Adds to worldGems and rebuilds totalGems from the new worldGems and the current gems.
	/// </summary>
	public virtual void updateWorldGems(int addGems)
	{
		int oldG = fortress.Global.INT32(seed["player"]["gems"]);
		int oldW = fortress.Global.INT32(seed["player"]["worldGems"]);
		
		oldW += addGems;
		
		seed["player"]["worldGems"].Value = oldW;
		seed["player"]["totalGems"].Value = oldW + oldG;
		
		MenuMgr.getInstance().sendNotification("gems_updated", null);
	}

	/// <summary>
	/// Overwrites worldGems only; totalGems is not recomputed here.
	/// </summary>
	public virtual void updateTestCurrency(int newTotal){
		
		seed["player"]["worldGems"].Value = ""+newTotal;
		MenuMgr.getInstance().sendNotification("gems_updated", null);
	}

	public virtual long getGems()
	{
		return fortress.Global.INT64(seed["player"]["gems"]);
	}

	/// <summary>
	/// Reads the cached snapshot, not the projected value. The default branch indexes an 8-slot
	/// array, so ids from 0 to 7 work, and 51 and 53 are handled above.
	/// </summary>
	public virtual long getCountForTypeInSeed(int resourceId,int cityId)
	{	
		long result = 0;
		
		switch(resourceId)
		{
			case 5://current population
				result = (long)populationCount(cityId);
				break;
			case 51://max population
				result =  (long)populationCap(cityId);
				break;
			case 53:
				result = (long)populationLabor(cityId);
				break;
			default:
				result = (cityResourceHash["city" + cityId] as CityResource).resources[resourceId].count;
				break;
		}
		
		return result;
	}
	
	//resource realtime count
	public virtual double getCountForType(int resourceId,int cityId)
	{
		// Only the current city has live counters; any other city falls back to its cached
		// snapshot.
		int curCityId = GameMain.instance().getCurCityId();
		
		if(cityId != curCityId)
		{
			return getCountForTypeInSeed(resourceId,cityId);
		}
		else
		{
			double result = 0;
	
			switch(resourceId)
			{
				case 0:
					result = goldCnt;
					break;
				case 5://current population
					result = populationCount(cityId);
					break;
				case 51://max population
					result =  populationCap(cityId);
					break;
				case 53:
					result = populationLabor(cityId);
					break;
				default:
					// Ids with no branch here, such as 6, leave the result at 0 for the current
					// city.
					if(resourceId == 1) result = foodCnt;
					else if(resourceId == 2) result = lumberCnt;
					else if(resourceId == 3) result = stoneCnt;
					else if(resourceId == 4) result = ironCnt;
					else if(resourceId == 7) result = pearlCnt;
					break;
			}
			return result;
		}
	}

	public virtual void UpdateRecInfo()
	{
		// Each key under seed["resources"] names one city. The same key is used for the citystats
		// lookups and as the cache key.
		UnityScript.Lang.Array cityList = _Global.GetObjectKeys(seed["resources"]);
		for (int i = 0; i < cityList.length; i++)
		{
			// Entries are created once and reused, so later calls overwrite the fields of the same
			// objects.
			if (cityResourceHash[cityList[i]] == null)
			{
				CityResource resource = new CityResource();
				resource.resources = new ResourceInfo[8];
				resource.resources[0] = new ResourceInfo();
				resource.resources[1] = new ResourceInfo();
				resource.resources[2] = new ResourceInfo();
				resource.resources[3] = new ResourceInfo();
				resource.resources[4] = new ResourceInfo();
				resource.resources[5] = new ResourceInfo();
				resource.resources[6] = new ResourceInfo();
				resource.resources[7] = new ResourceInfo();
				cityResourceHash[cityList[i]] = resource;
			}

			CityResource City = cityResourceHash[cityList[i]] as CityResource;
			
			City.population = fortress.Global.INT32(seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap +"0"]);
			City.populationCap = fortress.Global.INT32(seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "1"]);
			City.populationHappiness = (string)seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "2"].Value;
			City.populationLabor = fortress.Global.INT32(seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "3"]);
			City.baseHappiness = (string)seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "4"].Value;
			City.happiness1 = (string)seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "5"].Value;
			City.happiness2 = (string)seed["citystats"][(string)cityList[i]]["pop"][fortress.Global.ap + "6"].Value;
			City.populationIdl = City.population - City.populationLabor;

			City.taxRate = fortress.Global.INT32(seed["citystats"][(string)cityList[i]]["gold"][fortress.Global.ap + "1"]);

			// Gold's hourly base product is population times rate/100, doubled while the gold
			// boost time is in the future. For example, population 2000 and rate 20 give 400, or
			// 800 when boosted.
			tax = ((1.0f*City.taxRate)/100);
			tax = ((float)City.population)*tax;

			City.resources[0].boostTime = fortress.Global.INT64(seed["bonus"]["bC1000"]["bT1001"]);
			if (City.resources[0].boostTime > GameMain.unixtime())
				tax *= 2;

			City.resources[0].baseProduct = (long)tax;
			
			City.resources[0].ID = 0;
			City.resources[0].count = fortress.Global.INT64(seed["citystats"][(string)cityList[i]]["gold"][fortress.Global.ap + "0"]);//readonly
			City.resources[0].upkeep = 0;
			
			for(int i2=1;i2<=7;i2++)
			{
				City.resources[i2].ID = i2;
				// The seed holds resource amounts scaled by 3600; dividing brings them back to
				// whole units.
				City.resources[i2].count = fortress.Global.INT64(seed["resources"][(string)cityList[i]]["rec"+i2][fortress.Global.ap + "0"]) / 3600;//readonly
				City.resources[i2].boostTime = fortress.Global.INT64(seed["bonus"]["bC1" + i2 + "00"]["bT1" + i2 + "01"]);
				
				City.resources[i2].baseProduct = fortress.Global.INT64(seed["resources"][(string)cityList[i]]["rec"+i2][fortress.Global.ap + "2"]);
				
				City.resources[i2].cap = fortress.Global.INT64(seed["resources"][(string)cityList[i]]["rec"+i2][fortress.Global.ap + "1"]) / 3600;
			
				// Only food keeps an upkeep figure (ap "3"); every other slot stores 0.
				if (i2==1) City.resources[i2].upkeep = fortress.Global.INT64(seed["resources"][(string)cityList[i]]["rec"+1][fortress.Global.ap + "3"]);//only care about food
				else City.resources[i2].upkeep = 0;
			}
		}
		// Marks the moment the base counts below are taken, so Update can measure elapsed seconds
		// from it.
		recUpdateTime = GameMain.unixtime();

		int cityId = GameMain.instance().getCurCityId();

		goldBase = getCountForTypeInSeed(0,cityId);
		foodBase = getCountForTypeInSeed(1,cityId);
		stoneBase = getCountForTypeInSeed(3,cityId);
		ironBase = getCountForTypeInSeed(4,cityId);
		lumberBase = getCountForTypeInSeed(2,cityId);
		pearlBase = getCountForTypeInSeed(7,cityId);

		// Per-second gold rate for the current city, the same formula as TaxRevenue divided by
		// 3600.
		tax = ((1.0f*taxRate(cityId))/100);
		tax = ((float)populationCount(cityId))*tax/3600;

		if(fortress.Global.INT32(seed["bonus"]["bC1000"]["bT1001"]) > GameMain.unixtime()) tax *= 2;

		// Hourly productivity from getFinalResourceProductivity converted to per second. For
		// example, 3600 per hour becomes 1.0 per second.
		foodPro = (1.0f*getFinalResourceProductivity(cityId,1))/3600;
		stonePro = (1.0f*getFinalResourceProductivity(cityId,3))/3600;
		ironPro = (1.0f*getFinalResourceProductivity(cityId,4))/3600;
		lumberPro = (1.0f*getFinalResourceProductivity(cityId,2))/3600;
		
		Update();
	}

	/// <summary>
	/// Projects the current city's stone, iron and lumber linearly from the base counts. Gold, food
	/// and pearl stay at their base values until the next UpdateRecInfo. Once a projection reaches
	/// the cap, the cached seed count is used instead. For example, stoneBase 1000 at 0.5 per
	/// second after 600 seconds gives 1300 if the cap is above 1300, but 1000 if the cap is 1200.
	/// </summary>
	public virtual void Update()
	{
		int cityId = GameMain.instance().getCurCityId();
		long curUpdateTime = GameMain.unixtime();
		long updateTotal = curUpdateTime - recUpdateTime;
		
		goldCnt = goldBase;
		foodCnt = foodBase;
		pearlCnt = pearlBase;
		
		if(!(stoneBase + updateTotal * stonePro >= instance().GetLimitForType(3,cityId)))
			stoneCnt = (long)(stoneBase + updateTotal * stonePro);
		else
			stoneCnt = getCountForTypeInSeed(3,cityId);

		if(!(ironBase + updateTotal * ironPro >= instance().GetLimitForType(4,cityId)))
			ironCnt = (long)(ironBase + updateTotal * ironPro);
		else
			ironCnt = getCountForTypeInSeed(4,cityId);

		if(!(lumberBase + updateTotal * lumberPro >= instance().GetLimitForType(2,cityId)))
			lumberCnt = (long)(lumberBase + updateTotal * lumberPro);
		else
			lumberCnt = getCountForTypeInSeed(2,cityId);
	}

	public virtual int GetBaseProduction(int resourceId,int cityId)
	{
		return fortress.Global.INT32(seed["resources"]["city" + cityId]["rec" + resourceId][fortress.Global.ap + "2"]);
	}

	/// <summary>
	/// Trap capacity is the building effect "1" at the highest level of the trap building type.
	/// That type is 25 when the current city's order is 99 and 9 otherwise, whichever cityId is
	/// passed. Each level of tch14 adds 10%, so effect 1000 at level 2 gives about 1200 before the
	/// alliance buff.
	/// </summary>
	public virtual long GetProtCnt(int cityId)
	{
		int trapBuildType = 9;
		if (GameMain.instance().getCurCityOrder() == 99)
			trapBuildType = 25;

		int trapBuildingLevel = Building.instance().getMaxLevelForType(trapBuildType, cityId);

		long totalCnt = (long)(GDS_Building.instance().getBuildingEffect(trapBuildType, trapBuildingLevel, "1") * (1+0.1f*fortress.Global.INT32(seed["tech"]["tch14"])));

		//联盟科技加成
		totalCnt = (long)Mathf.RoundToInt(totalCnt*(1+AllianceExtInfo.BuffEffect("t5")));
		return totalCnt;
	}

	/// <summary>
	/// Same as GetProtCnt, but reads the building effect under the given typeId instead of "1".
	/// </summary>
	public virtual long GetProtCntByType(int cityId,string typeId)
	{
		int trapBuildType = 9;
		if (GameMain.instance().getCurCityOrder() == 99)
			trapBuildType = 25;

		int trapBuildingLevel = Building.instance().getMaxLevelForType(trapBuildType, cityId);
		
		long totalCnt = (long)(GDS_Building.instance().getBuildingEffect(trapBuildType, trapBuildingLevel, typeId) * (1+0.1f*fortress.Global.INT32(seed["tech"]["tch14"])));
		
		//联盟科技加成
		totalCnt = (long)Mathf.RoundToInt(totalCnt*(1+AllianceExtInfo.BuffEffect("t5")));
		return totalCnt;
	}


	/// <summary>
	/// Reads the food upkeep cached by UpdateRecInfo.
	/// </summary>
	public virtual long GetFoodUpkeep(int cityId)
	{
		return (long)((cityResourceHash["city" + cityId] as CityResource).resources[1].upkeep);
	}

	public virtual long GetGoldUpkeep(int cityId)
	{
		return (long)General.instance().getLeadersalarySum(cityId);
	}

	/// <summary>
	/// Reads the cap cached by UpdateRecInfo, already divided by 3600.
	/// </summary>
	public virtual long GetLimitForType(int resourceId,int cityId)
	{
		return (long)((cityResourceHash["city" + cityId] as CityResource).resources[resourceId].cap);
	}

	public virtual float taxRate(int cityId)
	{
		return fortress.Global.INT32(seed["citystats"]["city" + cityId]["gold"][fortress.Global.ap + "1"]);
	}

	/// <summary>
	/// Hourly tax without the boost: population times rate/100, truncated to a whole number.
	/// </summary>
	public virtual long TaxRevenueBase(int cityId)
	{
		double total = ((1.0f*taxRate(cityId))/100);
		
		total = ((float)populationCount(cityId))*total;
		return (long)total;
	}

	/// <summary>
	/// As TaxRevenueBase, but doubled while the gold boost time (bC1000/bT1001) lies after the
	/// current unix time.
	/// </summary>
	public virtual long TaxRevenue(int cityId)
	{
		double total = ((1.0f*taxRate(cityId))/100);
		
		total = ((float)populationCount(cityId))*total;

		if (fortress.Global.INT32(seed["bonus"]["bC1000"]["bT1001"]) > GameMain.unixtime()) total *= 2;

		return (long)total;
	}

	/// <summary>
	/// Returns 1 while the gold boost is running and 0 otherwise.
	/// </summary>
	public virtual int TaxItemBouns()
	{
		if (fortress.Global.INT32(seed["bonus"]["bC1000"]["bT1001"]) > GameMain.unixtime())
			return 1;
		else
			return 0;
	}

	public virtual void calcObservedVsNow(int cityId,int resourceType)
	{
		
	}
	
	public virtual void isCityReadyToGather(int cityId)
	{
		
	}

	/// <summary>
	/// Finds the city in seed["cities"] by its ap "0" id and returns its base production.
	/// getTotalBonus is called with false, so the multiplier is 1. The result is 0 when no city
	/// matches.
	/// </summary>
	public virtual int getResourceHourlyProduction(int iResourceType, int cityId)
	{
		int result = 0;
		HashObject tempCity = null;

		foreach (DictionaryEntry pair in seed["cities"].Table)
		{
			tempCity = (HashObject)pair.Value;
			if (fortress.Global.INT32(tempCity[fortress.Global.ap + "0"]) == cityId)
			{
				result = (int)(fortress.Global.INT32(seed["resources"]["city" + tempCity[fortress.Global.ap + "0"].Value]["rec" + iResourceType][fortress.Global.ap + "2"]) * getTotalBonus(iResourceType, false, tempCity[fortress.Global.ap + "0"].Value));
				break;
			}
		}

		return result;
	}

	public virtual void getResourceHourlyBaseRate(int cityId, int resourceType)
	{
		
	}

	public virtual void getTotalLevelResource()
	{
		
	}

	/// <summary>
	/// Gold (0) uses TaxRevenue. Other types take base production times the total bonus scaled by
	/// min(population/labor, 1), round it, and subtract upkeep. For example, base 1000, bonus 1.5,
	/// population 800 and labor 1000 give 1000 * 1.2 = 1200, minus upkeep 100 gives 1100.
	/// </summary>
	public virtual long getFinalResourceProductivity(object cityId, object resourceType)//returns actual resource productivity
	{
		long result;

		if (object.Equals(resourceType, 0))
			result = TaxRevenue((int)cityId);
		else
		{
			HashObject source = seed["resources"]["city" + cityId]["rec" + resourceType];
			// With labor 0 the division gives infinity or NaN, and Mathf.Min then returns 1, so
			// the ratio becomes 1.
			float cappedLaborRatio = Mathf.Min(populationCount((int)cityId) / populationLabor((int)cityId), 1.0f);
			float bonusTotal = getTotalBonus(resourceType, true, cityId) * cappedLaborRatio;

			result = (long)(System.Math.Round(fortress.Global.INT64(source[fortress.Global.ap + "2"]) * bonusTotal) - fortress.Global.INT64(source[fortress.Global.ap + "3"]));
		}
		return result;
	}

	public virtual long GetBaseProductivity(object cityId, object resourceType)
	{
		return 0;
	}

	public virtual void getResourcesGathered(object cityId, object resourceType)
	{
		
	}

	public virtual void getTimeToGatheringLimit(object cityId)
	{
		
	}

	public virtual void isLaborForceOnStrike(object cityId)
	{
		
	}

	//單獨顯示道具對資源產量的加成（增加）
	public virtual float getItemBonus(object resourceId)
	{
		float bonus = 0;
		// 25 percent while the resource's boost time (bC1{id}00/bT1{id}01) is still ahead of the
		// current unix time.
		if (fortress.Global.INT32(seed["bonus"]["bC1" + resourceId + "00"]["bT1" + resourceId + "01"]) > GameMain.unixtime())
			bonus = 25;

		return bonus;
	}


	//單獨顯示科技對資源產量的加成
	public virtual float getResearchBonus(object resourceId)
	{
		// bonusForType returns a fraction, so multiplying by 100 gives a percent for display.
		int techId = Research.instance().getTechIdByResource((int)resourceId);
		return(float.Parse((float.Parse((Research.instance()).bonusForType(techId).ToString()) * 100).ToString()));
	}


	//单独显示神任务
	public virtual float getGodBuffBonus(object cid, int resourceType)
	{
		UnityScript.Lang.Array cityBufferStrs = GodBuffData.getInstance().getBufferList((int)cid);

		float result = 0;
		// Applies only to ids 1 to 4 and 7, and only when the buffer list has a fourth entry; the
		// result is that entry's bufferPer.
		if (resourceType >= 1 && resourceType <= 7 && resourceType != 5 && resourceType != 6) {
			if (cityBufferStrs != null && cityBufferStrs.length >= 4 && cityBufferStrs[3] != null) {
				result = (cityBufferStrs[3] as CityBufferStr).bufferPer;
			}
		}
		return (result);
	}

	public virtual float getRaceBonus(int resourceType){
		int raceID = Datas.instance().getRaceId();
		// Any failure in the table lookup, such as an id out of range, is logged and counts as no
		// bonus.
		try{
			return Constant.RaceBonus[raceID, resourceType];
		}catch(System.Exception e){
			fortress.Global.Log(e.Message);
			return 0;
		}
	}


	/// <summary>
	/// When bonus is true, the result is 1 plus each percent bonus divided by 100, plus the
	/// research fraction as it is. Pearl (7) asks research for id 18 instead of its own id. For
	/// example, item 25, research 0.1 and wilderness 15 give 1.5. When bonus is false, the result
	/// is 1.
	/// </summary>
	public virtual float getTotalBonus(object resourceType, object bonus, object cid)//returns total bonus
	{
		float result;

		if ((bool)bonus)
		{
			int tempRate;
			tempRate = int.Parse(resourceType.ToString());
			if (object.Equals(resourceType, 7))
			{
				tempRate = 18;
			}
			result = 1 + getItemBonus(resourceType) / 100 + Research.instance().bonusForType(tempRate) + getWildernessBonus(cid, resourceType) / 100 + getPraefectBonus(cid) / 100 + getGodBuffBonus(cid, (int)resourceType) / 100 + getRaceBonus((int)resourceType) / 100;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// The bonus is the level of the knight named by resourcefulnessKnightId. It is 0 when no
	/// knight is assigned or that knight's entry is missing.
	/// </summary>
	public virtual float getPraefectBonus(object cid)
	{
		float result = 0;
		int knightId = fortress.Global.INT32(seed["leaders"]["city" + cid]["resourcefulnessKnightId"]);

		if (knightId > 0)
		{
			result = (seed["knights"]["city" + cid]["knt" + knightId] == null ? 0:fortress.Global.INT32(seed["knights"]["city" + cid]["knt" + knightId]["knightLevel"]));
		}
		return result;
	}

    /// <summary>
    /// Sums tile levels per resource. Tile types 10 and 11 count toward food, and 20, 30 and 40
    /// toward resources 2, 3 and 4. Other tiles are ignored. Each level is worth 5 percent, so food
    /// tiles of levels 3 and 2 give 25. The array has 9 slots, so ids from 0 to 8 can be read.
    /// </summary>
    public virtual float getWildernessBonus(object cid, object resourceType)
    {
        UnityScript.Lang.Array key = _Global.GetObjectKeys(seed["wilderness"]["city" + cid]);
        int[] bonus = new int[9];
        object type = null;
        for (int i = 0; i < key.length; i++)
        {
            type = -1;
            int buffType = fortress.Global.INT32(seed["wilderness"]["city" + cid][(string)key[i]]["tileType"]);
            if (buffType == 10 || buffType == 11)
                type = 1;
            else if (buffType == 20)
                type = 2;
            else if (buffType == 30)
                type = 3;
            else if (buffType == 40)
                type = 4;

            if (!object.Equals(type, -1))
            {
                bonus[(int)type] += fortress.Global.INT32(seed["wilderness"]["city" + cid][(string)key[i]]["tileLevel"]);
            }
        }
        return fortress.Global.INT32(bonus[(int)resourceType] * 5);
    }

	public virtual void getDeityBonus()
	{
		
	}

	/// <summary>
	/// These population readers return values cached by UpdateRecInfo, so the city must have been
	/// loaded there first.
	/// </summary>
	public virtual float populationCount(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).population;
	}

	public virtual float populationCap(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).populationCap;
	}

	public virtual string populationHappiness(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).populationHappiness;
	}

	public virtual string baseHappiness(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).baseHappiness;
	}

	public virtual string happiness1(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).happiness1;
	}

	public virtual string happiness2(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).happiness2;
	}

	public virtual float populationLabor(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).populationLabor;
	}

	public virtual float populationIdle(int cityid)
	{
		return (cityResourceHash["city" + cityid] as CityResource).populationIdl;
	}

	public virtual void claim()
	{
		
	}

	public virtual void showFeed(object rewardId)
	{
		
	}

	public virtual void updateIcon(object status)
	{
		
	}

	public virtual void tooltip(object elem,object evt)
	{
		
	}
	//get TransPortResourceList
	public virtual UnityScript.Lang.Array getTransPortResourceList(int cityId){
		return getTransPortResourceList(cityId, null);
	}
	/// <summary>
	/// Builds entries for ids 0 to 4 and 7, in that order; 5 and 6 are skipped. When res is given
	/// it needs at least 8 items, and each selected amount is clamped to what the city owns. For
	/// example, a request of 500 with 300 owned selects 300.
	/// </summary>
	public virtual UnityScript.Lang.Array getTransPortResourceList(int cityId, long[] res){
		Resource self = this;
		UnityScript.Lang.Array resVOList = new object[]{};
		ResourceVO  resVO = null;
		int i = 0;
		if(res != null){
			for (i = 0; i <= 4; i++)
			{
				resVO = self.InitResourceVOInternal(cityId, i);
				resVO.selectNum = (res[i] <= resVO.owned ? res[i] : resVO.owned);  
				resVOList.push(resVO);
			}
			resVO = self.InitResourceVOInternal(cityId, 7);
			resVO.selectNum = (res[7] <= resVO.owned ? res[7] : resVO.owned); 
			resVOList.push(resVO);
		}else{
			for (i = 0; i <= 4; i++)
			{
				resVO = self.InitResourceVOInternal(cityId, i);
				resVOList.push(resVO);
			}
			resVO = self.InitResourceVOInternal(cityId, 7);
			resVOList.push(resVO);
		}
		
		
		return resVOList;
	}
	//get DonateResourceList
	public virtual System.Collections.Generic.List<ResourceV1> getDonateResourceList(int cityId){
		System.Collections.Generic.List<ResourceV1> result = new System.Collections.Generic.List<ResourceV1>();
		UnityScript.Lang.Array list = this.getTransPortResourceList(cityId);
		ResourceV1 resV1 = null;
		foreach(ResourceVO vo in list){
			resV1 = new ResourceV1(vo);
			string limitKey = "r" + resV1.id;
			if(resV1.id == 0)limitKey = "gold";
			if(resV1.id != 7 ){
				resV1.limited = AllianceExtInfo.instance().LimitedRules[limitKey].Limited;
				result.Add(resV1);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// owned comes from getCountForType truncated to long. The display name is looked up with the
	/// key ResourceName. plus ap and the id.
	/// </summary>
	private ResourceVO InitResourceVOInternal(int cityId, int resId){
		ResourceVO resourceVO = new ResourceVO();
            resourceVO.id = resId;
            resourceVO.owned = (long)getCountForType(resId, cityId);
            resourceVO.name = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", fortress.Global.ap, resId));
		return resourceVO;
	}
	/// <summary>
	/// Returns an icon only for ids 0 to 4 and 7; any other type gives null.
	/// </summary>
	public static Texture2D getResourceTexure(int type){
		Texture2D texture = null;
		switch(type){
			case 1:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Food_icon");
				break;
			case 4:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Ore_icon");
				break;
			case 3:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Stone_icon");
				break;
			case 2:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Wood_icon");
				break;
			case 0:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Gold_icon");
				break;
			case 7:
				texture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_Pearl_icon");
				break;
		}
		return texture;
	}
}
