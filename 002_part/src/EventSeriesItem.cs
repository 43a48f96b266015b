/*
 * List row for an event series. SetRowData sorts the series' sub-events by priority, feeds them
 * into a nested VBox, numbers them and sizes the row to fit. Update then shows the series
 * countdown or reward state from its EventCenterData each frame and updates every child row. Child
 * rows share this row's handlerDelegate, and pressing the title button sends
 * "eventcenter_item_next" with the series record.
 */
using System;
using UnityEngine;
using static fortress.Constant;
using fortress;
using fortress.eventCenter;
using Array = UnityScript.Lang.Array;
using EventCenterStage = Constant.EventCenter.EventCenterStage;
using EventRewardStage = Constant.EventCenter.EventRewardStage;

/// <summary>
/// Event series item.
/// it use in event menu
/// </summary>
[System.Serializable]
public class EventSeriesItem : ListItem
{
	
	public VBox eventsList;
	public ListItem eventItem;
	
	public Label seriesArrow;
	public Label seriesTime;
	public Label seriesTimeFrame;
	public Label timeDescription;
	public Label stateDescription;
	public Label prizeIcon;
	
	/// <summary>
	/// Extra space below the nested list inside the frame, and below the frame inside the row;
	/// SetRowData adds both to the computed height.
	/// </summary>
	public int frameBottomPadding = 0;
	public int seriesBottomSpace = 0;

    private HashObject m_data;
    private EventCenterData eventCenterData;
	
	
    public override void Awake()
    {
       // The nested list needs its item template before SetRowData assigns any data.
       eventsList.Init(eventItem);
       if(btnSelect) btnSelect.OnClick = new Action(ViewDetail);
       prizeIcon.tile.spt = TextureMgr.instance().BackgroundSpt();
	   // The arrow is visible only on the iPhone player.
	   seriesArrow.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
    }
		
	public override int Draw()
	{
		// A hidden row draws nothing, and each child is null-checked before it is drawn.
		if(!visible) return 0;
		GUI.BeginGroup(rect);
		if(title) title.Draw();	
		if(btnSelect) btnSelect.Draw();
		if(eventsList) eventsList.Draw();
		if(seriesArrow) seriesArrow.Draw();
		if(seriesTimeFrame) seriesTimeFrame.Draw();
		if(seriesTime) seriesTime.Draw();
		if(timeDescription) timeDescription.Draw();
		if(stateDescription) stateDescription.Draw();
		if(prizeIcon) prizeIcon.Draw();
		GUI.EndGroup();
		
		return -1;
	}
	
	
	
	protected virtual void ViewDetail()
	{
		if(handlerDelegate != null)
		handlerDelegate.handleItemAction("eventcenter_item_next",m_data);
	}
	
    public override void SetRowData(object data)
    {
		m_data = data as HashObject;
		btnSelect.txt = m_data["name"].Value as string;
		
		// The series data is looked up by eventId; Update uses it for the stage and ResetTextColor
		// for the text colour.
		eventCenterData = EventCenter.getInstance().GetEventCenterData(Global.INT32(m_data["eventId"]));
		
		int tempHeight = (int)eventsList.rect.height;
		Array eventItems = (Array)Global.GetObjectValues(m_data["subEvent"]);

		// Ascending by priority, so priority 2 comes before 5.
		eventItems.Sort(
		delegate(System.Object objA, System.Object objB)
		{
			HashObject itemA = objA as HashObject;
			HashObject itemB = objB as HashObject;
			int ret = 0;
			ret = Global.INT32(itemA["priority"]) 
				- Global.INT32(itemB["priority"]);
			return ret;
		});
		
       
		if(eventItems != null)
		{	
			// Child rows get this row's handler, so their actions reach the same receiver.
			eventsList.itemDelegate = handlerDelegate;
	        eventsList.dataProvider = eventItems;
		}
		
		Array eventListDatas = eventsList.getUIObject() as Array;
		EventCenterItem eventItem = null;
		int index = 0;
		
		if(eventListDatas != null)
		{
			// Only EventCenterItem children that have a bullet label are numbered, counting from 1
			// in sorted order; other children are skipped without leaving a gap.
			for(int i = 0; i < eventListDatas.Count; i++)
			{
				eventItem = eventListDatas[i] as EventCenterItem;
				if(eventItem != null && eventItem.bulletLabel != null) 
				{
					eventItem.bulletLabel.txt = string.Empty + (++index); 	
				}
			}
		}
		
		// The height is read again after the data provider is set, so any rows just added are
		// counted.
		tempHeight = (int)eventsList.rect.height;
		// Worked example: list y 60, button y 10, button height 40, list height 200 and padding 5
		// give a frame height of 215. The row height then adds title.y and seriesBottomSpace.
		title.rect.height = eventsList.rect.y - btnSelect.rect.y - btnSelect.rect.height + tempHeight + frameBottomPadding;
		rect.height = title.rect.y + title.rect.height + seriesBottomSpace;
    }
	private void ResetTextColor()
	{
        Color color = EventCenterUiHelper.GetTextColor(eventCenterData);
        btnSelect.mystyle.normal.textColor = color;
        timeDescription.SetTextColor(color);
        stateDescription.SetTextColor(color);
	}

	// countDown Time
	private void SetTimeCountDown(long toTime, string value)
	{
		// The time left is toTime minus now; the countdown, its frame and the caption are all made
		// visible.
		long curtime = GameMain.unixtime();
		seriesTime.txt = Global.timeFormatShortStr(toTime - curtime, true);
		seriesTime.visible = true;
		seriesTimeFrame.visible = true;
		timeDescription.visible = true;
		timeDescription.txt = value;
		
	}

	private void SetDescription(string value)
	{
		stateDescription.visible = true;
		stateDescription.txt = value;
	}

    public override void Update()
    {
		// Every status label is hidden first, so only the ones the stage branch turns on stay
		// visible.
		EventCenterStage curStage = (EventCenterStage)EventCenterUiHelper.GetEventCenterStage(eventCenterData);

		seriesTime.visible = false;
		seriesTimeFrame.visible = false;
		timeDescription.visible = false;
		stateDescription.visible = false;
		prizeIcon.visible = false;
		
        switch (curStage)
		{
		
		case EventCenterStage.Wating:

			SetTimeCountDown(eventCenterData.startTime, Data.getArString("EventCenter.StartsIn"));
		break;
		
		case EventCenterStage.Running:
			
			SetTimeCountDown(eventCenterData.endTime, Data.getArString("EventCenter.EndsIn"));
			break;
		
		case EventCenterStage.Reward:
			// In the reward stage the sub-stage picks the text. Only the unclaimed case shows a
			// countdown to rewardEndTime and the prize icon.
			EventRewardStage ers = (EventRewardStage)EventCenterUiHelper.GetEventCenterRewardStage(eventCenterData);
			if(ers == EventRewardStage.Cal_Rank)
			{
				SetDescription(Data.getArString("EventCenter.ProcessingResults"));
			}
			else if(ers == EventRewardStage.Not_Pick_Up)
			{

				SetTimeCountDown(eventCenterData.rewardEndTime, Data.getArString("EventCenter.WonPrize"));
				prizeIcon.visible = true;
			}
			else if(ers == EventRewardStage.Not_Grid)
			{
				SetDescription(Data.getArString("EventCenter.NoPrize"));
			}
			else if(ers == EventRewardStage.Already_Pick_Up)
			{
				SetDescription(Data.getArString("EventCenter.AlreadyClaimed"));
			}
			break;
		}
		
		// Colours are applied again every frame from the current data.
		ResetTextColor();
		
		Array eventListDatas = eventsList.getUIObject() as Array;
		ListItem eventItem = null;
		if(eventListDatas != null)
		{
			// Each child row is updated after this row.
			for(int i = 0; i < eventListDatas.Count; i++)
			{
				eventItem = eventListDatas[i] as ListItem;
				if(eventItem != null) 
				{
					eventItem.Update();	
				}
			}
		}
		
		
    }

    public override void OnClear()
    {
		eventsList.clearUIObject();
    }
}
