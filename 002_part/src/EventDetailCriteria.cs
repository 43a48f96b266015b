/*
 * Shows the current event's entry criteria. OnDataUpdate joins one formatted line per criterion
 * and adds the cross-world ineligibility notice when it is flagged. It refreshes whenever
 * EventCenter reports an update for this event.
 */
using System;
using fortress;
using fortress.eventCenter;

[Serializable]
public class EventDetailCriteria : ComposedUIObj, IEventDataUpdateDelegate {
	public   Label criteriaTitle;
	public   Label criteria;
	private   EventCenterData eventData;
	
	public override void Init()
	{
		criteriaTitle.txt = string.Empty;
		criteria.txt = string.Empty;
		
		OnDataUpdate();
	}
	
	public virtual void onDataUpdatedDelegate( int eventId )
	{
		// Also refreshes on any event's update while no event is cached, because eventData is null
		// then.
		if ( eventData == null || eventData.eventId == eventId)
			OnDataUpdate();
	}
	
	protected virtual void OnDataUpdate()
	{
		eventData = EventCenter.getInstance().GetCurrentEventCenterData();
		string criteriaStr = string.Empty;
		if(null != eventData && null != eventData.criteriaData)
		{
			criteriaTitle.txt = Data.getArString( "EventCenter.CriteriaDesc" );
			foreach ( EventCriterionData data in eventData.criteriaData)
			{
				criteriaStr += GetCriterionString( data );
			}
		}
		
		if ( null != eventData && eventData.crossWorldIneligible ) {
			if ( criteriaStr.Equals( string.Empty ) )
				criteriaTitle.txt = Data.getArString( "EventCenter.CriteriaDesc" );
			criteriaStr += "\n" +  Data.getArString( "CrossWorld.event_5" );
		}
		
		criteria.txt = criteriaStr;
	}

	private static string GetCriterionString(EventCriterionData data)
	{
		string curCriteriaStr = string.Empty;
		if ( null != data )
		{
			string format = Data.getArString( "EventCenter.CriteriaType" + data.type );
			// The localized format receives min as {0}, max as {1} and the current value as {2}.
			curCriteriaStr = string.Format( format, GetValueStringByType( data.type , data.minVal ), 
			                               GetValueStringByType( data.type , data.maxVal ), 
			                               GetValueStringByType( data.type , data.currentVal) );
		}
		return curCriteriaStr;
	}
	
	private static string GetValueStringByType(int type, long val)
	{
		string retStr;
		// Type 3 values are Unix seconds shown as dates; for example, 86400 gives 2 January 1970.
		// Other types print the number.
		if ( type == 3 ){
			DateTime dt = new DateTime(1970, 1, 1).AddSeconds (val);
			retStr = dt.ToString(Data.getArString("Common.DateFormat"));
		}else{
			retStr = string.Empty + val;
		}
		return retStr;
	}

}
