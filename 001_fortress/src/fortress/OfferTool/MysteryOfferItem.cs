/*
 * Shows one mystery offer row. OnDataChanged fills the labels from a ChestInfo and keeps it in
 * info. OnClick opens MysteryOfferDetail with that same object. BuyItem checks the purchase limit
 * and the gem balance before asking the network implementation to buy.
 */
using System;
using UnityEngine;
using fortress.Models.OfferTool;
using fortress.Views.Common;
using fortress.Payments;

namespace fortress.OfferTool
{
	public class MysteryOfferItem : NGUIScrollViewItem
	{
		[SerializeField]
		public UISprite icon;
		[SerializeField]
		UILabel chestName;
		[SerializeField]
		UILabel chestDesc;
		[SerializeField]
		UILabel price;
		[SerializeField]
		UILabel limitTime;
		[SerializeField]
		UILabel limit;
		[SerializeField]
		public UIButton buy;
		
		private ChestInfo info;

		private IOfferToolNet offerToolNet = null;
		/// <summary>
		/// The implementation is resolved by type name on first use and cached. If the type can't
		/// be found, the property returns null and the lookup runs again on the next access.
		/// </summary>
		private IOfferToolNet OfferToolNetObject
		{
			get
			{
				if(offerToolNet == null)
				{
					Type type = Global.GetType("Assembly-UnityScript.OfferToolNetJSImpl"); 
					if(type != null)
					{
						object obj = Activator.CreateInstance(type); 
						if(obj != null)
						{
							offerToolNet = (IOfferToolNet)obj;
						}
					}
				}
				return offerToolNet;
			}
		}
		
		override protected void OnDataChanged()
		{
			info = itemData as ChestInfo;
			chestName.text = NGUIMediator.GetLocalizedString("itemName.i" + info.id);
			limit.text = NGUIMediator.GetLocalizedString("Common.Limit") + ": ";
			price.text = info.price + "";
			limitTime.text = info.limitTime + "";
			
			string icon0 = info.boxBg;
			// The icon is replaced only when the Offer_Bg atlas holds boxBg; otherwise it keeps
			// its previous sprite.
			if(SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist("Offer_Bg",icon0))
			{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon,TextureType.OFFER_BG, icon0);
			}
		}
		
		override public int CompareTo(NGUIScrollViewItem other)
		{
			return 0;
		}

		public void OnClick()
		{
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MysteryOfferDetail, info);
		}

		public void BuyItem()
		{
			// The limit and price are parsed back from the labels, so the displayed values drive
			// these checks, including a limit already counted down by an earlier purchase.
			int limitNum = Global.INT32(limitTime.text);
			int buyPrice = Global.INT32(price.text);
			int myGems = SELSARENPlayer.CurrentPlayer.Gems;
			if (limitNum <= 0)
			{
				GameObject obj = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ErrorPopup);
				ErrorPopCS cs = obj.GetComponent<ErrorPopCS>();
				cs.SetContent(NGUIMediator.GetLocalizedString("KSkill.MaxNumber"));
			}
			else if (buyPrice > myGems)
			{
				// When gems are short, this pane is popped before the payment menu is pushed.
				MenuMgrCS.getInstance().PopNGUIMenuPane();
				MenuMgrCS.getInstance().PushPaymentMenu();
			}
			else
			{
				// Only an "ok" result changes state. The gem total is reduced locally by the price
				// captured at click time, the limit label counts down by one and the offer data is
				// refreshed.
				OfferToolNetObject.BuyMysteryOfferItem(info.id + "", info.offerId, (result) => {
					var isOK = Global.ToBool((result as HashObject)["ok"].Value);
					if(isOK)
					{
						SELSARENPlayer.CurrentPlayer.Gems =SELSARENPlayer.CurrentPlayer.Gems - buyPrice;
						limitTime.text = (limitNum - 1).ToString();
						OfferToolNetObject.UpdateOfferData(result as HashObject, info.id);
						SingletonMonoBehaviour<GUICommon>.Instance.ToastMsg(NGUIMediator.GetLocalizedString("MoonRune.Result") + NGUIMediator.GetLocalizedString("itemName.i" + info.id));
					}
				});
			}
		}
	}
}
