/*
 * Shows what one mystery chest contains. The pane receives a ChestInfo, which
 * MysteryOfferItem.OnClick passes in. It sets the icon, name and description from the chest id,
 * then sorts the chestContain entries into two scroll lists by type. A placeholder label appears
 * under each list that ends up empty.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSAREN.DataTable;
using fortress.Models.OfferTool;
using fortress.Views.Common;

namespace fortress.OfferTool
{
	public class MysteryOfferDetail : NGUIMenuPane
	{
		[SerializeField]
		NGUIScrollView list;
		[SerializeField]
		NGUIScrollView list2;
		[SerializeField]
		public UISprite icon;
		[SerializeField]
		UILabel name;
		[SerializeField]
		UILabel desc;
		[SerializeField]
		UILabel mustNone;
		[SerializeField]
		UILabel maybeNone;
		
		override protected void OnInitWithData(object param)
		{
			ChestInfo data = param as ChestInfo;
			List<ChestInfo> items = data.chestContain;
			string iconStr = MystryChestControl.Instance.GetChestImage(data.id);
			SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon, iconStr);
			name.text = NGUIMediator.GetLocalizedString("itemName.i"+data.id);
			desc.text = NGUIMediator.GetLocalizedString("itemDesc.i"+data.id);
			
			list.Clear();
			list2.Clear();
			// Positions start at 1 and run across both lists, and they also advance for entries of
			// other types. For example, types 1, 2, 1 get positions 1, 2, 3, so both rows in list
			// are odd and neither is shaded by MysteryOfferDetailItem.
			int prefabPosition = 1;
			foreach(var item in items)
			{
				item.position = prefabPosition;
				// Type 1 goes to list and type 2 goes to list2; any other type appears in neither.
				switch(item.type)
				{
					case 1:
						list.AddAndReset(item);
						break;
					case 2:
						list2.AddAndReset(item);
						break;
				}
				prefabPosition++;
			}

			if (list.GetItemCount() > 0)
			{
				NGUITools.SetActive(mustNone.gameObject, false);
			}else{
				NGUITools.SetActive(mustNone.gameObject, true);
			}
			if (list2.GetItemCount() > 0)
			{
				NGUITools.SetActive(maybeNone.gameObject, false);
			}else{
				NGUITools.SetActive(maybeNone.gameObject, true);
			}
		}
		
		public void CloseWindow()
		{
			MenuMgrCS.getInstance().PopNGUIMenuPane();
		}
	}
}
