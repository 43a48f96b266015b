/*
 * Pop-up that confirms the purchase of a product tied to one inventory item. OnPush extracts the
 * item id from the notice's effect_value, looks up the PaymentElement, and lets InventoryObj fill
 * the icon, title, description and frame. Clicking the content background opens a ChestDetail menu
 * for that item, but only when the item has details. Yes buys through PaymentMenu.BuyItem. Close
 * pops the menu and sends a payment BI value one below the item's. OnPopOver tells Payment the
 * direct purchase is done.
 */
using System;
using fortress;
using Models.Payments;

[System.Serializable]
public class DirectPurchaseItemDlg : PopMenu
{
	public Button contentBg;
	public Label contentIcon;
	public Label contentTitle;
	public Label contentDesc;
	public Label contentMoney;
	public Label contentFrame;

	public Button btnY;

	private PaymentElement _PayItem;
	private int _ItemId;

	public override void Init()
	{
		base.Init();
		btnClose.OnClick = new Action<object>(OnClose);
		btnY.OnClick = new Action<object>(OnY);

		contentTitle.Init();
		contentDesc.Init();

		setDefaultButtonText();

		// The frame background is loaded once here, not per item.
		contentFrame.Background = TextureConfig.instance().LoadTextureByKey("fte_frame", TextureType.ITEM);
	}

	public override int Draw()
	{
		base.Draw();//draw window
		return 0;
	}

	public override void DrawItem()
	{
		title.Draw();
		btnClose.Draw();
		contentBg.Draw();
		contentIcon.Draw();
		contentTitle.Draw();
		contentDesc.Draw();
		contentMoney.Draw();
		contentFrame.Draw();
		btnY.Draw();
	}

	public void setDefautLayout()
	{
		setDefaultButtonText();
	}
	public void setDefaultButtonText()
	{
		setButtonText(Data.getArString("paymentLabel.purchase"));
	}
	public void setButtonText(string confirmTxt)
	{
		btnY.txt = confirmTxt;
	}
	public void SetCloseAble(bool b)
	{
		btnClose.SetVisible(b);
	}
	public void SetPaymentItem(string Description, int ItemId, PaymentElement PayItem)
	{
		_PayItem = PayItem;
		_ItemId = ItemId;
		title.txt = Description;
		// The -1 argument is passed through as it stands.
		InventoryObj.InitItemUIData(contentIcon, contentTitle, contentDesc, contentFrame, -1, ItemId);
		contentMoney.txt = PayItem.price;
		contentBg.OnClick = new Action<object>(OnShowDetail);
		// Items without details get a disabled background, so OnShowDetail cannot run for them.
		contentBg.SetDisabled(!MyItems.IsItemHaveDetail(ItemId));
	}
	public override void OnPush(object param)
	{
		SetCloseAble(true);
		if (param == null) return;
		HashObject hash = param as HashObject;
		//Boost condition has effect_value "10750,10700*1"
		string effectValue = Util.ToString(hash["effect_value"]);

		// Keeps the text before the first comma, then before the first star. For example,
		// "10750,10700*1" becomes "10750" and "10700*1" becomes "10700".
		int i = effectValue.IndexOf(",");
		if (i >= 0)
			effectValue = effectValue.Substring(0, i);
		i = effectValue.IndexOf("*");
		if (i >= 0)
			effectValue = effectValue.Substring(0, i);
		SetPaymentItem(Data.getArString(hash["productname"].Value as string),
					   Global.INT32(effectValue),
					   Payment.instance().GetPaymentItem(hash["productid"].Value as string));
	}

	protected void OnClose(object param)
	{
		if (_PayItem != null)
		{
			MenuMgr.getInstance().PopMenu(String.Empty);
			setDefautLayout();
			UnityNet.SendPaymentBI(_PayItem.bi - 1);
		}
	}
	protected void OnY(object param)
	{
		if (_PayItem != null)
		{
			MenuMgr.getInstance().PopMenu(String.Empty);
			PaymentMenu.BuyItem(_PayItem);
		}
	}
	protected void OnN(object param)
	{
		OnClose(param);
	}
	public override void OnPopOver()
	{
		setDefaultButtonText();
		Payment.instance().FinishDirectPurchase();
	}
	public void OnShowDetail(object param)
	{
		// ChestDetail receives the item id, its category and inShop false.
		Boo.Lang.Hash chestInfo = new Boo.Lang.Hash { { "ID", _ItemId }, { "Category", MyItems.GetItemCategory(_ItemId) },
						{ "inShop", false } };
		HashObject o = new HashObject(chestInfo);
		MenuMgr.instance.PushMenu("ChestDetail", o, "trans_pop");
	}
}
