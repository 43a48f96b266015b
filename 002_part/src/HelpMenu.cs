/*
 * Help page in the settings menu: the FAQ, contact and forum buttons each ask the server through
 * UnityNet.GetHelp, with a different code, for a link and open the returned url in the system
 * browser, while refresh switches to the main menu and restarts the game.
 */
using System;

[Serializable]
public class HelpMenu : SubMenu
{
	public SimpleLabel helpContent;

	public Button btnFaq;

	public Button btnRefresh;

	public Button btnContact;

	public Button btnForum;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		title.txt = fortress.Data.getArString("Settings.Help");
		btnFaq.txt = fortress.Data.getArString("Settings.FAQs");
		btnRefresh.txt = fortress.Data.getArString("Common.Refresh");
		btnContact.txt = fortress.Data.getArString("Settings.ContactUs");
		btnForum.txt = fortress.Data.getArString("Settings.VisitForum");
		helpContent.txt = fortress.Data.getArString("Settings.HelpContent");
		btnFaq.OnClick = OnFAQ;
		btnRefresh.OnClick = OnRefresh;
		btnContact.OnClick = OnContact;
		btnForum.OnClick = OnForum;
		// The back button is hidden, so this page is not left through it.
		btnBack.SetVisible(false);
	}

	public override void DrawItem()
	{
		btnBack.Draw();
		helpContent.Draw();
		btnFaq.Draw();
		btnRefresh.Draw();
		btnContact.Draw();
		btnForum.Draw();
	}

	public override void DrawTitle()
	{
		title.Draw();
	}

	private void OnFAQ(object param)
	{
		UnityNet.GetHelp(1, GetHlepOk, null);
	}

	private void OnRefresh(object param)
	{
		MenuMgr.instance.SwitchMenu("MainChrom", null);
		GameMain.instance().restartGame();
	}

	private void OnForum(object param)
	{
		UnityNet.GetHelp(3, GetHlepOk, null);
	}

	private void OnContact(object param)
	{
		UnityNet.GetHelp(2, GetHlepOk, null);
	}

	private void GetHlepOk(HashObject result)
	{
		// The reply must carry a url string; a non-string value yields null here.
		string url = result["url"].Value as string;
		UnityEngine.Application.OpenURL(url);
	}
}
