/*
 * Shows one offer as a row in a scroll view. SetData reads the offer hashtable into labels,
 * sprites and fields. Update redraws the countdown every frame from the stored end time, and the
 * two click handlers act on the stored offer. An offerId of -1 marks the built-in beginner offer,
 * which uses fixed strings and the onBuyNow callback instead of a store purchase. The
 * IPaymentOffer object is created on first use and then reused. SetData must run before the
 * countdown or either click handler has data to work with.
 */
using System;
using System.Collections;
using SELSAREN.DataTable;
using Models.Payments;
using UnityEngine;
using fortress.Models.OfferTool;
using fortress.Views.Common;

namespace fortress.Payments
{
	public class BeginnerOfferCs : NGUIScrollViewItem
	{
		[SerializeField]
		public UISprite bg;
		[SerializeField]
		public UISprite chestIcon;
		[SerializeField]
		private UILabel limitTime;
		[SerializeField]
		private UILabel title;
		[SerializeField]
		private UILabel buttonLabelText;
		[SerializeField]
		private UILabel endTime;
		[SerializeField]
		private UILabel topTitle;
		[SerializeField]
		private UILabel chestDesc;
		[SerializeField]
		private UILabel chestName;
		[SerializeField]
		private UISprite price1;
		[SerializeField]
		private UISprite price2;
		[SerializeField]
		private UISprite price3;
		[SerializeField]
		private UISprite price4;
		[SerializeField]
		private UISprite gemIcon;
		[SerializeField]
		public UILabel buttonText;
		[SerializeField]
		public UIButton buyButton;

		/// <summary>
		/// Callbacks set by the owning list. onBuyNow is invoked only for the offerId -1 offer, and
		/// UpdateScrollViewData is handed to the current menu pane as its purchase callback.
		/// </summary>
		public Action onBuyNow;
		public Action paymentSuccess;
		public Action<HashObject> UpdateScrollViewData;
		/// <summary>
		/// Invoked by ClickDetail before this row's menu is popped.
		/// </summary>
		public Action rememberPosition;

		/// <summary>
		/// Unix time in seconds at which the offer ends; a value of 0 or less turns off the
		/// countdown in FormatTimeLeft.
		/// </summary>
		private long endTimeValue;
		private Int32 currentPrice;
		private bool isDirectBuy;
		private Hashtable offerInfo;
		private int offerId;
		/// <summary>
		/// Purchase limit, read from limit or isOnce depending on the offer type; any value above 0
		/// shows the limit label and moves the button text up.
		/// </summary>
		private int limitNum;
		private bool limitFlag;	
		private IPaymentOffer paymentOffer;

		/// <summary>
		/// Instantiates the implementation type found by name through Global.GetType. If the type
		/// is not found the property returns null, and the lookup is tried again on the next
		/// access.
		/// </summary>
		private IPaymentOffer PaymentOfferObject {

			get { 
				if (paymentOffer == null) {
					Type type = Global.GetType ("Assembly-UnityScript.PaymentOfferJsImpl");
						if (type != null) {
							object obj = Activator.CreateInstance (type);

							if (obj != null) {
								this.paymentOffer = (IPaymentOffer)obj;
							}
						}
					}

					return paymentOffer; 
			}
		}

		protected override void OnDataChanged ()
		{

		}

		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}

		public void Update ()
		{
			FormatTimeLeft ();
		}

		/// <summary>
		/// Remaining seconds are turned into a TimeSpan (seconds times 10,000,000 ticks) only to
		/// test whether less than a day is left, which picks the colour tag. For example, 3,600 s
		/// is 1/24 day and gets the first tag, while 90,000 s is over a day and gets the second.
		/// Once time runs out the label shows 0 and the buy button is disabled.
		/// </summary>
		private void FormatTimeLeft ()
		{
			if (endTimeValue > 0) {
				var remainingTime = endTimeValue - GameMainCS.unixtime();
				if (remainingTime > 0) {
					System.TimeSpan t = new System.TimeSpan ((long)remainingTime * 10000000);
					String formatTime = Global.timeFormatStr (remainingTime);
					if (t.TotalDays < 1) {
						endTime.text = "[ff0000]" +  NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " " + formatTime + "[-]";
					} else {
						endTime.text = "[780a00]" +  NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " " + formatTime + "[-]";
					}
				} else {
					endTime.text =  "[ff0000]" + NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " 0[-]";
					buyButton.isEnabled = false;
				}
			}
		}
		
		/// <summary>
		/// offerType 4 reads eventId, eventName and limit; any other type reads offerId, offerName
		/// and isOnce. The background uses the offer's own paymentmenuBg sprite only when the
		/// Offer_Bg atlas contains it, and otherwise uses the default beginner background.
		/// </summary>
		public void SetData (Hashtable data)
		{
			offerInfo = data;
			
			endTimeValue = Global.INT64 (data ["endTime"]);
			var offerObj = data ["offer"] as HashObject;
			var offerType = Global.INT32 (data ["offerType"]);
			var offerName = string.Empty;
			
			if (offerType == 4) {
				offerId = Global.INT32 (offerObj ["eventId"]);
				offerName = offerObj ["eventName"].Value as string;
				limitNum = Global.INT32(offerObj ["limit"]);
			} else {
				offerId = Global.INT32 (offerObj ["offerId"]);
				offerName = offerObj ["offerName"].Value as string;
				limitNum = Global.INT32(offerObj ["isOnce"]);
			}
			var titleImage = offerObj ["stringId"].Value as string;
			var chestBgImage = offerObj ["boxBg"].Value as string;
			
			if (offerId == -1) {
				
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (bg, TextureType.OFFER_TOOL, "beginnerOfferBg");
			} else {
				var bgIcon = offerObj ["paymentmenuBg"].Value as string;
				
				if (SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist ("Offer_Bg", bgIcon)) {
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (bg, TextureType.OFFER_BG, bgIcon);
				} else {
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (bg, TextureType.OFFER_TOOL, "beginnerOfferBg");
				}
			}
			
			if (SingletonMonoBehaviour<IconSpriteManager>.Instance.IsAtlasExist ("Offer_Bg", chestBgImage)) {
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (chestIcon, TextureType.OFFER_BG, chestBgImage);
			}

			currentPrice = Global.INT32 (offerObj ["pricePoint"]);
			Int32 pricePointType = Global.INT32 (offerObj ["pricePointType"]);
			if (offerId != 4) {
				pricePointType = 1;
			}
			// Price wrapped in NGUI colour and italic markup, then inserted into the description
			// format string.
			String imageValue = "[3efd00][i]" + currentPrice + "[/i][-]";
			
			// When the buyDirect key is absent, isDirectBuy keeps its previous value.
			if (offerObj ["buyDirect"] != null) {
				this.isDirectBuy = Global.ToBool (offerObj ["buyDirect"]);
			}
			if (offerId == -1) {
				chestDesc.text = NGUIMediator.GetLocalizedString ("paymentLabel.beginnerOfferSummary_4");
			} else if (pricePointType == 1) {
				chestDesc.text = string.Format (NGUIMediator.GetLocalizedString ("Offer.info_1_1"), imageValue);
			} else {			
				chestDesc.text = string.Format (NGUIMediator.GetLocalizedString ("Offer.info_1"), imageValue);
			}
			
			String chestWorth = offerObj ["chestWorth"].Value as string;
			InitGiftWorthValue (chestWorth);
			
			var rewardChestId = Global.INT32 (offerObj ["rewardChestID"]);
			chestName.text = MystryChestControl.Instance.GetChestName(rewardChestId);
			
			// The beginner offer uses fixed strings. Other offers show the banner for type 4 or
			// their own localized name, and build the title key from stringId.
			if (offerId == -1) {
				this.buttonText.text = NGUIMediator.GetLocalizedString ("paymentLabel.buyNow");
				title.text = NGUIMediator.GetLocalizedString ("paymentLabel.beginnerOfferTtile");					
				topTitle.text = NGUIMediator.GetLocalizedString ("NewOffer.Banner");					
			} else {
				if (offerType == 4) {
					topTitle.text = NGUIMediator.GetLocalizedString ("NewOffer.Banner");
				} else {
					topTitle.text = NGUIMediator.GetLocalizedString (offerName);
				}
				title.text = NGUIMediator.GetLocalizedString ("PaymentOffer.Title" + titleImage);
				this.buttonText.text = NGUIMediator.GetLocalizedString ("Common.GetMore");
			}
			
			// The button label moves to y 11 when a limit line is shown and back to 0 otherwise,
			// so a reused row is reset.
			Vector3 textVectory = buttonLabelText.transform.localPosition;
			
			
			if (limitNum > 0) {
				limitFlag = true;
				textVectory.y = 11;
				NGUITools.SetActive (limitTime.gameObject, true);
				limitTime.text = string.Format (NGUIMediator.GetLocalizedString ("Offer.info_3"), limitNum);
			} else {
				limitFlag = false;
				textVectory.y = 0;
				NGUITools.SetActive (limitTime.gameObject, false);
			}
			buttonLabelText.transform.localPosition = textVectory;
		}

		/// <summary>
		/// Shows the chest worth as one digit sprite per character, named "o" plus the character,
		/// placed on price1 to price4. With up to three characters, the gem goes on price1 and the
		/// digits start at price2. Longer strings start at price1 and use the separate gemIcon. For
		/// example, "250" puts the gem on price1 and 2, 5, 0 on price2 to price4, while "1200"
		/// fills price1 to price4. Characters past slot 4 are not shown.
		/// </summary>
		private void InitGiftWorthValue (String worthValue)
		{
			// Every slot is hidden first, so a shorter value does not leave digits from an earlier
			// call.
			NGUITools.SetActive (price1.gameObject, false);
			NGUITools.SetActive (price2.gameObject, false);
			NGUITools.SetActive (price3.gameObject, false);
			NGUITools.SetActive (price4.gameObject, false);
			NGUITools.SetActive (gemIcon.gameObject, false);
			
			Int32 length = worthValue.Length;
			Int32 bitCounter = 0;
			if (length <= 3) {
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (price1, TextureType.OFFER_TOOL, "reward_gem_icon");
				NGUITools.SetActive (price1.gameObject, true);
				bitCounter = 2;
			} else {
				SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (gemIcon, TextureType.OFFER_TOOL, "reward_gem_icon");
				NGUITools.SetActive (gemIcon.gameObject, true);
				bitCounter = 1;
			}
			
			foreach (Char item in worthValue) {
				String value = item.ToString ();
				
				switch (bitCounter) {
				case 1:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (price1, TextureType.OFFER_TOOL, "o" + value);
					NGUITools.SetActive (price1.gameObject, true);
					break;
				case 2:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (price2, TextureType.OFFER_TOOL, "o" + value);
					NGUITools.SetActive (price2.gameObject, true);
					break;
				case 3:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (price3, TextureType.OFFER_TOOL, "o" + value);
					NGUITools.SetActive (price3.gameObject, true);
					break;
				case 4:
					SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite (price4, TextureType.OFFER_TOOL, "o" + value);
					NGUITools.SetActive (price4.gameObject, true);
					break;
				}
				bitCounter++;
			}
			
		}
		
		/// <summary>
		/// For store offers, calls SendPaymentDetailBI with code 11. It then saves the list
		/// position and replaces the current menu with the reward chest offer pane, passing the
		/// offer hashtable marked with PaymentMenuDetail.
		/// </summary>
		public void ClickDetail ()
		{
			if (offerId != -1) {
				PaymentOfferObject.SendPaymentDetailBI (11, offerId);
			}

			rememberPosition ();
			MenuMgrCS.getInstance ().PopNGUIMenuPane ();
			offerInfo.Add ("PaymentMenuDetail", true);
			MenuMgrCS.getInstance ().PushNGUIMenuPane (NGUIMenuPaneName.RewardChestOffer, offerInfo);
		}		

		/// <summary>
		/// The beginner offer (-1) goes through onBuyNow. Other offers call SendPaymentDetailBI
		/// with code 10, register UpdateScrollViewData as the current pane's purchase callback, and
		/// start a purchase using the offer's itunes_id.
		/// </summary>
		public void ClickBuyNow ()
		{
			if (offerId == -1) {
				this.onBuyNow ();
				return;
			} else {
				PaymentOfferObject.SendPaymentDetailBI (10, offerId);
				var offerObj = offerInfo ["offer"] as HashObject;
				var itunesProductId = offerObj ["itunes_id"].Value as string;
				PaymentElement element = new PaymentElement ();

				NGUIMenuPane menu = MenuMgrCS.getInstance ().GetCurNGUIMenu ();
				menu.buyMithrilCallBack = UpdateScrollViewData;

				element.itunesProductId = itunesProductId;

				PaymentOfferObject.BuyProduct (element);
			}
		}

	}

	
}
