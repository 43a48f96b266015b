/*
 * Draws one chest content row as "<num> X <localized item name>" and lightens the background only
 * for even positions set by MysteryOfferDetail. CompareTo returns 0, so rows are never ordered by
 * content.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.OfferTool;

namespace fortress.OfferTool
{
	public class MysteryOfferDetailItem : NGUIScrollViewItem
	{
		[SerializeField]
		public UITexture bg;
		[SerializeField]
		UILabel content;

		override protected void OnDataChanged()
		{
			ChestInfo item = itemData as ChestInfo;
			content.text = item.num + " X " + NGUIMediator.GetLocalizedString("itemName.i" + item.id);
			if (item.position % 2 == 0)
			{
				bg.alpha = 0.03f;
			}
		}
		
		override public int CompareTo(NGUIScrollViewItem other)
		{
			return 0;
		}
	}
}
