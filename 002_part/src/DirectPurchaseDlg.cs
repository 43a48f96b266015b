/*
 * Pop-up that confirms the purchase of a single payment product. OnPush reads description, product
 * name and product id from a HashObject, looks up the PaymentElement, and fills the title, text,
 * price and icon. The Yes button pops the menu and starts the purchase through
 * PaymentMenu.BuyItem. Close or No pops it, restores the default button texts and reports a
 * payment BI value one below the item's own. OnPopOver resets the button text and tells Payment
 * that the direct purchase is finished.
 */
using System;
using fortress;
using Models.Payments;

[System.Serializable]
public class DirectPurchaseDlg : PopMenu
{
	public Label contentBg;
	public Label contentIcon;
	public Label contentText;
	public Label contentMoney;

	public Button btnY;
	public Button btnN;
	public Label seperateLine;

	private PaymentElement _PayItem;

	public override void Init()
	{
		base.Init();
		btnClose.OnClick = new Action<object>(OnClose);
		btnY.OnClick = new Action<object>(OnY);
		btnN.OnClick = new Action<object>(OnN);
		setDefaultButtonText();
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
		contentText.Draw();
		contentMoney.Draw();
		btnY.Draw();
	}

	public void setDefautLayout()
	{
		setDefaultButtonText();
	}
	public void setDefaultButtonText()
	{
		setButtonText(Data.getArString("paymentLabel.purchase"),
					  Data.getArString("MessagesModal.BegProtectionLaterButton"));
	}
	public void setButtonText(string confirmTxt, string cancelTxt)
	{
		btnY.txt = confirmTxt;
		btnN.txt = cancelTxt;
	}
	public void SetCloseAble(bool b)
	{
		btnClose.SetVisible(b);
	}
	public void SetPaymentItem(string Description, string ProductName, PaymentElement PayItem)
	{
		_PayItem = PayItem;
		contentText.txt = ProductName;
		title.txt = Description;
		contentMoney.txt = PayItem.price;
		// The icon comes from a sprite tile named by the item's icon field, and the label's width
		// and height are taken from that tile.
		contentIcon.useTile = true;
		contentIcon.tile.spt = TextureMgr.instance().ElseIconSpt();
		contentIcon.tile.SetSpriteEdge(0);
		contentIcon.tile.name = PayItem.icon;
		contentIcon.SetRectWHFromTile();
	}
	public override void OnPush(object param)
	{
		SetCloseAble(true);
		// A null param leaves whatever item and texts were set before.
		if (param == null) return;
		HashObject hash = param as HashObject;
		// Description and product name are localization keys and are resolved through
		// Data.getArString before display.
		SetPaymentItem(Data.getArString(hash["description"].Value as string),
					   Data.getArString(hash["productname"].Value as string),
					   Payment.instance().GetPaymentItem(hash["productid"].Value as string));
	}

	protected void OnClose(object param)
	{
		// Closing does nothing until an item has been set, so the dialog stays open before a
		// successful OnPush.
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
}
