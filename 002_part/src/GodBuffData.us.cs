/// <summary>
/// Holds a single shared store of per-city "god buff" data, built on first use of getInstance and
/// dropped again when the game restarts. init or updateBuff stores the raw per-city table,
/// getBufferList turns one city's entries into a cached list of CityBufferStr, and the level and
/// percent lookups read only that cache. GetFormula loads the upgrade table that isBuffMax, the
/// item lookups and exchangeSucceed read. exchange sends an upgrade request for the next level, and
/// its success callback takes the item cost, updates the raw table and calls onSucceed.
/// </summary>
[System.Serializable]
public class GodBuffData
{
    [System.NonSerialized]
    private static GodBuffData _instance;

    private HashObject curCityBuff;
    private HashObject formula;
    private HashObject curStone;
    private HashObject attackFormula;
    private HashObject lifeFormula;
    /// <summary>
    /// Raw buff data keyed by city id, then by buff type number; each entry carries "type",
    /// "lelvel", "percent" and "levelup".
    /// </summary>
    public HashObject allCityBuff;
    /// <summary>
    /// Cache from city id string to an Array of CityBufferStr, filled only by getBufferList; level
    /// and percent lookups return empty strings for a city until it has been listed.
    /// </summary>
    public HashObject cityBufferMap;

    /// <summary>
    /// The buff type of the last exchange call, kept so that exchangeSucceed, which takes no
    /// arguments, knows which buff to charge for and update.
    /// </summary>
    private GodBuffType curBuffType = GodBuffType.UNKNOWN;
    public global::Boo.Lang.ICallable onSucceed;
    /// <summary>
    /// Buff types that GetCategoryByType maps to BUFF_CATEGORY_CITY; troop types are listed in the
    /// next array.
    /// </summary>
    private global::UnityScript.Lang.Array buffCategory_city = (global::UnityScript.Lang.Array)(global::System.Array)new GodBuffType[] { GodBuffType.ATTACK, GodBuffType.LIFE, GodBuffType.TRAINSPEED, GodBuffType.RESOURCE };
    private global::UnityScript.Lang.Array buffCategory_troop = (global::UnityScript.Lang.Array)(global::System.Array)new GodBuffType[] { GodBuffType.RIDER, GodBuffType.RIDER_LIFE, GodBuffType.RIDER_DEATTACK, GodBuffType.RIDER_DELIFE,
        GodBuffType.ARCHER, GodBuffType.ARCHER_LIFE, GodBuffType.ARCHER_DEATTACK, GodBuffType.ARCHER_DELIFE,
        GodBuffType.FOOTMAN, GodBuffType.FOOTMAN_LIFE, GodBuffType.FOOTMAN_DEATTACK, GodBuffType.FOOTMAN_DELIFE};
    [System.NonSerialized]
    public static int BUFF_CATEGORY_CITY = 0;
    [System.NonSerialized]
    public static int BUFF_CATEGORY_TROOP = 1;
    private global::Boo.Lang.ICallable reqFinish;

    /// <summary>
    /// Adapts a parameterless delegate to ICallable so it can be passed as a restart hook or
    /// network callback; the call arguments are ignored.
    /// </summary>
    private class CallableFunc : global::Boo.Lang.ICallable
    {
        private readonly global::System.Func<object> func;

        public CallableFunc(global::System.Func<object> func)
        {
            this.func = func;
        }

        public object Call(object[] args)
        {
            return func();
        }
    }

    /// <summary>
    /// Creates the instance once and registers resetInstance with GameMain at that time, so after a
    /// restart the next call builds a fresh object.
    /// </summary>
    public static GodBuffData getInstance() { if ((((object)(_instance)) == null)) { _instance = new GodBuffData(); GameMain.instance().resgisterRestartFunc(new CallableFunc(resetInstance)); } return _instance; }

    /// <summary>
    /// Clears the shared instance and returns null, which is the only value the ICallable wrapper
    /// needs.
    /// </summary>
    private static object resetInstance()
    {
        GodBuffData obj = null;
        _instance = null;
        return obj;
    }

    public virtual void init(HashObject buffobj)
    {
        // A new cache is created here, so lists built for an earlier data set are discarded.
        cityBufferMap = new HashObject();
        allCityBuff = buffobj;
    }

    public virtual void GetFormula()
    {
        formula = ((fortress.Data)Datas.instance()).cityBufferData();
    }

    public virtual void updateBuff(HashObject buffobj)
    {
        allCityBuff = buffobj;
    }

    public virtual global::UnityScript.Lang.Array getBufferList(int cuCityID)
    {
        global::UnityScript.Lang.Array buffList = new global::UnityScript.Lang.Array();
        // The city is looked up by its id as a string key; with no entry for the city the list
        // stays empty but is still cached below.
        HashObject cityBuff = allCityBuff[string.Empty + cuCityID];
        if ((((object)(cityBuff)) != null))
        {
            foreach (global::System.Collections.DictionaryEntry item in cityBuff.Table)
            {
                // Each key is parsed to an int and turned back into a string before lookup, so
                // entry "3" is read as cityBuff["3"].
                int index = fortress.Global.INT32(item.Key);
                HashObject buffMode = cityBuff[string.Empty + index];
                if ((((object)(buffMode)) != null))
                {
                    CityBufferStr bufferStr = new CityBufferStr();
                    bufferStr.bufferType = (GodBuffType)fortress.Global.INT32(buffMode["type"]);
                    bufferStr.bufferLevel = fortress.Global.INT32(buffMode["lelvel"]);
                    bufferStr.bufferPer = fortress.Global.INT32(buffMode["percent"]);
                    bufferStr.bBufferd = (bool)buffMode["levelup"].Value;
                    buffList.push(bufferStr);
                }
            }
        }
        string key = string.Empty + cuCityID;
        // Any older list for the city is removed first, since Add would fail on an existing key.
        if (cityBufferMap.Table.Contains(key)) cityBufferMap.Remove(key);
        cityBufferMap.Table.Add(key, buffList);
        // The caller gets buffList.slice(0), a new array holding the same entries, so adding or
        // removing items there leaves the cached list as it is.
        return buffList.slice(0);
    }

    /// <summary>
    /// Returns BUFF_CATEGORY_CITY (0) or BUFF_CATEGORY_TROOP (1) by checking the two arrays in that
    /// order, and -1 for a type in neither, for example UNKNOWN; RIDER gives 1.
    /// </summary>
    public virtual int GetCategoryByType(GodBuffType buffType)
    {
        var inArray = new global::System.Func<GodBuffType, global::UnityScript.Lang.Array, bool>(delegate(GodBuffType tempType, global::UnityScript.Lang.Array categoryTypes) {
            for (int i = 0; (i < categoryTypes.length); i++)
            {
                if ((((fortress.Global.INT32(categoryTypes[i]))) == ((fortress.Global.INT32(tempType)))))
                {
                    return true;
                }
            }
            return false;
        });
        int result = -1;
        if (inArray(buffType, buffCategory_city)) result = BUFF_CATEGORY_CITY;
        else if (inArray(buffType, buffCategory_troop)) result = BUFF_CATEGORY_TROOP;
        return result;
    }

    public virtual string getCurBuffLevel(GodBuffType bufferType)
    {
        int curCityId = GameMain.instance().getCurCityId();
        return getCurBuffLevel(bufferType, curCityId);
    }

    /// <summary>
    /// Scans the cached list for the city and returns the first matching entry's level as text, or
    /// an empty string when the city has no cached list or no entry of that type.
    /// </summary>
    public virtual string getCurBuffLevel(GodBuffType bufferTyep, int cityId)
    {
        var buffList = cityBufferMap.Table[string.Empty + cityId] as global::UnityScript.Lang.Array;
        if ((((object)(buffList)) == null))
        {
            return string.Empty;
        }
        else
        {
            CityBufferStr strClass = null;
            global::System.Collections.IEnumerator enumerator = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(buffList);
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is CityBufferStr)) current = global::Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(CityBufferStr));
                strClass = (CityBufferStr)current;
                if (((int)(strClass.bufferType)) == ((int)(bufferTyep)))
                {
                    return strClass.bufferLevel.ToString();
                }
            }
            return string.Empty;
        }
    }

    public virtual string getCurBuffValue(GodBuffType bufferType)
    {
        int curCityId = GameMain.instance().getCurCityId();
        return getCurBuffValue(bufferType, curCityId);
    }

    /// <summary>
    /// Works like getCurBuffLevel but returns the entry's percent; it also reads only the cache,
    /// not allCityBuff.
    /// </summary>
    public virtual string getCurBuffValue(GodBuffType bufferTyep, int cityId)
    {
        var buffList = cityBufferMap.Table[string.Empty + cityId] as global::UnityScript.Lang.Array;
        if ((((object)(buffList)) == null))
        {
            return string.Empty;
        }
        else
        {
            CityBufferStr strClass = null;
            global::System.Collections.IEnumerator enumerator = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(buffList);
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is CityBufferStr)) current = global::Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(CityBufferStr));
                strClass = (CityBufferStr)current;
                if (((int)(strClass.bufferType)) == ((int)(bufferTyep)))
                {
                    return strClass.bufferPer.ToString();
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Reads the percent of the level after the current one; with level 2 it reads
    /// formula["&lt;type&gt;"]["3"]["buffPercent"]. It returns null when the buff is at its top
    /// level or no formula table is loaded.
    /// </summary>
    public virtual string getNextItemBufValue(GodBuffType bufferTyep)
    {
        if (((isBuffMax(bufferTyep)) == false) && (((object)(formula)) != null))
        {
            int curBuffLevel = global::UnityScript.Lang.UnityBuiltins.parseInt(getCurBuffLevel(bufferTyep));
            int buff = ((int)(bufferTyep));
            return fortress.Global.GetString(formula[string.Empty + buff][string.Empty + (curBuffLevel + 1)]["buffPercent"].Value);
        }
        return default(string);
    }

    public virtual string getItemNum(GodBuffType bufferTyep)
    {
        // The item id comes from getItemID, which is "0" when no cost is defined, so the count is
        // then taken for item 0.
        int itemId = global::UnityScript.Lang.UnityBuiltins.parseInt(getItemID(bufferTyep));
        return MyItems.instance().countForItem(itemId).ToString();
    }

    /// <summary>
    /// Returns the first value of the next level's "formula" entry, the item amount that
    /// exchangeSucceed later subtracts, or "0" when there is nothing to read.
    /// </summary>
    public virtual string getItemFormula(GodBuffType bufferTyep)
    {
        string formula = "0";
        if ((((object)(this.formula)) != null))
        {
            int curBuffLevel = global::UnityScript.Lang.UnityBuiltins.parseInt(getCurBuffLevel(bufferTyep));
            if (((isBuffMax(bufferTyep)) == false))
            {
                int buff = ((int)(bufferTyep));
                HashObject badge = this.formula[string.Empty + buff][string.Empty + (curBuffLevel + 1)]["formula"];
                if ((((object)(badge)) != null))
                {
                    global::UnityScript.Lang.Array amounts = ((global::UnityScript.Lang.Array)(global::System.Array)(object[])(fortress.Global.GetObjectValues(badge)));
                    formula = fortress.Global.GetString(amounts[0]);
                }
            }
        }
        return formula;
    }

    /// <summary>
    /// Returns the first key of the next level's "formula" entry, the id of the item paid for the
    /// upgrade, or "0" when the table is missing or the buff is at its top level.
    /// </summary>
    public virtual string getItemID(GodBuffType bufferTyep)
    {
        if ((((object)(formula)) != null))
        {
            int curBuffLevel = global::UnityScript.Lang.UnityBuiltins.parseInt(getCurBuffLevel(bufferTyep));
            if (((isBuffMax(bufferTyep)) == false))
            {
                int buff = ((int)(bufferTyep));
                HashObject badge = formula[string.Empty + buff][string.Empty + (curBuffLevel + 1)]["formula"];
                if ((((object)(badge)) != null))
                {
                    global::UnityScript.Lang.Array keys = fortress.Global.GetObjectKeys(badge);
                    return keys[0].ToString();
                }
            }
        }
        return "0";
    }

    /// <summary>
    /// Sends a request for the current level plus one, only when the buff is below its top level;
    /// the city id is taken here, at request time.
    /// </summary>
    public virtual void exchange(int type)
    {
        int curCityId = GameMain.instance().getCurCityId();
        curBuffType = ((GodBuffType)(type));
        int curBuffLevel = fortress.Global.INT32(getCurBuffLevel(curBuffType));
        if (((isBuffMax(curBuffType)) == false))
        {
            curBuffLevel++;
            UnityNet.ExchangeGodBuff(curCityId, type, curBuffLevel, new CallableFunc(delegate() { exchangeSucceed(); return null; }), null, false);
        }
    }

    /// <summary>
    /// Runs after the server accepts the upgrade; the cached level still holds the old value here,
    /// so the cost is read from the row for old level plus one.
    /// </summary>
    public virtual void exchangeSucceed()
    {
        int curBuffLevel = global::UnityScript.Lang.UnityBuiltins.parseInt(getCurBuffLevel(curBuffType));
        int buff = ((int)(curBuffType));
        if (((isBuffMax(curBuffType)) == false))
        {
            HashObject badge = formula[string.Empty + buff][string.Empty + (curBuffLevel + 1)]["formula"];
            global::UnityScript.Lang.Array array = ((global::UnityScript.Lang.Array)(global::System.Array)(object[])(fortress.Global.GetObjectValues(badge)));
            int len = fortress.Global.INT32(array[0]);
            array = fortress.Global.GetObjectKeys(badge);
            int id = fortress.Global.INT32(array[0]);
            // The first value of the formula is the amount and its first key the item id, the same
            // pair shown by getItemFormula and getItemID.
            MyItems.instance().subtractItem(id, len);
            // Updates only allCityBuff; lookups through the cache show the new level after
            // getBufferList runs again.
            updateEffect(curBuffType);
            if ((((object)(onSucceed)) != null)) onSucceed.Call(new object[0]);
        }
    }

    /// <summary>
    /// Compares the last key of the buff's formula table with the cached level; with keys
    /// "1","2","3" and level "3" it returns true. With no formula loaded it returns false.
    /// </summary>
    public virtual bool isBuffMax(GodBuffType bufferTyep)
    {
        if ((((object)(formula)) != null))
        {
            int buff = ((int)(bufferTyep));
            global::UnityScript.Lang.Array Keys = fortress.Global.GetObjectKeys(formula[string.Empty + buff]);
            return ((bool)(global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Keys[((Keys.length - 1))], getCurBuffLevel(bufferTyep))));
        }
        return false;
    }

    /// <summary>
    /// Chooses a background by id range: 30150 gives "Textures/UI/PVE/b0_4", 30250 "a0_4", 30350
    /// "c0_4", and any other id an empty string.
    /// </summary>
    public virtual string getItemBg(int itemId)
    {
        string url = "Textures/UI/PVE/";
        if (itemId >= 30100 && itemId <= 30199)
        {
            url = (url + "b0_4");
        }
        else if (itemId >= 30200 && itemId <= 30299)
        {
            url = (url + "a0_4");
        }
        else if (itemId >= 30300 && itemId <= 30399)
        {
            url = (url + "c0_4");
        }
        else
        {
            url = string.Empty;
        }
        return url;
    }

    /// <summary>
    /// Uses the last decimal digit of the id, so 30214 gives "Textures/UI/PVE/crest_4".
    /// </summary>
    public virtual string getItemMask(int itemId)
    {
        string url = "Textures/UI/PVE/";
        int me = ((int)(itemId % 10));
        url += "crest_" + me.ToString();
        return url;
    }

    public virtual void updateEffect(GodBuffType bufferTyep)
    {
        int curCityId = GameMain.instance().getCurCityId();
        HashObject cityBuff = allCityBuff[string.Empty + curCityId];
        if ((((object)(cityBuff)) != null))
        {
            int buff = ((int)(bufferTyep));
            HashObject m = cityBuff[string.Empty + buff];
            if ((((object)(m)) != null))
            {
                // The "levelup" flag is cleared once the upgrade has been applied.
                if (object.Equals(m["levelup"].Value, true)) m["levelup"].Value = false;
                // The new level and percent are both worked out from the still-unchanged cache, as
                // current level plus one and the next level's buffPercent.
                m["lelvel"].Value = (global::UnityScript.Lang.UnityBuiltins.parseInt(getCurBuffLevel(bufferTyep)) + 1);
                m["percent"].Value = getNextItemBufValue(bufferTyep);
            }
        }
    }
}
