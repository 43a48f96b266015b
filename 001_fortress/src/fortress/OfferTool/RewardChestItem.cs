/*
 * Shows one reward cell with an icon, the localized name and "X<num>". A null ChestInfo hides all
 * three widgets, and RewardChestOffer adds nulls to get blank filler cells.
 */
using UnityEngine;
using SELSAREN.DataTable;
using fortress.Models.OfferTool;
using fortress.Views.Common;
using fortress.Payments;

namespace fortress.OfferTool
{
	public class RewardChestItem : NGUIScrollViewItem
	{
		[SerializeField]
		public UISprite icon;
		[SerializeField]
		public UILabel name;
		[SerializeField]
		public UILabel num;
		
		override protected void OnDataChanged()
		{
			ChestInfo item = itemData as ChestInfo;
			if (item != null)
			{
				string iconStr = string.Empty;
				// The icon name falls back in order: the mystery chest image, then the data
				// table's image name, then "i" plus the id when that is null or empty. For
				// example, id 42 with no table image uses "i42".
				if (MystryChestControl.Instance.IsMystryChest(item.id))
				{
					iconStr = MystryChestControl.Instance.GetChestImage(item.id);
				}else{
					iconStr = Datas.instance().getImageName(item.id);
					if (string.IsNullOrEmpty(iconStr))
					{
						iconStr = "i" + item.id;
					}
				}
				NGUITools.SetActive(icon.gameObject, true);
				NGUITools.SetActive(name.gameObject, true);
				NGUITools.SetActive(num.gameObject, true);
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetChestIcon(icon, iconStr);
				name.text = NGUIMediator.GetLocalizedString("itemName.i"+item.id);
				num.text = "X" + item.num;
			}else{
				NGUITools.SetActive(icon.gameObject, false);
				NGUITools.SetActive(name.gameObject, false);
				NGUITools.SetActive(num.gameObject, false);
			}
		}
		
		override public int CompareTo(NGUIScrollViewItem other)
		{
			return 0;
		}
	}
}
