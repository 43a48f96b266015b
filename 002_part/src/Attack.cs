/*
 * Holds the attack and wilderness logic for the current city, working over a shared seed
 * HashObject that init must supply before the seed-reading methods run. The instance is created
 * lazily and cleared when the game restarts. checkOverMarch, wildernessBuildCityCheck and
 * getIncomingAttackCount only read the seed. wildernessView and wildernessAbandon send a network
 * request and handle the reply in a Callback. wildernessAbandon also rewrites outgoing marches and
 * the city's wilderness list in the seed before it calls the caller's function.
 */
using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Attack
{
    [NonSerialized]
    private static Attack singleton;

    /// <summary>
    /// Shared game state, set only by init and looked up under keys such as "buildings",
    /// "outgoing_marches", "wilderness" and "queue_atkinc"; seed-reading methods fail if init was
    /// never called.
    /// </summary>
    private HashObject seed;

    public Attack()
    {
    }

    /// <summary>
    /// On first use this builds the instance and registers a restart function that nulls it, so the
    /// first call after a restart yields a fresh object whose seed is empty until init runs again.
    /// </summary>
    public static Attack instance()
    {
        if(singleton == null)
        {
            singleton = new Attack();
            GameMain.instance().resgisterRestartFunc(new Callback(delegate(object[] args)
            {
                singleton = null;
                return null;
            }
            ));
        }
        return singleton;
    }

    public virtual void init(HashObject sd)
    {
        seed = sd;
    }

    public virtual bool checkOverMarch()
    {
        int city = GameMain.instance().getCurCityId();
        // Keeps marches of the current city only, dropping marchType 10 and marchStatus -1 or 0;
        // the rest count toward the limit.
        Array marches = March.instance().getMarchListByFilter(new Callback(delegate(object[] args)
        {
            MarchVO march = args[0] as MarchVO;
            int status = march.marchStatus;
            if(city != march.cityId || march.marchType == 10 || status == -1 || status == 0)
                return false;
            else
                return true;
        }
        ));
        int count = marches.length;

        // The march limit comes from the building whose type (a0) is 12, taking its level (a1) as
        // the cap. With no such building max stays -1 and no march is allowed.
        Array buildingKeys = _Global.GetObjectKeys(seed["buildings"]["city"+city]);
        int max = -1;
        for (int i = 0;  i < buildingKeys.length;   i++) {
            HashObject building = seed["buildings"]["city"+city][buildingKeys[i] as string];
            if(fortress.Global.INT32(building[fortress.Global.ap + 0]) == 12)
                max = fortress.Global.INT32(building[fortress.Global.ap + 1]);
        }

        // Strict comparison: with 3 active marches and a cap of 3 the result is false, and a cap
        // of -1 always gives false because the count is never negative.
        return count < max;
    }

    //타일의 뷰정보 리턴
    public virtual void wildernessView(string tileid, Boo.Lang.ICallable okCallback)
    {
        Array tileids = new Array();
        tileids.Add(tileid);
        // Flattens the reply's "defenders" map of groups, each holding troops, into one
        // TileTroopInfo per troop; with no defenders the caller still receives an empty list.
        Boo.Lang.ICallable innerOK = new Callback(delegate(object[] args)
        {
            HashObject result = (HashObject)args[0];
            TileTroopInfo info = null;
            Array infos = new Array();
            if(result["defenders"] != null)
            {
                object[] defenderGroups = fortress.Global.GetObjectValues(result["defenders"]);
                object[] troops = null;
                foreach(object defenderGroup in defenderGroups)
                {
                    troops = fortress.Global.GetObjectValues(defenderGroup);
                    foreach(object troopValue in troops)
                    {
                        HashObject troop = (HashObject)Boo.Lang.Runtime.RuntimeServices.Coerce(troopValue, typeof(HashObject));
                        info = new TileTroopInfo();
                        info.general = string.Empty;
                        if(troop["knightName"] != null)
                        {
                            info.general = AsString(troop["knightName"].Value);
                        }
                        // The alliance text is looked up in the reply's playerNames under "u" plus
                        // the troop's fromPlayerId.
                        info.alliance = AsString(result["playerNames"]["u"+troop["fromPlayerId"].Value].Value);
                        info.from = troop["fromXCoord"].Value + "," + troop["fromYCoord"].Value;
                        info.marchId = AsString(troop["marchId"].Value);
                        info.fromCityId = AsString(troop["fromCityId"].Value);
                        info.fromCitySequence = AsString(troop["cityType"].Value);
                        // canRecall is set only when the march status is 2 or 10 and the troop was
                        // sent by the local player id from tvuid.
                        if(fortress.Global.INT32(troop["marchStatus"]) == 2 || fortress.Global.INT32(troop["marchStatus"]) == 10)
                            if(fortress.Global.INT32(troop["fromPlayerId"]) == ((fortress.Data)Datas.instance()).tvuid())
                                info.canRecall = true;
                        info.race = fortress.Global.INT32(troop["race"]);
                        info.star = fortress.Global.INT32(troop["star"]);
                        infos.Add(info);
                    }
                }
            }
            if(okCallback != null)
                okCallback.Call(new object[]{infos});
            return null;
        }
        );
        // Only the single tile id is sent, and no failure callback is passed.
        UnityNet.reqWildernessView(tileids, innerOK, null);
    }

    public virtual void wildernessAbandon(int tileid, int xcoor, int ycoor, Boo.Lang.ICallable seccessFunc)
    {
        int city = GameMain.instance().getCurCityId();
        // The server expects the parameters in this order: tile id, x, y, then the current city
        // id.
        Array abandonParams = new Array();
        abandonParams.Add(tileid);
        abandonParams.Add(xcoor);
        abandonParams.Add(ycoor);
        abandonParams.Add(city);
        Boo.Lang.ICallable innerOK = new Callback(delegate(object[] args)
        {
            HashObject rslt = (HashObject)args[0];
            if(rslt["returningMarches"] != null)
            {
                Array keys = _Global.GetObjectKeys(rslt["returningMarches"]);
                for (int i = 0;  i < keys.length;   i++) {
                    Array marchs = _Global.GetObjectKeys(rslt["returningMarches"][AsString(keys[i])]);
                    for (int j = 0;  j < marchs.length;   j++) {
                        // Keys of returningMarches have the form c plus a city id, so "c12" splits
                        // to "12"; inner entries are read by the position keys "0", "1" and so on.
                        string cityId = (keys[i] as string).Split('c')[1];
                        string marchId = AsString(rslt["returningMarches"][AsString(keys[i])][""+j].Value);
                        HashObject march = seed["outgoing_marches"]["c"+cityId]["m"+marchId];
                        if(march != null)
                        {
                            // time is the one-way leg, taken from the gap between return and
                            // destination times. For example, 1000 and 1600 give 600, so at now
                            // 5000 the march is rewritten to arrive at 5000, start at 4400, return
                            // at 5600, with status 8.
                            long time = (long)Mathf.Abs((float)(fortress.Global.INT64(march["returnUnixTime"]) - fortress.Global.INT64(march["destinationUnixTime"])));
                            long now = GameMain.unixtime();
                            seed["outgoing_marches"]["c"+cityId]["m"+marchId]["destinationUnixTime"].Value = now;
                            seed["outgoing_marches"]["c"+cityId]["m"+marchId]["marchUnixTime"].Value = now - time;
                            seed["outgoing_marches"]["c"+cityId]["m"+marchId]["returnUnixTime"].Value = now + time;
                            seed["outgoing_marches"]["c"+cityId]["m"+marchId]["marchStatus"].Value = 8;
                        }
                        // The march list is synced even when the seed holds no entry for this
                        // march.
                        March.instance().syncSeedMarch(fortress.Global.INT32(cityId), fortress.Global.INT32(marchId));
                    }
                }
            }
            if(rslt["updateSeed"] != null)
                UpdateSeed.instance().update_seed(rslt["updateSeed"]);
            // A city with exactly one wilderness entry is cleared outright without comparing its
            // key to tileid; otherwise the map is rebuilt without the abandoned tile.
            if(_Global.GetObjectKeys(seed["wilderness"]["city"+city]).length == 1)
            {
                seed["wilderness"]["city"+city] = new HashObject();
            }
            else
            {
                Array keys_ = _Global.GetObjectKeys(seed["wilderness"]["city"+city]);
                HashObject newwildernesstemp = new HashObject();
                for (int i_ = 0;  i_ < keys_.length;   i_++) {
                    // Wilderness keys have the form t plus a tile id, so "t345" splits to 345 and
                    // is skipped when tileid is 345; every other entry's Value is copied into the
                    // new map.
                    if(fortress.Global.INT32((keys_[i_] as string).Split('t')[1]) == tileid)
                        continue;
                    newwildernesstemp[keys_[i_] as string] = new HashObject();
                    newwildernesstemp[keys_[i_] as string].Value = seed["wilderness"]["city"+city][keys_[i_] as string].Value;
                }
                seed["wilderness"]["city"+city] = newwildernesstemp;
            }

            if(seccessFunc != null)
                seccessFunc.Call(new object[]{rslt});
            return null;
        }
        );
        UnityNet.reqWildernessAbandon(abandonParams, innerOK, null);
    }

    /// <summary>
    /// Sums over the outgoing marches of all cities that target these coordinates and have
    /// marchStatus 2. It returns true only when those marches carry at least 250 unit1 troops and
    /// at least 10000 of gold and of each of resource1 to resource4.
    /// </summary>
    public virtual bool wildernessBuildCityCheck(object xcoord, object ycoord)
    {
        Array keys = _Global.GetObjectKeys(seed["outgoing_marches"]);
        int[] resources = new int[5];
        int troops = 0;
        for (int i = 0;  i < keys.length;   i++) {
            Array marches = _Global.GetObjectKeys(seed["outgoing_marches"][AsString(keys[i])]);
            for (int j = 0;  j < marches.length;   j++) {
                HashObject march = seed["outgoing_marches"][AsString(keys[i])][AsString(marches[j])];
                if(fortress.Global.INT32(march["toXCoord"]) == fortress.Global.INT32(xcoord) && fortress.Global.INT32(march["toYCoord"]) == fortress.Global.INT32(ycoord) && fortress.Global.INT32(march["marchStatus"]) == 2)
                {
                    // Only unit1Count is counted toward the 250-troop requirement; other unit
                    // counts are ignored.
                    troops += fortress.Global.INT32(march["unit1Count"]);
                    resources[0] += fortress.Global.INT32(march["gold"]);
                    for (int k = 1;  k < 5;   k++) {
                        resources[k] += fortress.Global.INT32(march["resource"+k]);
                    }
                }
            }
        }

        if(troops >= 250 && resources[0] >= 10000 && resources[1] >= 10000 && resources[2] >= 10000 && resources[3] >= 10000 && resources[4] >= 10000)
            return true;
        else 
            return false;
    }

    /// <summary>
    /// Counts the entries in queue_atkinc whose marchType is 4; with no entries the result is 0.
    /// </summary>
    public virtual int getIncomingAttackCount()
    {
        int count = 0;
        HashObject incomingMarches = seed["queue_atkinc"];
        Array keys =  _Global.GetObjectKeys(incomingMarches);
        for (int i = 0;  i < keys.length;   i++) {
            int march = fortress.Global.INT32(incomingMarches[AsString(keys[i])]["marchType"]);
            if(march == 4)
                count++;
        }
        return count; 
    }

    /// <summary>
    /// Strings pass through unchanged, and any other value is converted by the Boo runtime
    /// coercion.
    /// </summary>
    private static string AsString(object value)
    {
        if(!(value is string))
            value = Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string));
        return (string)value;
    }

    /// <summary>
    /// Adapts a Func delegate to Boo's ICallable so that lambdas can serve as network and restart
    /// callbacks; Call forwards the argument array and returns the delegate's result.
    /// </summary>
    private sealed class Callback : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> body;

        public Callback(Func<object[], object> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            return body(args);
        }
    }

    /// <summary>
    /// One row per defending troop on a tile, filled by wildernessView; c_willBeRemoved and
    /// c_marchInfo are never assigned there.
    /// </summary>
    [Serializable]
    public class TileTroopInfo
    {
        public bool canRecall;
        public string marchId;
        public string fromCityId;
        public string general;
        public string alliance;
        public string from;
        public string fromCitySequence;
        public int race;
        public int star;
        public bool c_willBeRemoved;
        public object c_marchInfo;
    }
}
