/*
 * Builds the detail panel for an event-center entry out of prefabs loaded from a resources folder.
 * AddUIObjectToDetail picks which components to add based on the event type, eligibility and
 * series membership. Prefab names are built by appending suffix strings to a component type name.
 * Each created object then goes through AddUIObjectToComposedUI, which attaches it to the parent
 * and initializes it. Components are added in a fixed order (title, reward claim, rank, time bar,
 * criteria), so the parent receives them in that order.
 */
using UnityEngine;
using fortress;
using fortress.eventCenter;

[System.Serializable]
public class EventUIObjectMgr
{
	public EventUIObjectMgr ()
	{
	}
	
	[System.NonSerialized]
	static string prefabPath = "Prefabs/Menu/EventCenter/EventDetailObject/";

	[System.NonSerialized]
	static string ineligibleSuffix = "Ineligible";

	[System.NonSerialized]
	static string seriesSuffix = "Series";

	[System.NonSerialized]
	static string seriesEventSuffix = "SeriesEvent";

	/// <summary>
	/// Returns null when the prefab is not found or has no UIObject component. Callers pass the
	/// result straight to AddUIObjectToComposedUI, which ignores null, so a missing prefab silently
	/// leaves that component out.
	/// </summary>
	public static UIObject CreateEventUIObject(string prefabName)
	{
		GameObject prefab = Resources.Load(prefabPath + prefabName) as GameObject;
		
		if (prefab) {
			GameObject gameObject = Object.Instantiate(prefab) as GameObject;
			// Resetting the name removes the "(Clone)" suffix that Unity's Instantiate appends, so
			// the object keeps its prefab name.
			gameObject.name = prefabName;
			return gameObject.GetComponent (typeof(UIObject)) as UIObject;
		}
		
		return null;
	}

	public static void AddUIObjectToEventDetail(ComposedUIObj parent, EventCenterData eventCenterData)
	{
		if (parent && eventCenterData != null) {
			bool eligible = eventCenterData.eligible;
			bool isSeries = false;
			Constant.EventCenter.EventCenterType eventType = (Constant.EventCenter.EventCenterType)eventCenterData.eventType;
			// A nonzero series id marks this event as part of a series. That flag only changes the
			// rank prefab name.
			bool isSeriesEvent = eventCenterData.seriesEventData.seriesId != 0;
			bool addEventTitle = true;
			bool addRewardClaim = true;
			bool addRank = true;
			bool addTimeBar = true;
			// Only CombinedGameScore switches on the Series suffix. SpendNGet adds its own fixed
			// set of components and clears all four flags, so the generic components below are not
			// added for it. Criteria can still be appended afterwards.
			switch (eventType)
			{
				case Constant.EventCenter.EventCenterType.CombinedGameScore:
				{
					isSeries = true;
					break;
				}
				case Constant.EventCenter.EventCenterType.SpendNGet:
				{
					AddUIObjectToComposedUI(parent, CreateEventUIObject(Constant.EventCenter.EventComponentType.EventDetailEventTitleSpendNGet));
					AddUIObjectToComposedUI(parent, CreateEventUIObject(Constant.EventCenter.EventComponentType.EventDetailSpendNGet));
					if (EventCenterUiHelper.EventShowTimeBar(eventCenterData))
						AddUIObjectToComposedUI(parent, CreateEventUIObject(Constant.EventCenter.EventComponentType.EventDetailTimeBarSpendNGet));
					AddUIObjectToComposedUI(parent, CreateEventUIObject(Constant.EventCenter.EventComponentType.EventDetailRewardClaimSpendNGet));
					addEventTitle = false;
					addRewardClaim = false;
					addRank = false;
					addTimeBar = false;
					break;
				}
				default:
				{
					break;
				}
			}
			if (addEventTitle)
				AddUIObjectToComposedUI(parent, CreateEventUIObject(AddSuffix(eligible, isSeries, Constant.EventCenter.EventComponentType.EventDetailEventTitle)));
			if (addRewardClaim)
				AddUIObjectToComposedUI(parent, CreateEventUIObject(AddSuffix(eligible, isSeries, Constant.EventCenter.EventComponentType.EventDetailRewardClaim)));
			if (addRank)
				AddUIObjectToComposedUI(parent, CreateEventUIObject(AddSuffix(eligible, isSeries, isSeriesEvent, Constant.EventCenter.EventComponentType.EventDetailRank)));
			if (addTimeBar && EventCenterUiHelper.EventShowTimeBar(eventCenterData))
				AddUIObjectToComposedUI(parent, CreateEventUIObject(AddSuffix(eligible, isSeries, Constant.EventCenter.EventComponentType.EventDetailTimeBar)));
			if (EventCenterUiHelper.EventShowCriteria(eventCenterData))
				AddUIObjectToComposedUI(parent, CreateEventUIObject(Constant.EventCenter.EventComponentType.EventDetailCriteria));
		}
	}

	/// <summary>
	/// For eligible=false, isSeries=true and value "X", this gives "XSeriesIneligible". For
	/// eligible=true and isSeries=false, it returns "X" unchanged.
	/// </summary>
	private static string AddSuffix(bool eligible, bool isSeries, string value)
	{
		string newValue = isSeries ? value + seriesSuffix : value;
		return eligible ? newValue : newValue + ineligibleSuffix;
	}

	/// <summary>
	/// When isSeriesEvent is set, the result is built from the bare value plus "SeriesEvent", which
	/// replaces any "Series" suffix. For example, "X" becomes "XSeriesEvent", or
	/// "XSeriesEventIneligible" when not eligible.
	/// </summary>
	private static string AddSuffix(bool eligible, bool isSeries, bool isSeriesEvent, string value)
	{
		string newValue = isSeries ? value + seriesSuffix : value;
		newValue = isSeriesEvent ? value+ seriesEventSuffix : newValue;
		return eligible ? newValue : newValue + ineligibleSuffix;
	}

	private static void AddUIObjectToComposedUI(ComposedUIObj parent, UIObject uiObj)
	{
		if (parent && uiObj) {
			parent.addUIObject(uiObj);
			// The transform is reparented only outside play mode. During play, only the parent's
			// component registration links the two objects.
			if (!Application.isPlaying) {
				uiObj.transform.parent = parent.transform;
			}
			// Init runs after the object has been registered with the parent.
			uiObj.Init();
		}
	}
}
