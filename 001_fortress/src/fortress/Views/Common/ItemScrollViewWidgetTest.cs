/*
 * Test harness for an item scroll view. On Start it adds three items keyed "Normal". Its handlers
 * switch an item's localization key to "Cancel" on change and back to "Normal" on cancel.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;

namespace fortress.Views.Common
{
	public class ItemScrollViewWidgetTest : MonoBehaviour
	{
		void Start ()
		{
			ItemScrollViewWidget widget = GetComponent<ItemScrollViewWidget>();
			// Does nothing when the GameObject has no ItemScrollViewWidget.
			if (widget != null)
			{
				widget.AddItem("Normal");
				widget.AddItem("Normal");
				widget.AddItem("Normal");
			}
		}
		
		void Update ()
		{
		
		}
		
		public void OnChanged(NGUIScrollViewItem item)
		{
			if (item != null)
			{
				NGUILocalize.TrySetLocalizeMapKey(item, "Cancel");
			}
		}
		
		public void OnCancel(NGUIScrollViewItem item)
		{
			if (item != null)
			{
				NGUILocalize.TrySetLocalizeMapKey(item, "Normal");
			}
		}
	}
}
