/*
 * Tracks fortification units and their training queue for the player's current city, reading and
 * writing a shared seed hash. Unit counts live under
 * seed["fortifications"]["city"+cityId]["fort"+typeId] and queue slots under
 * seed["fortify_queue"]["c"+cityId]["f"+slotId]. init must run first so the seed is set before any
 * count, space or queue lookup. trainDefense and removeFortifications send a server request, and
 * their callbacks adjust resources, required units and the queue slot, then rebuild the nested
 * QueueClass cache. QueueClass turns seed slots into TrainInfo entries ordered by finish time, and
 * UpdateData drops entries as they expire.
 */
using UnityEngine;
using System;

[Serializable]
public class Walls
{
    /// <summary>
    /// Lazily created by instance() and set back to null by the restart callback, so the next
    /// instance() call after a restart builds a fresh object.
    /// </summary>
    [NonSerialized]
    private static Walls singleton;
    /// <summary>
    /// Shared with Queue through init; every count, space and queue lookup in this class reads
    /// through it.
    /// </summary>
    private HashObject seed;
    /// <summary>
    /// All fortification TroopInfo entries sorted by level, then actType; troopListInCurCity holds
    /// the same objects filtered by the current city's order.
    /// </summary>
    public UnityScript.Lang.Array troopList;
    public UnityScript.Lang.Array troopListInCurCity;
    public Walls.QueueClass Queue;
    
    public Walls()
    {
        troopList = new UnityScript.Lang.Array();
        troopListInCurCity = new UnityScript.Lang.Array();
        Queue = new QueueClass();
    }
    
    /// <summary>
    /// The restart callback is registered only on the call that builds a new object, so each object
    /// gets exactly one reset hook.
    /// </summary>
    public static Walls instance()
    {
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(singleton, null))
        {
            singleton = new Walls();
            GameMain.instance().resgisterRestartFunc(new CallableFunc(delegate(object[] args)
            {
                singleton = null;
                return null;
            }));
        }
        
        return singleton;
    }
    
    /// <summary>
    /// The seed is stored before Queue.init because Queue.init rebuilds the queue, and ParseQueue
    /// reads owned counts through Walls.instance().getUnitCountForType, which needs this seed.
    /// </summary>
    public virtual void init(HashObject sd)
    {
        seed = sd;
        Queue.init(sd);
        InitTroopList();
    }
    
    /// <summary>
    /// After a city switch the filtered list and the cached queue both depend on the current city,
    /// so both are rebuilt; the full troopList is also re-fetched and re-sorted.
    /// </summary>
    public virtual void InitAfterChangeCity()
    {
        InitTroopList();
        Queue.SynDataWithSeed();
    }
    
    public virtual bool isIncludedUnit(int _id)
    {
        return GDS_Troop.instance().IsTroop("f", _id);
    }
    
    /// <summary>
    /// Builds a fresh TroopInfo on each call instead of reading troopList; for typeId 3 the name
    /// key becomes "fortName.f3". owned comes from the current city's seed count, and
    /// availableCities stays empty here.
    /// </summary>
    public virtual TroopInfo GetTroopInfo(int typeId)
    {
        TroopInfo troopInfo = new TroopInfo();
        troopInfo.typeId = typeId;
        Datas datas = Datas.instance();
        troopInfo.troopName = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("fortName.", "f"), typeId));
        troopInfo.description = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("fortDesc.", "f"), typeId));
        troopInfo.owned = getUnitCountForType(troopInfo.typeId);
        troopInfo.health = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 0);
        troopInfo.attack = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 1);
        troopInfo.actType = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 11);
        troopInfo.level = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 7);
        troopInfo.lifeRate = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 8);
        troopInfo.attackRate = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 9);
        troopInfo.might = GDS_Troop.instance().GetAttributeFromAttrType("f", troopInfo.typeId, 6);
        return troopInfo;
    }
    
    /// <summary>
    /// slice(0) returns a new array holding the same TroopInfo objects, so callers may reorder it
    /// without reordering the cache, though field edits are shared.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTroopList()
    {
        return troopList.slice(0);
    }
    
    public virtual UnityScript.Lang.Array GetTroopListInCurCity()
    {
        return troopListInCurCity.slice(0);
    }
    
    /// <summary>
    /// Both lists are emptied before troopList is replaced. Because troopListInCurCity is filled
    /// from troopList's own objects, it keeps the same sort order, and owned updates made by
    /// UpadateTroopList show in both.
    /// </summary>
    protected virtual void InitTroopList()
    {
        troopList.Clear();
        troopListInCurCity.Clear();
        troopList = GDS_Troop.instance().GetFortList();
        var cityOrder = GameMain.instance().getCurCityOrder();
        // CompareByLevelAndType puts lower level first and breaks ties on lower actType.
        troopList.Sort((object l, object r) => TroopInfo.CompareByLevelAndType(l as TroopInfo, r as TroopInfo));
        for (int i = 0; i < troopList.length; i++)
        {
            TroopInfo troopInfo = troopList[i] as TroopInfo;
            if (!CanTrainInThisCity(troopInfo.availableCities, cityOrder))
            {
                continue;
            }
            troopListInCurCity.Push(troopInfo);
        }
    }
    
    /// <summary>
    /// Only the first entry with a matching typeId is refreshed. The entry is shared with
    /// troopListInCurCity, so that list sees the new count too.
    /// </summary>
    public virtual void UpadateTroopList(int troopId)
    {
        for (int i = 0; i < troopList.length; i++)
        {
            if ((troopList[i] as TroopInfo).typeId == troopId)
            {
                (troopList[i] as TroopInfo).owned = getUnitCountForType(troopId);
                break;
            }
        }
    }
    
    /// <summary>
    /// Starts training only if a free queue slot exists; otherwise it shows an error and sends
    /// nothing. Resources, required units and the queue slot change only inside the server
    /// callback, so a failed request leaves the seed untouched.
    /// </summary>
    public virtual void trainDefense(int unitTypeId, int quantity, int itemId, Boo.Lang.ICallable okCallback)
    {
        // Captured before the request, so the callback charges the city that asked even if the
        // player switches city while waiting.
        int cityId = GameMain.instance().getCurCityId();
        HashObject queueSlot = Queue.nextEmpty();
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(queueSlot, null))
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Wall.NoEnoughSlotError"));
            return;
        }
        // The server reads these values by position: city, unit type, quantity, item, slot id.
        UnityScript.Lang.Array requestData = new UnityScript.Lang.Array();
        requestData.Add(cityId);
        requestData.Add(unitTypeId);
        requestData.Add(quantity);
        requestData.Add(itemId);
        requestData.Add(queueSlot["id"].Value);
        Boo.Lang.ICallable cb = new CallableFunc(delegate(object[] args)
        {
            HashObject result = args[0] as HashObject;
            // Deducts cost times quantity for resource types 0 through 5. With a per-unit cost of
            // 50 for type 2 and quantity 10, addToSeed(2, -500, cityId) is called.
            for (int i = 0; i <= 5; i++)
            {
                Resource.instance().addToSeed(i, GDS_Troop.instance().GetTrainCostResource("f", unitTypeId, i) * quantity * -1, cityId);
            }
            subtractTroopsForTrain(unitTypeId, quantity);
            Boo.Lang.Hash slotData = new Boo.Lang.Hash();
            // The finish time is the server start timestamp plus the duration, so the client ETA
            // matches the server's clock.
            slotData.Add("eta", fortress.Global.parseTime(result["initTS"]) + fortress.Global.parseTime(result["timeNeeded"]));
            slotData.Add("needed", result["ticksNeeded"].Value);
            slotData.Add("progress", 0);
            slotData.Add("quant", quantity);
            slotData.Add("status", result["status"].Value);
            slotData.Add("ticker", result["initTS"].Value);
            slotData.Add("canCancel", result["canCancel"].Value);
            slotData.Add("type", unitTypeId);
            // The slot written is the one the server names in fortifyId, not necessarily the
            // queueSlot picked before the request.
            Queue.updateSlot(fortress.Global.INT32(result["fortifyId"]), slotData);
            // The server seed update is applied before SynDataWithSeed so the rebuilt queue
            // reflects it.
            if (result["updateSeed"] != null) 
            {
                UpdateSeed.instance().update_seed(result["updateSeed"]);
            }
            Queue.SynDataWithSeed();
            SoundMgr.instance().PlayEffect("start_train", false);
            if (okCallback != null) 
            {
                okCallback.Call(new object[0]);
            }
            return null;
        });
        UnityNet.reqTrainDefense(requestData, cb, null);
    }

    /// <summary>
    /// Uses the highest level of building type 19 in the given city. The effect stored under
    /// spaceType for that level is cast to int, which truncates any fraction.
    /// </summary>
    public virtual int getWallSpace(int cityId, string spaceType)
    {
        int maxLevel = Building.instance().getMaxLevelForType(19, cityId);
        return (int)GDS_Building.instance().getBuildingEffect(19, maxLevel, spaceType);
    }
    
    /// <summary>
    /// Returns four totals of space in use, bucketed by attribute 7 of each unit type: values 1, 2
    /// and 3 go to indexes 0 to 2, and anything else goes to index 3. type 2 also counts units
    /// still training in the current city's queue.
    /// </summary>
    public virtual int[] spaceCalc(int type)
    {
        int[] spaceArray = new int[4];
        int cityId = GameMain.instance().getCurCityId();
        UnityScript.Lang.Array objectKeys = _Global.GetObjectKeys(seed["fortifications"]["city" + cityId]);
        int typeId = default(int);
        int attrType = default(int);
        int space = default(int);
        foreach (string item in objectKeys)
        {
            // Strips the "fort" prefix from each seed key, so "fort12" yields type 12. Types of
            // zero or less add no space.
            typeId = fortress.Global.INT32(item.Substring("fort".Length));
            // Space is per-unit space times the owned count. For example, 2 per unit and 30 units
            // add 60 to the bucket.
            space = ((typeId <= 0) ? 0 : (spaceUsedForType(typeId) * getUnitCountForType(typeId)));
            attrType = GDS_Troop.instance().GetAttributeFromAttrType("f", typeId, 7);
            if (attrType == 1)
            {
                spaceArray[0] += space;
            }
            else if (attrType == 2)
            {
                spaceArray[1] += space;
            }
            else if (attrType == 3)
            {
                spaceArray[2] += space;
            }
            else
            {
                spaceArray[3] += space;
            }
        }
        if (type == 2)
        {
            UnityScript.Lang.Array queueKeys = _Global.GetObjectKeys(seed["fortify_queue"]["c" + cityId]);
            object key;
            HashObject subData;
            foreach (object queueKey in queueKeys)
            {
                key = queueKey;
                subData = seed["fortify_queue"]["c" + cityId][(string)key];
                // At the first slot whose type is not a fortification, the method returns the
                // totals gathered so far, and later slots are not counted.
                if (!isIncludedUnit(fortress.Global.INT32(subData["type"])))
                {
                    return spaceArray;
                }
                typeId = fortress.Global.INT32(subData["type"]);
                attrType = GDS_Troop.instance().GetAttributeFromAttrType("f", typeId, 7);
                // Only slots whose ETA is still in the future count, and they use the queued
                // quantity instead of an owned count.
                space = ((typeId > 0 && !(GameMain.unixtime() >= fortress.Global.parseTime(subData["eta"]))) ? (spaceUsedForType(typeId) * fortress.Global.INT32(subData["quant"])) : 0);
                if (attrType == 1)
                {
                    spaceArray[0] += space;
                }
                else if (attrType == 2)
                {
                    spaceArray[1] += space;
                }
                else if (attrType == 3)
                {
                    spaceArray[2] += space;
                }
                else
                {
                    spaceArray[3] += space;
                }
            }
        }
        return spaceArray;
    }

    /// <summary>
    /// Returns how many units of unitId the current city can train now: the smaller of what
    /// resources allow and what free wall space allows, never below 0. Returns 0 when the type has
    /// no train cost data.
    /// </summary>
    public virtual float trainMax(int unitId)
    {
        int cityId = GameMain.instance().getCurCityId();
        HashObject trainCost = GDS_Troop.instance().GetTrainCostData("f", unitId);
        var result = default(float);
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(trainCost, null))
        {
            result = (float)0;
        }
        else
        {
            int attrType = GDS_Troop.instance().GetAttributeFromAttrType("f", unitId, 7);
            UnityScript.Lang.Array costs = new UnityScript.Lang.Array();
            UnityScript.Lang.Array city = new UnityScript.Lang.Array();
            // The costs and city arrays line up by index: five resource types, then idle
            // population as the sixth cost.
            costs.push(trainCost[fortress.Global.ap + 0]);
            costs.push(trainCost[fortress.Global.ap + 1]);
            costs.push(trainCost[fortress.Global.ap + 2]);
            costs.push(trainCost[fortress.Global.ap + 3]);
            costs.push(trainCost[fortress.Global.ap + 4]);
            costs.push(trainCost[fortress.Global.ap + 5]);
            city.push(Resource.instance().getCountForTypeInSeed(0, cityId));
            city.push(Resource.instance().getCountForTypeInSeed(1, cityId));
            city.push(Resource.instance().getCountForTypeInSeed(2, cityId));
            city.push(Resource.instance().getCountForTypeInSeed(3, cityId));
            city.push(Resource.instance().getCountForTypeInSeed(4, cityId));
            city.push(Resource.instance().populationIdle(cityId));
            // Starts unbounded so that only costs above zero limit the count. Having 1000 of a
            // resource that costs 30 gives floor(33.3) = 33.
            var affordable = long.MaxValue;
            for (var i = 0; i < costs.length; i++)
            {
                if (fortress.Global.INT32(costs[i]) > 0)
                {
                    affordable = (long)Mathf.Min((float)affordable, Mathf.Floor(1f * fortress.Global.INT64(city[i]) / fortress.Global.INT64(costs[i])));
                }
            }
            var wallSpace = default(long);
            var spaceLimit = default(long);
            // Each bucket compares its own wall capacity key with the matching spaceCalc(2) total,
            // so units still training also use up room.
            if (attrType == 1)
            {
                wallSpace = getWallSpace(cityId, "6_1");
                var unitSpace = spaceUsedForType(unitId);
                // A unit space below 1 uses the free space itself as the limit instead of dividing
                // by it.
                if (unitSpace < 1)
                {
                    spaceLimit = wallSpace - spaceCalc(2)[0];
                }
                else
                {
                    // Integer division rounds down. With capacity 500, 440 in use and 20 per unit,
                    // the limit is 3.
                    spaceLimit = fortress.Global.INT32((wallSpace - spaceCalc(2)[0]) / spaceUsedForType(unitId));
                }
            }
            else if (attrType == 2)
            {
                wallSpace = getWallSpace(cityId, "6_2");
                spaceLimit = fortress.Global.INT32((wallSpace - spaceCalc(2)[1]) / spaceUsedForType(unitId));
            }
            else if (attrType == 3)
            {
                wallSpace = getWallSpace(cityId, "6_3");
                spaceLimit = fortress.Global.INT32((wallSpace - spaceCalc(2)[2]) / spaceUsedForType(unitId));
            }
            else
            {
                wallSpace = getWallSpace(cityId, "6_4");
                spaceLimit = fortress.Global.INT32((wallSpace - spaceCalc(2)[3]) / spaceUsedForType(unitId));
            }
            // The clamp at 0 turns an over-full wall, where the space limit is negative, into
            // zero.
            result = Mathf.Max(Mathf.Min((float)affordable, (float)spaceLimit), (float)0);
        }
        return result;
    }

    /// <summary>
    /// Divides total base time by a speed factor: 1 + 0.1 per level of research type 16 + 0.005 per
    /// level of the city's politics knight + the buff percent / 100. For example, base 60 and quant
    /// 10 give 600; research 5, knight 20 and buff 10 give a factor of 1.7, and ceil(352.9) = 353.
    /// </summary>
    public virtual float trainTime(int unitId, int quant)
    {
        int cityId = GameMain.instance().getCurCityId();
        int totalBaseTime = GDS_Troop.instance().GetTrainBaseTime("f", unitId) * quant;
        float speedFactor = 1 + 0.1f * Research.instance().getMaxLevelForType(16);
        float knightLevel = 0;
        HashObject knightData = seed["knights"]["city" + cityId];
        UnityScript.Lang.Array bufferList = GodBuffData.getInstance().getBufferList(cityId);
        int bufferPer = 0;
        // Only entry 2 of the city's buff list is used, and only when it is present.
        if (bufferList != null && Boo.Lang.Runtime.RuntimeServices.ToBool(bufferList[2]))
        {
            bufferPer = (bufferList[2] as CityBufferStr).bufferPer;
        }
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(knightData, null))
        {
            // Looks up the knight whose id the city's leaders entry stores as politicsKnightId. If
            // that knight is missing, the knight bonus is skipped.
            knightData = knightData["knt" + seed["leaders"]["city" + cityId]["politicsKnightId"].Value];
            if (knightData != null)
            {
                knightLevel = fortress.Global.INT32(knightData["knightLevel"]);
                speedFactor += ((float)0.005) * knightLevel;
            }
        }
        speedFactor += bufferPer * 1f / 100;
        return Mathf.Max(0, Mathf.Ceil((float)totalBaseTime / speedFactor));
    }

    /// <summary>
    /// Sends a cancel request with positional fields. The callback stops the slot, returns half the
    /// resource cost for types 0 through 4, refunds required units by the configured rate, then
    /// applies the server's seed update.
    /// </summary>
    public virtual void removeFortifications(object queueId, object cityId, object typefrt, object numtrpfrt, object frtETA, object frtTmp, object frtNeeded, Boo.Lang.ICallable okCallBack)
    {
        // Refunds go to the city that was current when cancelling began, while the server gets the
        // cityId argument.
        int cachedCityId = GameMain.instance().getCurCityId();
        UnityScript.Lang.Array requestData = new UnityScript.Lang.Array();
        requestData.Add("CANCEL_FORTIFICATIONS");
        requestData.Add(cityId);
        requestData.Add(typefrt);
        requestData.Add(numtrpfrt);
        requestData.Add(frtETA);
        requestData.Add(frtTmp);
        requestData.Add(frtNeeded);
        requestData.Add(queueId);
        Boo.Lang.ICallable cb = new CallableFunc(delegate(object[] args)
        {
            HashObject result = args[0] as HashObject;
            Queue.stopSlotId(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(queueId));
            for (int i = 0; i <= 4; i++)
            {
                // Integer division rounds the half refund down: a cost of 25 with 3 units returns
                // 75 / 2 = 37.
                Resource.instance().addToSeed(i, GDS_Troop.instance().GetTrainCostResource("f", Boo.Lang.Runtime.RuntimeServices.UnboxInt32(typefrt), i) * fortress.Global.INT32(numtrpfrt) / 2, cachedCityId);
            }
            refundTroopsFromCancelTrain(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(typefrt), Boo.Lang.Runtime.RuntimeServices.UnboxInt32(numtrpfrt));
            UpdateSeed.instance().update_seed(result["updateSeed"]);
            if (okCallBack != null)
            {
                okCallBack.Call(new object[0]);
            }
            return null;
        });
        UnityNet.reqRemoveFortifications(requestData, cb, null);
    }
    
    /// <summary>
    /// Reads the current city only. A missing or empty entry counts as 0.
    /// </summary>
    public virtual int getUnitCountForType(int unitId)
    {
        HashObject fortCount = seed["fortifications"]["city" + GameMain.instance().getCurCityId()]["fort" + unitId];
        return (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(fortCount, null) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(fortCount, string.Empty)) ? fortress.Global.INT32(fortCount) : 0;
    }
    
    /// <summary>
    /// Takes an explicit city, without the null or empty check used by getUnitCountForType.
    /// </summary>
    public virtual int getUnitCountByTypeAndCity(int unitId, int cityId)
    {
        return fortress.Global.INT32(seed["fortifications"]["city" + cityId]["fort" + unitId]);
    }
    
    /// <summary>
    /// Attribute 5 is the per-unit space that spaceCalc and trainMax multiply by counts and divide
    /// capacity by.
    /// </summary>
    public virtual int spaceUsedForType(int unitId)
    {
        return GDS_Troop.instance().GetAttributeFromAttrType("f", unitId, 5);
    }
    
    /// <summary>
    /// Writes the new total into the seed, then refreshes the cached owned count so troopList stays
    /// in step.
    /// </summary>
    public virtual void addUnitsToSeed(int unitId, int amount)
    {
        seed["fortifications"]["city" + GameMain.instance().getCurCityId()]["fort" + unitId].Value = getUnitCountForType(unitId) + amount;
        UpadateTroopList(unitId);
    }
    
    /// <summary>
    /// Counts of zero or less are ignored, so required-unit entries with no need leave the seed
    /// unchanged.
    /// </summary>
    public virtual void subtractFortsToSeed(int troopId, int troopCount)
    {
        if (troopCount <= 0)
        {
            return;
        }
        seed["fortifications"]["city" + GameMain.instance().getCurCityId()]["fort" + troopId].Value = getUnitCountForType(troopId) - troopCount;
        UpadateTroopList(troopId);
    }
    
    /// <summary>
    /// Forwards to Queue.UpdateData, which recomputes remaining times and drops finished entries.
    /// </summary>
    public virtual void Update()
    {
        Queue.UpdateData();
    }
    
    /// <summary>
    /// Removes the units consumed by training. If a unit needs 2 of type 5 and 10 are trained,
    /// fort5 drops by 20. Null entries and non-positive needs are skipped.
    /// </summary>
    public virtual void subtractTroopsForTrain(int troopId, int trainNum)
    {
        UnityScript.Lang.Array trainNeedTroops = GDS_Troop.instance().GetTrainNeedTroops("f", troopId);
        HashObject neededTroop = null;
        int neededTroopId = default(int);
        int neededCount = default(int);
        for (int i = 0; i < trainNeedTroops.length; i++)
        {
            neededTroop = (trainNeedTroops[i] as HashObject);
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(neededTroop, null))
            {
                neededTroopId = fortress.Global.INT32(neededTroop["troopId"]);
                neededCount = fortress.Global.INT32(neededTroop["num"]);
                if (neededCount > 0)
                {
                    subtractFortsToSeed(neededTroopId, neededCount * trainNum);
                }
            }
        }
    }
    
    /// <summary>
    /// Gives back required units at numerator/denominator. For example, a need of 2, 10 units and a
    /// rate of 1/2 refund 10. The refund is skipped entirely when the denominator is 0 or the rate
    /// exceeds 1, and the integer result rounds down, so tiny refunds become 0 and are dropped.
    /// </summary>
    public virtual void refundTroopsFromCancelTrain(int troopId, int trainNum)
    {
        UnityScript.Lang.Array trainNeedTroops = GDS_Troop.instance().GetTrainNeedTroops("f", troopId);
        HashObject neededTroop = null;
        int neededTroopId = default(int);
        int neededCount = default(int);
        int trainRefundTroopRate_Numerator = GameMain.instance().getTrainRefundTroopRate_Numerator();
        int trainRefundTroopRate_Denominator = GameMain.instance().getTrainRefundTroopRate_Denominator();
        if (trainRefundTroopRate_Denominator == 0 || trainRefundTroopRate_Numerator > trainRefundTroopRate_Denominator)
        {
            return;
        }
        for (int i = 0; i < trainNeedTroops.length; i++)
        {
            neededTroop = (trainNeedTroops[i] as HashObject);
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(neededTroop, null))
            {
                neededTroopId = fortress.Global.INT32(neededTroop["troopId"]);
                neededCount = fortress.Global.INT32(neededTroop["num"]);
                int refundCount = neededCount * trainNum * trainRefundTroopRate_Numerator / trainRefundTroopRate_Denominator;
                if (refundCount > 0)
                {
                    addUnitsToSeed(neededTroopId, refundCount);
                }
            }
        }
    }
    
    /// <summary>
    /// A null or empty list means the unit is trainable nowhere, so it returns false. Otherwise it
    /// returns true as soon as an entry equals cityOrder.
    /// </summary>
    public virtual bool CanTrainInThisCity(UnityScript.Lang.Array availableCities, int cityOrder)
    {
        object current;
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(availableCities, null) && availableCities.length > 0)
        {
            foreach (object item in availableCities)
            {
                current = item;
                int cityOrderInList = fortress.Global.INT32((current as HashObject).Value);
                if (cityOrder == cityOrderInList)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Wraps a delegate as an ICallable so lambdas can serve as the restart hook and as network
    /// callbacks.
    /// </summary>
    private sealed class CallableFunc : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> body;

        public CallableFunc(Func<object[], object> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            return body(args);
        }
    }
    
    [Serializable]
    public class TroopInfo
    {
        public int typeId;
        public int traintime;
        public string troopName;
        public string description;
        public UnityScript.Lang.Array requirements;
        public UnityScript.Lang.Array availableCities;
        public long owned;
        public int attack;
        public int attackCnt;
        public int health;
        public int healthCnt;
        public int might;
        public bool bLocked;
        public long selectNum;
        public int actType;
        public int level;
        public Constant.TroopTrainType trainable;
        public int lifeRate;
        public int attackRate;
        public string needCityOrder;

        public TroopInfo()
        {
            requirements = new UnityScript.Lang.Array();
            availableCities = new UnityScript.Lang.Array();
        }

        /// <summary>
        /// Orders by level, then actType. For levels 2 and 3 the result is -1; for equal levels it
        /// compares actType, giving 0 only when both fields match.
        /// </summary>
        public static int CompareByLevelAndType(TroopInfo l, TroopInfo r)
        {
            return l.level >= r.level ? l.level <= r.level ? l.actType >= r.actType ? l.actType <= r.actType ? 0 : 1 : -1 : 1 : -1;
        }
    }
    
    /// <summary>
    /// Queue entry with the quantity being trained, the current owned count and whether the server
    /// allows cancelling.
    /// </summary>
    [Serializable]
    public class TrainInfo : QueueItem
    {
        public int quant;
        public int owned;
        public bool canCancel;
    }
    
    /// <summary>
    /// Owns the cached training queue of the current city. m_trainQueue holds the running slot
    /// first, then the other pending slots in ETA order, rebuilt from seed by SynDataWithSeed.
    /// </summary>
    [Serializable]
    public class QueueClass
    {
        public HashObject seed;
        public UnityScript.Lang.Array m_trainQueue;

        public QueueClass()
        {
            m_trainQueue = new UnityScript.Lang.Array();
        }

        public virtual void init(HashObject sd)
        {
            seed = sd;
            SynDataWithSeed();
        }

        /// <summary>
        /// Returns every slot of the city, finished or not. Free slots are the ones whose ETA has
        /// passed.
        /// </summary>
        public virtual UnityScript.Lang.Array slots(int cityId)
        {
            return (UnityScript.Lang.Array)(Array)fortress.Global.GetObjectValues(seed["fortify_queue"]["c" + cityId]);
        }

        /// <summary>
        /// Returns the live cached list, not a copy, so SpeedUp and callers edit the cached entries
        /// directly.
        /// </summary>
        public virtual UnityScript.Lang.Array GetTraiQueue()
        {
            return m_trainQueue;
        }

        /// <summary>
        /// needed is the full duration (ETA minus start), while timeRemaining is measured at parse
        /// time and later refreshed by UpdateData.
        /// </summary>
        public virtual TrainInfo ParseQueue(HashObject slot, int cityId)
        {
            Datas datas = Datas.instance();
            TrainInfo trainInfo = new TrainInfo();
            trainInfo.id = fortress.Global.INT32(slot["id"]);
            trainInfo.itemType = fortress.Global.INT32(slot["type"]);
            trainInfo.itemName = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("fortName.", "f"), trainInfo.itemType));
            trainInfo.quant = fortress.Global.INT32(slot["quant"]);
            trainInfo.cityId = cityId;
            trainInfo.endTime = (long)fortress.Global.parseTime(slot["eta"]);
            trainInfo.startTime = (long)fortress.Global.parseTime(slot["ticker"]);
            trainInfo.canCancel = (fortress.Global.INT32(slot["canCancel"]) == 1);
            trainInfo.needed = trainInfo.endTime - trainInfo.startTime;
            trainInfo.timeRemaining = trainInfo.endTime - GameMain.unixtime();
            // Goes through the Walls singleton, so Walls.init must have set its seed before any
            // queue rebuild.
            trainInfo.owned = Walls.instance().getUnitCountForType(trainInfo.itemType);
            trainInfo.classType = QueueType.WallTrainingQueue;
            return trainInfo;
        }

        /// <summary>
        /// Returns null when nothing is running. Otherwise it returns the running slot followed by
        /// the other unfinished slots in ascending ETA order.
        /// </summary>
        public virtual UnityScript.Lang.Array queuedSlotsSorted(int cityId)
        {
            HashObject currentSlot = current(cityId);
            UnityScript.Lang.Array result;
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(currentSlot, null))
            {
                result = null;
            }
            else
            {
                UnityScript.Lang.Array pendingSlots = new UnityScript.Lang.Array();
                UnityScript.Lang.Array allSlots = slots(cityId);
                HashObject slot = null;
                int i = default(int);
                for (i = 0; i < allSlots.length; i++)
                {
                    slot = (allSlots[i] as HashObject);
                    if (fortress.Global.INT32(slot["id"]) != fortress.Global.INT32(currentSlot["id"]) && !(fortress.Global.parseTime(slot["eta"]) <= GameMain.unixtime()))
                    {
                        pendingSlots.Add(slot);
                    }
                }
                object swapItem = null;
                int j = default(int);
                // Exchange sort: for ETAs 300, 100, 200 the passes give 100, 300, 200 and then
                // 100, 200, 300.
                for (i = 0; i < pendingSlots.length; i++)
                {
                    for (j = i + 1; j < pendingSlots.length; j++)
                    {
                        if (!(fortress.Global.parseTime((pendingSlots[j] as HashObject)["eta"]) >= fortress.Global.parseTime((pendingSlots[i] as HashObject)["eta"])))
                        {
                            swapItem = pendingSlots[i];
                            pendingSlots[i] = pendingSlots[j];
                            pendingSlots[j] = swapItem;
                        }
                    }
                }
                // The running slot goes to the front regardless of its ETA.
                pendingSlots.Unshift(currentSlot);
                result = pendingSlots;
            }
            return result;
        }

        /// <summary>
        /// Picks the slot with the earliest ETA still in the future; a slot whose ETA equals now
        /// counts as finished. Returns null when none is running.
        /// </summary>
        public virtual HashObject current(int cityId)
        {
            QueueClass queueClass = this;
            double earliestEta = double.PositiveInfinity;
            HashObject earliestSlot = null;
            UnityScript.Lang.Array allSlots = slots(cityId);
            HashObject slot = null;
            double eta = default(double);
            long now = GameMain.unixtime();
            for (int i = 0; i < allSlots.length; i++)
            {
                slot = (allSlots[i] as HashObject);
                eta = fortress.Global.parseTime(slot["eta"]);
                if (!(eta >= earliestEta) && !(eta <= now))
                {
                    earliestEta = eta;
                    earliestSlot = slot;
                }
            }
            HashObject result;
            if (earliestSlot != null)
            {
                // A slot whose start is still in the future is moved to start now with the same
                // duration. With ETA 1000, ticker 900 and now 800, it becomes ETA 900 and ticker
                // 800.
                if (!(fortress.Global.parseTime(earliestSlot["ticker"]) <= now))
                {
                    Boo.Lang.Hash data = new Boo.Lang.Hash();
                    data.Add("eta", fortress.Global.parseTime(earliestSlot["eta"]) - fortress.Global.parseTime(earliestSlot["ticker"]) + now);
                    data.Add("ticker", now);
                    queueClass.updateSlotWithCityID(fortress.Global.INT32(earliestSlot["id"]), data, cityId);
                }
                result = earliestSlot;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns the first slot of the current city whose ETA is at or before now, or null when
        /// every slot is busy.
        /// </summary>
        public virtual HashObject nextEmpty()
        {
            int cityId = GameMain.instance().getCurCityId();
            UnityScript.Lang.Array allSlots = slots(cityId);
            long now = GameMain.unixtime();
            object slot;
            System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(allSlots);
            HashObject emptySlot;
            while (enumerator.MoveNext())
            {
                slot = enumerator.Current;
                if (!(fortress.Global.parseTime((slot as HashObject)["eta"]) > now))
                {
                    emptySlot = (slot as HashObject);
                    return emptySlot;
                }
            }
            emptySlot = null;
            return emptySlot;
        }

        /// <summary>
        /// Cancels a slot by closing the gap it leaves. Every slot starting at or after the
        /// cancelled ETA moves earlier by the freed duration, and the cancelled slot's ETA is set
        /// to now so nextEmpty sees it as free. Reads m_trainQueue[0], so the cached queue must
        /// hold at least one entry.
        /// </summary>
        public virtual void stopSlotId(int slotId)
        {
            int cityId = GameMain.instance().getCurCityId();
            long eta = (long)fortress.Global.parseTime(seed["fortify_queue"]["c" + cityId]["f" + slotId]["eta"]);
            long duration = (long)(eta - fortress.Global.parseTime(seed["fortify_queue"]["c" + cityId]["f" + slotId]["ticker"]));
            // For the running slot only the remaining time is freed, not the full duration.
            if (slotId == (m_trainQueue[0] as TrainInfo).id)
            {
                duration = eta - GameMain.unixtime();
            }
            UnityScript.Lang.Array keys = _Global.GetObjectKeys(seed["fortify_queue"]["c" + cityId]);
            for (int i = 0; i < keys.length; i++)
            {
                HashObject queuedSlot = (seed["fortify_queue"]["c" + cityId])[(string)keys[i]];
                // For example, cancelling 100..400 moves a slot at 400..700 to 100..400. The
                // cancelled slot itself starts before its own ETA, so it is not shifted.
                if (!(fortress.Global.parseTime(queuedSlot["ticker"]) < eta))
                {
                    queuedSlot["ticker"].Value = fortress.Global.parseTime(queuedSlot["ticker"]) - duration;
                    queuedSlot["eta"].Value = fortress.Global.parseTime(queuedSlot["eta"]) - duration;
                }
            }
            seed["fortify_queue"]["c" + cityId]["f" + slotId]["eta"].Value = GameMain.unixtime();
            for (int j = 0; j < m_trainQueue.length; j++)
            {
                if ((m_trainQueue[j] as TrainInfo).id == slotId)
                {
                    (m_trainQueue[j] as TrainInfo).endTime = GameMain.unixtime() - 10;
                    (m_trainQueue[j] as TrainInfo).timeRemaining = 0;
                    m_trainQueue.RemoveAt(j);
                    // Rebuilds only when entries remain, because SynDataWithSeed reads the shifted
                    // seed times.
                    if (m_trainQueue.length > 0)
                    {
                        SynDataWithSeed();
                        MenuMgr.instance.UpdateTrainProgress();
                    }
                    MenuMgr.instance.UpdateData();
                    break;
                }
            }
        }

        /// <summary>
        /// Writes into the current city's slot.
        /// </summary>
        public virtual void updateSlot(int slotId, System.Collections.Hashtable slotData)
        {
            int cityId = GameMain.instance().getCurCityId();
            updateSlotWithCityID(slotId, slotData, cityId);
        }

        /// <summary>
        /// Replaces each named field of the slot with a new HashObject. Fields absent from slotData
        /// keep their old values.
        /// </summary>
        private void updateSlotWithCityID(int slotId, System.Collections.Hashtable slotData, int cityID)
        {
            UnityScript.Lang.Array objectKeys = _Global.GetObjectKeys(slotData);
            object item;
            System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(objectKeys);
            while (enumerator.MoveNext())
            {
                item = enumerator.Current;
                seed["fortify_queue"]["c" + cityID]["f" + slotId][(string)item] = new HashObject(slotData[item]);
            }
        }

        /// <summary>
        /// Moves every slot in the city's queue and every cached entry earlier by reduceTime, so
        /// the whole queue moves together. timeRemaining is left for UpdateData to recompute.
        /// </summary>
        public virtual void SpeedUp(int slotId, long reduceTime, int cityId)
        {
            UnityScript.Lang.Array keys = _Global.GetObjectKeys(seed["fortify_queue"]["c" + cityId]);
            int i = default(int);
            HashObject queuedSlot;
            for (i = 0; i < keys.length; i++)
            {
                queuedSlot = (seed["fortify_queue"]["c" + cityId])[(string)keys[i]];
                queuedSlot["ticker"].Value = fortress.Global.parseTime(queuedSlot["ticker"]) - reduceTime;
                queuedSlot["eta"].Value = fortress.Global.parseTime(queuedSlot["eta"]) - reduceTime;
            }
            UnityScript.Lang.Array traiQueue = GetTraiQueue();
            for (i = 0; i < traiQueue.length; i++)
            {
                (traiQueue[i] as TrainInfo).startTime = (traiQueue[i] as TrainInfo).startTime - reduceTime;
                (traiQueue[i] as TrainInfo).endTime = (traiQueue[i] as TrainInfo).endTime - reduceTime;
            }
        }

        /// <summary>
        /// The slot id string is appended to "f" to form the key in the current city's queue.
        /// </summary>
        public virtual HashObject getSlot(string slotId)
        {
            return seed["fortify_queue"]["c" + GameMain.instance().getCurCityId()]["f" + slotId];
        }

        public virtual void UpdateData()
        {
            int i = 0;
            bool anyFinished = false;
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // entry into position i.
            while (i < m_trainQueue.length)
            {
                (m_trainQueue[i] as TrainInfo).timeRemaining = (m_trainQueue[i] as TrainInfo).endTime - GameMain.unixtime();
                if ((m_trainQueue[i] as TrainInfo).timeRemaining <= 0)
                {
                    (m_trainQueue[i] as TrainInfo).timeRemaining = 0;
                    // Each finished entry triggers its own quest check and seed refresh.
                    UpdateSeed.instance().followCheckQuest(2);
                    GameMain.instance().seedUpdateAfterQueueInTime(false, 3);
                    m_trainQueue.RemoveAt(i);
                    anyFinished = true;
                }
                else
                {
                    i++;
                }
            }
            // Rebuilds only when something finished and entries remain, so the new head becomes
            // the running slot.
            if (anyFinished && m_trainQueue.length > 0)
            {
                SynDataWithSeed();
                MenuMgr.instance.UpdateTrainProgress();
            }
            // Notification, menu refresh and sound happen once per call, however many entries
            // finished.
            if (anyFinished)
            {
                MenuMgr.getInstance().sendNotification("train_complete", null);
                MenuMgr.instance.UpdateData();
                SoundMgr.instance().PlayEffect("end_construction", false);
            }
        }
        
        /// <summary>
        /// Clears first, so a city with no running slot ends up with an empty cache.
        /// </summary>
        public virtual void SynDataWithSeed()
        {
            m_trainQueue.Clear();
            int cityId = GameMain.instance().getCurCityId();
            UnityScript.Lang.Array queuedSlots = queuedSlotsSorted(cityId);
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(queuedSlots, null) || queuedSlots.length <= 0)
            {
                return;
            }
            TrainInfo trainInfo = null;
            for (int i = 0; i < queuedSlots.length; i++)
            {
                trainInfo = ParseQueue(queuedSlots[i] as HashObject, cityId);
                m_trainQueue.Push(trainInfo);
            }
        }
        
        /// <summary>
        /// Reads the given city straight from the seed instead of the cached queue, which only
        /// covers the current city. Returns the running slot, else the head of the sorted list,
        /// else null.
        /// </summary>
        public virtual Walls.TrainInfo FirstByCityId(int cityId)
        {
            object currentSlot = current(cityId);
            Walls.TrainInfo result;
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(currentSlot))
            {
                result = ParseQueue(currentSlot as HashObject, cityId);
            }
            else
            {
                UnityScript.Lang.Array queuedSlots = queuedSlotsSorted(cityId);
                if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(queuedSlots, null) && queuedSlots.length > 0)
                {
                    result = ParseQueue(queuedSlots[0] as HashObject, cityId);
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns the head of the cached queue, the running slot, or null when the cache is empty.
        /// </summary>
        public virtual Walls.TrainInfo First()
        {
            return (m_trainQueue.length <= 0) ? null : (m_trainQueue[0] as TrainInfo);
        }
    }
}
