/*
 * Builds the detail pane's child UI objects for one event and keeps each child that implements
 * IEventDataUpdateDelegate subscribed to EventCenter data updates while the pane is shown.
 * OnPopped clears, unsubscribes and destroys those children, so each OnPushed should be paired
 * with a later OnPopped.
 */
using System;
using fortress.eventCenter;


[Serializable]
public class EventCenterDetail : ComposedUIObj {
	protected NavigatorController naviCtrller;
	
	private HashObject m_eventData;
	private HashObject m_detailInfo;
	private UnityScript.Lang.Array m_rankData;

	public virtual void OnPushed(EventCenterData eventData)
	{
		this.clearUIObject ();
		
		EventUIObjectMgr.AddUIObjectToEventDetail( this , eventData );
		UIObject uiObj = null;
		foreach(UIObject temp in newComponent)
		{
			uiObj = (UIObject)temp;
			IEventDataUpdateDelegate updateUIObj = uiObj as IEventDataUpdateDelegate;
			if ( updateUIObj != null) 
				EventCenter.getInstance().RegisterDataUpdatedDelegate( updateUIObj.onDataUpdatedDelegate );
		}
	}

	public virtual void OnPopped ()
	{
		UIObject uiObj = null;
		foreach(UIObject temp in newComponent)
		{
			uiObj = (UIObject)temp;
			if ( uiObj != null) {
				uiObj.OnClear();
			}
			IEventDataUpdateDelegate updateUIObj = uiObj as IEventDataUpdateDelegate;
			if ( updateUIObj != null) 
				EventCenter.getInstance().UnregisterDataUpdatedDelegate( updateUIObj.onDataUpdatedDelegate );
			
			Destroy( uiObj.gameObject );
		}
		
		// Emptied after the loop, because removing entries inside the foreach would break the
		// enumeration.
		newComponent.Clear();
	}


}
