/*
 * Fills the donation popup from the castle view object: item name, description with the hit points
 * one donation adds, owned count, bundle size and item icon.
 */
using UnityEngine;
using System;
using fortress.Views.Common;
using fortress.Views.AllianceWare.Castle.VO;

namespace fortress.Views.AllianceWare.Castle
{
	public class DonatePopView : NGUIPaneBase
	{
		[SerializeField]
		private UILabel itemNameLabel;

		[SerializeField]
		private UILabel itemDescLabel;

		[SerializeField]
		private UILabel itemCountLabel;

		[SerializeField]
		private UILabel buttonTextLabel;
		
		[SerializeField]
		private string gainHpStringKey;
			
		[SerializeField]
		private UIButton donateButton;

		[SerializeField]
		private UISprite iconSprite;
		
		[SerializeField]
		private Color itemOwnedColorInsufficient;
		
		/// <summary>
		/// NGUI markup that colours the count: {0} takes the hex colour, {1} the count, and [-] and
		/// [/c] close the markup.
		/// </summary>
		private static readonly string COLOR_TEMPLETE = "[c][{0}]{1}[-][/c]";
		
		public void Init(AllianceCastleViewObject vo)
		{
			base.Init();
			var itemId = Convert.ToString(vo.donateItemId);
			var curCount = Convert.ToString(vo.donateItemCount);
			
			// Example: owning 3 with a bundle of 5 wraps 3 in the insufficient colour and the next
			// check disables the button; owning 5 or more leaves the count plain and the button
			// enabled.
			if(vo.donateItemCount < vo.donateBundleCount)
			{
				curCount = string.Format(COLOR_TEMPLETE, Global.ColorToHex(this.itemOwnedColorInsufficient), curCount);
			}

			
			if(donateButton != null)
			{
				donateButton.isEnabled = vo.donateItemCount >= vo.donateBundleCount;
			}
			itemNameLabel.TrySetLocalizeSuffix(itemId);
			itemDescLabel.TrySetLocalizeSuffix(itemId);
			// The localized gainHpStringKey text receives donateGainHp in its {0} placeholder and
			// is added on a new line after the item description.
			string itemDesc = "\n" + string.Format(NGUIMediator.GetLocalizedString(this.gainHpStringKey), Convert.ToString(vo.donateGainHp)); 
			itemDescLabel.TrySetContentSuffix(itemDesc);
			itemCountLabel.TrySetContentSuffix(curCount);
			buttonTextLabel.TrySetLocalizeParameters(Convert.ToString(vo.donateBundleCount));
			
			if (iconSprite != null) 
			{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconSprite, fortress.TextureType.ICON_ITEM, vo.donateItemId);
			}
		}
					
	}
}
