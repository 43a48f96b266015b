/*
 * Landing page for the Privetor id account in the settings menu, offering to create an id, to log
 * in with one, or, when pushed with a true or non-null parameter, to continue as a guest instead
 * of going back. Each choice either pushes the matching PlayerSetting sub-menu or closes the menu,
 * and reports the static BIPosition with a step code through UnityNet.SendPrivetorBI. OnPush and
 * Update both recompute canCreat from the current Privetor id, so the create option disappears
 * once an id exists.
 */
using System;

[Serializable]
public class PrivetorId : SubMenu
{
	public Label logo;

	public Label advertise;

	public Label post;

	public SettingItem creat;

	public SettingItem manageId;

	public Label backLabel;

	public SimpleLabel line;

	public Label privetorDesc;

	public Label bonus1;

	public Label bonus2;

	public Label bonus3;

	public Label lblGem;

	public Button btnContinue;

	/// <summary>
	/// Static, so one value is shared by every instance and sent with each report.
	/// </summary>
	[NonSerialized]
	public static int BIPosition;

	private bool canCreat;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		creat.Init();
		manageId.Init();
		creat.SetClickFunc(new DelegateCallable(CreatId));
		manageId.SetClickFunc(new DelegateCallable(Login));
		manageId.line.SetVisible(false);
		Datas datas = Datas.instance();
		privetorDesc.txt = fortress.Data.getArString("Settings.PrivetorDesc");
		advertise.txt = fortress.Data.getArString("Settings.SigneBenefit");
		creat.title.txt = fortress.Data.getArString("Settings.CreatId");
		manageId.title.txt = fortress.Data.getArString("Settings.IHaveID");
		bonus1.txt = fortress.Data.getArString("Settings.Register_Benefit1");
		bonus2.txt = fortress.Data.getArString("Settings.Register_Benefit2");
		bonus3.txt = fortress.Data.getArString("Settings.Register_Benefit3");
		lblGem.useTile = true;
		lblGem.tile.spt = TextureMgr.instance().BackgroundSpt();
		lblGem.tile.name = "ad_gems";
		btnContinue.txt = fortress.Data.getArString("Settings.ContinueAsGuest");
		btnContinue.OnClick = (Action)delegate
		{
			// Continue closes the whole menu, whereas DefaultBack pops only this sub-menu.
			MenuMgr.instance.PopMenu(string.Empty);
			UnityNet.SendPrivetorBI(BIPosition, 1);
		};
	}

	public override void DrawItem()
	{
		logo.Draw();
		backLabel.Draw();
		privetorDesc.Draw();
		line.Draw();
		advertise.Draw();
		bonus1.Draw();
		bonus2.Draw();
		bonus3.Draw();
		post.Draw();
		// The create option is drawn only while the Privetor id is 0, meaning the player has no
		// account.
		if (canCreat)
		{
			creat.Draw();
		}
		manageId.Draw();
		btnBack.Draw();
		lblGem.Draw();
		btnContinue.Draw();
	}

	public virtual void CreatId(object param)
	{
		PlayerSetting playerSetting = m_parent as PlayerSetting;
		m_parent.PushSubMenu(playerSetting.creatPrivetorIdMenu, param);
		UnityNet.SendPrivetorBI(BIPosition, 3);
	}

	public virtual void Login(object param)
	{
		PlayerSetting playerSetting = m_parent as PlayerSetting;
		Datas.instance().getPrivetorId();
		m_parent.PushSubMenu(playerSetting.login, param);
		UnityNet.SendPrivetorBI(BIPosition, 4);
	}

	public override void OnPush(object param)
	{
		canCreat = 0L == Datas.instance().getPrivetorId();
		// A bool parameter is used as is, and any other non-null value counts as true, so both
		// null and false show the back button and hide Continue.
		if (param is bool ? (bool)param : param != null)
		{
			btnContinue.SetVisible(true);
			btnBack.SetVisible(false);
		}
		else
		{
			btnContinue.SetVisible(false);
			btnBack.SetVisible(true);
		}
	}

	public override void Update()
	{
		// Rechecked every frame, so the create option hides as soon as the id becomes non-zero.
		canCreat = 0L == Datas.instance().getPrivetorId();
	}

	public override void DrawBackground()
	{
	}

	public override void DefaultBack(object parram)
	{
		UnityNet.SendPrivetorBI(BIPosition, 5);
		m_parent.PopSubMenu();
	}
}
