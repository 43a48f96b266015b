/*
 * A mail compose panel with recipient, subject and body fields and a send button. setData fills
 * the fields, sets their length limits and locks, and stores the type and an extra param, so it
 * has to run before a send. Pressing send reads the three fields and routes them either to
 * Alliance.SendInvite, when the type equals InviteMail, or to Message.SendMessage. Either call
 * gets handleResult wrapped in a ResultCallback. On an ok result the panel shows a toast, closes
 * itself and runs the callable set by setSeccessFunc.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;
[Serializable]
public class ComposeObj	: UIObject
{
	public Button btnSend;
	public Label labelTitle;
	public Label labelTo;
	public Label labelSubject;
	public InputText txtTo;
	public InputText txtSubject;
	public InputTextArea txtMessage;
	public Label icon;
	
	[NonSerialized]
	public static int InviteMail = 1;
	
	private	Boo.Lang.ICallable successFunc;
	private	object _Param;
	private	int _Type;
	
	/// <summary>
	/// Adapts a C# Action to the Boo ICallable that the send calls expect. Call hands over the
	/// first argument as a HashObject, or null when there are no arguments or the first is not a
	/// HashObject.
	/// </summary>
	private class ResultCallback : Boo.Lang.ICallable
	{
		private Action<HashObject> handler;
		
		public ResultCallback (
			Action<HashObject> _handler
			)
		{
			handler = _handler;
		}
		
		public object Call (
			object[] args
			)
		{
			handler(args != null && args.Length > 0 ? args[0] as HashObject : null);
			return null;
		}
	}
	
	public override void Init (
		)
	{
		labelTitle.Init();
		btnSend.Init();
		labelTo.Init();
		labelSubject.Init();
		txtTo.Init();
		txtSubject.Init();
		txtMessage.Text.setKeyboardMultiLine();
		txtMessage.Text.hidInput=false;
		btnSend.OnClick = new Action(handleSend);
		txtMessage.Init();
	}
	
	public override int Draw (
		)
	{
		GUI.BeginGroup(rect);
		labelTitle.Draw();
		btnSend.Draw();
		labelTo.Draw();
		labelSubject.Draw();
		txtTo.Draw();
		icon.Draw();
		txtSubject.Draw();
		txtMessage.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void Update (
		)
	{
		base.Update();
		txtMessage.Update();
	}
	
	private void handleSend (
		)
	{
		string name = txtTo.txt;
		string subject = txtSubject.txt;
		string messageBody = txtMessage.Text.txt;
		// An empty recipient makes the click do nothing: no request is sent and the keyboard stays
		// up.
		if(name == string.Empty)
			return;
		if(null != InputText.getKeyBoard())
			InputText.getKeyBoard().active = false;
		// Any _Type other than InviteMail (1), including the value left by a setData with no
		// "type", sends an ordinary message without _Param.
		if(_Type == InviteMail)
			Alliance.getInstance().SendInvite(name,subject,messageBody,new ResultCallback(handleResult),_Param);
		else
			Message.getInstance().SendMessage(name,subject,messageBody,new ResultCallback(handleResult));
	}
	
	
	private void handleResult (
		HashObject data
		)
	{
		// Only an ok result acts; on a false result the panel stays open with its text intact and
		// shows nothing.
		if(Convert.ToBoolean(data["ok"].Value))
		{
			MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.SentMailSuccess"));
			// Closes whichever layer the panel lives in: the email submenu if one is open,
			// otherwise the top menu.
			if(EmailMenu.getInstance().isInSubMenu)
				EmailMenu.getInstance().PopSubMenu();
			else
				MenuMgr.getInstance().PopMenu(string.Empty);
			if(successFunc != null)
					successFunc.Call(new object[0]);
		}
	}
	
	public virtual void clearKeyboard (
		)
	{
		if(null != InputText.getKeyBoard())
			InputText.getKeyBoard().active = false;
		if(null != InputText.getKeyBoard())
			InputText.getKeyBoard().active = false;
		if(null != InputText.getKeyBoard())
			InputText.getKeyBoard().active = false;
	}
	
	public virtual void setData (
		object param
		)
	{
		Hashtable para = param as Hashtable;
		// Length limits are the locale name limit for the recipient, 36 for the subject and 2000
		// for the body.
		txtTo.maxChar = LocaleHelper.GetMaxNameLimit();
		txtTo.SetDisabled(Util.ToBool(para["readonlyto"]));		
		txtTo.txt = Util.ToString(para["name"]);
		txtSubject.maxChar = 36;
		txtSubject.SetDisabled(Util.ToBool(para["readonlysubject"]));
		txtSubject.txt = Util.ToString(para["subject"]);
		_Param = para["param"];
		_Type = Util.ToInt32(para["type"]);
		txtMessage.Text.maxChar =2000;
		txtMessage.SetTextContent(Util.ToString(para["messageBody"]));
		
		labelTitle.txt = Util.ToString(para["title"]);
		btnSend.txt = Data.getArString("Common.Send_button");
		labelSubject.txt = Data.getArString("Common.Subject");
		labelTo.txt = Data.getArString("Common.To");
		// The invitation icon is shown and its texture loaded from Resources only for invites;
		// other types hide it.
		if(_Type == InviteMail)
		{
			icon.visible = true;
			icon.mystyle.normal.background = Resources.Load("Textures/UI/decoration/Invitations_small2",typeof(Texture2D)) as Texture2D;
		}
		else
			icon.visible = false;
	}
	
	public virtual void setSeccessFunc (
		Boo.Lang.ICallable _func
		)
	{
		successFunc = _func;
	}
}
