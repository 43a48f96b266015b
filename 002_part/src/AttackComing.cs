/*
 * Keeps the list of incoming hostile marches for the watchtower. SynDataWithSeed rebuilds the
 * queue from the seed's "queue_atkinc" table: it counts scored marches, flags attacked cities and
 * parses type 4 marches into AttackInfo items through ParseMarch. UpdateAtkinc later refreshes or
 * adds single marches. Items are also kept in attackHash under a composite key, so an update
 * reuses the same object. preKeys remembers the scored march keys from the last sync, so the
 * "AttackInfo" menu notification is sent only when that key set changes.
 */
using System.Collections;
using Boo.Lang.Runtime;
using System;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class AttackComing : BaseQueue
{
    /// <summary>
    /// Maps ap + '_' + target city id + '_' + march key to its AttackInfo. Nothing here clears it,
    /// so entries from earlier syncs stay until the same key is written again.
    /// </summary>
    private Hashtable attackHash;
    /// <summary>
    /// Scored marches aimed at the current city, recounted on each sync. Unlike attckCntOfCurCity
    /// it counts every march type.
    /// </summary>
    public int attackCnt = 0;
    /// <summary>
    /// Keys of the scored marches from the previous sync. Each new sync compares its own keys
    /// against these to decide whether to notify.
    /// </summary>
    private UnityScript.Lang.Array preKeys = null;
    public AttackComing()
    {
        attackHash = new Hashtable();
        preKeys = new UnityScript.Lang.Array();
    }

    public virtual void SynDataWithSeed(HashObject seed)
    {
        queueList.Clear();
        attackCnt = 0;
        HashObject march = seed["queue_atkinc"];
        UnityScript.Lang.Array values = (Array)fortress.Global.GetObjectValues(march);
        UnityScript.Lang.Array keys = _Global.GetObjectKeys(march);
        UnityScript.Lang.Array n_preKeys = new UnityScript.Lang.Array();
        int curCityId = GameMain.instance().getCurCityId();
        // Clears the per-city attack flags first, so that only cities targeted in this seed end up
        // with bAttacked set below.
        CityQueue.instance().ClearAttackInfo();

        bool bHasAttack = false;
        bool bNeedUpdateNotification = false;

        for (int i = 0; i < keys.length; i++)
        {
            int marchtype = 0;
            // A missing marchType becomes -1, which matches no branch. Such a march can still
            // count through its score but is never queued.
            if (march[keys[i] as string]["marchType"] != null)
            {
                marchtype = fortress.Global.INT32(march[keys[i] as string]["marchType"]);
            }
            else
            {
                marchtype = -1;
            }
            
            int cityid = fortress.Global.INT32(march[keys[i] as string]["toCityId"]);

            // Only marches carrying a score count as attacks, mark their target city and have
            // their key remembered for the change check.
            if (march[keys[i] as string]["score"] != null)
            {
                if (curCityId == cityid)
                {
                    attackCnt++;
                }

                bHasAttack = true;

                var _City = CityQueue.instance().GetCity(cityid);
                _City.bAttacked = true;
                n_preKeys.Push(keys[i]);
            }

            // Type 4 marches become AttackInfo items. Only those aimed at the current city enter
            // the visible queue; the others just record that an attack exists elsewhere.
            if (marchtype == 4)
            {
                AttackInfo qi = ParseMarch(march[keys[i] as string], seed);
                qi.marchKey = (string)keys[i];
                if (cityid == curCityId)
                {
                    addItem(qi);
                }
                else
                {
                    bHasAttack = true;
                }

                // UpdateAtkinc builds the same key form, so later updates for this march find this
                // item.
                attackHash[fortress.Global.ap + '_' + march[keys[i] as string]["toCityId"].Value + '_' + keys[i]] = qi;
            }
        }

        // A different number of keys always notifies. With an equal count it notifies only if some
        // old key is missing from the new set. Example: old {a,b} and new {b,c} notifies because a
        // is gone; old {a,b} and new {b,a} does not. Two empty sets never notify.
        if(n_preKeys.length != preKeys.length)
        {
            bNeedUpdateNotification = true;
        }
        else
        {
            for(int i = 0; i < preKeys.length; ++i )
            {
                // Each old key counts as missing until a match turns up, and the outer loop stops
                // at the first key that stays missing.
                bNeedUpdateNotification = true;
                for(int j = 0; j < n_preKeys.length; ++j )
                {
                    if (RuntimeServices.EqualityOperator(preKeys[i], n_preKeys[j]))
                    {
                        bNeedUpdateNotification = false;
                        break;
                    }
                }

                if(bNeedUpdateNotification)
                {
                    break;
                }
            }
        }

        // Replaces the stored set, so the next sync compares against this one.
        preKeys = n_preKeys;
        // Sort comes from BaseQueue, and Compare supplies the ordering by endTime.
        Sort(new DelegateCallable(Compare));

        // True when any scored march exists, or when a type 4 march targets a city other than the
        // current one.
        CityQueue.instance().NotifyAttack = bHasAttack;

        if (bNeedUpdateNotification)
            MenuMgr.getInstance().sendNotification("AttackInfo", null);
    }

    /// <summary>
    /// Watchtower.init copies this from the old queue to its replacement, so the change check
    /// carries over.
    /// </summary>
    public virtual UnityScript.Lang.Array PreKeys
    {
        get
        {
            return preKeys;
        }
        set
        {
            preKeys = value;
        }
    }

    /// <summary>
    /// Counts only queued items: type 4 marches at the current city at sync time, plus any added
    /// later by UpdateAtkinc.
    /// </summary>
    public virtual int attckCntOfCurCity
    {
        get
        {
            return queueList.length;
        }
    }

    /// <summary>
    /// Returns true when first has the later endTime. Marches without an arrivalTime hold
    /// long.MaxValue, so they compare greater than any timed march.
    /// </summary>
    public static bool Compare(AttackInfo first, AttackInfo second)
    {
        return first.endTime > second.endTime;
    }

    /// <summary>
    /// Updates the stored item for this march in place, or parses a new one, queues it and stores
    /// it under the key form used by SynDataWithSeed. A missing entry reads as null, and ToBool
    /// turns that into false. The queue is not re-sorted here; Watchtower.SortAtkinc does that.
    /// </summary>
    public virtual void UpdateAtkinc(string marchKey, HashObject march, HashObject seed)
    {
        AttackInfo qi = null;
        string key = (string)march["toCityId"].Value;
        var _active_key = fortress.Global.ap + '_' + march["toCityId"]+'_'+marchKey;
        if (RuntimeServices.ToBool(attackHash[_active_key]))
        {
            UpdateAtkinc(qi = (AttackInfo)attackHash[_active_key], march, seed);
        }
        else
        {
            qi = ParseMarch(march, seed);
            addItem(qi);
            attackHash[_active_key] = qi;
        }
    }

    /// <summary>
    /// Refreshes only the score-dependent fields. Tile position, tile type and race set by
    /// ParseMarch are left unchanged. Here alliance names are looked up under "a" + aid.
    /// </summary>
    private void UpdateAtkinc(AttackInfo qItem, HashObject march, HashObject seed)
    {
        string none = fortress.Data.getArString("WatchTower.UpgradeMsg");
        qItem.marchScore = fortress.Global.INT32(march["score"]);
        if (march["arrivalTime"] != null)
        {
            qItem.endTime = (long)fortress.Global.parseTime(march["arrivalTime"]);
            qItem.showTime = true;
        }
        else
        {
            // Without an arrival time, endTime becomes long.MaxValue and showTime is false, so no
            // countdown is shown.
            qItem.endTime = long.MaxValue;
            qItem.showTime = false;
        }
        qItem.cityId = fortress.Global.INT32(march["toCityId"]);
        qItem.cityName = Watchtower.instance().cityIdToName(qItem.cityId);
        qItem.generalLevel = march["knt"] != null && march["knt"]["cbt"] != null ? fortress.Global.INT32(march["knt"]["cbt"]) : -1;
        // Detail grows with score: the alliance name from score 4, the army size from 5, and
        // per-unit text only above 6.
        if (qItem.marchScore >= 4 && march["aid"] != null && seed["allianceNames"]["a" + march["aid"].Value] != null)
            qItem.allianceName = (string)seed["allianceNames"]["a" + march["aid"].Value].Value;
        else
            qItem.allianceName = fortress.Data.getArString("Common.None");
        qItem.attackerName = (march["pid"] == null ? none : (string)seed["players"]["u" + march["pid"].Value]["n"].Value);
        qItem.armySize = qItem.marchScore >= 5 && march["cnt"] != null ? string.Empty + march["cnt"].Value : string.Empty;
        Array objArray = _Global.GetObjectKeys(march["unts"]);
        qItem.troops.Clear();
        for (int j = 0; j < objArray.length; j++)
        {
            Barracks.TroopInfo ti = new Barracks.TroopInfo();            
            // Unit keys have the form "u" + id. For example "u12" splits into "" and "12", which
            // gives typeId 12.
            ti.typeId = fortress.Global.INT32((objArray[j] as string).Split('u')[1]);
            ti.description = (qItem.marchScore > 6 ? (string)march["unts"][objArray[j] as string].Value : string.Empty);
            ti.troopName = fortress.Data.getArString("unitName." + "u" + ti.typeId);
            qItem.troops.Push(ti);
        }
        Array techKeys = _Global.GetObjectKeys(march["tech"]);
        qItem.techs.Clear();
        for (int i = 0; i < techKeys.length; i++)
        {
            TechVO tech = new TechVO();
            // Tech keys have the form "t" + id, so "t3" gives tid 3, and the key's value is the
            // level.
            tech.tid = fortress.Global.INT32((techKeys[i] as string).Split('t')[1]);
            tech.name = fortress.Data.getArString("techName." + "t" + tech.tid);
            tech.level = fortress.Global.INT32(march["tech"][techKeys[i] as string]);
            qItem.techs.Push(tech);
        }
    }

    /// <summary>
    /// Builds a new AttackInfo from one march entry. A missing "unts" or "tech" gives empty lists,
    /// a missing "pid" shows the WatchTower.UpgradeMsg text as the attacker name, and a missing
    /// knt.cbt gives generalLevel -1. marchKey is not set here; SynDataWithSeed assigns it
    /// afterwards.
    /// </summary>
    public virtual AttackInfo ParseMarch(HashObject march, HashObject seed)
    {
        string none = fortress.Data.getArString("WatchTower.UpgradeMsg");
        AttackInfo qItem = new AttackInfo();
        qItem.marchScore = fortress.Global.INT32(march["score"]);
        if (march["arrivalTime"] != null)
        {
            qItem.endTime = (long)fortress.Global.parseTime(march["arrivalTime"]);
            qItem.showTime = true;
        }
        else
        {
            qItem.endTime = long.MaxValue;
            qItem.showTime = false;
        }
        qItem.x = fortress.Global.INT32(march["toTileX"]);
        qItem.y = fortress.Global.INT32(march["toTileY"]);
        qItem.type = fortress.Global.INT32(march["toTileType"]);
        qItem.cityId = fortress.Global.INT32(march["toCityId"]);
        qItem.race = fortress.Global.INT32(march["race"]);
        qItem.cityName = Watchtower.instance().cityIdToName(qItem.cityId);
        qItem.generalLevel = march["knt"] != null && march["knt"]["cbt"] != null ? fortress.Global.INT32(march["knt"]["cbt"]) : -1;
        HashObject allianceNames = seed["allianceNames"];
        // Here alliance names are looked up under ap + aid. A missing allianceNames table falls
        // back to the Common.None text.
        if (qItem.marchScore >= 4 && march["aid"] != null && allianceNames != null && allianceNames[fortress.Global.ap + march["aid"].Value] != null)
            qItem.allianceName = (string)seed["allianceNames"][fortress.Global.ap + march["aid"].Value].Value;
        else
            qItem.allianceName = fortress.Data.getArString("Common.None");
        // The attacker's name is read from seed players under "u" + pid, field "n".
        qItem.attackerName = (march["pid"] == null ? none : (string)seed["players"]["u" + march["pid"].Value]["n"].Value);
        qItem.armySize = qItem.marchScore >= 5 && march["cnt"] != null ? string.Empty + march["cnt"].Value : string.Empty;
        Array objArray = march["unts"] != null ? _Global.GetObjectKeys(march["unts"]) : (Array)new object[0];
        qItem.troops.Clear();
        for (int j = 0; j < objArray.length; j++)
        {
            Barracks.TroopInfo ti = new Barracks.TroopInfo();
            ti.typeId = fortress.Global.INT32((objArray[j] as string).Split('u')[1]);
            ti.description = (qItem.marchScore > 6 ? (string)march["unts"][objArray[j] as string].Value : string.Empty);
            ti.troopName = fortress.Data.getArString("unitName." + "u" + ti.typeId);
            qItem.troops.Push(ti);
        }
        Array techKeys = march["tech"] != null ? _Global.GetObjectKeys(march["tech"]) : (Array)new object[0];
        qItem.techs.Clear();
        for (int i = 0; i < techKeys.length; i++)
        {
            TechVO tech = new TechVO();
            tech.tid = fortress.Global.INT32((techKeys[i] as string).Split('t')[1]);
            tech.name = fortress.Data.getArString("techName." + "t" + tech.tid);
            tech.level = fortress.Global.INT32(march["tech"][techKeys[i] as string]);
            qItem.techs.Push(tech);
        }
        return qItem;
    }
}
