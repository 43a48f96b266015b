/*
 * Lists museum events in a scroll view, or shows a description label when there are none.
 * setDisplay rebuilds the rows: a plain event gets an EventListItem clone, and each series gets
 * one SeriesEventListItem holding all its events sorted by phase. Rows call back through
 * handleItemAction: a reset updates the existing rows in place from the museum's current events,
 * and an "updateable" action turns scrolling on or off.
 */
using System;
using UnityEngine;
using Boo.Lang;
using fortress;

[Serializable()]
public class EventDetail : UIObject, IEventHandler {
	public Label desLabel;
	public ScrollView scrollView;
	public EventListItem scrollItem;
	public SeriesEventListItem seriesScrollItem;

	[NonSerialized()]
	public static string RESET_EVENT_DISPLAY = "resetDis";

	public override void Init() {
		base.Init();
		this.desLabel.txt = String.Empty;
		this.desLabel.Init();
		this.scrollView.Init();
		this.scrollItem.Init();
	}

	public override int Draw() {
		this.desLabel.Draw();
		this.scrollView.Draw();
		return 0;
	}

	public virtual void showDescription() {
		this.scrollView.clearUIObject();
		this.scrollView.SetVisible(false);
		this.desLabel.SetVisible(true);
	}

	public virtual void hideSelf() {
		this.scrollView.clearUIObject();
		this.scrollView.SetVisible(false);
		this.desLabel.SetVisible(false);
	}

	public virtual void setDisplay() {
		UnityScript.Lang.Array orderedEvents = ServiceLocator.GetMuseum().getOrderedEvents;
		UnityScript.Lang.Array series = ServiceLocator.GetMuseum().getSeriesEvents;
		System.Collections.Generic.List<int> seriesIds = new System.Collections.Generic.List<int>();

		this.scrollView.clearUIObject();
		// With no events, the museum's no-event text is shown in place of the list.
		if (orderedEvents.length == 0) {
			this.scrollView.SetVisible(false);
			this.desLabel.SetVisible(true);
			this.desLabel.txt = ServiceLocator.GetMuseum().getNoEventDes;
		} else {
			this.scrollView.SetVisible(true);
			this.desLabel.SetVisible(false);
			EventEntity evnt = null;
			EventListItem newItem = null;
			for (int i = 0; i < orderedEvents.length; i++) {
				evnt = orderedEvents[i] as EventEntity;
				if (!evnt.isSeries) {
					newItem = UnityEngine.Object.Instantiate(this.scrollItem) as EventListItem;
					newItem.Init();
					newItem.SetRowData(evnt);
				} else {
					// A series appears once, at the position of its first event in orderedEvents;
					// later events with the same seriesId are skipped.
					if (seriesIds.Contains(evnt.seriesId))
						continue;
					else
						seriesIds.Add(evnt.seriesId);
					newItem = UnityEngine.Object.Instantiate(this.seriesScrollItem) as SeriesEventListItem;
					System.Collections.Generic.List<EventEntity> seriesList = new System.Collections.Generic.List<EventEntity>();
					// Series members come from the museum's separate series list, not from
					// orderedEvents.
					foreach (EventEntity e in series) {
						if (e.seriesId == evnt.seriesId) {
							seriesList.Add(e);
						}
					}
					// Sorts ascending by seriesPhase; for example, phases 3, 1, 2 become 1, 2, 3.
					seriesList.Sort(delegate(EventEntity a, EventEntity b) {
						return a.seriesPhase - b.seriesPhase;
							});
					UnityScript.Lang.Array seriesEvents = new UnityScript.Lang.Array();
					foreach (EventEntity e in seriesList) {
						seriesEvents.Push(e);
					}
					newItem.Init();
					newItem.SetRowData(seriesEvents);
				}
				newItem.eventHandler = this;
				scrollView.addUIObject(newItem);
			}
			scrollView.AutoLayout();
		}
	}

	public virtual void handleItemAction(string action, object param) {
		if (action == RESET_EVENT_DISPLAY) {
			this.resetDisplay();
		} else if (action == "updateable") {
			System.Collections.Hashtable arg = param as System.Collections.Hashtable;
			// A value of 0 disables scrolling, and any other value enables it.
			bool able = Global.INT32(arg["updateable"]) == 0 ? false : true;
			scrollView.scrollAble = able;
		}
	}

	/// <summary>
	/// Matches rows to events by id and refreshes the rows already present instead of rebuilding
	/// them; events with no matching row are ignored.
	/// </summary>
	void resetDisplay() {
		UnityScript.Lang.Array uiObjects = this.scrollView.getUIObject();
		UnityScript.Lang.Array orderedEvents = ServiceLocator.GetMuseum().getOrderedEvents;
		EventEntity evnt = null;
		EventListItem tempItem = null;
		for (int i = 0; i < orderedEvents.length; i++) {
			evnt = orderedEvents[i] as EventEntity;
			for (int j = 0; j < uiObjects.length; j++) {
				tempItem = uiObjects[j] as EventListItem;
				if (tempItem.getId == evnt.id)
					tempItem.resetRowData(evnt);
			}
		}
	}

	public override void Update() {
		scrollView.Update();
	}

	public override void Clear() {
		this.scrollView.clearUIObject();
	}
}
