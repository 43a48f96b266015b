/*
 * Scroll-view row that shows one ChestInfo as a localized item name and a "Lv" label with the
 * level.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.OfferTool;

namespace fortress.Payments {
public class RewardChestInfoItem : NGUIScrollViewItem {

	[SerializeField] UILabel	lvTxt;
	[SerializeField] UILabel 	name;
	[SerializeField] UISprite 	icon;
	[SerializeField] UITexture	bg;

	protected override void	OnDataChanged()
	{
		ChestInfo chest = itemData as ChestInfo;
		name.text =  NGUIMediator.GetLocalizedString("itemName.i" + chest.id);
		lvTxt.text = NGUIMediator.GetLocalizedString("Common.Lv") + chest.lv;
		// Only even positions (2, 4, …) have their background alpha set to 0.2.
		if(chest.position % 2 == 0)
		{
			bg.alpha = 0.2f;
		}
	}

	/// <summary>
	/// Every pair of items compares as equal, so no ordering is imposed by content.
	/// </summary>
	public override int CompareTo(NGUIScrollViewItem other)
	{
		return 0;
	}

}
}
