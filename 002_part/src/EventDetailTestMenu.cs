/*
 * Menu that fills its detail panel with a freshly constructed, default EventCenterData when a
 * panel is assigned.
 */
using System;
using fortress;

[Serializable]
public class EventDetailTestMenu : Menu
{
	public EventCenterDetail eventDetail;

	public override void Init()
	{
		base.Init();
		if ((bool)eventDetail)
		{
			EventUIObjectMgr.AddUIObjectToEventDetail(eventDetail, new fortress.eventCenter.EventCenterData());
		}
	}
}
