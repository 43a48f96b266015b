/*
 * Shows a purchasable offer popup. Init lays out fixed tiles, localized texts and the close and
 * buy buttons, and seeds the countdown end from the "t1" activity entry of the game seed. OnPush
 * then rewrites the worth, chest, price point, buy behaviour and texts from the pushed Hashtable.
 * Update runs every frame and re-reads the activity entry keyed by "t" plus
 * Payment.currentNoticeType. It refreshes the timer and chest id, and pops the menu once that
 * activity is not running. The buy button either goes through OpenPayment to the payment menu or,
 * when buyDirect is 1, buys the product matching curPricePoint, fetching the payment list first if
 * it is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using fortress;
using System.Collections.Generic;
using Models.Payments;

[System.Serializable]
public class BeginnerOffer : Menu 
{
	public Label 			labelFrame;
	public Label			labelSummary_1;
	public Label			labelSummary_2;
	public Label			labelSummary_3;
	public Label			labelSeparateLineDown;
	public Label			labelIncludesDes;
	public Label			labelTimertip;
	public Label			labelTimer;
	public Button			btnBuy;
	public Button			btnChestDetail;
	
	public Label 		labelTitle;
	
	public Tile			titleBackground;
	private Rect		titleBackgroundPos;
	
	public Tile			chestIcon;
	private Rect		chestIconPos;
	private int			chestId;
	
	public Label		freeIcon;
	
	public ImageNumber	ImageWorth;
	
	public SimpleLabel	mask;
	
	/// <summary>
	/// Set from the activity's isRunning flag in Update; when it is false, or the activity entry is
	/// missing, Update pops this menu.
	/// </summary>
	private bool running  = false;
	
	/// <summary>
	/// Price point taken from OnPush; used both in the requirement text and by buyItem to look up
	/// the product to buy.
	/// </summary>
	private int			curPricePoint;
	private PaymentElement _PayItem = null;
	
	/// <summary>
	/// Unix time at which the countdown ends: either mainStartTime plus a relative hasTime, or the
	/// absolute endTime.
	/// </summary>
	private long		timeEnd;
	
	public override void Init()
	{
		titleBackground.spt = TextureMgr.instance().BackgroundSpt();
		titleBackground.name = "Beginners-offer_tiao";
		titleBackgroundPos = new Rect( 80 , 130 , 480 , 85 );
		
		chestIcon.spt = TextureMgr.instance().BackgroundSpt();
		chestIcon.name = "Beginners-offer_gamble";
		chestIconPos = new Rect( 160 , 220 , 323 , 287 );
		
		freeIcon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/free") as Texture2D;
		freeIcon.rect = new Rect( 220 , 320 , 198 , 122 );
		
		// Default worth shown until OnPush replaces it; the image is then moved so its right edge
		// meets labelSummary_2's left edge.
		ImageWorth.Init(500);
		ImageWorth.rect.x = labelSummary_2.rect.x - ImageWorth.rect.width;
		
		labelTitle.txt = Data.getArString("paymentLabel.beginnerOfferTtile");
		labelSummary_1.txt = Data.getArString("paymentLabel.beginnerOfferSummary_1");
		labelSummary_2.txt = Data.getArString("paymentLabel.beginnerOfferSummary_2");
		labelSummary_3.txt = Data.getArString("paymentLabel.beginnerOfferSummary_3");
		labelIncludesDes.txt = Data.getArString("paymentLabel.beginnerOfferIncludes");
		labelTimertip.txt = Data.getArString("paymentLabel.beginnerOfferTimerTip");
		labelTimer.txt = string.Empty;
		
		btnClose.txt = string.Empty;
		btnClose.OnClick = new Action<object>(delegate(object param) {
			MenuMgr.instance.PopMenu( string.Empty );
		});
		
		btnBuy.txt = Data.getArString("paymentLabel.buyNow");
		btnBuy.OnClick = new Action<object>(delegate(object param) {
			OpenPayment();
		});
		
		repeatTimes = 6;
		bgStartY = 165;
		
		
		btnChestDetail.txt = Data.getArString("Gear.CheckDetailBtn");
		btnChestDetail.OnClick = new Action(OnChestDetailClick);
		
		
		Texture2D backgroundTexture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(backgroundTexture,null);
		
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		Rect bgRect = bgMiddleBodyPic.rect;
		// Keeps the paper background 30 px narrower than the menu itself.
		bgRect.width = this.rect.width -30;
		bgMiddleBodyPic.rect = bgRect;
		
		bgMiddleBodyPic.name = "ui_paper_bottom";
		
		// The mask texture is loaded only once, on the first Init where none is set.
		if(this.mask.mystyle.normal.background == null)
			this.mask.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D ;
			
		// hasTime takes precedence over endTime; only "t1" is read here, while Update later
		// re-reads the entry for the current notice type.
		HashObject seed = GameMain.instance().getSeed();
		if(seed["activity"] != null){
			if(seed["activity"]["t1"] != null)
			{
				if(seed["activity"]["t1"]["hasTime"] != null )
				{
					timeEnd = MenuMgr.instance.MainChrom.mainStartTime + Global.INT64(seed["activity"]["t1"]["hasTime"]);
				}
				else
				{
					timeEnd = Global.INT64(seed ["activity"]["t1"]["endTime"]);
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// The chest detail button is visible only for a non-zero chest id, so OnChestDetailClick is
	/// reachable only with a real id.
	/// </summary>
	private void SetChestId(int id)
	{
		chestId = Global.INT32(id);
		btnChestDetail.SetVisible(chestId != 0);
	}
	
	/// <summary>
	/// If a PaymentMenu is already on the stack, this popup just closes to reveal it. Otherwise the
	/// popup closes without transition and a payment menu is pushed: mode 0 when the notice type is
	/// 3 and payingStatus is 1, mode 5 in every other case.
	/// </summary>
	public virtual void OpenPayment()
	{
		if(MenuMgr.getInstance().hasMenuByName("PaymentMenu") == true )
			MenuMgr.instance.PopMenu(string.Empty);
		else
		{
			MenuMgr.getInstance().PopMenu(string.Empty,"trans_immediate");
			int noticeType = Payment.currentNoticeType;
			
			HashObject seed = GameMain.instance().getSeed();
			if( noticeType == 3 && Global.INT32(seed["activity"]["payingStatus"]) == 1)
				MenuMgr.instance.PushPaymentMenu(0);
			else
				MenuMgr.instance.PushPaymentMenu(5);
		}
	}
	
	public override void DrawItem()
	{
		labelFrame.Draw();
		labelSeparateLineDown.Draw();
		
		titleBackground.Draw(titleBackgroundPos , true );
		chestIcon.Draw(chestIconPos , true);
		
		freeIcon.Draw();
		
		ImageWorth.Draw();
		btnClose.Draw();
		labelTitle.Draw();
		labelSummary_1.Draw();
		labelSummary_2.Draw();
		labelSummary_3.Draw();
		labelIncludesDes.Draw();
		labelTimertip.Draw();
		labelTimer.Draw();
		
		btnBuy.Draw();
		btnChestDetail.Draw();
	}
	
	/// <summary>
	/// Any param that is not a Hashtable leaves the Init defaults in place. Expected keys are
	/// worth, stringID, chestId, pricePoint, buyDirect, offerId and pricePointType.
	/// </summary>
	public override void OnPush (object param)
	{
		Hashtable data = param as Hashtable;
		if(data != null)
		{
			int worth = Global.INT32(data[ "worth" ]);
			ImageWorth.Init(worth);
			ImageWorth.rect.x = labelSummary_2.rect.x - ImageWorth.rect.width;
			string LabelID = data[ "stringID" ]as string;
			
			SetChestId( Global.INT32(
							data["chestId"]
						)
			);
			curPricePoint = Global.INT32(data["pricePoint"]);
			// buyDirect 1 skips the payment menu and buys the matching product straight away; any
			// other value restores the OpenPayment route.
			if( Global.INT32(data["buyDirect"]) == 1 ) {
				btnBuy.OnClick = new Action<object>(OnDirectBuyClick);
			} else {
				btnBuy.OnClick = new Action<object>(delegate(object clickParam) {
					OpenPayment();
				});
			}
			
			HashObject seed = GameMain.instance().getSeed();
			if(	Global.INT32(seed["activity"]["payingStatus"]) == 1 && 
				Payment.currentNoticeType == 3&& Global.INT32(data[ "offerId" ]) == -1)
			{
				labelSummary_3.txt = Data.getArString("paymentLabel.beginnerOfferSummary_3");
			}
			else if( Global.INT32(data["pricePointType"]) == 1 ) 
			{
				labelSummary_3.txt = Data.getArString("PaymentOffer.RequirementDesc"+LabelID)+" "+Data.getArString("Common.EqualTo")
											+" "+curPricePoint+" "+Data.getArString("MainChrome.Currency_Title");
			} else {
				labelSummary_3.txt = Data.getArString("PaymentOffer.RequirementDesc"+LabelID)+" "+Data.getArString("Common.GreaterOrEqualTo")
											+" "+curPricePoint+" "+Data.getArString("MainChrome.Currency_Title");
			}
			
			// offerId -1 marks the beginner offer with fixed strings; any other id looks up
			// per-offer strings through stringID.
			if(Global.INT32(data[ "offerId" ]) == -1){
				labelTitle.txt = Data.getArString("paymentLabel.BegginerOfferTitle");
				labelIncludesDes.txt = Data.getArString("paymentLabel.beginnerOfferIncludes");
			}
			else{
				labelTitle.txt = Data.getArString("PaymentOffer.Title"+LabelID);
				labelIncludesDes.txt = Data.getArString("PaymentOffer.Description"+LabelID);
			}
			
		}
		
	}
	
	/// <summary>
	/// When no payment items are cached yet, the list is requested with buyItem as the callback, so
	/// the purchase happens only after the list arrives.
	/// </summary>
	private void OnDirectBuyClick(object param)
	{
		List<PaymentElement> paymentItems = Payment.instance().getPaymentItems(); 
		
		if (paymentItems.Count<=0)
			Payment.instance().reqPaymentList(new CallableHandler(buyItem), null, true, true);
		else
			buyItem();
	}
	
	private void OnChestDetailClick()
	{
		Boo.Lang.Hash hash = new Boo.Lang.Hash();
		hash.Add("ID", chestId);
		hash.Add("Category", MyItems.GetItemCategory(chestId));
		hash.Add("inShop",false);
		HashObject pData = new HashObject(hash);
		MenuMgr.instance.PushMenu("ChestDetail" , pData , "trans_pop" );	
	}
	
	/// <summary>
	/// If no product matches curPricePoint, nothing happens and the popup stays open.
	/// </summary>
	private void buyItem()
	{
		_PayItem = Payment.instance().getProductIdByCurrency(curPricePoint);
		if(_PayItem != null)
		{
			MenuMgr.getInstance().PopMenu("");
			PaymentMenu.BuyItem(_PayItem );
		}
	}
	
	/// <summary>
	/// Draws the middle background only during the Repaint event, so layout and input passes skip
	/// it.
	/// </summary>
	public override void DrawBackground()
	{
		if(Event.current.type != EventType.Repaint)
			return;
		
		this.DrawMiddleBg( 570 , 36 );
	}

	/// <summary>
	/// Polls the seed every frame, so the countdown and the running check follow server updates
	/// without any event.
	/// </summary>
	public override void Update ()
	{

		int noticeType = Payment.currentNoticeType;
		HashObject seed = GameMain.instance().getSeed();
		
		if(seed["activity"] != null && seed["activity"][("t" + noticeType)] != null){
			running = Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["activity"][("t" + noticeType)]["isRunning"].Value, 1);
		}
	
		if(running && seed["activity"] != null && seed["activity"][("t" + noticeType)] != null)
		{
			if(seed["activity"][("t"+noticeType)]["hasTime"] != null)
				timeEnd = MenuMgr.instance.MainChrom.mainStartTime + Global.INT64(seed["activity"][("t"+noticeType)]["hasTime"]);
			else
				timeEnd = Global.INT64(seed ["activity"][("t"+noticeType)]["endTime"]);
			long timeLeft = timeEnd - GameMain.unixtime();
			// Three days (259200 s) or more left counts as unlimited: the generic limited-time
			// text is shown, the tip is hidden and the timer moves up to y 750. For example, 7200
			// s left shows the short formatted time at y 770.
			bool isUnLimited = (timeEnd - GameMain.unixtime()) >= 3600*24*3;
			labelTimer.txt = ((!isUnLimited) ? Global.timeFormatShortStr(timeLeft, true) : Data.getArString("Common.LimitedTime"));
			
			labelTimer.rect.y  = (!isUnLimited) ? 770 : 750;
			labelTimertip.SetVisible(!isUnLimited);
			
			// The chest id is filled from the seed only when OnPush did not supply one.
			if(chestId == 0 && seed["activity"][("t" + noticeType)]["offer"] != null && seed["activity"][("t" + noticeType)]["offer"]["rewardChestID"] != null)
				SetChestId(Global.INT32(seed ["activity"][("t"+noticeType)]["offer"]["rewardChestID"]));
		}
		else
			MenuMgr.getInstance().PopMenu("");
	}

	/// <summary>
	/// Draws the mask as half-transparent black, then restores GUI.color so later draws are not
	/// tinted.
	/// </summary>
	public override void DrawMask()
	{
		Color c = GUI.color;
		
		GUI.color = new Color(0,0,0,0.5f);
		mask.Draw();
		
		GUI.color = c;
	}

	public override void OnPopOver ()
	{
		ImageWorth.Clear();
	}
}
