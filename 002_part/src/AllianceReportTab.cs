using System;
using UnityEngine;

/// <summary>
/// The alliance menu's reports tab: the alliance's wall (wallCon), where the members write and
/// the war reports and the notice board stand.
/// </summary>
[Serializable]
public class AllianceReportTab : BaseAllianceTab
{
	public AllianceWall wallCon;

	protected AndroidChat androidChat;

	public override void Init()
	{
		base.Init();
		wallCon.Init();
		nc.push(wallCon);
	}

	public virtual void SetAndroidChat(AndroidChat chat)
	{
		androidChat = chat;
	}

	/// <summary>The wall, from the top of the tab.</summary>
	public virtual void showWall()
	{
		showRoot();
		updateTitle();
	}

	public override void updateTitle()
	{
		if (menuHead != null)
			menuHead.setTitle(fortress.Data.getArString("Alliance.ReportsWall"));
	}

	/// <summary>The device's chat bar writes to the wall while the wall is shown on Android.</summary>
	public virtual bool CanShowChatBar()
	{
		return Application.platform == RuntimePlatform.Android && nc.topUI == wallCon;
	}

	public override void Clear()
	{
		wallCon.Clear();
	}
}
