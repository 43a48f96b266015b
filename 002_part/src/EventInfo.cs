/*
 * Drives one event's detail panel. showDetailInfo stores the event record and its detail info,
 * then fills the static labels, the rank list and the prize button. After that, Update works out
 * the countdown, boss coordinate and prize state every frame from the stored start, end and
 * reward-end times. Init must run first to wire the buttons, rank list and pager, and a page
 * change from the pager goes through EventCenter and comes back into setRankList. Button clicks
 * pass through buttonHandler to either a prize request or the rules menu, and CallableDelegate
 * wraps the C# callbacks handed to EventCenter.
 */
using System;
using UnityEngine;
using fortress;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class EventInfo : ComposedUIObj
{
	public Button btn_Prize;
	public Button btn_Help;
	public Label eventName;
	public Label eventTime;
	public Label timeDescription;
	public Label Eventdescription;
	public Label coordinate;
   	public Label icon;
    public Label l_Line;
    public Label l_ClickTip;

    public ScrollList rankList;
    public ListItem rankItem;
    public Label     bgRankList;
    public Label     bgRankTitle;
    public Label     titleRank;
    public Label 	 titleName;
    public Label 	 titleScore;
	public Label	 tipsOnLeaderboard;

    public Label     myRank;
    public Label     myName;
    public Label     myScore;
    public Label     bgMyRankMsg;
    public Label     bgFlag;

    public Input2Page ec_Btn4Page;

    protected NavigatorController nc;

    /// <summary>
    /// Event record read by key (rewardType, prize, status, eventId, scoreName, desc2); null until
    /// showDetailInfo runs.
    /// </summary>
    private HashObject m_data;
    /// <summary>
    /// Detail record supplying slotTimes, eventId and the ranking block with myScore and
    /// lastUpdateTime.
    /// </summary>
    private HashObject m_detailInfo;

    /// <summary>
    /// Timeline bounds copied from m_data. They stay 0 until showDetailInfo runs, which sends
    /// Update straight to its hide-everything branch.
    /// </summary>
    private long m_startTime;
    private long m_endTime;
    private long m_rewardEndTime;

    /// <summary>
    /// The clickParam strings set here are the exact values buttonHandler switches on, so both must
    /// change together.
    /// </summary>
    public virtual void Init(NavigatorController nc)
    {
       this.nc = nc;

       bgMyRankMsg.setBackground("Event_mytiao", TextureType.BACKGROUND);
       bgFlag.setBackground("icon_map_view_flag_yellow_0", TextureType.BACKGROUND);
       l_Line.setBackground("between line", TextureType.BACKGROUND);
       l_ClickTip.txt = Data.getArString("EventCenter.CheckRewards");
       // The icon draws as a tile from the item sprite; showDetailInfo sets the tile name.
       icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.useTile = true;

       btn_Prize.OnClick = new Action<object>(buttonHandler);
       btn_Help.OnClick = new Action<object>(buttonHandler);

       rankList.Init(rankItem);

       btn_Prize.clickParam = "PRIZE";
       btn_Help.clickParam = "HELP";

       ec_Btn4Page.Init();
       // Each page change from the pager requests that page of the ranking through ec_gotoPage.
       ec_Btn4Page.pageChangedHandler = ec_gotoPage;
    }

    /// <summary>
    /// Picks one of four phases by checking the current unix time against start, end and reward-end
    /// in that order, so the bounds are expected to rise in that order. Example: start 1000, end
    /// 2000, rewardEnd 3000 and now 1500 gives the "ends in" phase with 500 left to format.
    /// </summary>
    public override void Update()
    {
        rankList.Update();

        long curtime = GameMain.unixtime();
        if (curtime < m_startTime)
        {

            timeDescription.txt = Data.getArString("EventCenter.StartsIn");
            eventTime.txt = Global.timeFormatShortStr(m_startTime - curtime, true);
            eventTime.SetVisible(true);
			
			coordinate.SetVisible(false);
            btn_Prize.SetVisible(false);
            bgFlag.SetVisible(false);
        }
        else if (curtime < m_endTime)
        {
            timeDescription.txt = Data.getArString("EventCenter.EndsIn");
            eventTime.txt = Global.timeFormatShortStr(m_endTime - curtime, true);
            eventTime.SetVisible(true);
            btn_Prize.SetVisible(false);
            bgFlag.SetVisible(false);

            // Coordinates are only shown for rewardType 1, using the boss position GameMain
            // returns for the event id.
            if (Global.INT32(m_data["rewardType"]) == 1)
            {
                // A zero on either axis after truncation to int hides the label; a boss at (0,
                // 57), for example, shows no coordinates.
                if ((int)GameMain.instance().getBossCoord(Global.GetString(m_data["eventId"])).x == 0
                    || (int)GameMain.instance().getBossCoord(Global.GetString(m_data["eventId"])).y == 0)
                {
                    coordinate.SetVisible(false);
                }
                else
                {
                    coordinate.txt = Data.getArString("Common.Coordinates") + ": " + GameMain.instance().getBossCoord(Global.GetString(m_data["eventId"])).x
                        + "," + GameMain.instance().getBossCoord(Global.GetString(m_data["eventId"])).y;
                    coordinate.SetVisible(true);
                }

            }
            else
            {
                coordinate.SetVisible(false);
            }
        }
        else if (curtime < m_rewardEndTime)
        {
            // In the reward window the text depends on a prize value of 0, 1 or 2. Any other value
            // leaves the labels as the previous frame set them.
            coordinate.SetVisible(false);

            if (Global.INT32(m_data["prize"]) == 0)
            {
                eventTime.SetVisible(false);
                btn_Prize.SetVisible(false);

                // With prize 0, a status of "2" selects the no-prize text and any other status
                // selects the processing text.
                if (Global.GetString(m_data["status"]) == "2")
                {
                    timeDescription.txt = Data.getArString("EventCenter.NoPrize");

                }
                else
                {
                    timeDescription.txt = Data.getArString("EventCenter.ProcessingResults");
                }

            }
            else if (Global.INT32(m_data["prize"]) == 1)
            {
                eventTime.txt = Global.timeFormatShortStr(m_rewardEndTime - curtime, true);
                eventTime.SetVisible(true);

                // For prize 1 the countdown runs to rewardEnd. rewardTypes 1 and 3 get a claim
                // button, while 2 and 4 get a slot button labelled with the remaining slotTimes.
                if (Global.INT32(m_data["rewardType"]) == 1 || Global.INT32(m_data["rewardType"]) == 3)
                {
                    timeDescription.txt = Data.getArString("EventCenter.WonPrize");
                    btn_Prize.txt = Data.getArString("EventCenter.ClaimBtn");
                    btn_Prize.SetVisible(true);
                }
                else if (Global.INT32(m_data["rewardType"]) == 4 || Global.INT32(m_data["rewardType"]) == 2)
                {
                    if (Global.INT32(m_detailInfo["slotTimes"]) > 0)
                    {
                        btn_Prize.txt = Data.getArString("EventCenter.PlaySlot") + "(" + Global.GetString(m_detailInfo["slotTimes"]) + ")";
                        btn_Prize.SetVisible(true);
                        timeDescription.txt = Data.getArString("EventCenter.WonSlot");

                    }
                    else
                    {
                        // While slotTimes is zero, this branch reports the value 2 for the event
                        // to EventCenter on every frame it runs and hides the button.
                        EventCenter.getInstance().setEventItemPrizeInfo(Global.GetString(m_data["eventId"]), 2);

                        btn_Prize.SetVisible(false);
                        timeDescription.txt = Data.getArString("EventCenter.AlreadyClaimed");
                    }
                }
			}
			else if (Global.INT32(m_data["prize"]) == 2)
			{
				timeDescription.txt = Data.getArString("EventCenter.AlreadyClaimed");
				eventTime.SetVisible(false);
				btn_Prize.SetVisible(false);
			}
             

        }
        else
        {
            // Past rewardEnd the whole panel, rank section included, is hidden. Update never shows
            // it again; only showDetailInfo shows the parts it sets.
            setAllComponentVisible(false);
        }
    }

    /// <summary>
    /// Replaces the navigator reference only; no other state changes.
    /// </summary>
    public virtual void resetNC(NavigatorController nc)
    {
        this.nc = nc;
    }

    /// <summary>
    /// Must be called before Update's phase logic means anything. Both records are stored first
    /// because showRank and showPrizeMsg read them.
    /// </summary>
    public virtual void showDetailInfo(HashObject data, HashObject info, Array rankDataList)
    {
        m_data = data;
        m_detailInfo = info;

        // The times are read once here, and Update compares against these copies without reading
        // m_data again.
        m_startTime = Global.INT64(m_data["startTime"]);
        m_endTime = Global.INT64(m_data["endTime"]);
        m_rewardEndTime = Global.INT64(m_data["rewardEndTime"]);

        // Values are cast with as string, so a non-string value gives the label null text.
        eventName.txt = m_data["name"].Value as string;
        Eventdescription.txt = m_data["desc1"].Value as string;

        icon.TileName = m_data["image"].Value as string;
        icon.SetVisible(true);

        eventName.SetVisible(true);

        Eventdescription.SetVisible(true);
        timeDescription.SetVisible(true);

        l_Line.SetVisible(true);

        btn_Help.SetVisible(true);

        showRank(rankDataList);

        showPrizeMsg();

		btn_Help.SetVisible(true);
    }

    /// <summary>
    /// Dispatches on the clickParam strings assigned in Init; any other value is ignored.
    /// </summary>
    public virtual void buttonHandler(object clickParam)
    {
        switch (clickParam)
        {
            case "PRIZE":
                reqGetPrize();
                break;
            case "HELP":
                OpenHelpMenu();
                break;
        }
    }

    public virtual void setPage(int cur, int total)
    {
        ec_Btn4Page.setPages(cur, total);
    }

    /// <summary>
    /// Callback for a ranking page request. The pager always moves to cur of total, but a null list
    /// leaves the previous rows in place.
    /// </summary>
    public virtual void setRankList(int cur, int total, Array listData)
    {
        setPage(cur, total);
        if (listData != null)
        {
            rankList.SetData(listData);
            rankList.ResetPos();
        }
    }

    /// <summary>
    /// Toggles every panel element together with the whole rank section; Update uses it to hide the
    /// panel once the reward window is over.
    /// </summary>
    public virtual void setAllComponentVisible(bool bVisible)
    {
        btn_Prize.SetVisible(bVisible);
        btn_Help.SetVisible(bVisible); 
        eventName.SetVisible(bVisible);
        eventTime.SetVisible(bVisible);
        timeDescription.SetVisible(bVisible);
        Eventdescription.SetVisible(bVisible);
        coordinate.SetVisible(bVisible);

        icon.SetVisible(bVisible);
        l_Line.SetVisible(bVisible);
		                   
        //check rank
        setRankComponentVisible(bVisible);
    }

    /// <summary>
    /// A null list empties the rank list; a non-null list replaces its rows and resets its
    /// position.
    /// </summary>
    public virtual void showRank(Array listData)
    {
        if (listData != null)
        {
            rankList.SetData(listData);
            rankList.ResetPos();
        }
        else
        {
            rankList.ClearData();
        }


        // The personal rank row, headers and update tip appear only for rewardType 1 or 4 when a
        // ranking block exists. Every other case hides the whole rank section.
        if (Global.INT32(m_data["rewardType"]) == 1 || Global.INT32(m_data["rewardType"]) == 4)
        { 
			if (m_detailInfo["ranking"] != null)
			{
	            // Reads rank, name and score from ranking.myScore; the score column header comes
	            // from the event's scoreName.
	            myRank.txt = Global.GetString(m_detailInfo["ranking"]["myScore"]["rank"]);
	            myName.txt = m_detailInfo["ranking"]["myScore"]["name"].Value as string;
	            myScore.txt = Global.GetString(m_detailInfo["ranking"]["myScore"]["score"].Value);
	            titleRank.txt = Data.getArString("EventCenter.EventRank");
	            titleName.txt = Data.getArString("EventCenter.RankName");
	            titleScore.txt = Global.GetString(m_data["scoreName"]);

				// lastUpdateTime is shown after the tip prefix as a 24-hour time without seconds.
				long lastUpdateTime = Global.INT64(m_detailInfo["ranking"]["lastUpdateTime"]);
				tipsOnLeaderboard.txt = Data.getArString("Leaderboard.tipPre") + " " + TimeFormatHelper.HourTime24WithoutSecond(lastUpdateTime);


	            setRankComponentVisible(true);
			}
			else
			{			
				setRankComponentVisible(false);
			}
        }
        else
        {
            setRankComponentVisible(false);
        }


    }

    /// <summary>
    /// Sets the prize button once when details are shown, and Update then adjusts it each frame.
    /// Prize 0 or 2 hides it. Prize 1 shows it with the claim label for rewardType 1 or 3, or the
    /// slot label with the slotTimes count for 2 or 4; any other rewardType keeps the previous
    /// label but still shows the button.
    /// </summary>
    public virtual void showPrizeMsg()
    {
        if (Global.INT32(m_data["prize"].Value) == 0)
        {
            btn_Prize.SetVisible(false);
        }
        else if (Global.INT32(m_data["prize"]) == 1)
        {
            if (Global.INT32(m_data["rewardType"]) == 1 || Global.INT32(m_data["rewardType"]) == 3)
            {
                btn_Prize.txt = Data.getArString("EventCenter.ClaimBtn");
            }
            else if (Global.INT32(m_data["rewardType"]) == 4 || Global.INT32(m_data["rewardType"]) == 2)
            {
                btn_Prize.txt = Data.getArString("EventCenter.PlaySlot") + "(" 
                    + Global.GetString(m_detailInfo["slotTimes"]) + ")";

            }
            btn_Prize.SetVisible(true);

        }
        else if (Global.INT32(m_data["prize"]) == 2)
        {
            btn_Prize.SetVisible(false);
        }
    }

    /// <summary>
    /// For rewardType 1 or 3, asks EventCenter for the prize with RealGetPrize as the callback. For
    /// 2 or 4, passes the detail eventId and slotTimes to RandomPrize. Other types do nothing.
    /// </summary>
    private void reqGetPrize()
    {
        if (Global.INT32(m_data["rewardType"]) == 1 || Global.INT32(m_data["rewardType"]) == 3)
        {
            EventCenter.getInstance().reqGetPrize(Global.GetString(m_data["eventId"].Value)
                , new CallableDelegate(new Action<Array>(RealGetPrize)));
        }
        else if (Global.INT32(m_data["rewardType"]) == 4 || Global.INT32(m_data["rewardType"]) == 2)
        {
            int times = Global.INT32(m_detailInfo["slotTimes"]);
            string eventId = Global.GetString(m_detailInfo["eventId"]);
            RandomPrize(eventId,times);
        }

    }

    private void RandomPrize(string eventId ,int times)
    {
    }
    

    /// <summary>
    /// Opens the award menu as a popup, passing the prize array from the callback.
    /// </summary>
    private void RealGetPrize(Array prizeData)
    {
		MenuMgr.getInstance().PushMenu("EventAwardMenu", prizeData, "trans_pop");
    }

	/// <summary>
	/// Opens EventRulesMenu with the event's desc2 value as its text.
	/// </summary>
	private void OpenHelpMenu()
    {
		MenuMgr.getInstance().PushMenu("EventRulesMenu", m_data["desc2"].Value, "trans_pop");
    }

    /// <summary>
    /// Requests the given page for the eventId in m_detailInfo; the reply reaches setRankList as
    /// (cur, total, list).
    /// </summary>
    private void ec_gotoPage(int page)
    {
        EventCenter.getInstance().reqGetPageOfRanking(page, Global.GetString(m_detailInfo["eventId"].Value), new CallableDelegate(new Action<int, int, Array>(setRankList)));
    }

    /// <summary>
    /// Shows or hides every rank element at once, including the pager, flag, leaderboard tip and
    /// click tip, so the section never appears partly.
    /// </summary>
    private void setRankComponentVisible(bool bVisible)
    {
        myRank.SetVisible(bVisible);
        myName.SetVisible(bVisible);
        myScore.SetVisible(bVisible);
        bgMyRankMsg.SetVisible(bVisible);
        bgFlag.SetVisible(bVisible);
        ec_Btn4Page.setAllComponentVisible(bVisible);
        bgRankList.SetVisible(bVisible);
        bgRankTitle.SetVisible(bVisible);
        titleRank.SetVisible(bVisible);
        titleName.SetVisible(bVisible);
        titleScore.SetVisible(bVisible);
        rankList.SetVisible(bVisible);

        tipsOnLeaderboard.SetVisible(bVisible);

        l_ClickTip.SetVisible(bVisible);
    }

    /// <summary>
    /// Clears only the rank list; the stored records and times stay as they are.
    /// </summary>
    public override void Clear()
    {
        rankList.Clear();
    }

    /// <summary>
    /// Wraps any delegate so it can be called as ICallable. Call forwards the argument array to
    /// DynamicInvoke, so the count and types must match the wrapped signature, e.g. (int, int,
    /// Array) for setRankList; a mismatch throws when the call is made.
    /// </summary>
    private class CallableDelegate : Boo.Lang.ICallable
    {
        private Delegate m_target;

        public CallableDelegate(Delegate target)
        {
            m_target = target;
        }

        public object Call(object[] args)
        {
            return m_target.DynamicInvoke(args);
        }
    }
}
