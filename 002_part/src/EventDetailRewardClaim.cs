/*
 * Shows either a claim button or a status line for the current event's reward, depending on the
 * reward stage that EventCenterUiHelper computes. Init labels the button and runs OnDataUpdate.
 * OnDataUpdate hides both controls and then shows the one that fits the stage. A click sends a
 * prize request to EventCenter, and the reply opens the award menu.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class EventDetailRewardClaim : UIObject, IEventDataUpdateDelegate
{
	public Button btn_Prize;

	public Label description;

	private EventCenterData eventData;

	public override void Init()
	{
		btn_Prize.txt = Data.getArString("EventCenter.ClaimBtn");
		btn_Prize.OnClick = new Action(OnButtonClaim);
		OnDataUpdate();
	}

	public override int Draw()
	{
		base.Draw();
		if (visible)
		{
			description.Draw();
			btn_Prize.Draw();
			// Returns -1 while visible after drawing both children, and 0 when hidden without
			// drawing them.
			return -1;
		}
		return 0;
	}

	public virtual void onDataUpdatedDelegate(int eventId)
	{
		if (eventData == null || eventData.eventId == eventId)
		{
			OnDataUpdate();
		}
	}

	protected virtual void OnDataUpdate()
	{
		// Both controls start hidden, so a stage matching none of the branches below, or a null
		// event, shows nothing.
		btn_Prize.visible = false;
		description.visible = false;
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		if (eventData == null)
		{
			return;
		}
		Constant.EventCenter.EventRewardStage eventCenterRewardStage = (Constant.EventCenter.EventRewardStage)EventCenterUiHelper.GetEventCenterRewardStage(eventData);
		Constant.EventCenter.EventRewardStage eventRewardStage = eventCenterRewardStage;
		if (eventRewardStage == Constant.EventCenter.EventRewardStage.Processing)
		{
			description.visible = true;
			description.txt = Data.getArString("EventCenter.ProcessingResults");
		}
		else if (eventRewardStage == Constant.EventCenter.EventRewardStage.Reward)
		{
			btn_Prize.visible = true;
		}
		else if (eventRewardStage == Constant.EventCenter.EventRewardStage.NoReward)
		{
			description.visible = true;
			description.txt = Data.getArString("EventCenter.NoPrize");
		}
		else if (eventRewardStage == Constant.EventCenter.EventRewardStage.HasClaimed)
		{
			description.visible = true;
			description.txt = Data.getArString("EventCenter.AlreadyClaimed");
		}
		// Treasure events never show the claim button. While their results are still processing,
		// they show the no-prize text instead of the processing text.
		if ((Constant.EventCenter.EventCenterType)eventData.eventType == Constant.EventCenter.EventCenterType.Treasure)
		{
			btn_Prize.visible = false;
			if (eventCenterRewardStage == Constant.EventCenter.EventRewardStage.Processing)
			{
				description.txt = Data.getArString("EventCenter.NoPrize");
			}
		}
		if (description.visible)
		{
			// The color is applied only when the description is shown, and it matches the event's
			// other texts through the shared helper.
			description.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
		}
	}

	private void OnButtonClaim()
	{
		// Claimability is checked again at click time, because the stage may have changed since
		// the button was made visible.
		if (EventCenterUiHelper.CanEventClaimReward(eventData))
		{
			EventCenter.getInstance().reqGetPrize(string.Empty + eventData.eventId, new DelegateCallable(RealGetPrize));
		}
	}

	private void RealGetPrize(Array prizeData)
	{
		// The prize data from the server reply is handed unchanged to the EventAwardMenu popup.
		MenuMgr.getInstance().PushMenu("EventAwardMenu", prizeData, "trans_pop");
	}
}
