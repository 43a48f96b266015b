/*
 * Turns the time left on a game queue into hourglass items and gem costs, and sends speed-up
 * requests for construction, research, training, fortifying, marches, scouts and scans. A lazily
 * created singleton keeps the seed HashObject given to init, and the response handlers write into
 * it. useInstantSpeedUp pays gems to finish a queue at once. apply spends one owned hourglass.
 * Both change local queue state only inside the callback that runs after the server answers.
 * sortSpeedUpItems orders the hourglass ids so the one that first covers the time left comes
 * first.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;
using fortress;

[Serializable]
public class SpeedUp
{
    /// <summary>
    /// Codes passed as typeId. useInstantSpeedUp and apply branch only on 1, 3, 4, 9, 10, 11 and
    /// 12.
    /// </summary>
    [NonSerialized]
    static public int PLAYER_ACTION_CONSTRUCT = 1;
    [NonSerialized]
    static public int PLAYER_ACTION_ATTACK = 2;
    [NonSerialized]
    static public int PLAYER_ACTION_RESEARCH = 3;
    [NonSerialized]
    static public int PLAYER_ACTION_TRAIN = 4;
    [NonSerialized]
    static public int PLAYER_ACTION_TRADE = 5;
    [NonSerialized]
    static public int PLAYER_ACTION_MESSAGE = 6;
    [NonSerialized]
    static public int PLAYER_ACTION_USE_ITEM = 7;
    [NonSerialized]
    static public int PLAYER_ACTION_FORTIFY = 9;
    [NonSerialized]
    static public int PLAYER_ACTION_MARCH = 10;
    [NonSerialized]
    static public int PLAYER_ACTION_SCOUT = 11;
    [NonSerialized]
    static public int PLAYER_ACTION_SCAN = 12;

    [NonSerialized]
    //hg1 1 min 
    //hg2 15 min
    //hg3 1 hour
    //hg4 2.5 hour
    //hg5 8 hour
    //hg6 15 hour
    //hg7 1 day
    //hg97 3 days
    //hg98 1 week
    //hg99 100 days
    static public int[] hourGlassIds = {1,2,3,4,5,6,7,97,98,99};
    /// <summary>
    /// Durations in minutes, parallel to hourGlassIds by index. For example, id 4 sits at index 3
    /// and lasts 150 minutes. apply multiplies these by 60 to get seconds.
    /// </summary>
    [NonSerialized]
    static public int[] hourGlassTimes = {1,15,60,150,480,900,1440,4320,10080,144000};


    /// <summary>
    /// The position found in hourGlassIds is also the index into hourGlassTimes. Ids not in the
    /// list give -1.
    /// </summary>
    static public int GetItemIndex(int itemId)
    {
      return Array.IndexOf(hourGlassIds,itemId);
    }

    /// <summary>
    /// Registers a restart hook that clears the instance. After a restart, the next call builds a
    /// fresh instance whose seed is null until init runs again.
    /// </summary>
    static public SpeedUp instance()
    {
        if (singleton == null) {
            singleton = new SpeedUp();
            GameMain.instance().resgisterRestartFunc(new CallableFunc(args => {
                singleton = null;
                return null;
            }));
        }
        return singleton;
    }

    [NonSerialized]
    static SpeedUp singleton;

    HashObject seed;

    /// <summary>
    /// The research and march success handlers write into this seed, so init must run before those
    /// speed-ups complete.
    /// </summary>
    public virtual void init(HashObject sd) 
    {
        seed = sd;
    }

    // 根据剩余时间计算hourglass
    public  virtual int[] getTotalItemArray(int timeLeft) 
    {
        // Counts only hourglass ids 1 to 7, so ids 97, 98 and 99 are never chosen here.
        int[] result = new int[7];

        // A time t in [minutes[k-1], minutes[k]) is covered by the hourglass at index k-1, which
        // may overshoot what is left. Each pass subtracts it and repeats while time remains.
        // Example: 90000 s is 1500 min, in [1200, 1000000), so one 1440-min item is counted and 60
        // min remain. 60 is in [30, 120), so one 60-min item is counted and 0 remain. The result
        // has 1 at indices 6 and 2. Zero or negative input returns all zeros.
        int[] minutes = new int[]{0, 5, 30, 120, 360, 690, 1200, 1000000};


        // Float division keeps partial minutes: 10 s gives t of about 0.17, which still buys one
        // 1-minute item.
        float t = (float)timeLeft / 60;
        int index;
        for (; t > 0; )
        {
            for (index = 1; index < minutes.Length; index++)
            {
                if (t >= minutes[index - 1] && t < minutes[index])
                {
                    t -= hourGlassTimes[index - 1];
                    result[index - 1] += 1;
                    break;
                }
            }

        }

        return result;
    }


    public virtual int getTotalGemCost(int timeLeft) 
    {
        int result = 0;
        // Each count is priced from item list entries i1 to i7, matching result indices 0 to 6.
        // For example, 90000 s costs the price of i3 plus the price of i7.
        var ar = getTotalItemArray(timeLeft);
        var itemList = Datas.instance().itemlist();
        for (int i = 0; i < ar.Length; i++)
        {
            result += Global.INT32(itemList["i" + (i + 1)]["price"]) * Global.INT32(ar[i]);
        }

        return result;
    }

    public virtual int getTotalGemDiscount(int timeLeft, float rate) 
    {
        int gems = getTotalGemCost(timeLeft);
        // A rate of zero or below is treated as no discount.
        if(rate <= 0) {
            rate = 1f;
        }
        // Scales by rate in units of 1/10000 and rounds up. For example, 45 gems at rate 0.75
        // gives 45*7500+9999 = 347499, and dividing by 10000 gives 34, the ceiling of 33.75.
        gems = Global.INT32(gems * Global.INT32(rate * 10000) + 9999) / 10000;

        return gems;
    }

    public virtual string getItemListString(int timeLeft) 
    {
        var al = new UnityScript.Lang.Array();
        var ar = getTotalItemArray(timeLeft);
        // Each id is repeated by its count in ascending order, so 90000 s gives "3,7".
        for (int i = 0; i < ar.Length; i++)
        {
            var count = (int)ar[i];
            for (; count > 0; count--)
            {
                al.Push(hourGlassIds[i]);
            }
        }

        return al.Join(",");
    }

    public virtual void useInstantSpeedUp(int typeId, int gems, string itemList, int targetId) 
    {
        var cityId = GameMain.instance().getCurCityId();

        // Nothing is sent when CheckGems rejects the amount. Otherwise every request carries city
        // id, type, gems and item list. A march also sends targetId and uses the march's source
        // city when that march is found.
        if (Payment.instance().CheckGems(gems)) {
            var fun = null as ICallable;
            // fun.Call must pass the argument array, the success callback and the failure callback
            // in that order.
            ICallable reqGems = new CallableFunc(args => {
                UnityNet.reqGemsInstantSpeedUp(args[0] as UnityScript.Lang.Array, args[1] as ICallable, args[2] as ICallable);
                return null;
            });
            var objs = new UnityScript.Lang.Array();
            if (typeId == SpeedUp.PLAYER_ACTION_TRAIN)
            {
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_CONSTRUCT)
            {
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_RESEARCH)
            {
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_FORTIFY)
            {
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_MARCH)
            {
                var vo = March.instance().getMarchInTotalCitites(targetId);
                objs.Add(vo != null ? vo.fromCityId : cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                objs.Add(targetId);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_SCOUT)
            {                
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }
            else if (typeId == SpeedUp.PLAYER_ACTION_SCAN)
            {                
                objs.Add(cityId);
                objs.Add(typeId);
                objs.Add(gems);
                objs.Add(itemList);
                fun = reqGems;
            }

            // The handler ends the queue locally. Training and fortify entries are zeroed and
            // their remaining seconds are passed to the queue's SpeedUp. Research times are
            // cleared. Marches, scouts and scans are moved to end now.
            fun.Call(new object[]{objs, new CallableFunc(args => {
                HashObject result = args[0] as HashObject;

                if (typeId == SpeedUp.PLAYER_ACTION_TRAIN)
                {
                    // cityId is read again here, at response time, instead of reusing the value
                    // captured when the request was built.
                    cityId = GameMain.instance().getCurCityId();
                    var traiQueue = Barracks.instance().Queue.GetTraiQueue();
                    var timeVal = 0L;
                    for (var i = 0; i < traiQueue.length; i++)
                    {
                        if ((traiQueue[i] as Barracks.TrainInfo).id == targetId)
                        {
                            // Remaining seconds are taken before endTime is zeroed. If no entry
                            // matches targetId, 0 is passed to SpeedUp.
                            timeVal = (traiQueue[i] as Barracks.TrainInfo).endTime - GameMain.unixtime();
                            (traiQueue[i] as Barracks.TrainInfo).startTime = 0;
                            (traiQueue[i] as Barracks.TrainInfo).endTime = 0;
                            break;
                        }
                    }
                   
                    Barracks.instance().Queue.SpeedUp(targetId, timeVal, cityId);
                }
                else if (typeId == SpeedUp.PLAYER_ACTION_CONSTRUCT)
                {
                    var element = BuildingQueueMgr.instance().first(cityId);
                    if (element != null) element.endTime = 0;
                }
                else if (typeId == SpeedUp.PLAYER_ACTION_RESEARCH)
                {
                    // Clears indices 2, 3 and 4 of the first research entry in the seed. The
                    // Research item's endTime is then set one second in the past.
                    seed["queue_tch"]["city" + cityId][Global.ap + 0][Global.ap + 2].Value = 0;
                    seed["queue_tch"]["city" + cityId][Global.ap + 0][Global.ap + 3].Value = 0;
                    seed["queue_tch"]["city" + cityId][Global.ap + 0][Global.ap + 4].Value = 0;
                    var queue = Research.instance().getItemAtQueue(0, cityId);
                    if (queue != null)
                    {
                        queue.endTime = GameMain.unixtime() - 1;
                        queue.startTime = 0;
                    }

                }
                else if (typeId == SpeedUp.PLAYER_ACTION_FORTIFY)
                {
                    cityId = GameMain.instance().getCurCityId();
                    var traiQueue = Walls.instance().Queue.GetTraiQueue();
                    var timeVal = 0L;
                    for (var i = 0; i < traiQueue.length; i++)
                    {
                        if ((traiQueue[i] as Walls.TrainInfo).id == targetId)
                        {
                            timeVal = (traiQueue[i] as Walls.TrainInfo).endTime - GameMain.unixtime();
                            (traiQueue[i] as Walls.TrainInfo).startTime = 0;
                            (traiQueue[i] as Walls.TrainInfo).endTime = 0;
                            break;
                        }
                    }

                    Walls.instance().Queue.SpeedUp(targetId, timeVal, cityId);
                }
                else if (typeId == SpeedUp.PLAYER_ACTION_MARCH)
                {
                    var endTime = GameMain.unixtime();
                    var march = March.instance().getMarchInTotalCitites(targetId);
                    if(march != null)
                    {
                        march.speed2EndTime(endTime);
                        // Writes the new times back as strings so the seed's march matches the
                        // sped-up MarchVO.
                        seed["outgoing_marches"]["c" + march.fromCityId]["m" + targetId]["marchUnixTime"].Value = string.Empty+march.marchUnixTime;
                        seed["outgoing_marches"]["c" + march.fromCityId]["m" + targetId]["destinationUnixTime"].Value = string.Empty+march.destinationUnixTime;
                        seed["outgoing_marches"]["c" + march.fromCityId]["m" + targetId]["returnUnixTime"].Value = string.Empty + march.returnUnixTime;
                    }

                    MenuMgr.getInstance().sendNotification("speed_march_ok", null);
                }
                else if (typeId == SpeedUp.PLAYER_ACTION_SCOUT)
                {                    
                    var _scoutObj = Scout.instance().getScout();
                    if(_scoutObj != null)_scoutObj.speed2EndTime(GameMain.unixtime());
                }
                else if (typeId == SpeedUp.PLAYER_ACTION_SCAN)
                {                    
                    var _scanObj = MineMgr.Instance().ScanVO;
                    if(_scanObj != null)_scanObj.speed2EndTime(GameMain.unixtime());
                }

                // Gems are deducted locally only after success. Then queues are refreshed and a
                // seed update is requested.
                var isWorldGem = true;
                if(result["isWorldGem"] != null && !object.Equals(result["isWorldGem"].Value, false)) {
                    isWorldGem = false;
                }
                Payment.instance().SubtractGems(gems, isWorldGem);
                GameMain.instance().update_queue();
                GameMain.instance().seedUpdateAfterQueueInTime(true, 3);

                return null;
            }), null});
        }
    }

    /// <summary>
    /// Sends the city id (the march's source city for a march), the item id and, except for scouts
    /// and scans, targetId. On success it removes one item, plays a sound and shifts local times.
    /// </summary>
    public virtual void apply(int typeId, int itemId, int targetId, QueueItem targetData, ICallable okCallback) 
    {
        var research = Research.instance();
        var cityId = GameMain.instance().getCurCityId();

        UnityScript.Lang.Array objs = new UnityScript.Lang.Array();

        if (typeId == PLAYER_ACTION_MARCH  && (targetData as MarchVO) != null)
            objs.Add((targetData as MarchVO).fromCityId);
        else
            objs.Add(cityId);

        objs.Add(itemId);
        ICallable okCB = new CallableFunc(args => {
            HashObject result = args[0] as HashObject;

            MyItems.instance().subtractItem(itemId);
            SoundMgr.instance().PlayEffect("use_speedup", false);

            var subId = SpeedUp.GetItemIndex(itemId);

            if (typeId == PLAYER_ACTION_CONSTRUCT)
            {
                // Shifts by the item's full duration in seconds. For example, itemId 3 is index 2,
                // 60 min, so startTime and endTime both move back 3600 s.
                var subTime = hourGlassTimes[subId]*60;
                var element = BuildingQueueMgr.instance().first(cityId);
                if(element != null)
                {
                    element.startTime -= subTime;
                    element.endTime -= subTime;
                }
            }
            else if (typeId == PLAYER_ACTION_RESEARCH)
            {
                var subTime = hourGlassTimes[subId]*60;
                var element = research.getItemAtQueue(0, cityId);
                if(element != null)
                {
                    element.startTime -= subTime;
                    element.endTime -= subTime;
                }
            }
            else if (typeId == PLAYER_ACTION_TRAIN)
            {
                var mCurCityId = GameMain.instance().getCurCityId();
                cityId = mCurCityId;
                var subTime = hourGlassTimes[subId]*60;
                var traiQueue = Barracks.instance().Queue.GetTraiQueue();
                for(var i = 0; i < traiQueue.length; i++)
                {
                    if((traiQueue[i] as Barracks.TrainInfo).id == targetId)
                    {
                        // Caps the reduction at the entry's remaining time, so a 3600 s item on an
                        // entry with 900 s left sends 900.
                        subTime = (int)(Mathf.Min(((traiQueue[i] as Barracks.TrainInfo).endTime-GameMain.unixtime()) , subTime));
                        break;
                    }
                }
                Barracks.instance().Queue.SpeedUp(targetId, subTime, cityId);
            }
            else if (typeId == PLAYER_ACTION_FORTIFY)
            {
                var mCurCityId = GameMain.instance().getCurCityId();
                cityId = mCurCityId;
                var subTime = hourGlassTimes[subId]*60;
                var traiQueue = Walls.instance().Queue.GetTraiQueue();
                for(var i = 0; i < traiQueue.length; i++)
                {
                    if((traiQueue[i] as Walls.TrainInfo).id == targetId)
                    {
                        subTime = (int)(Mathf.Min(((traiQueue[i] as Walls.TrainInfo).endTime-GameMain.unixtime()) , subTime));
                        break;
                    }
                }
                Walls.instance().Queue.SpeedUp(targetId, subTime, cityId);
            }
            else if (typeId == PLAYER_ACTION_MARCH)
            {
                // Marches, scouts and scans take their new end time from the server's neweta
                // instead of computing it locally.
                long newEta = Global.INT64(result["neweta"]);
                var vo = targetData as MarchVO;
                if (vo != null)
                {
                    vo.speed2EndTime(newEta);
                    seed["outgoing_marches"]["c" + vo.fromCityId]["m" + targetId]["marchUnixTime"].Value = string.Empty+vo.marchUnixTime;
                    seed["outgoing_marches"]["c" + vo.fromCityId]["m" + targetId]["destinationUnixTime"].Value = string.Empty+vo.destinationUnixTime;
                    seed["outgoing_marches"]["c" + vo.fromCityId]["m" + targetId]["returnUnixTime"].Value = string.Empty + vo.returnUnixTime;
                }

                MenuMgr.getInstance().sendNotification("speed_march_ok", null);
            }
            else if (typeId == PLAYER_ACTION_SCOUT)
            {
                long newEta = Global.INT64(result["neweta"]);
                (targetData as QueueItem).speed2EndTime(newEta);
            }
            else if (typeId == PLAYER_ACTION_SCAN)
            {
                long newEta = Global.INT64(result["neweta"]);
                (targetData as QueueItem).speed2EndTime(newEta);
            }

            // Server seed changes are applied before okCallback runs.
            if (result["updateSeed"] != null)
                UpdateSeed.instance().update_seed(result["updateSeed"]);

            if (okCallback != null)
                okCallback.Call(new object[0]);

            return null;
        });

        // Each type has its own request. Scout and scan send no targetId, and unlisted type codes
        // send nothing.
        if (typeId == PLAYER_ACTION_CONSTRUCT)
        {
            objs.Add(targetId);
            UnityNet.reqConstructionApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_RESEARCH)
        {
            objs.Add(targetId);
            UnityNet.reqResearchApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_TRAIN)
        {
            objs.Add(targetId);
            UnityNet.reqTrainingApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_FORTIFY)
        {
            objs.Add(targetId);
            UnityNet.reqFortifyingApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_MARCH)
        {
            objs.Add(targetId);
            UnityNet.reqMarchApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_SCOUT)
        {
            UnityNet.reqScoutApplySpeedUp(objs, okCB, null);
        }
        else if (typeId == PLAYER_ACTION_SCAN)
        {
            UnityNet.reqScanApplySpeedUp(objs, okCB, null);
        }
    }

    /// <summary>
    /// Orders ids from the first hourglass whose minutes reach the time left, then shorter ones in
    /// descending order, then longer ones in ascending order. Example: 7200 s is 120 min, and index
    /// 3 (150 min) is the first to reach it, giving 4,3,2,1,5,6,7,97,98,99. Time beyond every item
    /// makes the list start at 99 and descend.
    /// </summary>
    public virtual UnityScript.Lang.Array sortSpeedUpItems(long timeLeft) 
    {
        long m = timeLeft / 60;
        int greaterIndex = -1;
        var result = new UnityScript.Lang.Array();
        int i = default(int);
        bool needSort = true;
        for (i = 0; i < hourGlassIds.Length ; i++)
        {
            int needtimes = hourGlassTimes[i];
            if ((long)needtimes >= m)
            {
                needSort = false;
                greaterIndex =  i;
                break;
            }
        }
        if (greaterIndex == -1)
            greaterIndex = hourGlassIds.Length - 1;

        for (i = greaterIndex; i >= 0; i--)
        {
            result.Add(hourGlassIds[i]);
        }
        for (i = greaterIndex + 1; i < hourGlassIds.Length ; i++)
        {
            result.Add(hourGlassIds[i]);
        }
        return result;
    }

    /// <summary>
    /// Adapts a lambda to ICallable. Call passes the argument array through and returns the
    /// lambda's result.
    /// </summary>
    class CallableFunc : ICallable
    {
        Func<object[], object> func;

        public CallableFunc(Func<object[], object> f)
        {
            func = f;
        }

        public object Call(object[] args)
        {
            return func(args);
        }
    }
}
