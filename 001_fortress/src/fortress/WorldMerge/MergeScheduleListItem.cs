/*
 * Renders one merge group as a scroll-list row. When its data changes, it shows the target world
 * name, stores the merge start time and rebuilds the source-world entries from a prefab. Update
 * writes the formatted start time into the localized label every frame, and Reposition lays out
 * the source table before the outer table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fortress;
using fortress.Views.Common;

namespace fortress.WorldMerge {
public class MergeScheduleListItem : NGUIScrollViewItem {
	long startTime;

	[SerializeField] UILabel labelStartTime;
	[SerializeField] UILabel labelTargetWorldName;
	[SerializeField] UITable sourceList;
	[SerializeField] UITable layoutTable;
	
	[SerializeField] GameObject sourceWorldPrefab;

    public MergeScheduleListItem()
    {
    }

	protected override void OnDataChanged () {
		MergeWorldGroup mwg = this.itemData as MergeWorldGroup;
		if (mwg != null) {
			labelTargetWorldName.text = mwg.targetWorld.worldName;
			startTime = mwg.mergeStartTime;
			
			// Old entries are cleared first, so a reused item does not keep rows from earlier
			// data.
			SceneTools.RemoveAllChild(sourceList.gameObject);
			WorldAccountInfo[] allWorldList;
			// An odd count gets one blank-named entry, so 3 worlds give 4 entries and they fill in
			// pairs.
			if (mwg.allWorldList.Length % 2 == 1) {
				allWorldList = new WorldAccountInfo[mwg.allWorldList.Length + 1];
				allWorldList[mwg.allWorldList.Length] = new WorldAccountInfo { worldName = string.Empty };
			} else {
				allWorldList = new WorldAccountInfo[mwg.allWorldList.Length];
			}
			mwg.allWorldList.CopyTo(allWorldList, 0);
			int cnt = 0;
			foreach (WorldAccountInfo wai in allWorldList) {
				GameObject go = NGUITools.AddChild(sourceList.gameObject, sourceWorldPrefab);
				UILabel label = go.GetComponent<UILabel>();
				label.text = wai.worldName;
				UISprite sprite = go.transform.GetComponentInChildren<UISprite>();
				// cnt / 2 % 2 hides the sprite on entries 0–1, 4–5 and so on, and leaves it on 2–3
				// and 6–7, which gives alternating pairs.
				if (cnt / 2 % 2 == 0 && sprite != null) {
					sprite.alpha = 0;
				}
				cnt++;
			} 
		}
	}

	public override int CompareTo (NGUIScrollViewItem other) {
		// Every item compares equal, so this data never affects ordering.
		return 0;
	}
	
	public void Update () {
		NGUILocalize.TrySetLocalizeParameters(labelStartTime,
			new string[] {
				Global.DateTime(startTime)
			});
	}
	
	public void Reposition () {
		if (sourceList is UITable) {
			sourceList.Reposition();
		}
		layoutTable.Reposition();
	}
}

}
