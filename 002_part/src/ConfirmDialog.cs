using System;
using Boo.Lang;
using UnityEngine;
using fortress;

/// <summary>
/// The confirm pop-up: a title, a message (and an optional second one), a confirm and a cancel
/// button and the close button. SetAction gives the texts and the handlers. A button with a
/// handler calls it (the handler closes the dialog when it is done with it); a button without one
/// closes the dialog. The close button calls the close handler, or the cancel one after
/// SetCloseCancel(true). MenuMgr.getConfirmDialog hands out a fresh copy (GetNewDialog) for each
/// dialog; a copy is destroyed once it has been popped.
/// </summary>
[Serializable]
public class ConfirmDialog : PopMenu
{
	public Label m_msg;
	public Label m_msg2;
	public Button btnConfirm;
	public Button btnCancel;

	protected ICallable okFunc;
	protected ICallable cancelFunc;
	protected ICallable closeFunc;
	protected bool autoClose;
	protected bool closeCancel;
	protected bool cancelAble = true;
	protected int curNotificationType;
	protected bool isCopy;

	public override void Init()
	{
		base.Init();
		btnClose.OnClick = new Action<object>(OnClose);
		btnConfirm.OnClick = new Action<object>(OnConfirm);
		btnCancel.OnClick = new Action<object>(OnCancel);
		m_msg2.txt = string.Empty;
		SetCancelAble(true);
		SetCloseAble(true);
		closeCancel = false;
		setDefaultButtonText();
		setDefautLayout();
	}

	/// <summary>
	/// A copy of this dialog, initialised, for one use.
	/// </summary>
	public virtual ConfirmDialog GetNewDialog()
	{
		ConfirmDialog dialog = UnityEngine.Object.Instantiate(this) as ConfirmDialog;
		dialog.isCopy = true;
		dialog.menuName = menuName;
		dialog.Init();
		return dialog;
	}

	public virtual void SetAction(string content, string titleContent, ICallable okFunc, ICallable cancelFunc)
	{
		SetAction(content, titleContent, okFunc, cancelFunc, false, null);
	}

	public virtual void SetAction(string content, string titleContent, ICallable okFunc, ICallable cancelFunc, ICallable closeFunc)
	{
		SetAction(content, titleContent, okFunc, cancelFunc, false, closeFunc);
	}

	/// <summary>
	/// autoClose: the dialog closes itself before calling a handler.
	/// </summary>
	public virtual void SetAction(string content, string titleContent, ICallable okFunc, ICallable cancelFunc, bool autoClose, ICallable closeFunc)
	{
		m_msg.txt = content;
		title.txt = titleContent;
		this.okFunc = okFunc;
		this.cancelFunc = cancelFunc;
		this.closeFunc = closeFunc;
		this.autoClose = autoClose;
	}

	protected virtual void OnConfirm(object param)
	{
		Answer(okFunc);
	}

	protected virtual void OnCancel(object param)
	{
		Answer(cancelFunc);
	}

	protected virtual void OnClose(object param)
	{
		Answer(closeCancel ? cancelFunc : closeFunc);
	}

	protected virtual void Answer(ICallable func)
	{
		if (func == null || autoClose)
			MenuMgr.instance.PopMenu(string.Empty);
		if (func != null)
			func.Call(new object[0]);
	}

	public override bool OnBackButton()
	{
		if (!btnClose.isVisible())
			return false;
		OnClose(null);
		return true;
	}

	public virtual void setButtonText(string confirmTxt, string cancelTxt)
	{
		btnConfirm.txt = confirmTxt;
		btnCancel.txt = cancelTxt;
	}

	public virtual void setDefaultButtonText()
	{
		setButtonText(Data.getArString("Common.OK_Button"), Data.getArString("Common.Cancel"));
	}

	public virtual void setDefautLayout()
	{
		setLayout(600, 380);
		setTitleY(60);
		setContentRect(70, 140, 0, 100);
	}

	/// <summary>
	/// The dialog's size, centred on the 640x960 screen; a width of 0 or less keeps the width.
	/// </summary>
	public virtual void setLayout(int wid, int hgt)
	{
		if (wid <= 0)
			wid = (int)rect.width;
		rect.width = wid;
		rect.height = hgt;
		rect.x = (640 - rect.width) / 2;
		rect.y = (960 - rect.height) / 2;
		resetLayout();
		LayoutButtons();
	}

	/// <summary>
	/// The buttons at the bottom: side by side, or the confirm button alone in the middle; the
	/// close button at the top right.
	/// </summary>
	protected virtual void LayoutButtons()
	{
		btnConfirm.rect.y = rect.height - btnConfirm.rect.height - 30;
		btnCancel.rect.y = btnConfirm.rect.y;
		if (cancelAble)
		{
			btnConfirm.rect.x = rect.width / 2 - btnConfirm.rect.width - 10;
			btnCancel.rect.x = rect.width / 2 + 10;
		}
		else
			btnConfirm.rect.x = (rect.width - btnConfirm.rect.width) / 2;
	}

	public virtual void setTitleY(int y)
	{
		title.rect.y = y;
	}

	/// <summary>
	/// Where the message goes; a width of 0 is the dialog's width less x on both sides.
	/// </summary>
	public virtual void setContentRect(int x, int y, int width, int height)
	{
		SetLabelRect(m_msg, x, y, width, height);
	}

	public virtual void setContentRect(Rect contentRect)
	{
		setContentRect((int)contentRect.x, (int)contentRect.y, (int)contentRect.width, (int)contentRect.height);
	}

	public virtual void setContent2Rect(int x, int y, int width, int height)
	{
		SetLabelRect(m_msg2, x, y, width, height);
	}

	protected virtual void SetLabelRect(Label label, int x, int y, int width, int height)
	{
		if (width == 0)
			width = (int)(rect.width - 2 * x);
		label.rect = new Rect(x, y, width, height);
	}

	public virtual void setContent2Txt(string txt)
	{
		m_msg2.txt = txt;
	}

	public virtual void setContentAlignment(TextAnchor alignment)
	{
		m_msg.mystyle.alignment = alignment;
	}

	public virtual void SetTxtColor(Color color)
	{
		m_msg.mystyle.normal.textColor = color;
	}

	public virtual void SetTxt2Color(Color color)
	{
		m_msg2.mystyle.normal.textColor = color;
	}

	public virtual void SetTxtFontType(FontType font)
	{
		m_msg.font = font;
	}

	public virtual void setTxt2FontType(FontType font)
	{
		m_msg2.font = font;
	}

	public virtual void SetCancelAble(bool able)
	{
		cancelAble = able;
		btnCancel.SetVisible(able);
		LayoutButtons();
	}

	public virtual void SetCloseAble(bool able)
	{
		btnClose.SetVisible(able);
	}

	/// <summary>
	/// On: the close button answers as the cancel button does.
	/// </summary>
	public virtual void SetCloseCancel(bool value)
	{
		closeCancel = value;
	}

	/// <summary>
	/// 1: the dialog asks about a building's queue (a cancel), so it closes by itself when that
	/// building's work finishes while it is open.
	/// </summary>
	public virtual void setCurNotificationType(int type)
	{
		curNotificationType = type;
	}

	public override void handleNotification(string type, object body)
	{
		if (curNotificationType == 1 && type == "building_progress_complete")
		{
			curNotificationType = 0;
			MenuMgr.instance.PopMenu(string.Empty);
		}
	}

	public override void DrawItem()
	{
		m_msg.Draw();
		m_msg2.Draw();
		btnConfirm.Draw();
		btnCancel.Draw();
	}

	public override void OnPop()
	{
		base.OnPop();
		curNotificationType = 0;
	}

	public override void OnPopOver()
	{
		if (isCopy)
			UnityEngine.Object.Destroy(gameObject);
	}
}
