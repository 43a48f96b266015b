using System;
using UnityEngine;
using fortress;

/// <summary>
/// The share panel of the share menu and the settings' share page: sign in to the device's share
/// service, post the game's share text, invite friends. The service answers through GameMain,
/// whose callbacks the menus pass on here.
/// </summary>
[Serializable]
public class ShareContainer : UIObject
{
	public Label lblDesc;

	public Label lblStatus;

	public Button btnLogin;

	public Button btnShare;

	public Button btnInvite;

	protected bool loggedIn;

	public override void Init()
	{
		lblDesc.txt = Data.getArString("Share.Desc");
		btnShare.txt = Data.getArString("Share.Share");
		btnInvite.txt = Data.getArString("Share.Invite");
		btnLogin.OnClick = new Action(ClickLogin);
		btnShare.OnClick = new Action(ClickShare);
		btnInvite.OnClick = new Action(ClickInvite);
		lblStatus.txt = string.Empty;
		ShowLoginState();
	}

	/// <summary>
	/// Signs in, or out once signed in.
	/// </summary>
	protected virtual void ClickLogin()
	{
		if (loggedIn)
			NativeCaller.getInstance().ShareLogout();
		else
			NativeCaller.getInstance().ShareLogin();
	}

	/// <summary>
	/// Posting and inviting need the sign-in first; before it, a click signs in.
	/// </summary>
	protected virtual void ClickShare()
	{
		if (loggedIn)
			NativeCaller.getInstance().ShareSend(Data.getArString("Share.Message"));
		else
			NativeCaller.getInstance().ShareLogin();
	}

	protected virtual void ClickInvite()
	{
		if (loggedIn)
			NativeCaller.getInstance().ShareInvite(Data.getArString("Share.InviteMessage"));
		else
			NativeCaller.getInstance().ShareLogin();
	}

	/// <summary>
	/// The service's answers; str is what it says (the account, or why it failed).
	/// </summary>
	public virtual void shareLoginOk(string str)
	{
		loggedIn = true;
		lblStatus.txt = str;
		ShowLoginState();
	}

	public virtual void shareLoginFailed(string str)
	{
		loggedIn = false;
		lblStatus.txt = string.Empty;
		ShowLoginState();
		MenuMgr.instance.PushMessage(Data.getArString("Share.LoginFailed"));
	}

	public virtual void shareLogoutOk(string str)
	{
		loggedIn = false;
		lblStatus.txt = string.Empty;
		ShowLoginState();
	}

	public virtual void shareSendOk(string str)
	{
		MenuMgr.instance.PushMessage(Data.getArString("Share.SendOk"));
	}

	public virtual void shareSendInvite(string str)
	{
		MenuMgr.instance.PushMessage(Data.getArString("Share.InviteSent"));
	}

	/// <summary>
	/// The login button says what a click does; posting and inviting look enabled once signed in
	/// (a click before signs in).
	/// </summary>
	protected virtual void ShowLoginState()
	{
		btnLogin.txt = Data.getArString(loggedIn ? "Share.Logout" : "Settings.Login");
		if (loggedIn)
		{
			btnShare.changeToBlue();
			btnInvite.changeToBlue();
		}
		else
		{
			btnShare.changeToGrey();
			btnInvite.changeToGrey();
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		lblDesc.Draw();
		lblStatus.Draw();
		btnLogin.Draw();
		btnShare.Draw();
		btnInvite.Draw();
		GUI.EndGroup();
		return 0;
	}
}
