/*
 * One unlock precondition parsed from a config object: type selects the check, key names the
 * target and val the required level. IsReached sends type 2 to the building level in the current
 * city, type 3 to the building level in any city and type 1 to the role check. ToNotReachedString
 * builds the building message for types 1 to 3.
 */
using System;
using System.Collections;
using fortress;

/// <summary>
/// 前置条件
/// </summary>
[Serializable]
public class SystemCfgCondition
{
    public string type;

    public string key;

    public string val;

    // The condition types as the unlock prompts read them: 1 is a building (key) and its level (val).
    public enum ConditionDataType
    {
        Building = 1,
    }

    public static SystemCfgCondition Parse(HashObject jo)
    {
        SystemCfgCondition condition = new SystemCfgCondition();
        // key comes from "reqTarget" and val from "value". All three are kept as strings and are
        // converted only when a check runs.
        condition.type = Global.GetString(jo["type"]);
        condition.key = Global.GetString(jo["reqTarget"]);
        condition.val = Global.GetString(jo["value"]);

        return condition;
    }

    /// <summary>
    /// Types 1 to 3 have a message here, built from a building name and a level.
    /// </summary>
    public virtual string ToNotReachedString()
    {
        int type = Global.INT32(this.type);
        switch (type)
        {
            case 1:
            case 2:
            case 3:
                return this.BuildingNotReachedString();
            default:
                // Any other type returns the fixed placeholder text.
                return "xxxxx";
        }

    }

    private string BuildingNotReachedString()
    {
        int typeid = Global.INT32(key);
        int lv = Global.INT32(val);

        // 需要{0} 达到 {1}级
        string format = "Need {0} reach {1} level";

        // Example: key "5" and val "3" look up "buildingName.b5" and produce "Need <that name>
        // reach 3 level".
        format = string.Format(format, Data.getArString("buildingName." + "b" + typeid), lv);

        return format;
    }

    private string RoleNotReachedString()
    {
        return "roleLevel";
    }

    public virtual bool IsReached()
    {
        int type = Global.INT32(this.type);
        switch (type)
        {
            case 1:
                return this.IsRoleLevelReached();
            case 2:
                return this.IsBuildingLevelReached();
            case 3:
                return this.IsBuildingLevelReachedInAnyCity();
            // Unknown types count as reached.
            default:
                return true;
        }
    }

    protected virtual bool IsBuildingLevelReachedInAnyCity()
    {
        int typeid = Global.INT32(key);
        int lv = Global.INT32(val);

        HashObject seed = GameMain.instance().getSeed();
        Hashtable cities = seed[Constant.Cities].Table;
        int cityId;
        int level;
        // Returns true at the first city whose highest level for the building reaches lv, and
        // false when there are no cities or none qualifies. The city id is read from field
        // Global.ap + 0 of each entry.
        foreach (DictionaryEntry item in cities)
        {
            cityId = Global.INT32((item.Value as HashObject)[Global.ap + 0]);
            level = Building.instance().getMaxLevelForType(typeid, cityId);
            if (level >= lv)
            {
                return true;
            }
        }

        return false;
    }

    protected virtual bool IsBuildingLevelReached()
    {
        int typeid = Global.INT32(key);
        int lv = Global.INT32(val);

        int cityid = GameMain.instance().getCurCityId();

        int level = Building.instance().getMaxLevelForType(typeid, cityid);

        return level >= lv;
    }

    protected virtual bool IsRoleLevelReached()
    {
        // Always true, so a type 1 condition never blocks.
        return true;
    }
}
