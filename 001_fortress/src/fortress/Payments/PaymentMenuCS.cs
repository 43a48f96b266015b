/*
 * Builds a scrollable payment menu from a HashObject passed at init. It fills a UITable with a
 * blue-light item, an optional beginner offer, any buy-event offers, non-cash basic items and an
 * optional free-mithril item, then lays them out. Static fields keep the scroll position and clip
 * offset between openings, so the list reopens where it was left; RememberScrollViewPosition saves
 * them, and a successful payment clears them and rebuilds the list. heightCount sums the heights
 * of all items except the basic ones, and BuyNow scrolls by that amount. Update redraws the
 * mithril label every frame from the game seed.
 */
using System;
using fortress.Views.Common;
using Models.Payments;
using UnityEngine;

namespace fortress.Payments
{
	public class PaymentMenuCS : NGUIMenuPane
	{
		public PaymentMenuCS()
		{
		}

		[SerializeField]
		private Transform uiTableTf;

		[SerializeField]
		private BlueLightItem blueLightPrefab;

		[SerializeField]
		private BasicItem basicItemPrefab;

		[SerializeField]
		private BeginnerOfferCs beginnerItemPrefab;

		[SerializeField]
		private FreeMithril freePrefab;

		[SerializeField]
		private UILabel gems2;

		[SerializeField]
		private NGUIScrollViewExt scrollView;

		// Scroll position - local coordinates
		private static Vector3 lastPosition = Vector3.zero;
		/// <summary>
		/// Static, so the remembered offset survives the pane being rebuilt; Vector2.zero means
		/// nothing is remembered.
		/// </summary>
		private static Vector2 lastOffSet = Vector2.zero;
		/// <summary>
		/// Baseline recorded at init only when no position was remembered; BuyNow measures the
		/// user's scrolling from it.
		/// </summary>
		private static Vector3 initPosition = Vector3.zero;
		private static Vector2 initOffSet = Vector2.zero;

		/// <summary>
		/// Reset on each init, then increased by each item's bounds height; basic payment items are
		/// never counted.
		/// </summary>
		private float heightCount;

		private HashObject ho;

		private IPaymentOffer paymentOffer;

		/// <summary>
		/// When set before init, the menu scrolls once through BuyNow, and init then clears the
		/// flag.
		/// </summary>
		public static bool buyNowDetail = false;

		/// <summary>
		/// Cleared after a successful payment, so later rebuilds skip the beginner offer; nothing
		/// in this class sets it back to true.
		/// </summary>
		public static bool isShowBeginnerOffer = true;

		/// <summary>
		/// Created lazily by reflection from a type looked up by name; if lookup or creation gives
		/// nothing it stays null, and the next get tries again.
		/// </summary>
		private IPaymentOffer PaymentOfferObject
		{
			get
			{
				if (this.paymentOffer == null)
				{
					var type = Global.GetType("Assembly-UnityScript.PaymentOfferJsImpl");
					if (type != null)
					{
						var obj = Activator.CreateInstance(type);
						if (obj != null)
						{
							this.paymentOffer = (IPaymentOffer)obj;
						}
					}
				}
				return this.paymentOffer;
			}
		}

		public static void ResetPosition()
		{
			PaymentMenuCS.lastPosition = Vector3.zero;
			// Vector3.zero converts implicitly to Vector2.zero here; the init baselines are left
			// as they are.
			PaymentMenuCS.lastOffSet = Vector3.zero;
		}

		/// <summary>
		/// Rebuilds only when param is a HashObject with a table. Children are added in a fixed
		/// order: blue light, beginner offer, buy events, basic items, free mithril.
		/// </summary>
		protected override void OnInitWithData(object param)
		{
			if (param != null)
			{
				this.ho = param as HashObject;
				this.heightCount = 0;
				if (ho != null && ho.Table != null)
				{
					var ht = ho.Table;
					// The as-casts give null when a key holds another type.
					var list = ht["basicPayment"] as System.Collections.Generic.List<PaymentElement>;
					var buyEvent = ht["buyEvent"] as HashObject;
					// Blue Light
					this.AddBlueLightChild();

					// beginner offer
					this.AddBeginnerOfferChild();

					if (buyEvent != null && !buyEvent.IsEmpty)
					{
						this.AddBuyEvent(buyEvent);
					}

					this.AddBasicPaymentChild(list);

					if (Global.ToBool(ht["opentapjoy"]))
					{
						this.AddFreeMithril();
					}

					var table = uiTableTf.gameObject.GetComponent<UITable>();

					// Reposition lays out the new children before the scroll view's position is
					// read and restored.
					table.Reposition();
					// If the remembered y lies more than heightCount + 10 beyond the current y,
					// the list is treated as changed and the memory is dropped. Example: current y
					// 0, heightCount 300, remembered y 350: 0+300+10 = 310 < 350, so it resets.
					Vector3 vScrollViewPosition = scrollView.transform.localPosition;
					/// check if scroll view's child has changed
					if (vScrollViewPosition.y + this.heightCount + 10f < PaymentMenuCS.lastPosition.y)
					{
						PaymentMenuCS.lastPosition = Vector3.zero;
						PaymentMenuCS.lastOffSet = Vector2.zero;
					}

					// Only y is restored; x and z keep their current values. With nothing
					// remembered, the current position becomes the baseline instead.
					if (PaymentMenuCS.lastPosition != Vector3.zero)
					{
						Vector3 localPosition = scrollView.transform.localPosition;
						localPosition.y = PaymentMenuCS.lastPosition.y;
						scrollView.transform.localPosition = localPosition;
					}
					else
					{
						PaymentMenuCS.initPosition = scrollView.transform.localPosition;
					}

					// The offset is restored whole. Position y and clip offset y have to move
					// together and in opposite directions, as BuyNow shows.
					if (PaymentMenuCS.lastOffSet != Vector2.zero)
					{
						scrollView.panel.clipOffset = PaymentMenuCS.lastOffSet;
					}
					else
					{
						PaymentMenuCS.initOffSet = scrollView.panel.clipOffset;
					}

					// Runs after the restore, so BuyNow's shift is applied on top of it.
					if (PaymentMenuCS.buyNowDetail)
					{
						this.BuyNow();
					}

					PaymentMenuCS.buyNowDetail = false;
				}
			}
		}

		/// <summary>
		/// Every frame, total mithril is gems plus worldGems from the seed's player node, and a
		/// missing value counts as 0.
		/// </summary>
		public void Update()
		{
			var gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();
			if (gameSeed != null)
			{
				int worldGems = 0;
				int gems = 0;
				if (gameSeed["player"]["worldGems"] != null)
				{
					worldGems = Global.INT32(gameSeed["player"]["worldGems"]);
				}

				if (gameSeed["player"]["gems"] != null)
				{
					gems = Global.INT32(gameSeed["player"]["gems"]);
				}

				int mithril = gems+worldGems;

				UIButton uiBtn = gems2.GetComponent<UIButton>();

				// Example: gems 100 and worldGems 20 show 120 followed by (100+20) in NGUI colour
				// tags; with worldGems 0 only 100 is shown.
				if (worldGems > 0)
				{
					gems2.text = "[000000]" + mithril + "[-] [2c70ae](" + gems + "+" + worldGems + ")[-]";

					// 월드젬이 0이상일 경우 버튼 권한 풀어줌
					if (uiBtn != null)
						uiBtn.isEnabled = true;
					
				}
				else
				{
					gems2.text = "[000000]" + mithril + "[-]";

					// 월드젬이 없을 경우 버튼 권한 제한
					if (uiBtn != null)
						uiBtn.isEnabled = false;
				}
			}
		}

		public void OpenShadowMithrilMenu()
		{
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ShadowMithril, null);
		}

		#region FreeMithril
		/// <summary>
		/// Height is measured before activation and added to heightCount, even though this item
		/// sits after the basic list.
		/// </summary>
		private void AddFreeMithril()
		{
			var sChild = NGUITools.AddChild(uiTableTf.gameObject, this.freePrefab.gameObject);
			var fMithril = sChild.GetComponent<FreeMithril>();
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(sChild.transform, true);
			float height = b.max.y - b.min.y;
			this.heightCount += height;
			NGUITools.SetActive(sChild, true);
		}
		#endregion

		#region BlueLight
		/// <summary>
		/// Added first on every build, with no condition.
		/// </summary>
		private void AddBlueLightChild()
		{
			var sChild = NGUITools.AddChild(uiTableTf.gameObject, this.blueLightPrefab.gameObject);
			var item = sChild.GetComponent<BlueLightItem>();
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(sChild.transform, true);
			float height = b.max.y - b.min.y;
			this.heightCount += height;
			item.SetData();
			NGUITools.SetActive(sChild, true);
		}
		#endregion

		#region BeginnerOffer
		/// <summary>
		/// Added only when activity.t3 exists, the static flag allows it, and offerId is the string
		/// "-1"; offerType here is the string "0".
		/// </summary>
		private void AddBeginnerOfferChild()
		{
			var gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();

			// Add beginner offer if activity and offer exist
			if (gameSeed != null && gameSeed["activity"] != null && gameSeed["activity"]["t3"] != null && PaymentMenuCS.isShowBeginnerOffer)
			{
				var offer = gameSeed["activity"]["t3"]["offer"];
				var offerId = offer["offerId"].Value as string;
				if ("-1".Equals(offerId))
				{
					var offerData = new System.Collections.Hashtable();
					offerData.Add("offer", offer);
					offerData.Add("offerType", "0");
					offerData.Add("endTime", gameSeed["activity"]["t3"]["endTime"].Value);
					offerData.Add("offerId", offerId);

					var sChild = NGUITools.AddChild(uiTableTf.gameObject, this.beginnerItemPrefab.gameObject);
					Bounds b = NGUIMath.CalculateRelativeWidgetBounds(sChild.transform, true);
					float height = b.max.y - b.min.y;
					this.heightCount += height;
					var item = sChild.GetComponent<BeginnerOfferCs>();
					item.SetData(offerData);
					// Only this item gets onBuyNow, which links its buy action to the heightCount
					// scroll.
					item.onBuyNow = this.BuyNow;
					item.UpdateScrollViewData = this.PaymentSuccessCallBack;
					item.rememberPosition = this.RememberScrollViewPosition;
					NGUITools.SetActive(sChild, true);
				}
			}
		}
		#endregion

		#region BuyEvent
		/// <summary>
		/// Entries are read by key Global.ap plus index, from 0 to Count-1, so the table needs
		/// those consecutive keys. offerType is the int 4 here, and no onBuyNow is set.
		/// </summary>
		private void AddBuyEvent(HashObject hash)
		{
			var table = hash.Table;
			for (int i = 0; i < table.Count; i++)
			{
				var eventHash = table[Global.ap + i] as HashObject;
				var eventOfferHash = eventHash["event"];
				var offerId = eventOfferHash["eventId"].Value as string;
				var eventName = eventOfferHash["eventName"].Value as string;
				var eventOfferData = new System.Collections.Hashtable();
				eventOfferData.Add("offer", eventOfferHash);
				eventOfferData.Add("offerType", 4);
				eventOfferData.Add("endTime", eventHash["endTime"].Value);
				eventOfferData.Add("offerId", offerId);


				var sChild = NGUITools.AddChild(uiTableTf.gameObject, this.beginnerItemPrefab.gameObject);
				Bounds b = NGUIMath.CalculateRelativeWidgetBounds(sChild.transform, true);
				float height = b.max.y - b.min.y;
				this.heightCount += height;
				var item = sChild.GetComponent<BeginnerOfferCs>();
				item.UpdateScrollViewData = this.PaymentSuccessCallBack;
				item.rememberPosition = this.RememberScrollViewPosition;
				item.SetData(eventOfferData);
				NGUITools.SetActive(sChild, true); 
			}
		}
		#endregion

		#region BasicPayment
		/// <summary>
		/// Skips CASH-currency elements. Heights are not added to heightCount and no
		/// rememberPosition is wired, unlike the offer items.
		/// </summary>
		private void AddBasicPaymentChild(System.Collections.Generic.List<PaymentElement> list)
		{
			foreach (var pElement in list)
			{
				if (pElement.currency != CurrencyType.CASH)
				{
					var sChild = NGUITools.AddChild(uiTableTf.gameObject, this.basicItemPrefab.gameObject);
					var item = sChild.GetComponent<BasicItem>();
					item.UpdateScrollViewData = this.PaymentSuccessCallBack;
				
					item.SetData(pElement);
					NGUITools.SetActive(sChild, true);
				}
			} 
		}
		#endregion

		// Close pay menu 
		public void CloseWindow()
		{
			//리스트 위치값을 확인 할 수 있도록 추가
			RememberScrollViewPosition();	

			//배지 갱신위해 메뉴매니저의 닫기 메서드 호출
			this.PaymentOfferObject.SendClosePaymentMenuBI(3);
			// Popped last, after the position is saved, so the next open restores it.
			MenuMgrCS.getInstance().PopNGUIMenuPane();
		}

		public override bool OnBackButton()
		{
			// Back behaves like the close button, so the scroll position is saved here too.
			this.CloseWindow();
			return true;
		}

		public void RememberScrollViewPosition()
		{
			// Called on close and by offer items; the next OnInitWithData restores these statics.
			lastPosition = scrollView.transform.localPosition;
			lastOffSet = scrollView.panel.clipOffset;
		}

		public void BuyNow()
		{
			// Each delta is measured from the baselines of the last init with nothing remembered, so
			// y ends heightCount past its baseline whatever the user scrolled.
			// scrollview position
			Vector3 localPosition = scrollView.transform.localPosition;
			float deltaPositionY = 0f;
			if (localPosition != PaymentMenuCS.initPosition)
			{
				deltaPositionY = localPosition.y - PaymentMenuCS.initPosition.y;
			}

			// Example: baseline y 0, heightCount 300, user scrolled to y 50: delta 50, new y =
			// 50+300-50 = 300.
			localPosition.y = localPosition.y + this.heightCount - deltaPositionY;
			scrollView.transform.localPosition = localPosition;

			// scrollview clipOffset
			Vector2 clipOffset = scrollView.panel.clipOffset;
			float deltaOffsetY = 0f;
			if (clipOffset != PaymentMenuCS.initOffSet)
			{
				deltaOffsetY = clipOffset.y - PaymentMenuCS.initOffSet.y;
			}

			// Mirror of the position: baseline 0, current -50, delta -50, new y = -50-300+50 =
			// -300.
			clipOffset.y = clipOffset.y - this.heightCount - deltaOffsetY;
			scrollView.panel.clipOffset = clipOffset;
		}

		/// <summary>
		/// Given new menu data, removes all items, forgets the remembered scroll state and
		/// suppresses the beginner offer, then rebuilds. Because lastPosition is zero during the
		/// rebuild, init records fresh baselines.
		/// </summary>
		public void PaymentSuccessCallBack(HashObject obj)
		{
			ClearScrollView();
			PaymentMenuCS.lastPosition = Vector3.zero;
			PaymentMenuCS.lastOffSet = Vector3.zero;
			PaymentMenuCS.isShowBeginnerOffer = false;
			this.OnInitWithData(obj);
			scrollView.ResetPosition();
		}

		private void ClearScrollView()
		{
			int count = this.uiTableTf.childCount - 1;
			// Goes from the last child down, so the indexes stay valid if a destroy removes the
			// child at once.
			for (int i = count; i >= 0; i--)
			{
				Transform child = uiTableTf.GetChild(i);
				NGUITools.Destroy(child.gameObject);
			}
		}
	}
}
