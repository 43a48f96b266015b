/*
 * Shows a countdown for the current event: time until start, time until end, or time left to claim
 * a won prize. OnDataUpdate picks the stage, the label text and targetTime. Update then recomputes
 * the remaining seconds every frame. When the countdown runs out, it asks EventCenter to announce
 * an update for this event, so listeners can move to the next stage.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityScript.Lang;

[Serializable]
public class EventDetailTimeBar : UIObject, IEventDataUpdateDelegate
{
	public Label eventTime;

	public Label eventTimeFrame;

	public Label timeDescription;

	private EventCenterData eventData;

	/// <summary>
	/// Unix time in seconds that the countdown runs toward; only meaningful while eventTime is
	/// visible.
	/// </summary>
	private long targetTime;

	public override void Init()
	{
		OnDataUpdate();
	}

	public virtual void onDataUpdatedDelegate(int eventId)
	{
		if (eventData == null || eventData.eventId == eventId)
		{
			OnDataUpdate();
		}
	}

	public override int Draw()
	{
		base.Draw();
		if (visible && IsPaint())
		{
			eventTimeFrame.Draw();
			eventTime.Draw();
			timeDescription.Draw();
			return -1;
		}
		return 0;
	}

	protected virtual void OnDataUpdate()
	{
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		if (eventData != null)
		{
			OnDataUpdateTimeBar();
		}
	}

	private void OnDataUpdateTimeBar()
	{
		Constant.EventCenter.EventCenterStage eventCenterStage = (Constant.EventCenter.EventCenterStage)EventCenterUiHelper.GetEventCenterStage(eventData);
		// All three parts start hidden, so stages other than the three below, or a claim stage the
		// player cannot claim in, show no countdown.
		timeDescription.visible = false;
		eventTimeFrame.visible = false;
		eventTime.visible = false;
		Constant.EventCenter.EventCenterStage eventCenterStage2 = eventCenterStage;
		if (eventCenterStage2 == Constant.EventCenter.EventCenterStage.PreEvent)
		{
			timeDescription.txt = Data.getArString("EventCenter.StartsIn");
			timeDescription.visible = true;
			eventTime.visible = true;
			eventTimeFrame.visible = true;
			targetTime = eventData.startTime;
		}
		else if (eventCenterStage2 == Constant.EventCenter.EventCenterStage.EventHeld)
		{
			timeDescription.txt = Data.getArString("EventCenter.EndsIn");
			timeDescription.visible = true;
			eventTime.visible = true;
			eventTimeFrame.visible = true;
			targetTime = eventData.endTime;
		}
		else if (eventCenterStage2 == Constant.EventCenter.EventCenterStage.EventClaim && EventCenterUiHelper.CanEventClaimReward(eventData))
		{
			timeDescription.txt = Data.getArString("EventCenter.WonPrize");
			timeDescription.visible = true;
			eventTime.visible = true;
			eventTimeFrame.visible = true;
			targetTime = eventData.rewardEndTime;
		}
		if (timeDescription.visible)
		{
			timeDescription.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
		}
	}

	public override void Update()
	{
		if (eventTime.visible)
		{
			// Remaining seconds equal the target minus the current Unix time. For example, a
			// target of 1000 at time 940 leaves 60 seconds to format.
			long secondsLeft = targetTime - GameMain.unixtime();
			if (secondsLeft <= 0)
			{
				// This notification is sent on every frame in which the remaining time is at or
				// below zero and the countdown is still shown.
				EventCenter.getInstance().NotifyEventCenterDataUpdated(eventData.eventId);
			}
			eventTime.txt = Global.timeFormatShortStr(secondsLeft, true);
		}
	}
}
