/*
 * Shows the current event's name and short description, both in the event's text color, plus a
 * fixed series tip. Its help button opens the rules menu with the event's long description. The
 * text is refreshed by OnDataUpdate from EventCenter's current event.
 */
using System;
using fortress;
using fortress.eventCenter;
using UnityScript.Lang;

[Serializable]
public class EventDetailSeriesTitle : ComposedUIObj, IEventDataUpdateDelegate
{
	public Label eventName;

	public Label eventDesc;

	public Label seriesTips;

	public Button btn_Help;

	private EventCenterData eventData;

	public override void Init()
	{
		seriesTips.txt = Data.getArString("EventCenter.SeriesTips");
		btn_Help.OnClick = new Action(OpenHelpMenu);
		OnDataUpdate();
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
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		if (eventData != null)
		{
			eventName.txt = eventData.name;
			eventName.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
			eventDesc.txt = eventData.desc1;
			eventDesc.SetTextColor(EventCenterUiHelper.GetTextColor(eventData));
		}
	}

	private void OpenHelpMenu()
	{
		// Reads desc2 from the last event loaded by OnDataUpdate, so it relies on an update having
		// found a current event.
		MenuMgr.getInstance().PushMenu("EventRulesMenu", eventData.desc2, "trans_pop");
	}
}
