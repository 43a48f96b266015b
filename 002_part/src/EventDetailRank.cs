/*
 * Shows the current event's leaderboard: a paged list of ranking rows, column headers whose
 * positions depend on whether the event is cross-world, and the player's own rank, name, score and
 * series points. Init wires the pager and localized headers, then calls OnDataUpdate, which
 * fetches the current event from EventCenter and passes the cached current page rows to showRank.
 * Page changes go from the pager to ec_gotoPage, which requests that page from EventCenter. The
 * reply comes back in setRankList, which updates the pager and the rows. The eventData field is
 * written by OnDataUpdate and is read by the later page requests.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class EventDetailRank : ComposedUIObj, IEventDataUpdateDelegate
{
	public Label l_ClickTip;

	public ScrollList rankList;

	public ListItem rankItem;

	public Label titleRank;

	public Label titleName;

	public Label titleScore;

	public Label titleWorld;

	public Label splitLine1;

	public Label splitLine2;

	public Label splitLine3;

	public Label titleSeriesPoint;

	public Label tipsOnLeaderboard;

	public Label myRank;

	public Label myName;

	public Label myScore;

	public Label mySeriesPoint;

	public Label bgFlag;

	public Input2Page ec_Btn4Page;

	/// <summary>
	/// Set by every OnDataUpdate; null until EventCenter reports a current event, in which case no
	/// rows or headers are filled.
	/// </summary>
	private EventCenterData eventData;

	public override void Init()
	{
		rankList.Init(rankItem);
		ec_Btn4Page.Init();
		ec_Btn4Page.pageChangedHandler = ec_gotoPage;
		// The pager starts from the page numbers EventCenter already holds, so reopening the panel
		// keeps the last viewed page instead of jumping to page one.
		setPage(EventCenter.getInstance().getRankCurPage(), EventCenter.getInstance().getRankTotalPage());
		titleScore.txt = Data.getArString("EventCenter.EventScore");
		titleRank.txt = Data.getArString("EventCenter.EventRank");
		titleName.txt = Data.getArString("EventCenter.RankName");
		l_ClickTip.txt = Data.getArString("EventCenter.CheckRewards");
		// The series point header is optional in the layout, so it is only written when the label
		// is set.
		if ((bool)titleSeriesPoint)
		{
			titleSeriesPoint.txt = Data.getArString("EventCenter.SeriesPoint");
		}
		OnDataUpdate();
	}

	/// <summary>
	/// Only updates for the event this panel shows cause a refresh, or any update while eventData
	/// is null (no current event was found yet).
	/// </summary>
	public virtual void onDataUpdatedDelegate(int eventId)
	{
		if (eventData == null || eventData.eventId == eventId)
		{
			OnDataUpdate();
		}
	}

	protected virtual void OnDataUpdate()
	{
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		if (eventData == null)
		{
			return;
		}
		// For an event that belongs to a series, the series column is titled with the series
		// event's own score name rather than the generic text from Init.
		if (eventData.seriesEventData.seriesId != 0 && (bool)titleSeriesPoint)
		{
			EventCenterData eventCenterData = EventCenter.getInstance().GetEventCenterData(eventData.seriesEventData.seriesId);
			if (eventCenterData != null)
			{
				titleSeriesPoint.txt = Data.getArString(eventCenterData.scoreName);
			}
		}
		showRank(EventCenter.getInstance().getCurEventCurPageList());
	}

	public virtual void showRank(Array listData)
	{
		if (listData != null)
		{
			// ResetPos follows SetData so a new page is shown from its first row, not at the
			// previous scroll offset.
			rankList.SetData(listData);
			rankList.ResetPos();
		}
		else
		{
			// A null page empties the list, whereas setRankList keeps the old rows when its reply
			// has none.
			rankList.ClearData();
		}
		// Cross-world events add a World column, so every header and split line is shifted to make
		// room for it. Other events hide the World title and the third split line and spread the
		// remaining three columns wider.
		if (eventData.isCrossWorld)
		{
			titleRank.rect.x = 6.6f;
			titleName.rect.x = 97.9f;
			titleWorld.rect.x = 360.5f;
			titleScore.rect.x = 461.1f;
			splitLine1.rect.x = 117.6f;
			splitLine2.rect.x = 351.2f;
			splitLine3.rect.x = 487.6f;
			titleWorld.SetVisible(true);
			splitLine3.SetVisible(true);
			titleWorld.txt = Data.getArString("Common.World");
		}
		else
		{
			titleRank.rect.x = 23f;
			titleName.rect.x = 143f;
			titleWorld.SetVisible(false);
			titleScore.rect.x = 430f;
			splitLine1.rect.x = 140.4f;
			splitLine2.rect.x = 427f;
			splitLine3.SetVisible(false);
		}
		// Only reward types 1, 4 and 5 fill the player's own row and the score title. For any
		// other type the layout is done but the my* labels keep whatever they showed before.
		if (!CheckHasPrize((int)eventData.rewardType))
		{
			return;
		}
		HashObject curEventDetailInfo = EventCenter.getInstance().getCurEventDetailInfo();
		if (!(curEventDetailInfo["ranking"] == null))
		{
			// All of these values come from the "myScore" object inside the detail info's
			// "ranking" entry.
			myRank.txt = Global.GetString(curEventDetailInfo["ranking"]["myScore"]["rank"]);
			myName.txt = (string)curEventDetailInfo["ranking"]["myScore"]["name"].Value;
			myScore.txt = Global.GetString(curEventDetailInfo["ranking"]["myScore"]["score"].Value);
			if (eventData.scoreName.Length > 0)
			{
				titleScore.txt = Data.getArString(eventData.scoreName);
			}
			if ((bool)mySeriesPoint)
			{
				mySeriesPoint.txt = string.Empty + Global.INT32(curEventDetailInfo["ranking"]["myScore"]["seriesPoint"]);
			}
			// The leaderboard tip is the localized prefix, a space, and the ranking's
			// lastUpdateTime as 24-hour time without seconds.
			long tempTime = Global.INT64(curEventDetailInfo["ranking"]["lastUpdateTime"]);
			tipsOnLeaderboard.txt = Data.getArString("Leaderboard.tipPre") + " " + TimeFormatHelper.HourTime24WithoutSecond(tempTime);
		}
	}

	private bool CheckHasPrize(int rewardType)
	{
		// Exactly three reward type values count as having a prize: 1, 4 and 5. For example, a
		// rewardType of 4 returns true and 2 returns false.
		return rewardType == 1 || rewardType == 4 || rewardType == 5;
	}

	private void ec_gotoPage(int page)
	{
		// The event id is sent as a string. setRankList receives the answer asynchronously, so the
		// pager shows the old page until the reply arrives.
		EventCenter.getInstance().reqGetPageOfRanking(page, string.Empty + eventData.eventId, new DelegateCallable(setRankList));
	}

	public virtual void setRankList(int cur, int total, Array listData)
	{
		setPage(cur, total);
		if (listData != null)
		{
			rankList.SetData(listData);
			rankList.ResetPos();
		}
	}

	public virtual void setPage(int cur, int total)
	{
		ec_Btn4Page.setPages(cur, total);
	}

	public override void OnClear()
	{
		rankList.Clear();
	}
}
