using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using fortress;
using UnityEngine;

/// <summary>
/// The mail menu: three tabs, the inbox (the players' and the system's mail), the reports and the
/// sent mail, each a page of the messages stored on the device (Message) with its page buttons.
/// Opening the menu downloads what the server holds that the device has not got. A row opens the
/// message (SubEmailInbox) or the report (SubEmailReport) over the list; compose opens the mail
/// to write (SubEmailCompose), as does a push with "subMenu" "compose" (and the compose screen's
/// fields: "name", "subject", "messageBody", "type"...). In edit mode the rows take a tick and the
/// ticked messages are deleted or marked read.
/// </summary>
[Serializable]
public class EmailMenu : ComposedMenu
{
	// The types of the lists, as Message keeps their headers.
	public const int INBOX_TYPE = (int)MessageCacheType.inbox;
	public const int REPORT_TYPE = (int)MessageCacheType.report;
	public const int SENT_TYPE = (int)MessageCacheType.outbox;

	public ComposedUIObj listCon;
	public ScrollView mailView;
	public EmailItem ins_emailItem;
	public Button4Page pageBar;
	public Label lblEmpty;
	public Button btnCompose;
	public Button btnEdit;
	public Button btnDelete;
	public Button btnRead;
	public ToggleButton btnSelectAll;

	public SubEmailInbox subInbox;
	public SubEmailReport subReport;
	public SubEmailCompose subCompose;

	protected int curType = INBOX_TYPE;
	protected int curPage = 1;
	protected bool editable;
	protected List<EmailItem> items = new List<EmailItem>();
	protected string[] tabTitles;

	public static EmailMenu getInstance()
	{
		return MenuMgr.getInstance().getEmailMenu() as EmailMenu;
	}

	public override void Init()
	{
		base.Init();
		tabTitles = new string[] {
			Data.getArString("MessagesModal.Inbox"),
			Data.getArString("MessagesModal.Reports"),
			Data.getArString("MessagesModal.Sent")
		};
		titleTab.toolbarStrings = (string[])tabTitles.Clone();
		titleTab.indexChangedFunc = OnTabChanged;
		tabArray = new UIObject[] { listCon, listCon, listCon };

		mailView.Init();
		ins_emailItem.Init();
		pageBar.Init();
		pageBar.pageChangedHandler = OnPageChanged;
		btnCompose.txt = Data.getArString("Common.Compose");
		btnCompose.OnClick = new Action(handleCompose);
		btnEdit.OnClick = new Action(ToggleEdit);
		btnDelete.txt = Data.getArString("Common.Delete");
		btnDelete.OnClick = new Action(DeleteSelected);
		btnRead.txt = Data.getArString("MessagesModal.MarkRead");
		btnRead.OnClick = new Action(MarkSelectedRead);
		btnSelectAll.txt = Data.getArString("Common.Select");
		listCon.clearUIObject();
		listCon.addUIObject(mailView);
		listCon.addUIObject(lblEmpty);
		listCon.addUIObject(pageBar);
		listCon.addUIObject(btnCompose);
		listCon.addUIObject(btnEdit);
		listCon.addUIObject(btnDelete);
		listCon.addUIObject(btnRead);
		listCon.addUIObject(btnSelectAll);
		lblEmpty.txt = Data.getArString("Common.Empty");

		subInbox.Init();
		subReport.Init();
		subCompose.Init();
	}

	/// <summary>
	/// Back to the inbox's first page out of edit mode; the new mail and reports are downloaded
	/// and the list shows what the device then holds.
	/// </summary>
	public override void OnPush(object param)
	{
		base.OnPush(param);
		if (menuHead != null)
			menuHead.setTitle(Data.getArString("ModalTitle.Messages"));
		selectedTab = lastTab = INBOX_TYPE;
		titleTab.selectedIndex = INBOX_TYPE;
		curType = INBOX_TYPE;
		curPage = 1;
		SetEditable(false);
		showList();
		DownloadAndShow();
		Hashtable hash = param as Hashtable;
		if (hash != null && Equals(hash["subMenu"], "compose"))
			clickCompose(param);
	}

	public override void OnPopOver()
	{
		base.OnPopOver();
		ClearItems();
	}

	public override void Update()
	{
		base.Update();
		SubMenu top = GetTopSubMenu();
		if (top != null)
			top.Update();
		else
			mailView.Update();
	}

	/// <summary>
	/// The player's and the system's mail, then the sent mail (each download waits for the one
	/// before); the list shows anew once they are stored, and the reports download after.
	/// </summary>
	protected virtual void DownloadAndShow()
	{
		Message message = Message.getInstance();
		message.DownLoadInboxs(false, new DelegateCallable(new Action(delegate()
		{
			message.DownLoadInboxs(true, new DelegateCallable(new Action(delegate()
			{
				message.DownLoadOutboxs(new DelegateCallable(new Action(delegate()
				{
					showList();
					message.DownLoadReports(null);
				})));
			})));
		})));
	}

	protected virtual void OnTabChanged(int index)
	{
		curType = index;
		curPage = 1;
		SetEditable(false);
		showList();
	}

	protected virtual void OnPageChanged(int page)
	{
		curPage = page;
		showList();
	}

	/// <summary>The current page of the current list, read from the messages stored on the device.</summary>
	protected virtual void showList()
	{
		int pages = Message.getInstance().CountPage(CacheType(curType));
		if (curPage > pages)
			curPage = Math.Max(1, pages);
		pageBar.setPages(curPage, Math.Max(1, pages));
		int type = curType;
		if (type == REPORT_TYPE)
		{
			Message.getInstance().ShowReportList(curPage, new DelegateCallable(new Action<UnityScript.Lang.Array>(delegate(UnityScript.Lang.Array headers)
			{
				FillItems(type, headers.length);
			})), new DelegateCallable(new Action(delegate() { FillItems(type, 0); })));
		}
		else
		{
			string box = type == INBOX_TYPE ? MessageCacheType.inbox.ToString() : MessageCacheType.outbox.ToString();
			Message.getInstance().ShowList(box, curPage, new DelegateCallable(new Action<HashObject, UnityScript.Lang.Array>(delegate(HashObject result, UnityScript.Lang.Array headers)
			{
				FillItems(type, headers.length);
			})), true, new DelegateCallable(new Action(delegate() { FillItems(type, 0); })));
		}
	}

	protected static MessageCacheType CacheType(int type)
	{
		return type == REPORT_TYPE ? MessageCacheType.report : type == SENT_TYPE ? MessageCacheType.outbox : MessageCacheType.inbox;
	}

	// A row for each of the count headers the list holds now.
	protected virtual void FillItems(int type, int count)
	{
		ClearItems();
		for (int i = 0; i < count; i++)
		{
			EmailItem item = (EmailItem)UnityEngine.Object.Instantiate(ins_emailItem);
			item.Init();
			item.resetData(type, i);
			items.Add(item);
			mailView.addUIObject(item);
		}
		mailView.AutoLayout();
		mailView.MoveToTop();
		lblEmpty.SetVisible(count == 0);
		resetTipAndAlert();
	}

	protected virtual void ClearItems()
	{
		foreach (EmailItem item in items)
			UIObject.TryDestroy(item);
		items.Clear();
		mailView.clearUIObject();
	}

	#region what the rows and the sub-menus ask

	public virtual bool isInSubMenu
	{
		get
		{
			return subMenuStack.length > 0;
		}
	}

	public virtual bool isEditable()
	{
		return editable;
	}

	public virtual bool isListItemSelectAll()
	{
		return btnSelectAll.selected;
	}

	/// <summary>Opens the message of the inbox or sent list ({"type", "index", "isSys"}).</summary>
	public virtual void clickInbox(object args)
	{
		PushSubMenu(subInbox, args);
	}

	public virtual void clickReport(object args)
	{
		PushSubMenu(subReport, args);
	}

	/// <summary>Opens the mail to write with the fields given (none: a blank mail).</summary>
	public virtual void clickCompose(object param)
	{
		PushSubMenu(subCompose, param != null ? param : new Hashtable());
	}

	public virtual void handleCompose()
	{
		clickCompose(new Hashtable());
	}

	/// <summary>The row of the message shown (type, index) reads as read and stands out.</summary>
	public virtual void setEmailItemRead(int type, int index)
	{
		if (type != curType)
			return;
		foreach (EmailItem item in items)
		{
			item.setClicked(item.itemIndex == index);
			if (item.itemIndex == index)
				item.setReaded();
		}
		resetTipAndAlert();
	}

	public virtual void resetComponentsUnclicked()
	{
		foreach (EmailItem item in items)
			item.setClicked(false);
	}

	/// <summary>The tab of the list shown tells how many of its rows are unread.</summary>
	public virtual void resetTipAndAlert()
	{
		int unread = 0;
		foreach (EmailItem item in items)
		{
			if (!item.hasRead)
				unread++;
		}
		string[] titles = (string[])tabTitles.Clone();
		if (unread > 0)
			titles[curType] = string.Format("{0} ({1})", tabTitles[curType], unread);
		titleTab.toolbarStrings = titles;
	}

	/// <summary>The current page again, as the stored messages now are (after a delete or a block).</summary>
	public virtual void resetPageInfor()
	{
		showList();
	}

	public virtual void resetMessageCurPage()
	{
		curPage = 1;
		showList();
	}

	/// <summary>
	/// deleted messages went from the page shown: a page they leave empty gives way to the one
	/// before it.
	/// </summary>
	public virtual void changePageWhenDelMessage(int deleted)
	{
		if (items.Count - deleted <= 0 && curPage > 1)
			curPage--;
		showList();
	}

	#endregion

	#region edit mode

	protected virtual void ToggleEdit()
	{
		SetEditable(!editable);
	}

	protected virtual void SetEditable(bool edit)
	{
		editable = edit;
		btnSelectAll.selected = false;
		btnEdit.txt = Data.getArString(edit ? "Common.Done" : "Common.Edit");
		btnDelete.SetVisible(edit);
		btnRead.SetVisible(edit);
		btnSelectAll.SetVisible(edit);
	}

	// The ids of the ticked rows: the system's mail apart from the rest of the inbox.
	protected virtual void SelectedIds(UnityScript.Lang.Array ids, UnityScript.Lang.Array sysIds)
	{
		foreach (EmailItem item in items)
		{
			if (!item.isSelect)
				continue;
			if (curType == INBOX_TYPE && item.isSysBox)
				sysIds.push(item.id);
			else
				ids.push(item.id);
		}
	}

	protected virtual void DeleteSelected()
	{
		UnityScript.Lang.Array ids = new UnityScript.Lang.Array();
		UnityScript.Lang.Array sysIds = new UnityScript.Lang.Array();
		SelectedIds(ids, sysIds);
		int count = ids.length + sysIds.length;
		if (count == 0)
			return;
		ICallable done = new DelegateCallable(new Action(delegate()
		{
			SetEditable(false);
			changePageWhenDelMessage(count);
		}));
		Message message = Message.getInstance();
		if (curType == REPORT_TYPE)
			message.DeleteReportMessages(ids, done);
		else if (curType == SENT_TYPE)
			message.DeleteOutboxMessages(ids, done);
		else
		{
			message.DeleteSysMessages(sysIds, null);
			message.DeleteInboxMessages(ids, done);
		}
	}

	protected virtual void MarkSelectedRead()
	{
		UnityScript.Lang.Array ids = new UnityScript.Lang.Array();
		UnityScript.Lang.Array sysIds = new UnityScript.Lang.Array();
		SelectedIds(ids, sysIds);
		if (ids.length + sysIds.length == 0)
			return;
		ICallable done = new DelegateCallable(new Action(delegate()
		{
			SetEditable(false);
			resetPageInfor();
		}));
		Message message = Message.getInstance();
		if (curType == REPORT_TYPE)
			message.SetReportsRead(ids, done);
		else if (curType == SENT_TYPE)
			done.Call(new object[0]);
		else
		{
			message.SetSysboxsRead(sysIds, null);
			message.SetInboxsRead(ids, done);
		}
	}

	#endregion
}
