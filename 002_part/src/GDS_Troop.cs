/*
 * Answers questions about troops and wall forts from one game data table. The table has a "unit"
 * section and a "fort" section, each keyed by a type letter plus a numeric id, such as "u5" or
 * "f3". A lazily created shared instance serves callers: data reaches it through the base-class
 * loaders called by LoadTroopDataFromLocal or SetTroopData, and the queries read it back through
 * getData(). Per-entry lookups go through GetTroopData and then index the "c" cost, "r"
 * requirement and "s" stat sub-tables, mostly returning 0, null or an empty array when a level is
 * missing. The requirement builders compare table values with the player's live city, research,
 * item and troop counts, wrap each comparison in a Utility.Requirement, and GetAllCheckReqs
 * gathers them into one list.
 */
using UnityEngine;
using System;
using System.IO;
using fortress;

[System.Serializable]
public class GDS_Troop : fortress.GDS
{
    [System.NonSerialized]
    private static GDS_Troop singleton = null;

    public GDS_Troop()
    {
    }

    [System.NonSerialized]
    private static string TROOP_FILE_NAME = "troop";

    /// <summary>
    /// Creates the shared instance on the first call; later calls return that same object until
    /// free() clears it.
    /// </summary>
    public static GDS_Troop instance()
    {
        if (singleton == null) singleton = new GDS_Troop();
        return singleton;
    }

    public static void free()
    {
        // Dropping the reference means the next instance() call constructs a new object instead of
        // returning this one.
        singleton = null;
    }

    public override string GetFullFileName()
    {
        // Builds names like "troop_3_1" for world 3 and race 1, using the base class's world id
        // and the race id held by Datas.
        return TROOP_FILE_NAME + "_" + getWorldId() + "_" + Datas.instance().getRaceId();
    }
    public override bool IsGDSFileExist()
    {
        // Only checks that the file exists on disk; its contents are neither read nor checked
        // here.
        string fp = getFullFilePath();
        return System.IO.File.Exists(fp) ? true : false;
    }

    public virtual void LoadTroopDataFromLocal()
    {
        // The local name carries the race id but no world id, e.g. "troop_1" for race 1, unlike
        // the name from GetFullFileName.
        loadDataFromLocal(string.Format("{0}_{1}", TROOP_FILE_NAME, Datas.instance().getRaceId()));
    }

    public virtual void SetTroopData(byte[] bytes, bool load2RAM, bool bReload)
    {
        // Passes the bare "troop" name with the raw bytes; load2RAM and bReload go to the base
        // setData unchanged.
        setData(bytes, TROOP_FILE_NAME, load2RAM, bReload);
    }

    /// <summary>
    /// The same letter picks the section and later prefixes ids: "u" reads the "unit" section, "f"
    /// reads the "fort" section, and any other value returns null, which the callers below treat as
    /// missing data.
    /// </summary>
    public virtual HashObject GetTroopData(string troopType)
    {
        HashObject data = getData();

        if ("u" == troopType)
        {
            return data["unit"];
        }
        else if ("f" == troopType)
        {
            return data["fort"];
        }

        return null;
    }

    public virtual UnityScript.Lang.Array GetTroopIDs()
    {
        // Keys come back unchanged, so each id keeps its "u" prefix, e.g. "u12"; fort ids are
        // never included.
        HashObject data = GetTroopData("u");

        UnityScript.Lang.Array ids = new UnityScript.Lang.Array();
        // Without a unit section, the fresh empty array is returned instead of null, so callers
        // can loop over the result directly.
        if (data != null)
            return data.GetObjectKeys();
        else
            return ids;
    }

    public virtual HashObject GetTrainCostData(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);

        // Entry keys are the type letter plus the id, so troopType "u" with troopId 7 looks up
        // "u7"; a missing entry gives null.
        if (data == null || data[troopType + troopId] == null)
            return null;

        // Returns the whole "c" cost sub-table, the same table that GetTrainCostResource,
        // GetTrainBaseTime and GetCostReq index one key at a time.
        return data[troopType + troopId]["c"];
    }

    public virtual int GetTroopAppearCityOrder(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);
        // Each level is checked before the next one is indexed, and 0 comes back when the entry or
        // its "city" value is absent.
        if (data == null || data[troopType + troopId] == null || data[troopType + troopId]["city"] == null)
        {
            return 0;
        }

        return Global.INT32(data[troopType + troopId]["city"]);
    }

    public virtual bool IsTroop(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);
        if (data != null)
        {
            // An entry counts as a troop whenever its type-plus-id key exists, whatever the entry
            // contains.
            return (data[troopType + troopId] != null);
        }

        return false;
    }

    public virtual int GetAttributeFromAttrType(string troopType, int troopId, int attrType)
    {
        HashObject data = GetTroopData(troopType);

        // Attribute type 12 is read from the entry's "tab" value instead of the "s" stats table;
        // GetUnitsList stores that same value as category, and IsTactics tests it for 9.
        if (attrType != 12)
        {
            // Stats live under "s", keyed "a" plus the type number, e.g. attrType 2 reads
            // "s"/"a2"; a missing entry, table or slot gives 0.
            if (data == null || data[troopType + troopId] == null || data[troopType + troopId]["s"] == null || data[troopType + troopId]["s"]["a" + attrType] == null)
            {
                return 0;
            }

            return Global.INT32(data[troopType + troopId]["s"]["a" + attrType]);
        }
        else
        {
            return Global.INT32(data[troopType + troopId]["tab"]);
        }
    }

    /// <summary>
    /// These prefixes build localisation keys and texture names, e.g. unit 12 gives "unitName.u12",
    /// "unitDesc.u12" and "ui_12".
    /// </summary>
    private const string TROOP_NAME_PREFIX = "unitName.u";
    private const string TROOP_DESC_PREFIX = "unitDesc.u";
    private const string TROOP_TEXTURE_PREFIX = "ui_";

    /// <summary>
    /// Builds one Barracks.TroopInfo per unit entry, combining static table values with live owned
    /// counts; an absent unit section gives an empty array.
    /// </summary>
    public virtual UnityScript.Lang.Array GetUnitsList()
    {
        HashObject data = getData();
        UnityScript.Lang.Array units = new UnityScript.Lang.Array();

        if (data != null && data["unit"] != null)
        {
            UnityScript.Lang.Array list = data["unit"].GetObjectKeys();
            for (int i = 0; i < list.length; i++)
            {
                HashObject unit = (HashObject)data["unit"][(string)list[i]];

                // Null entries are skipped, so the result can be shorter than the key list.
                if (unit != null)
                {
                    Barracks.TroopInfo item = new Barracks.TroopInfo();

                    string typeIdStr = Global.GetString(list[i]);
                    // Keys are a type letter plus an id, so dropping the first character turns
                    // "u12" into "12" and then into the int 12.
                    typeIdStr = typeIdStr.Substring(1);
                    int typeId = Global.INT32(typeIdStr);

                    item.typeId = typeId;

                    // Only the values of the "city" sub-table are kept as the available cities;
                    // its keys are discarded.
                    item.availableCities = (UnityScript.Lang.Array)unit["city"].GetObjectValues();
                    item.troopName = Data.getArString(TROOP_NAME_PREFIX + item.typeId);
                    item.troopTexturePath = TROOP_TEXTURE_PREFIX + item.typeId;
                    item.description = Data.getArString(TROOP_DESC_PREFIX + item.typeId);
                    // Locking is left false here, regardless of what the requirement tables hold.
                    item.bLocked = false;
                    // The owned count reflects the city selected in GameMain at call time; a list
                    // built earlier keeps the old city's counts.
                    item.owned = (int)Barracks.instance().getUnitCountForType(item.typeId, GameMain.instance().getCurCityId());
                    // category comes from the entry's "tab" value, the same value that attribute
                    // type 12 returns.
                    item.category = Global.INT32(unit["tab"]);
                    // Without an "s" table, every stat field is left untouched; with one, each
                    // missing slot sets its field to 0.
                    if(unit["s"] != null) {                        
                        // Stat slots map as a0 health, a1 attack, a2 speed, a3 load, a4 upkeep, a6
                        // might, a7 level, a8 lifeRate, a9 attackRate, a10 trainable, a11 actType
                        // and a13 soul; a5 and a12 are not read.
                        item.health = unit["s"]["a" + 0] != null ? Global.INT32(unit["s"]["a" + 0]) : 0;
                        item.attack = unit["s"]["a" + 1] != null ? Global.INT32(unit["s"]["a" + 1]) : 0;
                        item.speed = unit["s"]["a" + 2] != null ? Global.INT32(unit["s"]["a" + 2]) : 0;
                        item.load = unit["s"]["a" + 3] != null ? Global.INT32(unit["s"]["a" + 3]) : 0;
                        item.actType = unit["s"]["a" + 11] != null ? Global.INT32(unit["s"]["a" + 11]) : 0;                       
                        item.level = unit["s"]["a" + 7] != null ? Global.INT32(unit["s"]["a" + 7]) : 0;
                        item.lifeRate = unit["s"]["a" + 8] != null ? Global.INT32(unit["s"]["a" + 8]) : 0;
                        item.attackRate = unit["s"]["a" + 9] != null ? Global.INT32(unit["s"]["a" + 9]) : 0;
                        item.upkeep = unit["s"]["a" + 4] != null ? Global.INT32(unit["s"]["a" + 4]) : 0;
                        item.might = unit["s"]["a" + 6] != null ? Global.INT32(unit["s"]["a" + 6]) : 0;
                        // The raw number is cast straight to Constant.TroopTrainType, and a
                        // missing a10 gives the enum's zero value.
                        item.trainable = unit["s"]["a" + 10] != null ? (Constant.TroopTrainType)(Global.INT32(unit["s"]["a" + 10])) : 0;
                        item.soul = unit["s"]["a" + 13] != null ? Global.INT32(unit["s"]["a" + 13]) : 0;
                    }

                    units.Push(item);
                }
            }
        }

        return units;
    }

    /// <summary>
    /// Mirrors GetUnitsList for the fort section, building Walls.TroopInfo items and skipping null
    /// entries in the same way.
    /// </summary>
    public virtual UnityScript.Lang.Array GetFortList()
    {
        HashObject data = getData();
        UnityScript.Lang.Array forts = new UnityScript.Lang.Array();

        if (data != null && data["fort"] != null)
        {
            UnityScript.Lang.Array list = data["fort"].GetObjectKeys();
            for (int i = 0; i < list.length; i++)
            {
                HashObject unit = (HashObject)data["fort"][(string)list[i]];

                if (unit != null)
                {
                    Walls.TroopInfo item = new Walls.TroopInfo();

                    string typeIdStr = Global.GetString(list[i]);
                    typeIdStr = typeIdStr.Substring(1);
                    int typeId = Global.INT32(typeIdStr);

                    item.typeId = typeId;
                    item.availableCities = (UnityScript.Lang.Array)unit["city"].GetObjectValues();
                    // Fort names and descriptions use "fortName.f" and "fortDesc.f" plus the id;
                    // no texture path or category is filled in for forts.
                    item.troopName = Data.getArString("fortName.f" + item.typeId);
                    item.description = Data.getArString("fortDesc.f" + item.typeId);
                    item.bLocked = false;
                    // Wall counts are looked up by type only, with no city id, unlike the barracks
                    // count used for units.
                    item.owned = Walls.instance().getUnitCountForType(item.typeId);

                    if (unit["s"] != null)
                    {
                        // Forts read fewer slots than units: a0, a1, a6, a7, a8, a9, a10 and a11;
                        // speed, load, upkeep and soul are not set.
                        item.health = unit["s"]["a" + 0] != null ? Global.INT32(unit["s"]["a" + 0]) : 0;
                        item.attack = unit["s"]["a" + 1] != null ? Global.INT32(unit["s"]["a" + 1]) : 0;
                        item.actType = unit["s"]["a" + 11] != null ? Global.INT32(unit["s"]["a" + 11]) : 0;
                        item.level = unit["s"]["a" + 7] != null ? Global.INT32(unit["s"]["a" + 7]) : 0;
                        item.lifeRate = unit["s"]["a" + 8] != null ? Global.INT32(unit["s"]["a" + 8]) : 0;
                        item.attackRate = unit["s"]["a" + 9] != null ? Global.INT32(unit["s"]["a" + 9]) : 0;
                        item.might = unit["s"]["a" + 6] != null ? Global.INT32(unit["s"]["a" + 6]) : 0;
                        item.trainable = unit["s"]["a" + 10] != null ? (Constant.TroopTrainType)(Global.INT32(unit["s"]["a" + 10])) : 0;
                    }

                    forts.Push(item);
                }
            }
        }

        return forts;
    }

    public virtual int GetTrainCostResource(string troopType, int troopId, int resourceId)
    {
        HashObject data = GetTroopData(troopType);

        int itemRet = 0;
        // The cost key is Global.ap plus the resource id; a missing value stays 0, and a negative
        // one is clamped below, e.g. a stored -3 returns 0.
        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["c"] != null && data[troopType + troopId]["c"][Global.ap + resourceId] != null)
            itemRet = Global.INT32(data[troopType + troopId]["c"][Global.ap + resourceId]);

        if (itemRet < 0)
            itemRet = 0;

        return itemRet;
    }

    public virtual int GetTrainBaseTime(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);

        int itemRet = 0;
        // Base training time sits in the cost table at slot 6 under the same Global.ap prefix;
        // GetCostReq does not list slot 6 as a resource.
        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["c"] != null && data[troopType + troopId]["c"][Global.ap + 6] != null)
            itemRet = Global.INT32(data[troopType + troopId]["c"][Global.ap + 6]);

        if (itemRet < 0)
            itemRet = 0;

        return itemRet;
    }
    /// <summary>
    /// Collects item needs from "r" keys that start with "r8_", each as a hash with itemId and num;
    /// unlike GetItemsReq, it keeps entries whose count is 0 or less.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTrainNeedItems(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array items = new UnityScript.Lang.Array();
        HashObject itemHash = null;
        int itemTypeID = 0;
        int itemNum = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r8_"))
                {
                    // Dropping the three-character "r8_" prefix leaves the item id, e.g. "r8_1201"
                    // gives 1201.
                    itemTypeID = Global.INT32(strTypeID.Substring(3));
                    itemNum = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    itemHash = new HashObject(new Boo.Lang.Hash{
                        { "itemId", itemTypeID },
                        { "num", itemNum },
                    });
                    items.Push(itemHash);
                }
            }
        }

        return items;
    }

    /// <summary>
    /// Returns null when the entry has no positive "r11" level requirement, so callers must skip a
    /// null result.
    /// </summary>
    public virtual Utility.Requirement GetPlayerLvReq(string troopType, int troopId)
    {
        // LV and YourLv are fields, not locals, so the LV label stays set after this call and the
        // later building and tech builders use it.
        LV = Data.getArString("Common.Lv");
        YourLv = Data.getArString("Common.YourLevel");
        HashObject cityDatas = GameMain.instance().getSeed();

        HashObject data = GetTroopData(troopType);

        int lv = 0;

        Utility.Requirement req = null;

        // The player's level is taken from the seed's player "title" value.
        int PLAYER_LV = Global.INT32(cityDatas["player"]["title"]);

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null && data[troopType + troopId]["r"]["r11"] != null)
            lv = Global.INT32(data[troopType + troopId]["r"]["r11"]);

        // Example: an r11 of 10 with a player level of 8 gives required as the LV label plus "
        // 10", own as the label plus " 8", and ok false.
        if (lv > 0)
        {
            req = new Utility.Requirement();
            req.type = YourLv;
            req.required = LV + " " + lv;
            req.own = LV + " " + PLAYER_LV;
            req.ok = (PLAYER_LV >= lv) ? true : false;
        }

        return req;
    }

    /// <summary>
    /// Compares the entry's "c"/"a5" population cost with the current city's idle population; no
    /// requirement is produced when the cost is missing or not positive.
    /// </summary>
    public virtual Utility.Requirement GetPopulationReq(string troopType, int troopId)
    {
        Population = Data.getArString("Common.Population");
        
        HashObject data = GetTroopData(troopType);
        int population = 0;
        Utility.Requirement req = null;
        int idlePopulation = (int)Resource.instance().populationIdle(GameMain.instance().getCurCityId());

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["c"] != null && data[troopType + troopId]["c"]["a5"] != null)
        {
            population = Global.INT32(data[troopType + troopId]["c"]["a5"]);

            if (population > 0)
            {
                req = new Utility.Requirement();
                req.type = Population;
                // required goes through NumFormat while own goes through NumOnlyToMillion, so the
                // two sides can be formatted differently.
                req.required = Global.NumFormat(population);
                req.own = Global.NumOnlyToMillion(idlePopulation);
                req.ok = (idlePopulation >= population) ? true : false;
            }
        }

        return req;
    }

    /// <summary>
    /// Builds one requirement per "r1_&lt;building type&gt;" key with a positive level, comparing
    /// it with the highest level of that building type in the current city.
    /// </summary>
    public virtual UnityScript.Lang.Array GetBuildingReq(string troopType, int troopId)
    {
        HashObject cityDatas = GameMain.instance().getSeed();
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        Utility.Requirement req = null;
        int reqLv = 0;
        int playerLv = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;
            int itemTypeID = 0;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r1_"))
                {
                    itemTypeID = Global.INT32(strTypeID.Substring(3));
                    reqLv = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    if (reqLv > 0)
                    {
                        //현재 영지에서의 건물상태를 확인
                        playerLv = Building.instance().getMaxLevelForType(itemTypeID, GameMain.instance().getCurCityId());
                        // Both levels are mapped through the building prestige table, so the shown
                        // level and prestige come from that table, while ok still compares the raw
                        // levels; e.g. reqLv 4 against playerLv 2 is not ok, whatever the table
                        // shows.
                        HashObject reqBuildingData = GDS_Building.instance().getPrestigeDataFromRealLv(itemTypeID, reqLv);
                        HashObject buildingData = GDS_Building.instance().getPrestigeDataFromRealLv(itemTypeID, playerLv);

                        req = new Utility.Requirement();
                        req.buildingTypeId = itemTypeID;
                        req.type = Data.getArString("buildingName.b" + itemTypeID);
                        req.reqPrestige = Global.INT32(reqBuildingData["prestige"]);
                        req.ownPrestige = Global.INT32(buildingData["prestige"]);
                        // LV is not assigned in this method; it carries the label last stored in
                        // it, e.g. by GetPlayerLvReq.
                        req.required = LV + " " + Global.INT32(reqBuildingData["level"]);
                        req.own = LV + " " + Global.INT32(buildingData["level"]);
                        req.ok = (playerLv >= reqLv) ? true : false;

                        reqs.Push(req);
                    }
                }
            }
        }

        return reqs;
    }

    /// <summary>
    /// Follows the GetBuildingReq pattern for "r2_&lt;tech id&gt;" keys, comparing against
    /// Research's highest level for that tech, which is looked up without a city id.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTechReq(string troopType, int troopId)
    {
        HashObject cityDatas = GameMain.instance().getSeed();
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        Utility.Requirement req = null;
        int reqLv = 0;
        int playerLv = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;
            int itemTypeID = 0;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r2_"))
                {
                    itemTypeID = Global.INT32(strTypeID.Substring(3));
                    reqLv = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    if (reqLv > 0)
                    {
                        playerLv = Research.instance().getMaxLevelForType(itemTypeID);

                        req = new Utility.Requirement();
                        req.type = Data.getArString("techName.t" + itemTypeID);
                        req.required = LV + " " + reqLv;
                        req.own = LV + " " + playerLv;
                        req.ok = (playerLv >= reqLv) ? true : false;

                        reqs.Push(req);
                    }
                }
            }
        }

        return reqs;
    }

    /// <summary>
    /// Lists resource costs for slots 0 to 4 and slot 7, each compared with the current city's
    /// stock; costs of zero or less are skipped.
    /// </summary>
    public virtual UnityScript.Lang.Array GetCostReq(string troopType, int troopId)
    {
        HashObject cityDatas = GameMain.instance().getSeed();
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        Utility.Requirement req = null;
        int itemNum = 0;
        long own = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["c"] != null)
        {
            HashObject costs = data[troopType + troopId]["c"];

            string strTypeID = null;
            int itemTypeID = 0;

            // Slots 5 and 6 are not checked here; slot 6 holds the base train time that
            // GetTrainBaseTime reads.
            for (int i = 0; i < 5; i++) if (costs[Global.ap + i] != null)
                {
                    itemNum = Global.INT32(costs[Global.ap + i]);

                    if (itemNum > 0)
                    {
                        own = (long)Resource.instance().getCountForType(i, GameMain.instance().getCurCityId());

                        req = new Utility.Requirement();
                        req.type = Data.getArString("ResourceName." + Global.ap + i);
                        // typeId keeps the resource slot, so each entry can be matched back to its
                        // resource.
                        req.typeId = i;
                        req.required = Global.NumFormat(itemNum);
                        req.own = Global.NumOnlyToMillion(own);
                        req.ok = (own >= itemNum) ? true : false;

                        reqs.Push(req);
                    }
                }

            // Slot 7 lies outside the 0 to 4 loop, so it is handled separately with the same
            // steps.
            if (costs[Global.ap + 7] != null)
            {
                itemNum = Global.INT32(costs[Global.ap + 7]);

                if (itemNum > 0)
                {
                    own = (long)Resource.instance().getCountForType(7, GameMain.instance().getCurCityId());

                    req = new Utility.Requirement();
                    req.type = Data.getArString("ResourceName." + Global.ap + 7);
                    req.typeId = 7;
                    req.required = Global.NumFormat(itemNum);
                    req.own = Global.NumOnlyToMillion(own);
                    req.ok = (own >= itemNum) ? true : false;

                    reqs.Push(req);
                }
            }
        }

        return reqs;
    }

    /// <summary>
    /// Uses the same "r8_" keys as GetTrainNeedItems, but only positive counts become requirements,
    /// each compared with the owned count from MyItems.
    /// </summary>
    public virtual UnityScript.Lang.Array GetItemsReq(string troopType, int troopId)
    {
        HashObject cityDatas = GameMain.instance().getSeed();
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        Utility.Requirement req = null;
        int itemNum;
        int itemTypeID = 0;
        int itemNumber = 0;
        int own = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r8_"))
                {
                    itemTypeID = Global.INT32(strTypeID.Substring(3));
                    itemNumber = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    if (itemNumber > 0)
                    {
                        own = (int)MyItems.instance().countForItem(itemTypeID);

                        req = new Utility.Requirement();
                        req.type = Data.getArString("itemName.i" + itemTypeID);
                        // The required count is shown unformatted, while the owned count goes
                        // through NumOnlyToMillion.
                        req.required = "" + itemNumber;
                        req.own = Global.NumOnlyToMillion(own);
                        req.ok = (own >= itemNumber) ? true : false;

                        reqs.Push(req);
                    }
                }
            }
        }

        return reqs;
    }

    /// <summary>
    /// Reads "r20_&lt;troop id&gt;" keys; for troopType "u" the needed troops are counted in the
    /// current city's barracks, for any other type on the walls, and the names use the matching
    /// unit or fort key.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTroopsReqs(string troopType, int troopId)
    {
        HashObject cityDatas = GameMain.instance().getSeed();
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        Utility.Requirement req = null;
        int itemNum;
        int itemTypeID = 0;
        int itemNumber = 0;
        int own = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r20_"))
                {
                    // The "r20_" prefix is four characters long, so Substring(4) is used, e.g.
                    // "r20_7" gives troop 7.
                    itemTypeID = Global.INT32(strTypeID.Substring(4));
                    itemNumber = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    if (itemNumber > 0)
                    {
                        req = new Utility.Requirement();

                        if (troopType == "u")
                        {
                            own = (int)Barracks.instance().getUnitCountForType(itemTypeID, GameMain.instance().getCurCityId());
                            req.type = Data.getArString("unitName.u" + itemTypeID);
                        }
                        else
                        {
                            own = (int)Walls.instance().getUnitCountForType(itemTypeID);
                            req.type = Data.getArString("fortName.f" + itemTypeID);
                        }

                        req.required = "" + itemNumber;
                        req.own = Global.NumOnlyToMillion(own);
                        req.ok = (own >= itemNumber) ? true : false;

                        reqs.Push(req);
                    }
                }
            }
        }

        return reqs;
    }

    /// <summary>
    /// Returns each "r20_" entry as a hash of troopId and num, including counts of 0 or less, which
    /// GetTroopsReqs drops.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTrainNeedTroops(string troopType, int troopId)
    {
        HashObject data = GetTroopData(troopType);
        UnityScript.Lang.Array troops = new UnityScript.Lang.Array();
        HashObject troopHash = null;
        int troopTypeID = 0;
        int troopNum = 0;

        if (data != null && data[troopType + troopId] != null && data[troopType + troopId]["r"] != null)
        {
            UnityScript.Lang.Array list = data[troopType + troopId]["r"].GetObjectKeys();
            string strTypeID = null;

            for (int i = 0; i < list.length; i++)
            {
                strTypeID = Global.GetString(list[i]);
                if (strTypeID.StartsWith("r20_"))
                {
                    troopTypeID = Global.INT32(strTypeID.Substring(4));
                    troopNum = Global.INT32(data[troopType + troopId]["r"][strTypeID]);

                    troopHash = new HashObject(new Boo.Lang.Hash{
                        { "troopId", troopTypeID },
                        { "num", troopNum },
                    });
                    troops.Push(troopHash);
                }
            }
        }

        return troops;
    }

    /// <summary>
    /// The combined list runs player level, population, buildings, tech, resource costs, items,
    /// then troops, and callers see the checks in that order.
    /// </summary>
    public virtual UnityScript.Lang.Array GetAllCheckReqs(string troopType, int troopId)
    {
        UnityScript.Lang.Array reqs = new UnityScript.Lang.Array();
        UnityScript.Lang.Array bRequirements = null;
        UnityScript.Lang.Array tRequirements = null;
        UnityScript.Lang.Array costRequirements = null;
        UnityScript.Lang.Array itemRequirements = null;
        UnityScript.Lang.Array troopRequirements = null;
        int i = 0;

        Utility.Requirement req = null;

        // Moving this call after the building or tech checks would leave their level labels built
        // from an older LV value.
        req = GetPlayerLvReq(troopType, troopId);
        if (req != null) reqs.Push(req);

        req = GetPopulationReq(troopType, troopId);
        if (req != null) reqs.Push(req);

        bRequirements = GetBuildingReq(troopType, troopId);
        for (i = 0; i < bRequirements.length; i++)
        {
            // The as-cast drops any element that is not a Requirement instead of throwing.
            req = bRequirements[i] as Utility.Requirement;
            if (req != null) reqs.Push(req);
        }

        tRequirements = GetTechReq(troopType, troopId);
        for (i = 0; i < tRequirements.length; i++)
        {
            req = tRequirements[i] as Utility.Requirement;
            if (req != null) reqs.Push(req);
        }

        costRequirements = GetCostReq(troopType, troopId);
        for (i = 0; i < costRequirements.length; i++)
        {
            req = costRequirements[i] as Utility.Requirement;
            if (req != null) reqs.Push(req);
        }

        itemRequirements = GetItemsReq(troopType, troopId);
        for (i = 0; i < itemRequirements.length; i++)
        {
            req = itemRequirements[i] as Utility.Requirement;
            if (req != null) reqs.Push(req);
        }

        troopRequirements = GetTroopsReqs(troopType, troopId);
        for (i = 0; i < troopRequirements.length; i++)
        {
            req = troopRequirements[i] as Utility.Requirement;
            if (req != null) reqs.Push(req);
        }

        return reqs;
    }

    public virtual bool IsTactics(int typeId)
    {
        // Attribute 12 is the entry's "tab" value, and 9 counts as tactics; any exception from the
        // lookup makes the method return false.
        try {
            int attr = GetAttributeFromAttrType("u", typeId, 12); 
            return attr == 9 ? true : false;
        } catch(System.Exception) {
            return false;
        }
    }

}
