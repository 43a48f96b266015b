/*
 * Row of the BlueLightDetail chest content list. OnDataChanged expects a ChestInfo as itemData and
 * shows its localized name, count and icon.
 */
using fortress.Models.OfferTool;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Payments
{
	public class BlueLightListItem : NGUIScrollViewItem
	{
		[SerializeField] 
		private UITexture bg;
		[SerializeField] 
		private UISprite icon;
		[SerializeField] 
		private UILabel name;
		[SerializeField] 
		private UILabel num;
		#region implemented abstract members of NGUIScrollViewItem
		
		protected override void OnDataChanged ()
		{
			ChestInfo vo = itemData as ChestInfo;
			name.text = NGUIMediator.GetLocalizedString ("itemName.i" + vo.id);
			num.text = "X" + vo.num;
			// Rows with an even position get a faint background, which gives alternating rows.
			if(vo.position %2 == 0) bg.alpha = 0.2f;
			string iconName = Datas.instance ().getImageName(vo.id);
			// When the data has no image name, the sprite name falls back to "i" plus the id.
			if(string.IsNullOrEmpty(iconName)) {
				iconName = "i" + vo.id;
			}
			SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (icon, iconName);
		}
		
		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}
		
		#endregion
	}
}
