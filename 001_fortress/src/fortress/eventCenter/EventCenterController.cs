/*
 * Caches event-center data by event id and tells subscribers when an entry changes. InitVariables
 * must run before any push, because a push indexes the map directly, while lookup and clear accept
 * a null map. RefreshEventCenterData reloads an existing entry in place or pushes a new one. Each
 * push also pushes a series' children, and raises the update event with its own id. Subclasses
 * decide which id is current.
 */
using System ;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.eventCenter{
	public class EventComponentType{
		public static string EventDetailEventTitle = "EventDetailEventTitle" ;
		public static string EventDetailRank = "EventDetailRank" ;
		public static string EventDetailRewardClaim = "EventDetailRewardClaim" ;
		public static string EventDetailTimeBar = "EventDetailTimeBar" ;
		public static string EventDetailCriteria = "EventDetailCriteria" ;
		public static string EventDetailSpendNGet = "EventDetailSpendNGet" ;
		public static string EventDetailEventTitleSpendNGet = "EventDetailEventTitleSpendNGet" ;
		public static string EventDetailTimeBarSpendNGet = "EventDetailTimeBarSpendNGet" ;
		public static string EventDetailRewardClaimSpendNGet = "EventDetailRewardClaimSpendNGet" ;
	}
	
	public abstract class EventCenterController{
	
		protected IDictionary<int , EventCenterData> eventCenterDataMap;
		
		protected EventCenterController(){
		}
		
		public void InitVariables(){
			eventCenterDataMap = new Dictionary<int,EventCenterData>();
		}
		
		public void DestoryVariables(){
			ClearEventCenterData();
			eventCenterDataMap = null;
		}
		
		public EventCenterData GetEventCenterData( int eventId ){
			EventCenterData data = null;
			if( eventCenterDataMap != null ){
				// A missing id or a null map leaves data null, so every caller checks for null.
				eventCenterDataMap.TryGetValue( eventId , out data );
			}
			return data;
		}
		
		public void RefreshEventCenterData( HashObject obj ){
			if( obj != null ){
				var data = GetEventCenterData( Global.INT32( obj["eventId"] ));
				if( data != null ){
					data.ReloadFromHashObject( obj );
					OnDataUpdated( data.eventId );
				}else{
					PushEventCenterData( new EventCenterData( obj ) );
				}
			}
		}
		
		public void PushEventCenterData( EventCenterData data ){
			var old = GetEventCenterData( data.eventId );
			//系列活动只支持查看一次，故 覆盖
			if( old != null ){
				// Either branch replaces the entry for that id, so a later push with the same id
				// wins.
				eventCenterDataMap[ data.eventId ] = data;
			}else{
				eventCenterDataMap[ data.eventId ] = data;
			}
			
			//如果是系列活动，加载子活动
			if( data.seriesData != null && data.seriesData.children.Count > 0 ){
				// Children go through the same push, so nested series end up flat in the map. Each
				// child raises its own update before the parent does.
				foreach( var d in data.seriesData.children ){
					PushEventCenterData( d );
				}
			}
			
			OnDataUpdated( data.eventId );			
		}
		
		public EventCenterData GetCurrentEventCenterData(){
			return GetEventCenterData( GetCurrentEventCenterDataId() );
		}
		
		public abstract int GetCurrentEventCenterDataId();
		
		public void ClearEventCenterData(){
			if( eventCenterDataMap != null ) { eventCenterDataMap.Clear(); }
			OnAllDataUpdated();
		}
		
		public void NotifyEventCenterDataUpdated( int eventId ){
			var data = GetEventCenterData( eventId );
			if( data != null ){
				OnDataUpdated( eventId );
			}
		}
		
		public void RegisterDataUpdatedDelegate( Action<int> del ){
			onEventCenterDataUpdated += del;
		}
		
		public void UnregisterDataUpdatedDelegate( Action<int> del ){
			onEventCenterDataUpdated -= del;
		}
		
		protected event Action<int> onEventCenterDataUpdated;
		
		protected void OnDataUpdated( int eventId ){
			try {
				if( onEventCenterDataUpdated != null ){
					// Handler exceptions are logged, not thrown, so a failing subscriber does not
					// abort the push or refresh that raised it. Handlers after the failing one in
					// the chain are skipped.
					onEventCenterDataUpdated( eventId );
				}
			}catch( Exception e ){
				Debug.LogError(e);
			}
		}
		
		protected void OnAllDataUpdated(){
		}
	}
}
