using System;
using System.Collections;
using fortress;
using UnityEngine;

/// <summary>
/// The alliance's wall: the members' messages under the alliance's notice board, as the server
/// keeps them (allianceWall.php), with the line where a member writes to it. A member deletes
/// the messages the server lets the member delete (the player's own; any, for the chancellor and
/// the vice chancellor, who also edit the notice board). The keyboard of the writing line is the
/// device's input box 2: while it is up the line stands on it (setMoveSpeed: its height) and a
/// tap on the wall puts it away.
/// </summary>
[Serializable]
public class AllianceWall : ComposedUIObj, IEventHandler
{
	public ScrollList wallList;
	public AllianceWallItem ins_wallItem;
	public ComposedUIObj inputBar;
	public InputBox inputMessage;
	public Button btnSend;

	protected AndroidChat androidChat;
	protected bool isAdmin;
	protected bool keyboardOpen;
	protected float keyboardHeight;
	protected float inputBarY;
	// The line being edited (the notice board), 0 while a new message is written.
	protected int editingId;

	public override void Init()
	{
		wallList.Init(ins_wallItem);
		wallList.itemDelegate = this;
		inputMessage.Guid = 2;
		inputMessage.SetInputBoxMaxChars(140);
		inputMessage.Init();
		inputMessage.SetText(string.Empty);
		btnSend.txt = Data.getArString("Common.Send_button");
		btnSend.OnClick = new Action(Send);
		inputBar.clearUIObject();
		inputBar.addUIObject(inputMessage);
		inputBar.addUIObject(btnSend);
		inputBarY = inputBar.rect.y;
		clearUIObject();
		addUIObject(wallList);
		addUIObject(inputBar);
	}

	public virtual void SetAndroidChat(AndroidChat chat)
	{
		androidChat = chat;
		androidChat.sendChat = new DelegateCallable(new Action<object>(delegate(object text)
		{
			SendText(text as string);
		}));
		androidChat.IsGlobal = new DelegateCallable(new Func<bool>(delegate() { return false; }));
		androidChat.IsJoinAlliance = new DelegateCallable(new Func<bool>(delegate() { return true; }));
	}

	/// <summary>The row at index (and the rows to come) shown with or without the leaders' rights.</summary>
	public virtual void setWallItemAdmin(int index, bool admin)
	{
		isAdmin = admin;
		AllianceWallItem item = wallList.GetItem(index) as AllianceWallItem;
		if (item != null)
			item.setAdmin(admin);
	}

	/// <summary>Before the wall shows: a new message, and the wall as the server has it.</summary>
	public virtual void PreUIShow()
	{
		editingId = 0;
		inputMessage.SetText(string.Empty);
		Request("list", null);
	}

	/// <summary>The wall is left: the keyboard goes away and the line comes down.</summary>
	public virtual void AfterUIClose()
	{
		editingId = 0;
		ResetInputBar();
		inputMessage.Done();
		NativeCaller.getInstance().HideInputBox();
	}

	/// <summary>The keyboard's return key sends what was written.</summary>
	public virtual void Return()
	{
		Send();
		inputMessage.Done();
	}

	/// <summary>The keyboard went away.</summary>
	public virtual void Hide()
	{
		ResetInputBar();
		inputMessage.Done();
	}

	/// <summary>The keyboard came up, keyboardHeight high: the writing line stands on it.</summary>
	public virtual void setMoveSpeed(float height)
	{
		keyboardOpen = true;
		keyboardHeight = height;
		inputBar.rect.y = inputBarY - height;
	}

	public virtual bool IsKeyBoardOpen()
	{
		return keyboardOpen || inputMessage.OnFocus;
	}

	protected virtual void ResetInputBar()
	{
		keyboardOpen = false;
		keyboardHeight = 0;
		inputBar.rect.y = inputBarY;
	}

	protected virtual void Send()
	{
		SendText(inputMessage.GetText());
	}

	/// <summary>Posts the text as a new message, or as the notice board being edited.</summary>
	protected virtual void SendText(string text)
	{
		if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
			return;
		Hashtable form = new Hashtable();
		form["message"] = text;
		if (editingId > 0)
			form["id"] = editingId;
		Request(editingId > 0 ? "edit" : "post", form);
	}

	/// <summary>
	/// A request to the wall ("list", "post", "edit", "delete"); the answer holds the wall as it
	/// then stands.
	/// </summary>
	protected virtual void Request(string action, Hashtable form)
	{
		if (form == null)
			form = new Hashtable();
		form["_ac"] = action;
		UnityNet.reqWWW("allianceWall.php", form, delegate(HashObject result)
		{
			if (action == "post" || action == "edit")
			{
				editingId = 0;
				inputMessage.SetText(string.Empty);
			}
			ShowLines(result["lines"]);
		}, delegate(string errorMsg, string errorCode)
		{
			ErrorMgr.instance().PushError(string.Empty, UnityNet.localError(errorCode, errorMsg));
		});
	}

	// The lines ("id", "type", "userId", "userName", "userTitle", "message", "time", "canDelete",
	// "canEdit"), oldest first, the newest at the bottom.
	protected virtual void ShowLines(HashObject lines)
	{
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		object[] rows = Global.GetObjectValues(lines);
		if (rows != null)
		{
			foreach (object value in rows)
			{
				HashObject row = value as HashObject;
				AllianceWallItemData data = new AllianceWallItemData();
				data.Id = Global.INT32(row["id"]);
				data.Type = Global.INT32(row["type"]);
				data.UserId = Global.INT32(row["userId"]);
				data.UserName = Global.GetString(row["userName"]);
				data.UserTitle = Global.INT32(row["userTitle"]);
				data.Message = Global.GetString(row["message"]);
				data.LastUpdatedTime = Global.INT64(row["time"]);
				data.DeleteVisible = Global.ToBool(row["canDelete"]);
				data.EditVisible = Global.ToBool(row["canEdit"]);
				list.push(data);
			}
		}
		wallList.SetData(list);
		wallList.MoveToBottom();
	}

	/// <summary>A row's delete, edit (the notice board) or tap (which puts the keyboard away).</summary>
	public override void handleItemAction(string action, object param)
	{
		AllianceWallItem item = param as AllianceWallItem;
		if (item == null)
			return;
		if (action == AllianceWallItem.ACTION_DELETE_ITEM)
		{
			Hashtable form = new Hashtable();
			form["id"] = item.messageId;
			Request("delete", form);
		}
		else if (action == AllianceWallItem.ACTION_EDIT_ITEM)
		{
			editingId = item.messageId;
			inputMessage.SetText(item.message.txt);
			inputMessage.SetFocus();
		}
		else if (action == AllianceWallItem.ACTION_CLICK_ITEM)
		{
			Hide();
		}
	}

	public override void Update()
	{
		wallList.Update();
	}

	public override void Clear()
	{
		wallList.Clear();
	}
}
