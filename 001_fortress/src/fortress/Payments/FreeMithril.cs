/*
 * Scroll-view list entry whose click handler asks the native caller to show TapJoy offers; it
 * ignores data changes and compares equal to every item.
 */
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Payments
{
	public class FreeMithril : NGUIScrollViewItem
	{

		public FreeMithril() : base()
		{
		}
		
		protected override void OnDataChanged()
		{
		}
		
		public override int CompareTo(NGUIScrollViewItem other)
		{
			return 0;
		}
		
		public void ClickFreeMithril()
		{
			NativeCaller.getInstance().ShowTapJoyOffers();
			
		}
	}
}
