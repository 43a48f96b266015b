using UnityEngine;
using System;
using fortress;

/// <summary>
/// The building table. "data" holds one entry per building type, "b" plus the type id, and in it
/// one row per real level, "l" plus the level, e.g. data["b12"]["l5"]. A row holds:
/// "prestige" and "level" (the prestige and the level shown for that real level), "c" the costs
/// (a0 to a4 resources, a5 population, a6 base build time in seconds, a7 garrison stone), "r" the
/// requirements (r11 player level, r1_X building type X at a real level, r2_X research X at a
/// level, r8_X a count of item X), "e" the effects by effect id, "img" the city image index,
/// "lake" the lake-town image index, "icon" the icon texture and "city" the city orders where the
/// level can be built.
/// </summary>
[System.Serializable]
public class GDS_Building : fortress.GDS
{
    [System.NonSerialized]
    private static GDS_Building singleton = null;

    [System.NonSerialized]
    private static string BUILDING_FILE_NAME = "building";

    public GDS_Building()
    {
    }

    public static GDS_Building instance()
    {
        if (singleton == null) singleton = new GDS_Building();
        return singleton;
    }

    public static void free()
    {
        singleton = null;
    }

    public override string GetFullFileName()
    {
        // Each world and race keeps its own file, e.g. "building_12_3" for world 12 and race 3.
        return BUILDING_FILE_NAME + "_" + getWorldId() + "_" + Datas.instance().getRaceId();
    }

    /// <summary>
    /// The bundled table is looked up by the race alone, e.g. "building_3".
    /// </summary>
    public virtual void LoadBuildingDataFromLocal()
    {
        loadDataFromLocal(string.Format("{0}_{1}", BUILDING_FILE_NAME, Datas.instance().getRaceId()));
    }

    public virtual void SetBuildingData(byte[] bytes, bool load2RAM, bool bReload)
    {
        setData(bytes, BUILDING_FILE_NAME, load2RAM, bReload);
    }

    /// <summary>
    /// The row of a building type at a real level; null when the table has none.
    /// </summary>
    private HashObject GetLevelData(int buildingTypeId, int level)
    {
        HashObject data = getData();
        if (data == null || data["b" + buildingTypeId] == null)
            return null;

        return data["b" + buildingTypeId]["l" + level];
    }

    /// <summary>
    /// The highest real level of the type; 0 for an unknown type.
    /// </summary>
    public virtual int getBuildingTopLevel(int buildingTypeId)
    {
        HashObject data = getData();
        int topLevel = 0;
        if (data == null || data["b" + buildingTypeId] == null)
            return topLevel;

        UnityScript.Lang.Array keys = data["b" + buildingTypeId].GetObjectKeys();
        for (int i = 0; i < keys.length; i++)
        {
            string key = Global.GetString(keys[i]);
            int level;
            if (key.StartsWith("l") && int.TryParse(key.Substring(1), out level) && level > topLevel)
                topLevel = level;
        }

        return topLevel;
    }

    /// <summary>
    /// The prestige and level shown for a real level, as "prestige" and "level". A level the
    /// table lacks (such as 0, not built) shows as itself with prestige 0.
    /// </summary>
    public virtual HashObject getPrestigeDataFromRealLv(int buildingTypeId, int realLevel)
    {
        HashObject row = GetLevelData(buildingTypeId, realLevel);
        int prestige = 0;
        int level = realLevel;
        if (row != null && row["prestige"] != null)
            prestige = Global.INT32(row["prestige"]);
        if (row != null && row["level"] != null)
            level = Global.INT32(row["level"]);

        return new HashObject(new System.Collections.Hashtable{
            { "prestige", prestige },
            { "level", level },
        });
    }

    private int GetPrestige(int buildingTypeId, int realLevel)
    {
        return Global.INT32(getPrestigeDataFromRealLv(buildingTypeId, realLevel)["prestige"]);
    }

    /// <summary>
    /// True when the next level starts a higher prestige, so the upgrade from this level is a
    /// prestige upgrade.
    /// </summary>
    public virtual bool isPrestigeLevel(int buildingTypeId, int realLevel)
    {
        if (GetLevelData(buildingTypeId, realLevel + 1) == null)
            return false;

        return GetPrestige(buildingTypeId, realLevel + 1) > GetPrestige(buildingTypeId, realLevel);
    }

    /// <summary>
    /// The first real level of a prestige; 0 when the type never reaches it.
    /// </summary>
    public virtual int getPrestigeLevel(int buildingTypeId, int prestige)
    {
        int topLevel = getBuildingTopLevel(buildingTypeId);
        for (int level = 1; level <= topLevel; level++)
        {
            if (GetLevelData(buildingTypeId, level) != null && GetPrestige(buildingTypeId, level) == prestige)
                return level;
        }

        return 0;
    }

    /// <summary>
    /// The last real level of a prestige; 0 when the type never reaches it.
    /// </summary>
    public virtual int getMaxLevelOfThisPrestige(int buildingTypeId, int prestige)
    {
        for (int level = getBuildingTopLevel(buildingTypeId); level >= 1; level--)
        {
            if (GetLevelData(buildingTypeId, level) != null && GetPrestige(buildingTypeId, level) == prestige)
                return level;
        }

        return 0;
    }

    /// <summary>
    /// An effect of the type at a level, e.g. effect "8" of the rally point is its troop limit; 0
    /// when the level or the effect is missing.
    /// </summary>
    public virtual float getBuildingEffect(int buildingTypeId, int level, string effectId)
    {
        HashObject row = GetLevelData(buildingTypeId, level);
        if (row == null || row["e"] == null || row["e"][effectId] == null)
            return 0;

        return Global.FLOAT(row["e"][effectId].Value);
    }

    /// <summary>
    /// The cost of one resource (index into "c") to build the level; absent or negative costs are
    /// 0.
    /// </summary>
    public virtual int getCostResource(int buildingTypeId, int level, int resourceId)
    {
        HashObject row = GetLevelData(buildingTypeId, level);
        int cost = 0;
        if (row != null && row["c"] != null && row["c"][Global.ap + resourceId] != null)
            cost = Global.INT32(row["c"][Global.ap + resourceId]);

        if (cost < 0)
            cost = 0;

        return cost;
    }

    /// <summary>
    /// The base build time of the level in seconds, kept in the cost table under slot 6.
    /// </summary>
    public virtual int getBuildBaseTimeForLevel(int buildingTypeId, int level)
    {
        return getCostResource(buildingTypeId, level, 6);
    }

    private string GetLevelString(int buildingTypeId, int level, string key)
    {
        HashObject row = GetLevelData(buildingTypeId, level);
        if (row == null || row[key] == null || row[key].Value == null)
            return null;

        return Global.GetString(row[key].Value);
    }

    /// <summary>
    /// The city image index of the level; null when the table has none.
    /// </summary>
    public virtual string getBuildingImgName(int buildingTypeId, int level)
    {
        return GetLevelString(buildingTypeId, level, "img");
    }

    public virtual string getLakeTownBuildingImgIndex(int buildingTypeId, int level)
    {
        return GetLevelString(buildingTypeId, level, "lake");
    }

    public virtual string getBuildingIconName(int buildingTypeId, int level)
    {
        return GetLevelString(buildingTypeId, level, "icon");
    }

    /// <summary>
    /// The city orders (HashObject values) where the level can be built; empty when none are
    /// listed.
    /// </summary>
    public virtual UnityScript.Lang.Array getNeedCityOrder(int buildingTypeId, int level)
    {
        HashObject row = GetLevelData(buildingTypeId, level);
        UnityScript.Lang.Array cityOrders = new UnityScript.Lang.Array();
        if (row == null || row["city"] == null)
            return cityOrders;

        for (int i = 0; row["city"][Global.ap + i] != null; i++)
            cityOrders.Push(row["city"][Global.ap + i]);

        return cityOrders;
    }

    /// <summary>
    /// The items used up to build the level, as HashObjects with "itemId" and "num", from the
    /// "r8_" requirement keys (e.g. "r8_1001" is item 1001).
    /// </summary>
    public virtual UnityScript.Lang.Array getBuildNeedItems(int buildingTypeId, int level)
    {
        HashObject row = GetLevelData(buildingTypeId, level);
        UnityScript.Lang.Array items = new UnityScript.Lang.Array();
        if (row == null || row["r"] == null)
            return items;

        UnityScript.Lang.Array keys = row["r"].GetObjectKeys();
        for (int i = 0; i < keys.length; i++)
        {
            string key = Global.GetString(keys[i]);
            if (key.StartsWith("r8_"))
            {
                items.Push(new HashObject(new System.Collections.Hashtable{
                    { "itemId", Global.INT32(key.Substring(3)) },
                    { "num", Global.INT32(row["r"][key]) },
                }));
            }
        }

        return items;
    }

    /// <summary>
    /// Everything building the level asks for, in display order: player level, buildings,
    /// research, resources, population, then items. Unmet level, building and research needs lock
    /// the build.
    /// </summary>
    public virtual UnityScript.Lang.Array getBuildCheckReqs(int buildingTypeId, int targetLevel)
    {
        LV = Data.getArString("Common.Lv");
        YourLv = Data.getArString("Common.YourLevel");
        Population = Data.getArString("Common.Population");

        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        HashObject row = GetLevelData(buildingTypeId, targetLevel);
        if (row == null)
            return reqs;

        HashObject seed = GameMain.instance().getSeed();
        int cityId = GameMain.instance().getCurCityId();
        Utility.Requirement req = null;
        UnityScript.Lang.Array keys = row["r"] != null ? row["r"].GetObjectKeys() : new UnityScript.Lang.Array();
        int i;

        if (row["r"] != null && row["r"]["r11"] != null)
        {
            int needLevel = Global.INT32(row["r"]["r11"]);
            int playerLevel = Global.INT32(seed["player"]["title"]);
            if (needLevel > 0)
            {
                req = new Utility.Requirement();
                req.type = YourLv;
                req.required = LV + " " + needLevel;
                req.need = needLevel;
                req.own = LV + " " + playerLevel;
                req.ok = playerLevel >= needLevel;
                req.locked = true;
                reqs.Push(req);
            }
        }

        for (i = 0; i < keys.length; i++)
        {
            string key = Global.GetString(keys[i]);
            if (!key.StartsWith("r1_"))
                continue;

            int typeId = Global.INT32(key.Substring(3));
            int needLevel = Global.INT32(row["r"][key]);
            if (needLevel > 0)
            {
                int ownLevel = Building.instance().getMaxLevelForType(typeId, cityId);
                HashObject needPrestige = getPrestigeDataFromRealLv(typeId, needLevel);
                HashObject ownPrestige = getPrestigeDataFromRealLv(typeId, ownLevel);

                req = new Utility.Requirement();
                req.buildingTypeId = typeId;
                req.type = Data.getArString("buildingName.b" + typeId);
                req.reqPrestige = Global.INT32(needPrestige["prestige"]);
                req.ownPrestige = Global.INT32(ownPrestige["prestige"]);
                req.required = LV + " " + Global.INT32(needPrestige["level"]);
                req.own = LV + " " + Global.INT32(ownPrestige["level"]);
                req.ok = ownLevel >= needLevel;
                req.locked = true;
                req.need = needLevel;
                reqs.Push(req);
            }
        }

        for (i = 0; i < keys.length; i++)
        {
            string key = Global.GetString(keys[i]);
            if (!key.StartsWith("r2_"))
                continue;

            int techId = Global.INT32(key.Substring(3));
            int needLevel = Global.INT32(row["r"][key]);
            if (needLevel > 0)
            {
                int ownLevel = Research.instance().getMaxLevelForType(techId);

                req = new Utility.Requirement();
                req.type = Data.getArString("techName.t" + techId);
                req.required = LV + " " + needLevel;
                req.need = needLevel;
                req.own = LV + " " + ownLevel;
                req.ok = ownLevel >= needLevel;
                req.locked = true;
                reqs.Push(req);
            }
        }

        // Resources 0 to 4, then garrison stone (7); slot 5 is population and slot 6 the time.
        int[] resourceIds = new int[] { 0, 1, 2, 3, 4, 7 };
        foreach (int resourceId in resourceIds)
        {
            int needed = getCostResource(buildingTypeId, targetLevel, resourceId);
            if (needed > 0)
            {
                long own = resourceId == 0 ? (long)Resource.instance().getCountForType(0, cityId) : (long)Resource.instance().getCountForTypeInSeed(resourceId, cityId);

                req = new Utility.Requirement();
                req.type = Data.getArString("ResourceName." + Global.ap + resourceId);
                req.typeId = resourceId;
                req.required = Global.NumFormat(needed);
                req.need = needed;
                req.own = Global.NumOnlyToMillion(own);
                req.ok = own >= needed;
                req.locked = false;
                reqs.Push(req);
            }
        }

        int population = getCostResource(buildingTypeId, targetLevel, 5);
        if (population > 0)
        {
            int idlePopulation = (int)Resource.instance().populationIdle(cityId);

            req = new Utility.Requirement();
            req.type = Population;
            req.required = Global.NumFormat(population);
            req.need = population;
            req.own = Global.NumOnlyToMillion(idlePopulation);
            req.ok = idlePopulation >= population;
            reqs.Push(req);
        }

        UnityScript.Lang.Array items = getBuildNeedItems(buildingTypeId, targetLevel);
        for (i = 0; i < items.length; i++)
        {
            HashObject item = items[i] as HashObject;
            int itemId = Global.INT32(item["itemId"]);
            int needed = Global.INT32(item["num"]);
            if (needed > 0)
            {
                int own = (int)MyItems.instance().countForItem(itemId);

                req = new Utility.Requirement();
                req.type = Data.getArString("itemName.i" + itemId);
                req.required = "" + needed;
                req.need = needed;
                req.own = Global.NumOnlyToMillion(own);
                req.ok = own >= needed;
                reqs.Push(req);
            }
        }

        return reqs;
    }
}
