/*
 * Renders one account row in the world picker. When its item data changes, it fills the labels
 * from a WorldAccountInfo, and a click reports that account through onClicked. The owning popup
 * sets the row's toggle with SetSelected and subscribes to onClicked.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using fortress.Views.Common;


namespace fortress.WorldMerge
{
	public class SelectWorldListItem : NGUIScrollViewItem
	{
		[SerializeField] private UILabel labelLevel;
		[SerializeField] private UILabel labelMight;
		[SerializeField] private UILabel labelCityCount;
		[SerializeField] private UILabel labelAlliance;
		[SerializeField] private UILabel labelWorldName;
		[SerializeField] private UILabel labelName;
		[SerializeField] private UIToggle toggle;
		public System.Action<WorldAccountInfo> onClicked { get; set;}

		protected override void OnDataChanged ()
		{
			WorldAccountInfo accountInfo = itemData as WorldAccountInfo;
			if(accountInfo != null)
			{
				// Each stat is added as a suffix to the label's localized content, wrapped by
				// FormatText in NGUI [c] tags.
				NGUILocalize.TrySetContentSuffix(labelLevel, FormatText(accountInfo.level.ToString()));
				NGUILocalize.TrySetContentSuffix(labelMight, FormatText(accountInfo.might.ToString()));
				NGUILocalize.TrySetContentSuffix(labelCityCount, FormatText(accountInfo.cityCount.ToString()));
				NGUILocalize.TrySetContentSuffix(labelAlliance, FormatText(accountInfo.allianceName.ToString()));
				NGUILocalize.TrySetContentSuffix(labelName, FormatText(accountInfo.displayName));
				labelWorldName.text = accountInfo.worldName;
			}
		}
		
		/// <summary>
		/// Returning 0 ranks every row as equal, so comparison gives no order between accounts.
		/// </summary>
		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}
		
		public void SetSelected(bool b)
		{
			toggle.value = b;
		}
		
		public void OnClick()
		{
			// The click is forwarded only while the toggle is on; a row whose toggle is off raises
			// nothing.
			if(toggle.value)
			{
				if(onClicked != null) 
					onClicked(itemData as WorldAccountInfo);
			}
		}
		
		private string FormatText(string text)
		{
			return "[c]" + text + "[/c]";
		}
		
	}
}
