/*
 * Runs the reward chest offer pane. OnInitWithData reads a Hashtable holding endTime, offerType,
 * offer and an optional PaymentMenuDetail, and fills the art, texts, limit, worth digits and
 * reward list. It caches the price, ids and limit in fields that the buy and close handlers read
 * later. Update refreshes the countdown every frame. Type 4 offers buy an in-app product with
 * PaymentSuccess as the callback; other types buy directly or go through the payment menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Models.OfferTool;
using fortress.Views.Common;
using fortress.Payments;
using SELSAREN.DataTable;

namespace fortress.OfferTool
{
	public class RewardChestOffer : NGUIMenuPane
	{						
		[SerializeField]
		public UISprite bg;
		[SerializeField]
		public UISprite chestIcon;
		[SerializeField]
		public UISprite leftBottom;
		[SerializeField]
		public UISprite rightBottom;		
		[SerializeField]
		NGUIScrollView list;
		[SerializeField]
		private UILabel limitTime;
		[SerializeField]
		UILabel title;
		[SerializeField]
		UILabel buttonLabelText;		
		[SerializeField]
		UILabel endTime;
		[SerializeField]
		UILabel topTitle;
		[SerializeField]
		UILabel chestDesc;
		[SerializeField]
		UILabel chestName;
		
		[SerializeField]
		UISprite price1;
		[SerializeField]
		UISprite price2;
		[SerializeField]
		UISprite price3;
		[SerializeField]
		UISprite price4;
		[SerializeField]
		UISprite gemIcon;
		[SerializeField]
		private UILabel itemTitle;		
		[SerializeField]
		public UILabel buttonText;
		[SerializeField]
		public UIButton buyButton;
		[SerializeField]
		public GameObject flashObject;
		
		/// <summary>
		/// Unix time in seconds at which the offer ends, compared against GameMainCS.unixtime; a
		/// value of zero or less turns the countdown off.
		/// </summary>
		private long endTimeValue;
		private bool isDirectBuy;
		private int currentPrice;
		private int offerId;
		private int offerType;
		/// <summary>
		/// True when the offer had a positive limit at init; only then does a purchase count
		/// limitNum down.
		/// </summary>
		private bool limitFlag;
		private int limitNum;
		
		/// <summary>
		/// Kept so CloseWindow and OpenPaymentMenu can read the init parameter, so both depend on
		/// OnInitWithData having run first.
		/// </summary>
		private Hashtable data;
		
		private IOfferToolNet offerToolNet = null;
		/// <summary>
		/// Both lazy properties resolve their implementation by type name on first use and cache
		/// it; if the type isn't found, they return null.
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
		
		private IPaymentOffer paymentOffer = null;
		private IPaymentOffer PaymentOfferObject
		{
			get
			{
				if(paymentOffer == null)
				{
					Type type = Global.GetType("Assembly-UnityScript.PaymentOfferJsImpl");
					if(type != null)
					{
						object obj = Activator.CreateInstance(type);
						if(obj != null)
						{
							paymentOffer = (IPaymentOffer)obj;
						}
					}	
				}
				return paymentOffer;
			}					
		}
		
		override protected void OnInitWithData(object param)
		{  
			data = param as Hashtable;
			endTimeValue = Global.INT64(data["endTime"]);
			HashObject offer = data["offer"] as HashObject;
			offerType = Global.INT32(data["offerType"]);
			string offerName = string.Empty;
			// Type 4 stores its id, name and limit under eventId, eventName and limit. Other types
			// use offerId and offerName, and take isOnce as the limit.
			if (offerType == 4)
			{
				offerId = Global.INT32(offer["eventId"]);
				offerName = offer["eventName"].Value as string;
				limitNum = Global.INT32(offer["limit"]);
			}else{
				offerId = Global.INT32(offer["offerId"]);
				offerName = offer["offerName"].Value as string;
				limitNum = Global.INT32(offer["isOnce"]);
			}
			string sId = offer["stringId"].Value as string;
			string icon0 = offer["bg"].Value as string;
			string boxBgId = offer["boxBg"].Value as string;
			string leftBottonId = string.Empty;
			string rightBottomId = string.Empty;
			// An offerId of -1 selects fixed corner art here, and the beginner offer texts below,
			// instead of data from the offer.
			if (offerId == -1)
			{
				leftBottonId = "offer_left_bottom";
				rightBottomId = "offer_right_bottom";
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(leftBottom,TextureType.OFFER_TOOL, leftBottonId);
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(rightBottom,TextureType.OFFER_TOOL, rightBottomId);
			}else{
				leftBottonId = offer["leftBottom"].Value as string;
				rightBottomId = offer["rightBottom"].Value as string;
				if(SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist("Offer_Bg",leftBottonId))
				{
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(leftBottom,TextureType.OFFER_BG, leftBottonId);
				}
				if(SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist("Offer_Bg",rightBottomId))
				{
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(rightBottom,TextureType.OFFER_BG, rightBottomId);
				}
			}
			
			// The background falls back to default_reward_chest when Offer_Bg lacks the named
			// sprite. The chest icon has no fallback and keeps its previous sprite.
			if(SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist("Offer_Bg",icon0))
			{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(bg,TextureType.OFFER_BG, icon0);
			}else{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(bg,TextureType.OFFER_TOOL, "default_reward_chest");
			}
			if(SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist("Offer_Bg",boxBgId))
			{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(chestIcon,TextureType.OFFER_BG, boxBgId);
			}
			
			currentPrice = Global.INT32(offer["pricePoint"]);
			int priceType = Global.INT32(offer["pricePointType"]);
			// Type 4 always gets the priceType 1 description, whatever pricePointType holds.
			if(offerType == 4)
			{
				priceType = 1;
			}
			string gem = "[3efd00][i]" + currentPrice + "[/i][-]";
			// isDirectBuy is written only when buyDirect is present; otherwise it keeps its
			// previous value, which is false on a fresh pane.
			if (offer["buyDirect"] != null)
			{
				isDirectBuy = Global.ToBool(offer["buyDirect"]);
			}
			
			if (offerId == -1)
			{
				chestDesc.text = NGUIMediator.GetLocalizedString("paymentLabel.beginnerOfferSummary_4");
			}else{
				if(priceType == 1)
				{
					chestDesc.text = String.Format(NGUIMediator.GetLocalizedString("Offer.info_1_1"), gem);
				}else
				{
					chestDesc.text = String.Format(NGUIMediator.GetLocalizedString("Offer.info_1"), gem);
				}
			}			
			
			string chestStr =  offer["chestWorth"].Value as string;
			if (offerId == -1)
			{
				buttonText.text = NGUIMediator.GetLocalizedString("paymentLabel.buyNow");
				title.text = NGUIMediator.GetLocalizedString("paymentLabel.beginnerOfferTtile");
				topTitle.text = NGUIMediator.GetLocalizedString("NewOffer.Banner");
			}else{
				title.text = NGUIMediator.GetLocalizedString("PaymentOffer.Title" + sId);
				if (offerType == 4)
				{
					topTitle.text = NGUIMediator.GetLocalizedString("NewOffer.Banner");
				}else{
					topTitle.text = NGUIMediator.GetLocalizedString(offerName);
				}
				buttonText.text = NGUIMediator.GetLocalizedString("Common.GetMore");
			}
			InitGiftWorthValue(chestStr);

			int rewardChestId = Global.INT32(offer["rewardChestID"]);
			chestName.text = MystryChestControl.Instance.GetChestName(rewardChestId);
			UnityEngine.Vector3 labelPos = buttonLabelText.transform.localPosition;
			// A positive limit shows the limit label and moves the button text to y 11. Otherwise
			// the limit label is hidden and the text sits at y 0.
			if(limitNum > 0)
			{
				limitFlag = true;
				labelPos.y = 11;
				NGUITools.SetActive(limitTime.gameObject, true);
				limitTime.text = String.Format(NGUIMediator.GetLocalizedString("Offer.info_3"), limitNum);
			}else{
				limitFlag = false;
				labelPos.y = 0;
				NGUITools.SetActive(limitTime.gameObject, false);
			}
			buttonLabelText.transform.localPosition = labelPos;

			list.Clear();
			// Mystery chests list the offer's own must and maybe tables, and an absent table
			// counts as empty. Other chests list the contents from the chest data table.
			if (MystryChestControl.Instance.IsMystryChest(rewardChestId))
			{
				Hashtable must = new Hashtable();
				Hashtable maybe = new Hashtable();
				if (offer["chestContain"]["must"] != null)
				{
					must = offer["chestContain"]["must"].Table;
				}
				if (offer["chestContain"]["maybe"] != null)
				{
					maybe = offer["chestContain"]["maybe"].Table;
				}
				InitScrollListForMysteryChest(must, maybe);
			}else{
				InitScrollListForNormal(rewardChestId);
			}
		}

		/// <summary>
		/// Draws chestWorth as digit sprites named "o" plus each character. Three characters or
		/// fewer put the gem icon in price1 and the digits from price2 on; longer strings use
		/// gemIcon and start the digits at price1. For example, "250" fills price1..price4 with
		/// gem, 2, 5, 0, and "1200" fills them with 1, 2, 0, 0. Characters beyond slot 4 are not
		/// drawn.
		/// </summary>
		void InitGiftWorthValue(string worthValue)
		{
			// Every slot is hidden first, so a shorter value can't leave digits from an earlier
			// one showing.
			NGUITools.SetActive(price1.gameObject, false);
			NGUITools.SetActive(price2.gameObject, false);
			NGUITools.SetActive(price3.gameObject, false);
			NGUITools.SetActive(price4.gameObject, false);
			NGUITools.SetActive(gemIcon.gameObject, false);
			
			Int32 length = worthValue.Length;
			int slot = 0;
			if(length <= 3)
			{
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(price1,TextureType.OFFER_TOOL, "reward_gem_icon");
				NGUITools.SetActive(price1.gameObject, true);
				slot = 2;
			}else {
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(gemIcon,TextureType.OFFER_TOOL, "reward_gem_icon");
				NGUITools.SetActive(gemIcon.gameObject, true);
				slot = 1;
			}
			
			foreach(char c in worthValue) 
			{
				string s = c.ToString();
				switch (slot)
				{
				case 1:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(price1,TextureType.OFFER_TOOL, "o" + s);
					NGUITools.SetActive(price1.gameObject, true);
					break;
				case 2:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(price2,TextureType.OFFER_TOOL, "o" + s);
					NGUITools.SetActive(price2.gameObject, true);
					break;
				case 3:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(price3,TextureType.OFFER_TOOL, "o" + s);
					NGUITools.SetActive(price3.gameObject, true);
					break;
				case 4:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(price4,TextureType.OFFER_TOOL, "o" + s);
					NGUITools.SetActive(price4.gameObject, true);
					break;
				}		
				slot++;
			}
		}
		
		public void Update()
		{
			FormatTimeLeft();
			// The flash effect shows only while the current menu's MenuName is "RewardChestOffer",
			// and this is checked again every frame.
			NGUIMenuPane cur = MenuMgrCS.getInstance().GetCurNGUIMenu();
			string name = cur.MenuName;
			if (name == "RewardChestOffer")
			{
				NGUITools.SetActive(flashObject, true);
			}else{
				NGUITools.SetActive(flashObject, false);
			}
		}
		
		void FormatTimeLeft()
		{
			// A non-positive endTimeValue leaves the label untouched. Under one day left the text
			// uses [ff0000], otherwise [780a00]. For example, 90000 seconds is about 1.04 days and
			// gets [780a00].
			if (endTimeValue > 0)
			{
				long timeLeft = endTimeValue - GameMainCS.unixtime();
				if (timeLeft > 0)
				{
					TimeSpan ts = new TimeSpan(timeLeft * TimeSpan.TicksPerSecond);
					String txt = Global.timeFormatStr(timeLeft);
					if (ts.TotalDays < 1)
					{
						endTime.text = "[ff0000]" + NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " "+txt+"[-]";
					}else{
						endTime.text = "[780a00]" + NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " "+txt+"[-]";
					}
				}else{
					// Once time runs out, the label shows 0 and the buy button is disabled;
					// nothing in this pane enables it again.
					endTime.text = "[ff0000]" + NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " 0[-]";
					buyButton.isEnabled = false;
				}
			}
		}
		
		public void CloseWindow()
		{
			MenuMgrCS.getInstance().PopNGUIMenuPane();
			// After the pop, a true PaymentMenuDetail flag in the init data pushes the payment
			// menu.
			if (data["PaymentMenuDetail"] != null)
			{
				Boolean PaymentMenuDetail = Global.ToBool(data["PaymentMenuDetail"]);
				if(PaymentMenuDetail)
				{
					SingletonMonoBehaviour<GUICommon>.Instance.PushPaymentMenu();
				}
			}
		}
		
		/// <summary>
		/// Callback for a completed in-app purchase, installed by OpenPaymentMenu. With a limit,
		/// each success counts one down, and reaching 0 hides the button and closes the pane; for
		/// example, a limit of 1 closes after the first purchase. Without a limit nothing changes.
		/// </summary>
		public void PaymentSuccess(HashObject obj)
		{
			if (limitFlag)
			{
				limitNum = limitNum - 1;
				if (limitNum < 1)
				{
					NGUITools.SetActive(buyButton.gameObject, false);
					this.CloseWindow();
				}else{
					limitTime.text = String.Format(NGUIMediator.GetLocalizedString("Offer.info_3"), limitNum);
				}
			}
		}
		
		public void OpenPaymentMenu()
		{
			// Type 4 keeps the pane open and buys the offer's itunes_id product. PaymentSuccess is
			// set as the current menu's buyMithrilCallBack before the purchase starts, so it is in
			// place when the result comes back.
			if(offerType == 4)
			{
				HashObject offer = data["offer"] as HashObject;
				string iap = offer["itunes_id"].Value as string;
				global::Models.Payments.PaymentElement pe = new global::Models.Payments.PaymentElement();
				NGUIMenuPane cur = MenuMgrCS.getInstance().GetCurNGUIMenu();
				cur.buyMithrilCallBack = PaymentSuccess;				
				pe.itunesProductId = iap;
				PaymentOfferObject.BuyProduct(pe);
			}else{
				// Other types close the pane first, then either buy directly at currentPrice or
				// set the buy-now detail flag and open the payment menu.
				MenuMgrCS.getInstance().PopNGUIMenuPane();
				if (isDirectBuy)
				{
					OfferToolNetObject.RewardOfferDirectBuy(currentPrice);
				}else{
					PaymentMenuCS.buyNowDetail = true;
					MenuMgrCS.getInstance().PushPaymentMenu(-2);
				}
			}
		}

		/// <summary>
		/// Fills the list with a must cell followed by a maybe cell for max(must, maybe) rounds,
		/// using null where one table runs out. For example, 3 must and 1 maybe give must0, maybe0,
		/// must1, null, must2, null. Entries are looked up by Global.ap combined with an index
		/// counting from 0, so each index up to its table's count needs an entry.
		/// </summary>
		private void InitScrollListForMysteryChest(Hashtable mustList, Hashtable maybeList)
		{
			ChestInfo info;
			var mustCount = mustList.Count;
			var realCounter = mustList.Count;
			var maybeCount = maybeList.Count;
			if (mustCount < maybeCount)
			{
				mustCount = maybeCount;
			}
			
			for (int i = 0; i < mustCount; i++)
			{
				if (i < realCounter)
				{
					HashObject infoMust = mustList[Global.ap + i] as HashObject;
					info = new ChestInfo();
					info.num = Global.INT32(infoMust["qty"]);
					info.id = Global.INT32(infoMust["itemId"]);
					list.AddAndReset(info);
				}else{
					info = null;
					list.AddAndReset(info);
				}
				if (i < maybeCount)
				{
					HashObject infoMay = maybeList[Global.ap + i] as HashObject;
					info = new ChestInfo();
					info.num = Global.INT32(infoMay["qty"]);
					info.id = Global.INT32(infoMay["itemId"]);
					list.AddAndReset(info);
				}else{
					info = null;
					list.AddAndReset(info);
				}
			}
		}
		
		/// <summary>
		/// Reads the chest's contents from the data table. A key may be "i" plus the item id or the
		/// bare id, and both give the same id; for example, "i17" and "17" both give 17. The first
		/// key for an id sets its quantity, and each later key for that id adds one. A chest absent
		/// from the table gives an empty list.
		/// </summary>
		private void InitScrollListForNormal(int chestId)
		{
			HashObject items = Datas.instance().chestlist()["i"+chestId];
			ChestInfo info;
			Dictionary<int, ChestInfo> dic = new Dictionary<int, ChestInfo>();
			if (items != null)
			{
				var keys = Global.GetHashObjectKeys(items) as List<string>;
				foreach(string key in keys)
				{
					info = new ChestInfo();
					char[] split = "i".ToCharArray();
					int realKey = ((key.IndexOf('i') == 0)? Global.INT32(key.Split(split[0])[1]): Global.INT32(key));
					if (dic.ContainsKey(realKey))
					{
						dic[realKey].num ++;
					}else{
						info.id = realKey;
						info.num = Global.INT32(items[key]);
						dic.Add(info.id, info);
					}
				}
			}
			
			list.Clear();				
			// Each item is followed by a null, which RewardChestItem shows as an empty cell.
			foreach(ChestInfo item in dic.Values)
			{		
				list.AddAndReset(item);	
				list.AddAndReset(null);		
			}
		}
	}
}
