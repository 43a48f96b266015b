/*
 * Base menu pane for battle replays: given data, it adds the replay prefab as a child, hides it,
 * and calls RequestReplayData, empty here, to fetch the report. OnRequestOK then receives the
 * response; if the model parses the text, the replay becomes visible, otherwise OnRequestError
 * gets a localized expiry message.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.AllianceWar.BattleReplay;

namespace fortress.Views.AllianceWare.Replay
{
	public class AllianceReplayMenuPane : NGUIMenuPane
	{
		public GameObject prefabObject;
		protected ReplayBaseModel model;
		protected GameObject clonedObject;
		
		protected override void OnInitWithData (object obj)
		{
			this.clonedObject = NGUITools.AddChild(this.gameObject, prefabObject);
			if (clonedObject == null)
			{
				return;
			}
			this.model = clonedObject.GetComponent<ReplayBaseModel>();
			// Without a ReplayBaseModel on the clone, no request is made and the clone stays
			// active.
			if(this.model != null)
			{
				this.clonedObject.SetActive(false);
				this.RequestReplayData(obj);
			}
		}
		
		protected virtual void RequestReplayData(object obj)
		{
		}
		
		protected virtual void OnRequestOK(byte[] bytes, string text)
		{
			if(this.model.InitWithJson(text))
			{
				this.clonedObject.SetActive(true);
			}
			else
			{
				OnRequestError(string.Empty, NGUIMediator.GetLocalizedString("Battlereport.expired:"));
				Debug.Log("Parse report error");
			}
		}
		
		protected virtual void OnRequestError(string title, string msg)
		{
		}
		
		public override bool OnBackButton()
		{
			return true;
		}
	}
}
