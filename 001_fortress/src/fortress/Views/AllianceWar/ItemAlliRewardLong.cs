/*
 * One reward row. Init adds an item icon from itemIconPrefab as a child at a fixed offset. It
 * fills the name label with the localized item name plus the count, and the description label with
 * the localized description, both keyed by iconId.
 */
using UnityEngine;
using fortress.Models.AllianceWar;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;
using ItemRewardData = fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData;

namespace fortress.Views.AllianceWar
{
	public class ItemAlliRewardLong : NGUIItem
	{
		public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/Reward/ItemAlliRewardLong";
		
		public GameObject itemIconPrefab;
		private ItemIconWidget iconCom;
		public UILabel nameLab;
		public UILabel descLab;

		public void Init(ItemRewardData data)
		{
			iconCom = NGUITools.AddChild(gameObject, itemIconPrefab).GetComponent<ItemIconWidget>();
			iconCom.transform.localPosition = new Vector3(-240, 0, 0);
			iconCom.init(data.iconId);
			nameLab.text = NGUIMediator.GetLocalizedString("itemName.i" + data.iconId) + " X" + data.num;
			descLab.text = NGUIMediator.GetLocalizedString("itemDesc.i" + data.iconId);
		}
	}
}
