/*
 * Gem shop menu. OnPush takes an array of PaymentElement products, shows the gem count, and has
 * resetAll build a scroll list with an optional notice on top and one cloned PaymentNewItem per
 * category-0 product, preselecting any item on sale. Items report clicks through handleItemAction,
 * which keeps a single selected item. The buy button, and the static BuyItem used by other
 * dialogs, first check for a payment block and otherwise send a BI value and start the app-store
 * purchase. A success callback can be stored statically for later use through BuyItemOkCallback.
 */
using System;
using UnityEngine;
using fortress;
using Models.Payments;

[System.Serializable]
public class PaymentMenu : PopMenu, IEventHandler
{
	public Label lineLabel;
	public ScrollView paymentList;
	public PaymentNewItem payItem;
	public Button btn_buy;
	public PaymentNotice payNotice;
	public PaymentNotice Offer3Notice;
	public BlueLightBar bl;
	private PaymentNewItem select_item;

	public Label l_gems;

	protected UIObject cur_notice;

	/// <summary>
	/// Static, so one stored callback is shared by every caller of BuyItem.
	/// </summary>
	[System.NonSerialized]
	private static Boo.Lang.ICallable buyItemOkCallback = null;

	private UnityScript.Lang.Array plist;
	public override void Init()
	{
		base.Init();
		paymentList.Init();
		payNotice.Init();
		Offer3Notice.Init();
		plist = new UnityScript.Lang.Array();

		title.txt = Data.getArString("paymentLabel.MenuTitle");
		float left;
		float right;
		FontMgr.SetStyleFont(title.mystyle, title.font);
		// Measures the title text so that the gems label can start 5 pixels after it.
		title.mystyle.CalcMinMaxWidth(new GUIContent(title.txt), out left, out right);
		l_gems.rect.x = title.rect.x + left + 5;
		btn_buy.OnClick = new Action<object>(buyClick);
		// Closing sends BI value 3 before popping.
		btnClose.OnClick = new Action(() =>
		{
			UnityNet.SendPaymentBI(3);
			MenuMgr.instance.PopMenu(String.Empty);
		});
		btn_buy.txt = Data.getArString("Temple_BuyGoldModal.BuyGold_Button");
	}

	public override void OnPush(object param)
	{
		l_gems.txt = Payment.instance().Gems + String.Empty;

		plist = param as UnityScript.Lang.Array;

		resetAll(Payment.currentNoticeType);
		// Players at level 4 or below also get a toast explaining what gems are for.
		if (GameMain.instance().getPlayerLevel() <= 4)
		{
			string str = Data.getArString("ToastMsg.GemsPurpose");
			MenuMgr.instance.PushMessage(str);
		}

		// NGUI input stays off while this menu is open, and OnPopOver turns it back on.
		NGUIMediator.EnableNGUIInput(false);
	}

	protected void resetAll(int noticetype)
	{
		paymentList.clearUIObject();

		if (select_item)
		{
			UIObject.TryDestroy(select_item);
			select_item = null;
		}

		cur_notice = null;
		Payment.instance().reqNotice();
		Payment.Notice obj = Payment.instance().notice;
		bool hide_first_offer = false;
				//页面设置
		if (obj != null && obj.type == noticetype)
		{
			switch (obj.type)
			{
			case (int)NoticeType.BONUS1:
			case (int)NoticeType.BONUS2:
				cur_notice = payNotice;
				payNotice.Init(Payment.instance().notice);
				// 86400 seconds is one day. A running bonus with at least a day left hides the
				// tier5 product.
				if (obj.isRunning == 1 && obj.timeRemaining >= 86400)
					hide_first_offer = true;
				break;
			case (int)NoticeType.OFFER3:
				cur_notice = Offer3Notice;
				Offer3Notice.Init(Payment.instance().notice);
				break;
			case (int)NoticeType.HEART:
				HashObject seed = GameMain.instance().getSeed();
				// The heart notice uses the blue-light bar only when the seed's payingStatus is 2.
				if (Global.INT32(seed["activity"]["payingStatus"]) == 2)
				{
					cur_notice = bl;
					bl.Init(Payment.instance().notice);
				}
				break;
			}
		}

		//广告加头
		if (cur_notice && obj != null && obj.type == noticetype)
			paymentList.addUIObject(cur_notice);
		//payment item
		PaymentNewItem item = null;
		payItem.SetSelected(false);
		// Only category 0 products are listed. If several are on sale, the last one becomes the
		// selection.
		foreach (PaymentElement data in plist)
		{
			if (data.category != 0)
				continue;

			if (hide_first_offer && data.itunesProductId == "com.privetor.kocmobile.tier5")
				continue;

			item = UnityEngine.Object.Instantiate(payItem) as PaymentNewItem;
			if (data.saleType == (int)SaleType.Sale)
				select_item = item;
			item.handlerDelegate = this;
			item.Init();
			item.SetRowData(data);
			paymentList.addUIObject(item);
		}

		// With nothing on sale, the selection is an extra template copy that is never added to the
		// list.
		if (select_item == null)
			select_item = UnityEngine.Object.Instantiate(payItem) as PaymentNewItem;

		select_item.SetSelected(true);
		paymentList.AutoLayout();

		paymentList.MoveToTop();
	}

	protected virtual void updateNotice()
	{
		resetAll(Payment.currentNoticeType);
	}

	protected virtual void removeNotice()
	{
		if (cur_notice)
			paymentList.removeUIObject(cur_notice);
		paymentList.AutoLayout();

		paymentList.MoveToTop();
	}

	public void handleNotification(string type, object body)
	{
		switch (type)
		{
		case "payment_notice_end":
			removeNotice();
			break;
		case "payment_notice_update":
			updateNotice();
			break;
		}
	}

	public static bool CheckBlockAndPopMessage()
	{
		if (Payment.instance().isBlocked())
		{
			ConfirmDialog conDiag = MenuMgr.getInstance().getConfirmDialog();
			conDiag.setLayout(600, 320);
			conDiag.setContentRect(70, 75, 0, 140);
			conDiag.setDefaultButtonText();
			conDiag.setButtonText(Data.getArString("Settings.ContactUs"), Data.getArString("Common.Cancel"));
			// The dialog offers contact help or cancel, and it cannot be closed any other way
			// because its close button is hidden.
			MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Payemnt.blockContent"), String.Empty, new CallableAction(handler_contact), new CallableAction(handler_close));
			conDiag.SetCloseAble(false);
			return true;
		}
		return false;
	}

	public static void BuyItem(PaymentElement PayItem)
	{
		// The one-argument form always clears any earlier callback. The two-argument form replaces
		// it only when a non-null one is given.
		buyItemOkCallback = null;
		BuyItem(PayItem, null);
	}

	public static void BuyItem(PaymentElement PayItem, Boo.Lang.ICallable OkCallback)
	{
		// Blocked players get the contact dialog and nothing is bought.
		if (CheckBlockAndPopMessage()) return;
		if (OkCallback != null) buyItemOkCallback = OkCallback;
		if (PayItem != null)
		{
			// The full bi value is sent here, while dismissing the direct-purchase dialogs sends
			// bi minus 1.
			UnityNet.SendPaymentBI(PayItem.bi);
			GameMain.instance().buyAppProduct(PayItem.itunesProductId);
		}
	}

	public void buyClick(object clickParam)
	{
		if (CheckBlockAndPopMessage()) return;
		if (select_item != null)
		{
			// The product is read before the menu is popped.
			PaymentElement payItem = select_item.getData();
			MenuMgr.getInstance().PopMenu(String.Empty);
			BuyItem(payItem);
		}
	}

	private static void handler_contact()
	{
		// On success, this opens the returned URL and then switches to the main menu.
		UnityNet.GetHelp(2, new Action<HashObject>(GetHlepOk), null);
	}

	private static void GetHlepOk(HashObject result)
	{
		Application.OpenURL(result["url"].Value as string);
		handler_close();
	}

	private static void handler_close()
	{
       	MenuMgr.instance.SwitchMenu("MainChrom", null);
	}

	public void handleItemAction(string action, object data)
	{
		// The previous item is deselected only if a different one was clicked. If data is not a
		// PaymentNewItem, the selection becomes null.
		if (select_item && select_item != data)
			select_item.SetSelected(false);
		select_item = data as PaymentNewItem;
	}

	public void FixedUpdate()
	{
	}

	public override void Update()
	{
		paymentList.Update();
	}

	public override void DrawTitle()
	{
		title.Draw();
		l_gems.Draw();
	}

	public override void DrawItem()
	{
		lineLabel.Draw();
		GUI.BeginGroup(new Rect(20, 0, rect.width - 40, rect.height));
		paymentList.Draw();
		btn_buy.Draw();
		GUI.EndGroup();
	}

	public override void OnPop()
	{
		base.OnPop();
		MenuMgr.instance.floatMessage.forceFinish();
	}

	public override void OnPopOver()
	{
		// Clears the product list and destroys the selection so the next OnPush starts fresh.
		if (plist != null)
			plist.Clear();
		paymentList.Clear();
		if (select_item)
		{
			UIObject.TryDestroy(select_item);
			select_item = null;
		}

		NGUIMediator.EnableNGUIInput(true);
	}

	public static Boo.Lang.ICallable getBuyItemOkCallback()
	{
		return PaymentMenu.buyItemOkCallback;
	}

	public static void BuyItemOkCallback()
	{
		if (PaymentMenu.buyItemOkCallback != null)
		    PaymentMenu.buyItemOkCallback.Call(new object[0]);
	}

	public static void resetBuyItemOkCallback()
	{
		PaymentMenu.buyItemOkCallback = null;
	}
}
