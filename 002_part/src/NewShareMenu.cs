using System;
using fortress;

/// <summary>
/// The share menu of the main chrome's share button: the share panel in a popup. GameMain passes
/// the share service's answers on to it.
/// </summary>
[Serializable]
public class NewShareMenu : PopMenu
{
	public ShareContainer shareCon;

	public override void Init()
	{
		base.Init();
		title.txt = Data.getArString("Share.Title");
		shareCon.Init();
	}

	public override void Update()
	{
		shareCon.Update();
	}

	public override void DrawItem()
	{
		title.Draw();
		shareCon.Draw();
		btnClose.Draw();
	}

	public virtual void shareLoginOk(string str)
	{
		shareCon.shareLoginOk(str);
	}

	public virtual void shareLoginFailed(string str)
	{
		shareCon.shareLoginFailed(str);
	}

	public virtual void shareLogoutOk(string str)
	{
		shareCon.shareLogoutOk(str);
	}

	public virtual void shareSendOk(string str)
	{
		shareCon.shareSendOk(str);
	}

	public virtual void shareSendInvite(string str)
	{
		shareCon.shareSendInvite(str);
	}
}
