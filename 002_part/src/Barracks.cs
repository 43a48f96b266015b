/*
 * Keeps the player's troops and troop training for the current city in step with the game's seed
 * data. init stores the seed, builds the troop catalog and syncs the training queue;
 * InitAfterChangeCity repeats the last two after a city switch; Update is meant to be called
 * repeatedly so finished training leaves the queue. Unit counts live in
 * seed["units"]["city<id>"]["unt<type>"], and training slots live in
 * seed["training_queue"]["c<id>"]["t<slot>"]. Requests for training, dismissing and cancelling go
 * through UnityNet, and their callbacks change resources, units, might and queue slots only after
 * the server replies. TroopInfo describes one troop type, and QueueClass turns the slot hashes
 * into an ordered list of TrainInfo objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Boo.Lang;
using fortress;
[System.Serializable]
public class Barracks{
	[System.NonSerializedAttribute()]
	private static  Barracks singleton;
	/// <summary>
	/// Player seed passed to init; the unit-count helpers below read and write it, so init must run
	/// before any of them.
	/// </summary>
	private HashObject seed;
	public QueueClass Queue;

	/// <summary>
	/// Building type ids passed to Building queries: command centers set the training speed and the
	/// queue capacity, and the other three add a level bonus for their troop families in trainTime.
	/// </summary>
	private const int COMMAND_CENTER = 13;
	private const int BARRACKS = 15;
	private const int ARCHERY = 16;
	private const int STABLE = 17;
	/// <summary>
	/// Item id that cuts the training time to 70 percent in trainUnit and is taken from the item
	/// stock once the server accepts the request.
	/// </summary>
	private const int TRAIN_SPEED_ITEM = 36;
	private const int TRAIN_RESEARCH_TYPE = 5;

	public Barracks ()
	{
		troopList=new UnityScript.Lang.Array();
		troopListInCurCity=new UnityScript.Lang.Array();
		Queue=new QueueClass();
	}
	
	/// <summary>
	/// Creates the singleton on first call and registers a restart hook that clears it, so no state
	/// carries over a game restart.
	/// </summary>
	public static Barracks instance() {
		if(singleton == null) {
			singleton = new Barracks();
			GameMain.instance().resgisterRestartFunc(new ResultCallback((result)=>{
				singleton=null;
			}));	
		}
		return singleton;
	}

	public virtual void init (HashObject sd)
	{
		seed = sd;
		InitTroopList ();
		Queue.SynDataWithSeed();	
	}
	
	/// <summary>
	/// Rebuilds the per-city troop list and the training queue for the newly selected city; the
	/// seed reference stays the same.
	/// </summary>
	public virtual void InitAfterChangeCity ()
	{
		InitTroopList ();
		Queue.SynDataWithSeed();
	}

	public virtual bool isIncludedUnit (int  _id)
	{
		return GDS_Troop.instance().IsTroop("u",_id);
	}
	
	/// <summary>
	/// Builds a fresh TroopInfo for one troop type: names from localized strings keyed
	/// "unitName.u&lt;type&gt;" and "unitDesc.u&lt;type&gt;", the owned count from the seed for the
	/// current city, and each stat from GDS_Troop by its attribute index.
	/// </summary>
	public virtual TroopInfo GetTroopInfo (int typeId)
	{
		GameMain gm = GameMain.instance();
		Utility ut = Utility.instance();
		int cityId = gm.getCurCityId();
		TroopInfo ti = new TroopInfo();
		ti.typeId = typeId;
		Datas datas = Datas.instance();
		ti.troopName = Data.getArString("unitName.u" + typeId);
		ti.troopTexturePath = "ui_" + typeId;
		ti.description = Data.getArString("unitDesc.u" + typeId);
		ti.bLocked = false;
		ti.owned = getUnitCountForType(ti.typeId, cityId);
		ti.health =  GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,0);
		ti.attack = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,1);
		ti.speed =  GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,2);
		ti.load = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,3);
		ti.actType = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,11);
		ti.level = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,7);
		ti.lifeRate = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,8);
		ti.attackRate = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,9);
		ti.upkeep = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,4);
		ti.might = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,6);
		ti.trainable =(Constant.TroopTrainType)GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,10);
		ti.category = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,12);
		ti.soul = GDS_Troop.instance().GetAttributeFromAttrType("u",ti.typeId,13);		
		return ti;
	}	
	
	/// <summary>
	/// Same as GetTroopInfo but replaces the seed count with the owned value given by the caller.
	/// </summary>
	public virtual TroopInfo creatTroopInfo (int typeId,int owned)
	{
		TroopInfo ti = new TroopInfo();
		ti = GetTroopInfo(typeId);
		ti.owned = owned;
		return ti;
	}

	/// <summary>
	/// Cache of every troop type from GDS_Troop; troopListInCurCity holds those whose
	/// availableCities include the current city order.
	/// </summary>
	public UnityScript.Lang.Array troopList;
	public UnityScript.Lang.Array troopListInCurCity;
    public virtual UnityScript.Lang.Array TroopList
	{
		get{
			// Fills the cache on first use; the Slice(0) copy is a new array, but it holds the
			// same TroopInfo objects, so changes made to its items show up in the cache.
			if(troopList.length == 0)InitTroopList();
			return troopList.Slice(0);
		}
	}
	
	public virtual UnityScript.Lang.Array GetTroopListInCurCity()
	{
		return troopListInCurCity.Slice(0);
	}
	
	/// <summary>
	/// Empties both lists, takes the unit list from GDS_Troop, then keeps in troopListInCurCity
	/// only the types that CanTrainInThisCity accepts for the current city order.
	/// </summary>
	protected virtual void InitTroopList ()
	{
		troopList.Clear();
		troopListInCurCity.Clear();
		troopList = GDS_Troop.instance().GetUnitsList();
		int cityOrder = GameMain.instance().getCurCityOrder();
		for(int i = 0;i < troopList.length; i ++)
		{
			TroopInfo info = troopList[i] as TroopInfo;
			if(CanTrainInThisCity(info.availableCities, cityOrder, info.category))
			{
				troopListInCurCity.Push(info);
			}
		}
	}

    public virtual UnityScript.Lang.Array GetTroopListWithOutZero()
    {
        return GetTroopListWithOutZero(0);
    }

    /// <summary>
    /// Owned troops sorted by CompareByLevelAndType, with every selectNum reset to 0 so no earlier
    /// selection is left over.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTroopList()
    {
        UnityScript.Lang.Array result = GetTroopListWithOutZero(0);
        foreach (Barracks.TroopInfo info in result)
        {
            info.selectNum = 0;
        }
        return result;
    }

    /// <summary>
    /// Returns only the troop types with owned above 0. With load 0 or less, they are sorted by
    /// level and kind and their selectNum is left as it was. With a positive load, selectNum is
    /// filled greedily from the largest load per unit downward until the load is covered, and the
    /// result is then sorted by typeId.
    /// </summary>
    public virtual UnityScript.Lang.Array GetTroopListWithOutZero(long load)
    {
        UnityScript.Lang.Array result = new UnityScript.Lang.Array();
        for (int i = 0; i < TroopList.length; i++)
        {
            TroopInfo info = TroopList[i] as TroopInfo;
            // Filtering on owned makes the list empty when the city has no troops; each TroopList
            // access copies the cache, so the loop works on a new copy every time.
            if (info != null && info.owned > 0)
                result.Push(info);
        }
        if (load <= 0)
        {
            result.Sort((a, b) =>
            {
                TroopInfo left = a as TroopInfo;
                TroopInfo right = b as TroopInfo;
                return TroopInfo.CompareByLevelAndType(left, right);
            });
            return result;
        }
        // Highest load per unit first, so the fewest units are picked to carry the target.
        result.Sort((comparea, compareb) =>
        {
            long a = (comparea as TroopInfo).load;
            long b = (compareb as TroopInfo).load;
            return (int)(b - a);
        });
        foreach (TroopInfo info in result)
            info.selectNum = 0;
        foreach (TroopInfo info in result)
        {
            // Takes all owned units of this type while they carry less than what remains. A type
            // whose load is 0 always lands here, so the division below never sees 0 while load is
            // positive.
            if (load > info.load * info.owned)
            {
                info.selectNum = (int)info.owned;
                load -= info.load * info.owned;
            }
            else
            {
                // Rounds up so the picked units cover the remainder: load 1000, A carries 50 and
                // owns 10, B carries 20 and owns 100 → A gets 10 (500 left), B gets (500+19)/20 =
                // 25, and the loop stops. If even all units can't cover the load, every type keeps
                // selectNum = owned.
                info.selectNum = (int)((load + info.load-1) / info.load);
                break;
            }
        }
        result.Sort((comparea, compareb) =>
        {
            int a = (comparea as TroopInfo).typeId;
            int b = (compareb as TroopInfo).typeId;
            return a - b;
        });
        return result;
    }

    /// <summary>
    /// Re-reads the seed count for one troop type and clamps selectNum down so a selection never
    /// exceeds what is owned after a loss or a dismissal.
    /// </summary>
    public virtual void UpadateTroopList(int troopId, int cityId)
    {
        for (int i = 0; i < TroopList.length; ++i)
        {
            TroopInfo troop = TroopList[i] as TroopInfo;
            if (troop.typeId == troopId)
            {
                troop.owned = getUnitCountForType(troopId, cityId);
                if (troop.selectNum > troop.owned)
                    troop.selectNum = (int)troop.owned;
                break;
            }
        }
    }
    /// <summary>
    /// Refreshes owned for every cached type in the current city, then notifies menus with
    /// "BarrackUnitsCntUp".
    /// </summary>
    public virtual void UpadateAllTroop()
    {
        int cityId = GameMain.instance().getCurCityId();
        for (int i = 0; i < TroopList.length; ++i)
        {
            (TroopList[i] as TroopInfo).owned = getUnitCountForType((TroopList[i] as TroopInfo).typeId, cityId);
        }
        MenuMgr.instance.sendNotification("BarrackUnitsCntUp", null);
    }

    /// <summary>
    /// Asks the server to dismiss barracks_dismiss_ipt units of unitId in the current city; local
    /// state changes only in the success callback.
    /// </summary>
    public virtual void dismissDo(int unitId, int barracks_dismiss_ipt)
    {
        int curCityId = GameMain.instance().getCurCityId();
        UnityScript.Lang.Array rpc_param = new UnityScript.Lang.Array();
        rpc_param.Add(curCityId);
        rpc_param.Add(unitId);
        rpc_param.Add(barracks_dismiss_ipt);
        UnityNet.reqDismissUnits(rpc_param, new ResultCallback((result) =>
        {
            // A negative amount lowers the seed count; might drops by per-unit might times the
            // count, e.g. might 5 and 20 dismissed → 100 less. The player object mirrors the seed
            // value.
            addUnitsToSeed(unitId, -barracks_dismiss_ipt, curCityId);
            int might = GDS_Troop.instance().GetAttributeFromAttrType("u", unitId, 6);
            seed["player"]["might"].Value = Global.INT64(seed["player"]["might"]) - might * barracks_dismiss_ipt;
            SELSARENPlayer.CurrentPlayer.Might = System.Convert.ToInt64(seed["player"]["might"].Value);
            UpadateTroopList(unitId, curCityId);
            MenuMgr.instance.OnDismiss();
        }), null);
    }

    /// <summary>
    /// Seconds to train quant units, shown to the player. Returns 0 for quant 0 and 1 when the city
    /// has no command-center levels. Otherwise baseTime is divided by (training × (1 + god buff% +
    /// general bonus + research bonus + 0.1 per building level)), rounded up with a floor of 1,
    /// then divided by (1 + alliance "t1" buff) and truncated.
    /// </summary>
    public virtual int trainTime(int unitId, int quant)
    {
        int trainSeconds = 0;
        if (quant == 0)
            trainSeconds = 0;
        else
        {
            int cityId = GameMain.instance().getCurCityId();
            Building buidings = Building.instance();
            // Every command center counts as its level plus 9, divided by 10: centers at levels 3
            // and 5 → (8 + 2×9)/10 = 2.6.
            float training = 1f * (buidings.getLevelsSumForType(COMMAND_CENTER, cityId) + buidings.getCountForType(COMMAND_CENTER, cityId) * 9) / 10;

            int baseTime = GDS_Troop.instance().GetTrainBaseTime("u", unitId) * quant;
            UnityScript.Lang.Array CallCenterArray = buidings.getAllOfType(COMMAND_CENTER, cityId);

            if (training == 0)
                trainSeconds = 1;
            else
            {
                //babrack as main building + sub building level
                int buildFactor = 0;
                // Unit ids in the first group take the stable's max level, the second group the
                // archery's, and other ids below 100 the barracks'; ids of 100 and up get no
                // building bonus.
                if (7 == unitId || 8 == unitId || 16 == unitId)
                    buildFactor += buidings.getMaxLevelForType(STABLE, cityId);
                else if (9 == unitId || 10 == unitId || 11 == unitId || 12 == unitId || 15 == unitId)
                    buildFactor += buidings.getMaxLevelForType(ARCHERY, cityId);
                else if (unitId < 100)
                    buildFactor += buidings.getMaxLevelForType(BARRACKS, cityId);

                UnityScript.Lang.Array bufferList = GodBuffData.getInstance().getBufferList(cityId);
                int bufferPer = 0;
                // Entry 2 of the city buffer list holds the god buff percentage; without it
                // bufferPer stays 0.
                if (bufferList != null && bufferList[2] != null) //god buff
                    bufferPer = (bufferList[2] as CityBufferStr).bufferPer;

                // Worked case: baseTime 600, training 2.6, god buff 20%, other bonuses 0, building
                // level 5 → factor 1 + 0.2 + 0.5 = 1.7; 600/(2.6×1.7) = 135.7 → ceil 136; an
                // alliance buff of 0.1 then gives 136/1.1 → 123.
                int actual = (int)Mathf.Max(1, Mathf.Ceil(1f * baseTime / (training * (1 +bufferPer *1.0f/ 100 + General.instance().combatBonus() + Research.instance().bonusForType (TRAIN_RESEARCH_TYPE)+ buildFactor*0.1f))));
                actual = (int)(actual / (1 + AllianceExtInfo.BuffEffect("t1")));
                trainSeconds = actual;
            }
        }
        return trainSeconds;
    }

    /// <summary>
    /// Works out the allowed range for quant: the most that trainMax permits, never below 0.
    /// </summary>
    public virtual void trainTimeCalc(int quant, int unitid)
    {
        int max = (int)trainMax(unitid);
        if (max < 0)
            max = 0;
        if (quant != 0)
        {
            if (quant > max)
                quant = max;
            else if (quant < 0)
                quant = 0;
        }
    }

    /// <summary>
    /// Largest count of a unit that the current city can pay for. It compares each cost (resource
    /// types 0–4, idle population against cost 5, resource 7, and every prerequisite troop) with
    /// what is available and keeps the smallest floor(avail/need). It returns 0 when the unit has
    /// no cost data or any needed input is at 0 or less, and int.MaxValue when every cost is 0.
    /// </summary>
    public virtual float trainMax(int unitid)
    {
        Resource instance = Resource.instance();
        UnityScript.Lang.Array needs = new UnityScript.Lang.Array();
        UnityScript.Lang.Array avails = new UnityScript.Lang.Array();
        long max = int.MaxValue;
        HashObject trainCost = GDS_Troop.instance().GetTrainCostData("u", unitid);
        if (trainCost == null)
        {
            return 0;
        }
        int cityId = GameMain.instance().getCurCityId();
        for (int index = 0; index <= 4; index++)
        {
            needs.Add(trainCost[Global.RESOURCE_PREFIX + index].Value);
            avails.Add(instance.getCountForTypeInSeed(index, cityId));
        }
        // Cost index 5 is checked against idle population rather than a seed resource count, and
        // index 6 is skipped.
        needs.Add(trainCost[Global.RESOURCE_PREFIX + 5].Value);
        avails.Add(instance.populationIdle(cityId));

        needs.Add(trainCost[Global.RESOURCE_PREFIX + 7].Value);
        avails.Add(instance.getCountForTypeInSeed(7, cityId));
        HashObject trainNeedTroops = null;
        int trainNeedTroopID = 0;
        int trainNeedTroopNum = 0;
        int curOwned = 0;
        // Some units use up other troops; each needed troop type becomes one more need/avail pair,
        // counted in the current city.
        UnityScript.Lang.Array infoArray = GDS_Troop.instance().GetTrainNeedTroops("u", unitid);
        for (int troopIndex = 0; troopIndex < infoArray.length; troopIndex++)
        {
            trainNeedTroops = infoArray[troopIndex] as HashObject;
            if (trainNeedTroops != null)
            {
                trainNeedTroopID = Global.INT32(trainNeedTroops["troopId"]);
                trainNeedTroopNum = Global.INT32(trainNeedTroops["num"]);
                curOwned = (int)Barracks.instance().getUnitCountForType(trainNeedTroopID, GameMain.instance().getCurCityId());
                needs.Add(trainNeedTroopNum);
                avails.Add(curOwned);
            }
        }
        for (int needIndex = 0; needIndex < needs.length; needIndex++)
        {
            // A zero cost puts no limit on the count. Example: need 100 wood with 1050 on hand →
            // 10; need 2 population with 15 idle → 7; the result is 7.
            if (Global.INT32(needs[needIndex]) != 0)
            {
                if (Global.INT64(avails[needIndex]) <= 0)
                {
                    return 0;
                }
                max = (long)Mathf.Min((float)max, Mathf.Floor(1f * Global.INT64(avails[needIndex]) / Global.INT64(needs[needIndex])));
            }
        }
        return Mathf.Floor((float)max);
    }

    /// <summary>
    /// Sends a training request for quantity units and, once the server confirms, updates the seed
    /// to match. Without a free slot it shows an error and sends nothing. The id of the first empty
    /// slot is added as the last request parameter.
    /// </summary>
    public virtual void trainUnit(int unitTypeId, int quantity, int itemId, Boo.Lang.ICallable okCallback)
    {
        int curCityId = GameMain.instance().getCurCityId();
        // trainTime and the 70% cut below only produce a local value; the slot timing written
        // afterwards comes from the server reply.
        int tTime = trainTime(unitTypeId, quantity);
        UnityScript.Lang.Array rpc_params = new UnityScript.Lang.Array();
        rpc_params.Add(curCityId);
        rpc_params.Add(unitTypeId);
        rpc_params.Add(quantity);
        rpc_params.Add(itemId);
        HashObject TroopCostData = GDS_Troop.instance().GetTrainCostData("u", unitTypeId);
        int rIndex = 0;

        // available() checks both command-center capacity and the existence of an expired slot; it
        // must pass before nextEmpty(), which indexes the first empty slot.
        if (!Queue.available())
        {            
            ErrorMgr.instance().PushError("", Data.getArString("Error.NoTrainSlot"));
            return;
        }
        rpc_params.Add(Queue.nextEmpty()["id"].Value);

        if (itemId == TRAIN_SPEED_ITEM)
            tTime = Global.INT32(tTime * 0.7f);

        UnityNet.reqTrainUnit(rpc_params, new ResultCallback((result) =>
        {
            // Deducts cost types 0–5 times quantity from the city's seed resources, then removes
            // the troops the unit uses up.
            for (rIndex = 0; rIndex <= 5; ++rIndex)
                Resource.instance().addToSeed(rIndex, Global.INT32(TroopCostData[Global.RESOURCE_PREFIX + rIndex].Value) * quantity * -1, curCityId);
            subtractTroopsForTrain(unitTypeId, quantity);
            // End time is the server's start timestamp plus the seconds needed; the slot is stored
            // under the trainingId the server returns, not under the slot id that was sent.
            double endtime = Global.parseTime(result["initTS"]) + Global.INT64(result["timeNeeded"]);
            Hash slotData = new Hash { 		// Object-literal syntax:
						{"eta",         endtime},
						{"needed",      result["timeNeeded"].Value},
						{"progress",    0},
						{"quant",       quantity},
						{"status",      result["status"].Value},
						{"ticker",      result["initTS"].Value},
						{"type",        unitTypeId},
						{"canCancel",      result["canCancel"].Value}
					};
            int nextEmptyId = Global.INT32(Queue.nextEmpty()["id"]);
            Queue.updateSlot(Global.INT32(result["trainingId"]), slotData);
            if (itemId == TRAIN_SPEED_ITEM)
                seed["items"]["i" + itemId].Value = Global.INT32(seed["items"]["i" + itemId]) - 1;
            if (result["updateSeed"] != null)
                UpdateSeed.instance().update_seed(result["updateSeed"]);
            // Rebuilds the cached queue after the slot and any server seed update are written, so
            // the new entry is chained after the running one.
            Queue.SynDataWithSeed();
            seed["player"]["might"].Value = Global.INT64(result["might"]);
            SELSARENPlayer.CurrentPlayer.Might = Global.INT64(result["might"]);
            
            if (okCallback != null) okCallback.Call(new object[0]);
            SoundMgr.instance().PlayEffect("start_train", false);
        }), null);
    }

    /// <summary>
    /// Cancels a training entry on the server. The time values are sent as strings, after the
    /// "CANCEL_TRAINING" tag, city, type and amount. On success the local state changes as
    /// described below.
    /// </summary>
    public virtual void removeTraining(int trainingId, int cityId, int typetrn, int amount, long trnETA, long trnTmp, long trnNeeded, Boo.Lang.ICallable okCallBack)
    {
        UnityScript.Lang.Array rpcParam = new UnityScript.Lang.Array();
        rpcParam.Add("CANCEL_TRAINING");
        rpcParam.Add(cityId);
        rpcParam.Add(typetrn);
        rpcParam.Add(amount);
        rpcParam.Add("" + trnETA);
        rpcParam.Add("" + trnTmp);
        rpcParam.Add("" + trnNeeded);
        rpcParam.Add(trainingId);
        UnityNet.reqRemoveTraining(rpcParam, new ResultCallback((result) =>
        {
            int rIndex = 0;
            // Refunds half of cost types 0–4 times amount, with integer division, so odd totals
            // round down; cost type 5 is not refunded here.
            for (rIndex = 0; rIndex <= 4; ++rIndex)
                Resource.instance().addToSeed(rIndex, GDS_Troop.instance().GetTrainCostResource("u", typetrn, rIndex) * Global.INT32(amount) / 2, cityId);
            refundTroopsFromCancelTrain(typetrn, amount);
            UpdateSeed.instance().update_seed(result["updateSeed"]);
            // Frees the slot and moves later slots earlier before might is taken from the reply.
            Queue.stopSlotId(trainingId, cityId);
            seed["player"]["might"].Value = Global.INT64(result["might"]);
            SELSARENPlayer.CurrentPlayer.Might = Global.INT64(result["might"]);
            if (okCallBack != null) okCallBack.Call(new object[0]);
        }), null);
    }

    /// <summary>
    /// Returns 0 when the units table, the city entry or the unit entry is missing, so callers
    /// never get null for a count.
    /// </summary>
    public virtual long getUnitCountForType(int unitId, int cityId)
    {
        if (seed["units"] == null || seed["units"]["city" + cityId] == null || seed["units"]["city" + cityId]["unt" + unitId] == null)
            return 0;
        return Global.INT64(seed["units"]["city" + cityId]["unt" + unitId]);
    }

    /// <summary>
    /// Sets an absolute count from the current one plus amount (negative to remove) and refreshes
    /// that type's cached TroopInfo. It expects the city's units table to exist already.
    /// </summary>
    public virtual void addUnitsToSeed(int unitId, int amount, int cityId)
    {
        seed["units"]["city" + cityId]["unt" + unitId].Value = getUnitCountForType(unitId, cityId) + amount;
        UpadateTroopList(unitId, cityId);
    }

    /// <summary>
    /// Each call lets the queue drop finished entries and credit their troops.
    /// </summary>
    public virtual void Update()
    {
        Queue.UpdateData();
    }

    #region queue

    /// <summary>
    /// Current-city variant of addUnitsToSeed, used when prerequisite troops are refunded.
    /// </summary>
    public virtual void addUnitsToSeed(int unitTypeId, int troopCount)
    {
        int cityId = GameMain.instance().getCurCityId();
        seed["units"]["city" + cityId]["unt" + unitTypeId].Value = instance().getUnitCountForType(unitTypeId, cityId) + troopCount;
        UpadateTroopList(unitTypeId, cityId);
    }

    public virtual void subtractUnitsToSeed(int troopId, int troopCount)
    {
        // Non-positive counts are ignored, so a zero requirement never writes to the seed.
        if (troopCount <= 0) return;
        int cityId = GameMain.instance().getCurCityId();
        seed["units"]["city" + cityId]["unt" + troopId].Value = instance().getUnitCountForType(troopId, cityId) - troopCount;
        UpadateTroopList(troopId, cityId);
    }

    /// <summary>
    /// Uses up each prerequisite troop of troopId: per-unit need × number trained, e.g. 3 needed
    /// per unit and 10 trained → 30 removed.
    /// </summary>
    public virtual void subtractTroopsForTrain(int troopId, int trainNum)
    {
        UnityScript.Lang.Array infoArray = GDS_Troop.instance().GetTrainNeedTroops("u", troopId);
        HashObject trainNeedTroops = null;
        int trainNeedTroopID;
        int trainNeedTroopNum;
        for (int troopIndex = 0; troopIndex < infoArray.length; troopIndex++)
        {
            trainNeedTroops = infoArray[troopIndex] as HashObject;
            if (trainNeedTroops != null)
            {
                trainNeedTroopID = Global.INT32(trainNeedTroops["troopId"]);
                trainNeedTroopNum = Global.INT32(trainNeedTroops["num"]);
                if (trainNeedTroopNum > 0)
                {

                    subtractUnitsToSeed(trainNeedTroopID, trainNeedTroopNum * trainNum);
                }
            }
        }
    }
    /// <summary>
    /// Returns a share of the prerequisite troops when training is cancelled, using the refund rate
    /// from GameMain. It does nothing if the denominator is 0 or the rate exceeds 1. With need 2,
    /// 10 cancelled and rate 1/2 → 10 returned; integer division rounds partial units down.
    /// </summary>
    public virtual void refundTroopsFromCancelTrain(int troopId, int trainNum)
    {
        UnityScript.Lang.Array infoArray = GDS_Troop.instance().GetTrainNeedTroops("u", troopId);
        HashObject trainNeedTroops = null;
        int trainNeedTroopID;
        int trainNeedTroopNum;
        int rate_numerator = GameMain.instance().getTrainRefundTroopRate_Numerator();
        int rate_denominator = GameMain.instance().getTrainRefundTroopRate_Denominator();
        if (0 == rate_denominator || rate_numerator > rate_denominator)
            return;
        for (int troopIndex = 0; troopIndex < infoArray.length; troopIndex++)
        {
            trainNeedTroops = infoArray[troopIndex] as HashObject;
            if (trainNeedTroops != null)
            {
                trainNeedTroopID = Global.INT32(trainNeedTroops["troopId"]);
                trainNeedTroopNum = Global.INT32(trainNeedTroops["num"]);
                int refundNum = trainNeedTroopNum * trainNum * rate_numerator / rate_denominator;
                if (refundNum > 0)
                    addUnitsToSeed(trainNeedTroopID, refundNum);
            }
        }
    }
    #endregion 

    /// <summary>
    /// True only when some entry of availableCities equals the city order; a null or empty list
    /// means the unit can't be trained in any city.
    /// </summary>
    public virtual bool CanTrainInThisCity(UnityScript.Lang.Array availableCities, int cityOrder, int category)
    {
        if (availableCities != null && availableCities.length > 0)
        {
            foreach (object city in availableCities)
            {
                int order = Global.INT32((city as HashObject).Value);
                if (cityOrder == order)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies server unit counts into the seed. Keys look like "c&lt;cityId&gt;", and the text
    /// after the first 'c' is the city id. Every cached troop type is written for each listed city,
    /// then the cache and the wall menus are refreshed.
    /// </summary>
    public virtual void update_cityUnits(HashObject cityUnits)
    {
        UnityScript.Lang.Array keys = _Global.GetObjectKeys(cityUnits);
        for (int i = 0; i < keys.length; i++)
        {
            string key = keys[i] as string;
            string cityId = key.Split(new char[] { 'c' })[1];
            for (int j = 0; j < TroopList.length; j++)
            {
                TroopInfo info = TroopList[j] as TroopInfo;
                seed["units"]["city" + cityId]["unt" + info.typeId] = new HashObject(Global.INT64(cityUnits[key]["u" + info.typeId]));
            }
        }
        instance().UpadateAllTroop();
        MenuMgr.instance.sendNotification("WallUnitsCntUp", null);
    }

	/// <summary>
	/// Adapts a lambda to the Boo ICallable that UnityNet callbacks expect; the handler gets the
	/// first argument cast to HashObject, or null when no argument is given or it is of another
	/// type.
	/// </summary>
	private class ResultCallback : Boo.Lang.ICallable
	{
		private System.Action<HashObject> handler;

		public ResultCallback(System.Action<HashObject> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler(args != null && args.Length > 0 ? args[0] as HashObject : null);
			return null;
		}
	}

    /// <summary>
    /// Display and stat data for one troop type; owned and selectNum are the only fields the code
    /// above changes after creation.
    /// </summary>
    [System.Serializable]
	public class TroopInfo 
	{
		public int typeId;
		public int traintime;
		public string troopName;
		public string troopTexturePath;
		public string description;
		public UnityScript.Lang.Array requirements;
		public UnityScript.Lang.Array availableCities;
		public long owned;
		public int limit;
		public int attack;
		public int health;
		public int attackCnt;
		public int healthCnt;
		public int speed;
		public int load;
		public int upkeep;
		public int might ;
		public bool bLocked ;
		public int actType ;
		public int level ;
		public Constant.TroopTrainType trainable ;
		public int race;  
		public int soul ;
		/// <summary>
		/// Number of units chosen for a task; set by GetTroopListWithOutZero and clamped to owned
		/// by UpadateTroopList.
		/// </summary>
		public int selectNum;
		public int lifeRate;
		public int attackRate;
		public int category;
		public string needCityOrder;
		public TroopInfo ()
		{
			requirements=new UnityScript.Lang.Array();
			availableCities= new UnityScript.Lang.Array();
		}

        /// <summary>
        /// Sort order: non-tactics troops before tactics troops, then level ascending, then actType
        /// ascending; 0 only when all three match.
        /// </summary>
        public static int CompareByLevelAndType(TroopInfo l, TroopInfo r)
        {
            if(l.IsTacticsTroop == r.IsTacticsTroop)
            {
                if (l.level < r.level)
                    return -1;
                if (l.level > r.level)
                    return 1;
                if (l.actType < r.actType)
                    return -1;
                if (l.actType > r.actType)
                    return 1;
                return 0;
            }
            else
            {
                return l.IsTacticsTroop ? 1 : -1;
            }
        }
		
		public virtual bool IsTacticsTroop
		{
			// Category 9 marks a tactics troop, which CompareByLevelAndType sorts last.
			get{return category == 9;}
		}
	}
	
	/// <summary>
	/// Queue entry for one training slot; ParseQueue fills it and sets classType directly, so Init
	/// is not required for entries built there.
	/// </summary>
	[System.Serializable]
	public class TrainInfo : QueueItem
	{
		public int quant;
		public int owned;
		public string description;
		public bool canCancel;

        public TrainInfo()
        {
            canCancel = true;
            
        }
        public virtual void Init()
        {
            classType = QueueType.TrainningQueue;
        }
    }
	
	/// <summary>
	/// Reads the training slots from the seed and keeps m_trainQueue: the running entry first, then
	/// queued entries in ETA order, each with times chained after the one before. A slot whose eta
	/// has passed counts as empty; the future slot with the smallest eta is the running one; all
	/// other future slots are queued.
	/// </summary>
	[System.Serializable]
	public class QueueClass{
		
		private UnityScript.Lang.Array m_trainQueue;

		public QueueClass ()
		{
			m_trainQueue= new UnityScript.Lang.Array();
		}
		
		public virtual UnityScript.Lang.Array slots (int cityId)
		{
			// Fetches the seed from GameMain on every call, not from the Barracks seed field, so
			// it always sees the current seed object.
			HashObject slot= GameMain.instance().getSeed()["training_queue"]["c" + cityId];
			return Global.GetObjectValues(slot);
		}

		public virtual UnityScript.Lang.Array emptySlots (int cityId)
		{
			UnityScript.Lang.Array emptySlotList = new UnityScript.Lang.Array();
			UnityScript.Lang.Array allSlots = slots(cityId);
			for (int i = 0; i < allSlots.length; i++)
			{
				// A slot is free once its eta is at or before now; addSlot's eta of 0 makes new
				// slots free.
				if (Global.INT32((allSlots[i] as HashObject)["eta"]) <= GameMain.unixtime()) emptySlotList.Add(allSlots[i]);
			}
			return emptySlotList;
		}

		public virtual UnityScript.Lang.Array GetTraiQueue ()
		{
			return m_trainQueue;
		}
		
		/// <summary>
		/// Builds a TrainInfo from one slot hash; needed is eta minus ticker in seconds, and
		/// timeRemaining is negative if the slot has already expired.
		/// </summary>
		public virtual TrainInfo ParseQueue (HashObject slot, int cityId)
		{
			Datas datas= Datas.instance();
			TrainInfo info = new TrainInfo();
			
			info.id			= Global.INT32(slot["id"]);
			info.itemType			= Global.INT32(slot["type"]);
			info.itemName			= Data.getArString("unitName.u" + info.itemType);
			info.quant		= Global.INT32(slot["quant"]);
			info.cityId			= cityId;
			info.endTime       = (long)Global.parseTime(slot["eta"]);				
			info.startTime    = (long)Global.parseTime(slot["ticker"]);
			info.needed 			= info.endTime - info.startTime;
			info.timeRemaining = info.endTime - GameMain.unixtime();
			info.owned			= (int)Barracks.instance().getUnitCountForType(info.itemType, cityId);
			info.description 	= Data.getArString("unitDesc.u" + info.itemType);
			info.canCancel	    = Global.INT32(slot["canCancel"]) == 1;
			info.classType		= QueueType.TrainningQueue;
			return info;
		}
		
		public virtual object activeSlots (int cityId)
		{
			return current(cityId);
		}
		
		/// <summary>
		/// Future slots other than the running one; empty when nothing is running, even if other
		/// slots have future ETAs.
		/// </summary>
		public virtual UnityScript.Lang.Array queuedSlots (int cityId)
		{
			System.Object curSlot = current (cityId); //active slot
			HashObject aSlot = curSlot as HashObject;
			UnityScript.Lang.Array _slots = slots(cityId);
			HashObject slot = null;
			UnityScript.Lang.Array result = new UnityScript.Lang.Array();
			
			if (aSlot == null) return result;
			
			for (int i = 0; i < _slots.length; i++)
			{
				System.Object slo = _slots[i];
				slot = slo as HashObject;
				
				if (System.Object.Equals(slot["id"].Value, aSlot["id"].Value) || Global.parseTime(slot["eta"]) <= GameMain.unixtime()) continue;
				
				result.Add (slot);
			}
			
			return result;
		}
		
		/// <summary>
		/// Sorts in place by eta ascending with pairwise swaps, O(n²), which is fine for the few
		/// slots a city has.
		/// </summary>
		public virtual UnityScript.Lang.Array queuedSlotsSorted (int cityId)
		{
			HashObject hObj = null;
			int i;
			int j;
			UnityScript.Lang.Array queued = queuedSlots (cityId);
			for ( i = 0; i < queued.length; i ++)
			{
				for ( j = i + 1; j < queued.length; j ++)
				{
					if (Global.parseTime((queued[j]as HashObject)["eta"]) < Global.parseTime((queued[i]as HashObject)["eta"]) )
					{//exchange 
						hObj	=				queued[i]as HashObject;
						queued[i]	=				queued[j];						
						queued[j]	=			hObj;						
					}
				}
			}
			return queued;
		}
		
		/// <summary>
		/// Finds the slot with the earliest eta that is still in the future. If its ticker (start)
		/// is also in the future, it moves that slot to start now while keeping its length: ticker
		/// now+30, eta now+90 → ticker now, eta now+60. It returns the seed's slot object, after
		/// any change.
		/// </summary>
		public virtual object current (int cityId)
		{
			double min = double.PositiveInfinity;
			HashObject result = null;
			UnityScript.Lang.Array _slots = slots(cityId);
			
			HashObject slot = null;
			for (int i = 0; i < _slots.length; i++)
			{
				System.Object slo = _slots[i];
				slot = slo as HashObject;

				double eta = Global.parseTime(slot["eta"]);

				// Skips expired slots and any that end no earlier than the best so far, so ties
				// keep the first slot found.
				if (eta >= min || eta <= GameMain.unixtime()) continue;
				min = eta;
				result = slot;
			}
			
			if (result != null)
			{
				if (Global.parseTime(result["ticker"]) > GameMain.unixtime())
				{
					Hash hash = new Hash{{"eta", Global.parseTime(result["eta"])
							- Global.parseTime(result["ticker"])
							+ GameMain.unixtime()},
						{"ticker", GameMain.unixtime()}};
					
					updateSlotWithCityID(Global.INT32(result["id"]), hash, cityId);
				}
				return getSlot(Global.INT32(result["id"]), cityId);
			}
			return null;
		}
		
		/// <summary>
		/// Earliest-ending queued slot, or null when nothing is queued; because result is still
		/// null, the first slot is always accepted before later ones are compared.
		/// </summary>
		public virtual object next (int cityId)
		{
			double soon = double.PositiveInfinity;
			object result = null;
			UnityScript.Lang.Array _slots = queuedSlots(cityId);
			HashObject slot = null;
			if (_slots.length > 0) soon = Global.parseTime((_slots[0] as HashObject)["eta"]);
			for (int i = 0; i < _slots.length; i++)
			{
				System.Object slo = _slots[i];
				
				slot = slo as HashObject;
				
				double eta = Global.parseTime(slot["eta"]);
				
				if ((result != null && eta >= soon) || eta <= GameMain.unixtime()) continue;
				soon = Global.parseTime(slot["eta"]);
				result  = slot;
			}
			return result;
		}

		/// <summary>
		/// First expired slot of the current city; callers check available() first, since this
		/// indexes element 0.
		/// </summary>
		public virtual HashObject nextEmpty ()
		{
            return emptySlots(GameMain.instance().getCurCityId())[0] as HashObject;
		}

		/// <summary>
		/// Command centers set the number of concurrent entries: with 3 centers, 1 running and 1
		/// queued, 3 &gt; 2 allows one more.
		/// </summary>
		public virtual bool enoughCapacity ()
		{
			int cityId = GameMain.instance().getCurCityId();
			int curr = 0;
			
			if (activeSlots(cityId) != null)
				curr=1;
			return Building.instance().getCountForType(COMMAND_CENTER, cityId) > (curr + queuedSlots(cityId).length);
		}

		public virtual bool available ()
		{
			int cityId = GameMain.instance().getCurCityId();
			bool isAvailable = enoughCapacity();
			if (isAvailable)
			{
				isAvailable = emptySlots(cityId).length > 0;
			}
			return isAvailable;
		}
		
		/// <summary>
		/// Restarts a slot from now, keeping its length eta − ticker.
		/// </summary>
		public virtual void start (HashObject slot)
		{
			HashObject seed = GameMain.instance().getSeed();
			int cityId = GameMain.instance().getCurCityId();
			double diff = Global.parseTime(slot["eta"]) - Global.parseTime(slot["ticker"]);
			seed["training_queue"]["c" + cityId]["t" + slot["id"].Value]["ticker"].Value = GameMain.unixtime();
			seed["training_queue"]["c" + cityId]["t" + slot["id"].Value]["eta"].Value = GameMain.unixtime() + diff;
		}
		
		/// <summary>
		/// Ends a slot early: its eta and status are set 10 seconds in the past so it counts as
		/// empty. Every slot that starts at or after the old eta moves back by the freed time,
		/// which is the full length or, if this is the first cached entry, only what was left.
		/// Example: a running slot ends at 1000 and now is 800 → diff 200, and a later slot
		/// 1000–1500 becomes 800–1300.
		/// </summary>
		public virtual void stopSlotId (int slotId, int cityId)
		{
			HashObject seed = GameMain.instance().getSeed();
			long slotEta = (long) Global.parseTime(seed["training_queue"]["c" + cityId]["t" + slotId]["eta"]);
			long diff = (long)(slotEta - Global.parseTime(seed["training_queue"]["c" + cityId]["t" + slotId]["ticker"]));
			if (slotId == (m_trainQueue[0] as TrainInfo).id) diff = slotEta - GameMain.unixtime();
			seed["training_queue"]["c" + cityId]["t" + slotId]["status"].Value = GameMain.unixtime() - 10;
			seed["training_queue"]["c" + cityId]["t" + slotId]["eta"].Value = GameMain.unixtime() - 10;
			UnityScript.Lang.Array slots = _Global.GetObjectKeys(seed["training_queue"]["c" + cityId]);
			for (int i = 0; i < slots.length; ++i)
			{
				HashObject slotData = seed["training_queue"]["c" + cityId]["" + slots[i]];
				if (Global.parseTime(slotData["ticker"]) >= slotEta)
				{
					slotData["ticker"].Value = Global.parseTime(slotData["ticker"]) - diff;
					slotData["eta"].Value = Global.parseTime(slotData["eta"]) - diff;
				}
			}
			
			for (int i = 0; i < m_trainQueue.length; ++i)
			{
				if ((m_trainQueue[i] as TrainInfo).id == slotId)
				{
					(m_trainQueue[i] as TrainInfo).endTime = GameMain.unixtime() - 10;
					(m_trainQueue[i] as TrainInfo).timeRemaining = 0;
					// Drops the cached entry, then resyncs and refreshes progress only when
					// entries remain; the general menu update always runs.
					m_trainQueue.RemoveAt(i);
					if(m_trainQueue.length>0){
						SynDataWithSeed();
						MenuMgr.instance.UpdateTrainProgress();
					}
					MenuMgr.instance.UpdateData();
					break;
				}
			}
		}
		
		/// <summary>
		/// Writes fields into a current-city slot; keys already present are overwritten with the
		/// new values.
		/// </summary>
		public virtual HashObject updateSlot (int slotId, Hashtable slotData)
		{
			int cityId = GameMain.instance().getCurCityId();
			return updateSlotWithCityID(slotId, slotData, cityId);
		}
		
		private HashObject updateSlotWithCityID (int slotId, Hashtable slotData, int cityID)
		{
			HashObject seed = GameMain.instance().getSeed();
			UnityScript.Lang.Array keys = _Global.GetObjectKeys(slotData);
			if (seed["training_queue"]["c" + cityID]["t" + slotId] != null)
			{
				for (int i = 0; i < keys.length; ++i)
				{
					string key = "" + keys[i];
					seed["training_queue"]["c" + cityID]["t" + slotId][key].Value = slotData[key];
				}
			}
			else
			{
				for (int i = 0; i < keys.length; ++i)
				{
					string key = "" + keys[i];
					seed["training_queue"]["c" + cityID]["t" + slotId].Add(key, new HashObject(slotData[key]));
				}
			}
			return seed["training_queue"]["c" + cityID]["t" + slotId];
		}
		
		/// <summary>
		/// Moves ticker and eta of every slot in the city, and the start and end of every cached
		/// entry, back by reduceTime, so the whole queue finishes sooner, not only slotId.
		/// </summary>
		public virtual void SpeedUp (int slotId, long reduceTime, int cityId)
		{
			HashObject seed = GameMain.instance().getSeed();			
			UnityScript.Lang.Array slots = _Global.GetObjectKeys(seed["training_queue"]["c" + cityId]);
			for (int i = 0; i < slots.length; ++i)
			{
				HashObject slotData = seed["training_queue"]["c" + cityId]["" + slots[i]];
				slotData["ticker"].Value = Global.parseTime(slotData["ticker"]) - reduceTime;
				slotData["eta"].Value = Global.parseTime(slotData["eta"]) - reduceTime;
			}
			
			UnityScript.Lang.Array trainQueue = GetTraiQueue();
			for (int i = 0; i < trainQueue.length; ++i)
			{
				(trainQueue[i] as TrainInfo).startTime = (trainQueue[i] as TrainInfo).startTime - reduceTime;
				(trainQueue[i] as TrainInfo).endTime = (trainQueue[i] as TrainInfo).endTime - reduceTime;
			}
		}
		
		/// <summary>
		/// Resets a slot to all zeros; eta 0 makes it count as empty right away.
		/// </summary>
		public virtual void addSlot (int slotId, int cityId)
		{		
			Hash queueData = new Hash {
				{"id", slotId},
				{"eta", 0},
				{"needed", 0},
				{"progress", 0},
				{"quant", 0},
				{"status", 0},
				{"ticker", 0},
				{"type", 0}
			};
			
			GameMain.instance().getSeed()["training_queue"]["c" + cityId]["t" + slotId] = new HashObject(queueData);
		}
		
		public virtual object getSlot (object slotId, object cityId)
		{
			return GameMain.instance().getSeed()["training_queue"]["c" + cityId]["t" + slotId];
		}
		
		/// <summary>
		/// Called every frame through Barracks.Update. Finished entries are removed in place, with
		/// the index advanced only when nothing was removed, so no entry is skipped. Each removal
		/// refreshes that troop's count and quest checks. If anything finished, menus are notified,
		/// a sound plays and a delayed seed refresh is requested.
		/// </summary>
		public virtual void UpdateData ()
		{
			int i = 0;
			bool refreshTrainDialog = false;
			int curCity = GameMain.instance().getCurCityId();
			while (i < m_trainQueue.length)
			{
				(m_trainQueue[i] as TrainInfo).timeRemaining = (m_trainQueue[i] as TrainInfo).endTime - GameMain.unixtime();
				if ((m_trainQueue[i] as TrainInfo).timeRemaining <= 0)
				{
					(m_trainQueue[i] as TrainInfo).timeRemaining = 0;
					Barracks.instance().UpadateTroopList((m_trainQueue[i] as TrainInfo).itemType, curCity);
					UpdateSeed.instance().followCheckQuest(2);
					m_trainQueue.RemoveAt(i);
					refreshTrainDialog = true;
				}
				else
				{
					i += 1;
				}
			}
			
			if(refreshTrainDialog && m_trainQueue.length > 0){
				SynDataWithSeed();
				MenuMgr.instance.UpdateTrainProgress();
			}
			
			if (refreshTrainDialog)
			{
				MenuMgr.getInstance().sendNotification("train_complete", null);
				MenuMgr.instance.UpdateData();
				SoundMgr.instance().PlayEffect("end_construction", false);
                GameMain.instance().seedUpdateAfterQueueInTime(false, 3);
			}
		}
		
		/// <summary>
		/// Rebuilds m_trainQueue from the seed: the running slot, then queued slots by eta. A
		/// queued entry that would start before the previous one ends is moved to that end time
		/// with its length kept, e.g. previous ends 500, next runs 450–650 → 500–700.
		/// </summary>
		public virtual void SynDataWithSeed()
		{
			int cityId = GameMain.instance().getCurCityId();
			m_trainQueue.Clear();
			var queueList = queuedSlotsSorted(cityId);
			HashObject slotItem = current(cityId) as HashObject;
			TrainInfo tItemInfo = null;
			if (slotItem != null)
			{
				tItemInfo = ParseQueue(slotItem, cityId);
				m_trainQueue.Push(tItemInfo);
			}

			for (int i = 0; i < queueList.length; i++)
			{
				TrainInfo nItemInfo = ParseQueue(queueList[i] as HashObject, cityId);
				if (nItemInfo.startTime < tItemInfo.endTime)
				{
					long diffTime = (nItemInfo.endTime - nItemInfo.startTime);
					nItemInfo.startTime = tItemInfo.endTime;
					nItemInfo.endTime = nItemInfo.startTime + diffTime;
				}
				tItemInfo = nItemInfo;
				m_trainQueue.Push(nItemInfo);
			}
		}
		
		/// <summary>
		/// Reads straight from the seed instead of the cache: the running slot if there is one,
		/// otherwise the earliest queued slot, otherwise null.
		/// </summary>
		public virtual TrainInfo FirstByCityId(int cityId)
		{
			object activeSlotTmp = current(cityId);
			if( activeSlotTmp != null )
			{
				return ParseQueue(activeSlotTmp as HashObject,cityId);
			}
			
			var slotList = queuedSlotsSorted(cityId);
			if( slotList.length > 0 )
			{
				return ParseQueue(slotList[0] as HashObject,cityId);
			}
			
			return null;
		}
		
		/// <summary>
		/// First cached entry, normally the running one, or null when the cache is empty; reflects
		/// the seed only as of the last SynDataWithSeed.
		/// </summary>
		public virtual TrainInfo First()
		{
			return m_trainQueue.length > 0 ? m_trainQueue[0] as TrainInfo : null;
		}
	} 
}
