/*
 * Keeps the client's copy of the event list, the detail of one event, one page of its ranking and
 * the last claimed prizes, and sends the list, detail, ranking and claim requests that fill them.
 * Apart from the world-boss requests, each request callback stores the response through the
 * setters before any caller callback runs. A list response is stored, sorted by SortEventList and
 * then turned into EventCenterData objects in that sorted order before the event menu opens.
 * Detail responses also merge into the base class's current EventCenterData, and claim responses
 * add the rewarded items to MyItems and update the event's prize flag. One lazily built instance
 * lives until the game restarts.
 */
using System;
using Boo.Lang;
using fortress;
using fortress.eventCenter;

[Serializable]
public class EventCenter : fortress.eventCenter.EventCenterController
{
    [NonSerialized]
    static EventCenter singleton;
    UnityScript.Lang.Array eventList = new UnityScript.Lang.Array();
    HashObject curEventDetailInfo;
    private UnityScript.Lang.Array curPageRankListData = new UnityScript.Lang.Array();
    int curPage;
    int totalPage;
    public bool crossWorldName;
    private UnityScript.Lang.Array prizeList = new UnityScript.Lang.Array();

    /// <summary>
    /// Builds and initializes the instance on first use and registers a restart hook that runs
    /// OnDestory and drops it, so the first call after a restart gets a fresh object.
    /// </summary>
    public static EventCenter getInstance()
    {
        if (singleton == null)
        {
            singleton = new EventCenter();
            singleton.Init();
         
            GameMain.instance().resgisterRestartFunc(new ResultCallable(() => {
                singleton.OnDestory();
                singleton = null;
            }));
        }
        
        return singleton;
    }

    public virtual void Init()
    {
        InitVariables();
    }

    public virtual void OnDestory()
    {
        DestoryVariables();
    }

    /// <summary>
    /// True when the seed carries a geEvent entry; the entry's value itself is not inspected.
    /// </summary>
    public virtual bool HaveEvent()
    {
        return GameMain.instance().getSeed()["geEvent"] == null ? false : true;
    }

    /// <summary>
    /// Replaces the whole list with the values of data["events"]; entries that are not HashObject
    /// are pushed as null.
    /// </summary>
    public virtual void setEventListData(HashObject data)
    {
        eventList.Clear();
        UnityScript.Lang.Array _evs_ = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(data["events"]);
        for (var i = 0; i < _evs_.length; i++)
            eventList.Push(_evs_[i] as HashObject);
    }

    public virtual UnityScript.Lang.Array getEventListData()
    {
        return eventList;
    }

    /// <summary>
    /// The detail is stored first, so GetCurrentEventCenterDataId below already returns its
    /// eventId. When a ranking block is present, page, total and the rank page are taken from it.
    /// crossWorldIneligible is copied only when the response has it, so a missing key keeps the
    /// previous value; then the rest of the detail merges into the EventCenterData the base
    /// returns, if any.
    /// </summary>
    public virtual void setCurEventDetailInfo(HashObject data)
    {
        curEventDetailInfo = data;
        if (data["ranking"] != null)
        {
            setRankCurPage(Global.INT32(data["ranking"]["page"]));
            setRankTotalPage(Global.INT32(data["ranking"]["total"]));
            setCurEventCurPageData(data["ranking"]);
        }
        
        var center_data = GetCurrentEventCenterData();
        if (center_data != null)
        {
            if (data["crossWorldIneligible"] != null)
                center_data.crossWorldIneligible = Global.ToBool(data["crossWorldIneligible"]);
            center_data.MergeFromDetailHashObject(data);
        }
    }

    public virtual HashObject getCurEventDetailInfo()
    {
        return curEventDetailInfo;
    }

    /// <summary>
    /// 0 stands for no detail loaded yet.
    /// </summary>
    public override int GetCurrentEventCenterDataId()
    {
        return curEventDetailInfo == null ? 0 : Global.INT32(curEventDetailInfo["eventId"]);
    }

    /// <summary>
    /// Linear search comparing eventId as strings. Each top-level event is checked, and for a fold
    /// event its subEvent children are checked before moving on, so an id matched at the top of the
    /// list wins over the same id inside a later fold. Returns null when nothing matches.
    /// </summary>
    public virtual HashObject getOneEventData(string Id)
    {
        HashObject one = null;
        for (var i = 0; i < eventList.length; i++)
        {
            one = eventList[i] as HashObject;
            if (Global.GetString(one["eventId"]) == Id)
                return one;
            //子事件
            if (Global.INT32(one["eventType"]) == (int)eType.TYPE_FOLD)
            {
                var subs = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(one["subEvent"]);
                for (var j = 0; j < subs.length; j++)
                {
                    one = subs[j] as HashObject;
                    if (Global.GetString(one["eventId"]) == Id)
                        return one;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the page from data["ranks"], sorted by ascending rank, and sets curPage from the
    /// same block; callers that also call setRankCurPage with data["page"] set the same value
    /// twice.
    /// </summary>
    public virtual void setCurEventCurPageData(HashObject data)
    {
        curPageRankListData.Clear();
        UnityScript.Lang.Array _evs_ = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(data["ranks"]);
        for (var i = 0; i < _evs_.length; i++)
            curPageRankListData.Push(_evs_[i] as HashObject);
        SortRankData();
        curPage = Global.INT32(data["page"]);
    }

    /// <summary>
    /// Returns null instead of an empty array, so callers must null-check.
    /// </summary>
    public virtual UnityScript.Lang.Array getCurEventCurPageList()
    {
        return curPageRankListData.length <= 0 ? null : curPageRankListData;
    }

    public virtual void setRankCurPage(int page)
    {
        curPage = page;
    }

    public virtual int getRankCurPage()
    {
        return curPage;
    }

    public virtual void setRankTotalPage(int page)
    {
        totalPage = page;
    }

    public virtual int getRankTotalPage()
    {
        return totalPage;
    }

    /// <summary>
    /// Each reward entry becomes an InventoryInfo and is added to MyItems at once, so the local
    /// inventory changes here, not when the list is shown. Glory is appended after the items and
    /// only when above 0; a glory of 0 or less adds nothing.
    /// </summary>
    public virtual void setPrizeListData(HashObject data)
    {
        prizeList.Clear();
        UnityScript.Lang.Array _evs_ = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(data["reward"]);
        for (var i = 0; i < _evs_.length; i++)
        {
            var ret = _evs_[i] as HashObject;
            var temp = new InventoryInfo();
            temp.id = Global.INT32(ret["itemId"]);
            temp.quant = Global.INT32(ret["quantity"]);
            prizeList.Push(temp);
            MyItems.instance().AddItem(temp.id, temp.quant);
        }

        if (data["glory"] != null)
        {
            var glory_count = Global.INT32(data["glory"]);
            if (glory_count > 0)
            {
                GloryEventReward glory = new GloryEventReward();
                glory.gloryCount = glory_count;
                prizeList.Push(glory);
            }
        }

    }

    /// <summary>
    /// Expects eventId to be in eventList or among a fold's sub-events; the found HashObject is
    /// changed in place and then passed to RefreshEventCenterData.
    /// </summary>
    public virtual void setEventItemPrizeInfo(string eventId, int prizeStatus)
    {
        var data = getOneEventData(eventId);
        data["prize"].Value = prizeStatus;
        RefreshEventCenterData(data);
    }

    public virtual UnityScript.Lang.Array getPrizeListData()
    {
        return prizeList == null || prizeList.length < 1 ? null : prizeList;
    }

    /// <summary>
    /// Ascending by rank: ranks 3 and 1 give 3 - 1 = 2, so rank 1 is placed first.
    /// </summary>
    public virtual void SortRankData()
    {
        curPageRankListData.Sort((UnityScript.Lang.Array.Comparison)((objA, objB) => {
				HashObject A = (objA as HashObject);
				HashObject B = (objB as HashObject);
				return Global.INT32(A["rank"]) - Global.INT32(B["rank"]);
			}));
    }

    /// <summary>
    /// Discards the base class's EventCenterData and rebuilds one per event in eventList's current
    /// order, so it must run after SortEventList for the menu to show the sorted order.
    /// </summary>
    protected virtual void ConvertEventCenterDataFromHashObject()
    {
        ClearEventCenterData();

        HashObject evtData = null;
        EventCenterData center_data = null;
        for (int i = 0; i < eventList.length; i++)
        {
            evtData = eventList[i] as HashObject;
            center_data = new EventCenterData(evtData);

            PushEventCenterData(center_data);
        }
    }

    /// <summary>
    /// Orders events by a chain of keys, each used only when all earlier ones tie: cross-world
    /// first, fold events first, eligible before ineligible, prize 1 first, then claimable,
    /// running, not yet started, higher priority and earliest endTime. A negative result puts A
    /// before B.
    /// </summary>
    public virtual void SortEventList()
    {
        eventList.Sort((UnityScript.Lang.Array.Comparison)((objA, objB) => {
				//优先级排序
				var sort = 0;
				
				HashObject A = (objA as HashObject);
				HashObject B = (objB as HashObject);
				
				var x = 0;
				var y = 0;
				
				x = Global.INT32(Global.INT32(A["isCrossWorld"]));	
				y = Global.INT32(Global.INT32(B["isCrossWorld"]));
				// y - x puts the entry with the flag set first: A = 1, B = 0 gives -1, so A comes
				// first.
				sort = y-x;
				
				if (sort == 0)
				{
					x = Global.INT32((Global.INT32(A["eventType"]) == (int)eType.TYPE_FOLD ));	
					y = Global.INT32((Global.INT32(B["eventType"]) == (int)eType.TYPE_FOLD ));
					sort = y-x;
					
					if (sort == 0)
					{
						//资格排序
						x = Global.INT32(A["ineligible"]);
						y = Global.INT32(B["ineligible"]);
						// Reversed here: ineligible 0 sorts before ineligible 1.
						sort = x-y;
						
						if (sort == 0)
						{
							//领取奖励排序
							x = Global.INT32((Global.INT32(A["prize"]) == 1));
							y = Global.INT32((Global.INT32(B["prize"]) == 1));
							sort = y-x;
							
							if (sort == 0)
							{
								//可领取排序
								var current = GameMain.unixtime();
								// Claimable means the event has ended, the reward window (endTime,
								// rewardEndTime] is still open, status is not 2 and prize is 0.
								var ax = ((current > Global.INT64(A["endTime"])) && (current <= Global.INT64(A["rewardEndTime"])) && (Global.INT32(A["status"]) != 2) && (Global.INT32(A["prize"]) == 0)) ? 1 : 0;
								var by = ((current > Global.INT64(B["endTime"])) && (current <= Global.INT64(B["rewardEndTime"])) && (Global.INT32(B["status"]) != 2) && (Global.INT32(B["prize"]) == 0)) ? 1 : 0;
								sort = by-ax;
								
								if (sort == 0)
								{
									//状态排序 活动中 > 已发布 > 已结束
									var zx = ((current > Global.INT64(A["startTime"])) && (current <= Global.INT64(A["endTime"]))) ? 1 : 0;
									var zy = ((current > Global.INT64(B["startTime"])) && (current <= Global.INT64(B["endTime"]))) ? 1 : 0;
									sort = zy-zx;
									
									if (sort == 0)
									{
										var cx = (current < Global.INT64(A["startTime"])) ? 1 : 0;
										var cy = (current < Global.INT64(B["startTime"])) ? 1 : 0;
										sort = cy-cx;
										
										if (sort == 0)
										{
											//自定义排序
											sort = Global.INT32(B["priority"]) - Global.INT32(A["priority"]);
											if (sort == 0)
											{
												// Earlier endTime first: 100 and 200 give -100, so A
												// comes first. Both times are cast to int before
												// subtracting.
												var dx = (int)Global.INT64(A["endTime"]);
												var dy = (int)Global.INT64(B["endTime"]);
												sort = Global.INT32(dx-dy);
											}
										}
									}
								}
							}
						}
					}
				}
				
				return sort;
			}));
    }

    //获取活动列表
    public virtual void reqGetEventList(bool isCrossworld)
    {
        // The flag is captured for the callback and kept in crossWorldName. The request sends
        // "list" and the language code; cross-world and normal lists go to different endpoints.
        bool isCrossworldReq = isCrossworld;
        crossWorldName = isCrossworldReq;
        var args = new UnityScript.Lang.Array();
        args.Add("list");
        var language = Datas.instance().getGameLanguageAb();
        args.Add(language);
        
        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
            {
                UnityScript.Lang.Array events = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(result["events"]);
                // An empty cross-world list only shows an error and leaves the stored list and
                // menu as they were; an empty normal list still replaces the list and opens the
                // menu. A response whose ok is false does nothing.
                if (isCrossworldReq && events.length < 1)
                {
                    ErrorMgr.instance().PushError(string.Empty, Data.getArString("CrossWorld.event_1"));
                }
                else
                {
                    // Order matters: store, sort, then build EventCenterData from the sorted list
                    // before the menu reads it.
                    setEventListData(result);
                    SortEventList();
                    ConvertEventCenterDataFromHashObject();
                    MenuMgr.instance.PushMenu("EventCenterMenu", null);
                }
            }
		});

        if (isCrossworldReq)
            UnityNet.reqGetCrossWorldList(args, callback, null);
        else
            UnityNet.reqGetEventList(args, callback, null);
    }

    //获取活动详情
    public virtual void reqGetEventDetailInfo(string eventId, ICallable resultFunc, bool isCrossWorld)
    {
        // Sends "detail", the language code and eventId. On success the event is stored through
        // setCurEventDetailInfo before resultFunc runs with no arguments, so the callback reads
        // the result through the getters; on failure or a missing event nothing happens.
        var args = new UnityScript.Lang.Array();
        args.Add("detail");

        var language = Datas.instance().getGameLanguageAb();
        args.Add(language);

        args.Add(eventId);

        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value) && result["event"] != null)
            {
                setCurEventDetailInfo(result["event"]);
                if (resultFunc != null)
                    resultFunc.Call(new object[0]);
            }
		});

        if (isCrossWorld)
            UnityNet.reqGetCrossWorldDetailInfo(args, callback, null);
        else
            UnityNet.reqGetEventDetailInfo(args, callback, null);
    }

    //获取界世BOSS详情
	public virtual void reqGetWorldBossInfo(int eventId, bool isCrossworld)
	{
        // Opens the leaderboard pane with the event HashObject, which the other overload passes as
        // the first argument.
        ICallable callback = new ResultCallable(delegate(HashObject result)
                {
                    HashObject re = result;
                    MenuMgr.instance.PushNGUIMenuPane(NGUIMenuPaneName.GAMECENTER_LEADERBOARD_UI_MENU, re);
                });
        reqGetWorldBossInfo(eventId, callback, isCrossworld);
    }

    //获取界世BOSS详情
    public virtual void reqGetWorldBossInfo(int eventId, ICallable resultFunc, bool isCrossWorld)
    {
        // Same request as reqGetEventDetailInfo, with eventId sent as an int, but nothing is
        // stored: the event object goes straight to resultFunc, and without resultFunc the
        // response is dropped.
        var args = new UnityScript.Lang.Array();
        args.Add("detail");

        var language = Datas.instance().getGameLanguageAb();
        args.Add(language);

        args.Add(eventId);

        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value) && result["event"] != null && resultFunc != null)
                resultFunc.Call(new object[] { result["event"] });
       });

        if (isCrossWorld)
            UnityNet.reqGetCrossWorldDetailInfo(args, callback, null);
        else
            UnityNet.reqGetEventDetailInfo(args, callback, null);
    }

    public virtual void reqGetPageOfRanking(int page, string eventId, ICallable resultFunc)
    {
        // Sends "ranking", eventId and page, without a language code.
        var args = new UnityScript.Lang.Array();
        args.Add("ranking");
        args.Add(eventId);
        args.Add(page);

        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
            {
                if (result["ranking"] != null)
                {
                    setCurEventCurPageData(result["ranking"]);
                    // Page and total are set from the response before the callback, which receives
                    // page, total and the page list, or null for an empty page.
                    setRankCurPage(Global.INT32(result["ranking"]["page"]));
                    setRankTotalPage(Global.INT32(result["ranking"]["total"]));
                    if (resultFunc != null)
                        resultFunc.Call(new object[] { getRankCurPage(), getRankTotalPage(), getCurEventCurPageList() });
                }
                else
                {
                    // Without a ranking block the page list is emptied, curPage and totalPage keep
                    // their old values and resultFunc is not called.
                    curPageRankListData.Clear();
                }
            }
		});

        UnityNet.reqGetEventPageOfRanking(args, callback, null);
    }

    //领取奖励
    public virtual void reqGetPrize(string eventId, ICallable resultFunc)
    {
        // Sends "claim" and eventId. The response is applied only when resultFunc is given: the
        // prize list and MyItems are filled, the event's prize flag is set from the response, then
        // resultFunc gets the prize list or null.
        var args = new UnityScript.Lang.Array();
        args.Add("claim");
        args.Add(eventId);

        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value) && resultFunc != null)
            {
                setPrizeListData(result);
                setEventItemPrizeInfo(Global.GetString(result["eventId"]), Global.INT32(result["prize"]));
                resultFunc.Call(new object[] { getPrizeListData() });
            }
		});

        UnityNet.reqGetEventPrize(args, callback, null);
    }

    //花费领取奖励
    public virtual void reqGetSpendNGetPrize(string eventId, int rewardIndex, ICallable resultFunc)
    {
        // Sends "claim", eventId and rewardIndex.
        var args = new UnityScript.Lang.Array();
        args.Add("claim");
        args.Add(eventId);
        args.Add(rewardIndex);

        ICallable callback = new ResultCallable(result => {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
            {
                // The claim count on the current detail's spendNGet data drops whenever ok is
                // true, even without resultFunc; the prize list, items and prize flag are applied
                // only when resultFunc is given. The current detail is used here, not the eventId
                // argument.
                var center_data = GetCurrentEventCenterData();
                if (center_data != null && center_data.spendNGet != null)
                    center_data.spendNGet.ReduceClaimCount(rewardIndex);
                if (resultFunc != null)
                {
                    setPrizeListData(result);
                    setEventItemPrizeInfo(Global.GetString(result["eventId"]), Global.INT32(result["prize"]));
                    resultFunc.Call(new object[] { getPrizeListData() });
                }
            }
		});

        UnityNet.reqSpendNGetEventPrize(args, callback, null);
    }
}
