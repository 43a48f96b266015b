/*
 * Lists the merge schedule, one row per merge group in WorldMergeData, and lays the rows out over
 * several frames while the list is hidden. OnInitWithData fills the list, hides its first panel
 * and starts Reposition. Reposition resizes each row, repositions the table, resets the scroll
 * position and finally shows the list.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;


namespace fortress.WorldMerge
{
	public class WorldMergeSchedulePane : NGUIMenuPane
	{
		private WorldMergeData data;
		[SerializeField] private NGUIScrollView listMergeSchedule;
		[SerializeField] private UITable table;
		
		protected override void OnInitWithData (object obj)
		{
			base.OnInitWithData(obj);
			
			data = obj as WorldMergeData;
			
			listMergeSchedule.Clear();
			foreach(MergeWorldGroup mergeGroup in data.mergeGroupList)
			{
				GameObject item = listMergeSchedule.AddItem(mergeGroup);
				if(item != null)
				{
					MergeScheduleListItem listItem = item.GetComponent<MergeScheduleListItem>();
				}
			}
			listMergeSchedule.GetComponentsInChildren<UIPanel>()[0].alpha = 0;
			StartCoroutine(Reposition());
		}
		
		private IEnumerator Reposition()
		{
			// Steps are separated by end-of-frame waits: the rows reposition first, then the
			// table, then the list is made visible.
			yield return new WaitForEndOfFrame();
			foreach(Transform trans in listMergeSchedule.GetAllItems())
			{
				MergeScheduleListItem item = trans.GetComponent<MergeScheduleListItem>();
				item.Reposition();
			}
			
			yield return new WaitForEndOfFrame();
			table.Reposition();
			UIPanel panel = listMergeSchedule.GetComponent<UIPanel>();
			// Zeroing both the clip offset and the local position puts the scroll view back at its
			// start.
			panel.clipOffset = Vector2.zero;
			listMergeSchedule.transform.localPosition = Vector3.zero;
			yield return new WaitForEndOfFrame();
			listMergeSchedule.GetComponentsInChildren<UIPanel>()[0].alpha = 1;
		}
		
		public override bool OnBackButton ()
		{
			return true;
		}
		
	}
}
