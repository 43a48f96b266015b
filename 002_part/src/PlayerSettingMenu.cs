/*
 * Builds and runs a settings popup. PlayerSetting.Init lays out a scrollable list of SettingItem
 * rows and links them to sub menus for account, notification, language, sound, display and about.
 * The sub menus are pushed onto its stack when a row is clicked. OnPush rebuilds the scroll list
 * each time the popup opens, because OnPopOver clears it on close. PushSubMenu copies three
 * notification flags from the seed's "push" hash into switches and writes them back and sends them
 * only if they changed. SelectCountry parses "code:name" strings into CountryInfo entries, filters
 * them by search text and reports the picked country through a callback.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;
using fortress;

[Serializable]
public class PlayerSetting : ComposedMenu
{
	public ScrollView scroll;

	public Label backLabel;
	public Label backLabel2;
	public SimpleLabel frameLabel;
	public SimpleLabel mask;
	public Label line;
	public Button raterBtn;
	public StarRating raterLabel;
	public SettingItem privetorId;
	public SettingItem gameCenterId;
	public SettingItem WBId;
	public SettingItem language;
	public SettingItem notification;
	public SettingItem help;
	public SettingItem about;
	public SettingItem sound;
	public SettingItem more;
	public About aboutMenu;
	public SettingItem mapSwitchItem;
	public MapSwitchMenu mapSwitchMenu;
	public Button redeemBtn;

	public PrivetorId privetorIdMenu;
	public GameCenterId gameCenterIdMenu;
	public CreatPrivetorId creatPrivetorIdMenu;
	public CreateWBID createWBIDMenu;
	public SelectCountry selectCountryMenu;
	public WBID WBIDMenu;

	public ComposedUIObj settingContent;
	public PrivetorLogin login;
	public WBLogin loginWB;

	public HelpMenu helpMenu;

	public LoginState loginState;

	public SoundSubMenu soundMenu;

	public PushSubMenu pushMenu;

	public ChooseLanguage chooseLanguage;

	/// <summary>
	/// Area for the tiled paper background: inset 5 pixels and 15 pixels shorter than the menu. It
	/// is set in Init and used by DrawBackground.
	/// </summary>
	private Rect backRect;

	/// <summary>
	/// Called once by OnPopOver and then cleared, so a callback set through SetCloseCallback fires
	/// only on the next close.
	/// </summary>
	public ICallable CloseCallback;

	private bool hasOpenedGamble;

	public override void Init()
	{
		// The close button grows 8 pixels wider to the left of the right edge. With rect.width 640
		// it gets x 552 and width 88.
		int closeWidthOverflow = 8, closeHeightOverflow = 11;
		btnClose.rect = new Rect(rect.width - 80 - closeWidthOverflow, 0, 80 + closeWidthOverflow, 80);
		if (btnClose.mystyle.normal.background != null)
		{
			// Overflow is measured against a 100 pixel base. A 130x120 texture gives left overflow
			// 30 and bottom overflow 20. The negative top and right values pull the image 11 and 8
			// pixels inward, and the zero borders stop the texture from being sliced.
			btnClose.mystyle.overflow.left = btnClose.mystyle.normal.background.width - 100;
			btnClose.mystyle.overflow.bottom = btnClose.mystyle.normal.background.height - 100;
			btnClose.mystyle.overflow.top = -closeHeightOverflow;
			btnClose.mystyle.overflow.right = -closeWidthOverflow;
			btnClose.mystyle.border.left = 0;
			btnClose.mystyle.border.bottom = 0;
			btnClose.mystyle.border.top = 0;
			btnClose.mystyle.border.right = 0;
		}

		hasOpenedGamble = false;

		frameLabel.rect.x = 0;
		frameLabel.rect.y = 0;
		frameLabel.rect.width = this.rect.width + 2;
		frameLabel.rect.height = this.rect.height + 5;
		// The default frame texture loads only when none has been assigned, so a serialized
		// texture is kept.
		if (frameLabel.mystyle.normal.background == null)
			frameLabel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/popup1_transparent");

		btnClose.OnClick = CloseMenu;

		if (mask.mystyle.normal.background == null)
			mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");

		Texture2D bgMidTexture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(bgMidTexture, null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";

		// Tile rows needed to cover the height minus 15, rounded up by truncating and adding one.
		// A height of 800 with 100 pixel tiles gives 785/100 = 7, plus 1 = 8.
		repeatTimes = (int)((rect.height - 15) / bgMiddleBodyPic.rect.height) + 1;

		backRect = new Rect(5, 5, rect.width, rect.height - 15);

		title.txt = Data.getArString("Common.Settings_Title");
		privetorId.title.txt = Data.getArString("Settings.PrivetorID");
		//安卓平台的GameCenterID有一个android，ios用Common.GameCenterID
		if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			gameCenterId.title.txt = Data.getArString("Common.GameCenterID");
		}
		else
		{
			// On platforms other than iPhone, the Game Center row is hidden for Kongregate and
			// Amazon builds; every other build uses the Android label.
			if (Data.GetPlatform() == Data.AppStore.Kongregate || BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
			{
				gameCenterId.SetVisible(false);
			}
			else
			{
				gameCenterId.title.txt = Data.getArString("Common.GameCenterID_android");
			}
		}
		WBId.title.txt = Data.getArString("Settings.Wbid");
		language.title.txt = Data.getArString("Settings.Language");
		notification.title.txt = Data.getArString("Settings.Notification");
		about.title.txt = Data.getArString("Settings.About");
		sound.title.txt = Data.getArString("Settings.Sound");
		mapSwitchItem.title.txt = Data.getArString("Settings.Display");
		mapSwitchItem.Init();
		mapSwitchItem.SetClickFunc(new DelegateCallable(OpenMapSwitch));
		about.line.SetVisible(true);
		redeemBtn.txt = Data.getArString("Settings.RedeemItem");
		more.title.txt = Data.getArString("Settings.MorePrivetorGames");
		HashObject seed = GameMain.instance().getSeed();
		// The redeem button shows only when the seed has hasGalrinia and it unboxes to true.
		redeemBtn.SetVisible(seed["hasGalrinia"] != null && RuntimeServices.UnboxBoolean(seed["hasGalrinia"].Value));
		about.Init();
		privetorId.Init();
		gameCenterId.Init();
		sound.Init();
		language.Init();
		about.Init();
		notification.Init();

		scroll.Init();

		privetorId.SetClickFunc(new DelegateCallable(OpenPrivetorId));
		gameCenterId.SetClickFunc(new DelegateCallable(OpenGameCenterId));
		WBId.SetClickFunc(new DelegateCallable(OpenWBId));
		language.SetClickFunc(new DelegateCallable(OpenLanguage));
		about.SetClickFunc(new DelegateCallable(OpenAbout));
		sound.SetClickFunc(new DelegateCallable(OpenSound));
		notification.SetClickFunc(new DelegateCallable(OpenPush));

		redeemBtn.OnClick = OpenRedeem;

		// The only tab. FixWBId and FixMore walk this component array to restack the rows.
		settingContent.component = new UIObject[] { title, line, backLabel2, scroll };

		tabArray = new ComposedUIObj[] { settingContent };

		// Each sub menu gets this menu as its parent so it can be pushed onto and popped from this
		// menu's sub menu stack.
		aboutMenu.Init(this);
		privetorIdMenu.Init(this);
		gameCenterIdMenu.Init(this);

		creatPrivetorIdMenu.Init(this);
		createWBIDMenu.Init(this);
		selectCountryMenu.Init(this);
		WBIDMenu.Init(this);
		login.Init(this);
		loginWB.Init(this);

		helpMenu.Init(this);

		loginState.Init(this);

		soundMenu.Init(this);

		mapSwitchMenu.Init(this);

		pushMenu.Init(this);

		chooseLanguage.Init(this);
	}

	public override void DrawBackground()
	{
		// The background has no controls, so it is drawn only on Repaint events. Layout and input
		// events return at once.
		if (Event.current.type != EventType.Repaint)
			return;

		GUI.BeginGroup(this.backRect);
		DrawMiddleBg((int)(rect.width - 30), 12);
		GUI.EndGroup();
	}

	public override void handleNotification(string type, object body)
	{
		switch (type)
		{
			case "app_become_active":
				// When the app becomes active while the notification page is on top, its OnPush
				// runs again. This re-reads the seed and the PUSH_TYPE preference, which may have
				// changed in the background.
				if (GetTopSubMenu() == pushMenu)
					pushMenu.OnPush(null);
				break;
		}
	}

	/// <summary>
	/// Hides WBId and moves up every visible component listed after it in settingContent.component,
	/// starting at WBId's old y. start begins at Length, so nothing moves until WBId is found. For
	/// example, if WBId sat at y 200 and the next visible row is 60 high, that row moves to 200 and
	/// y becomes 260. The final y sets the content height, and backLabel2 is stretched to reach it.
	/// </summary>
	public virtual void FixWBId()
	{
		int start = settingContent.component.Length;
		int y = (int)WBId.rect.y;
		WBId.SetVisible(false);

		for (int i = 0; i < settingContent.component.Length; i++)
		{
			UIObject item = settingContent.component[i];

			if (start < i && item.isVisible())
			{
				item.rect.y = y;
				y = (int)(y + item.rect.height);
			}
			if (item == WBId)
			{
				start = i;
				if (WBId.isVisible())
					y = (int)(y + WBId.rect.height);
			}
		}

		settingContent.rect.height = y;
		backLabel2.rect.height = y - backLabel2.rect.y;
	}

	/// <summary>
	/// Same restacking as FixWBId, using the more row as the one that is hidden.
	/// </summary>
	public virtual void FixMore()
	{
		int start = settingContent.component.Length;
		int y = (int)more.rect.y;
		more.SetVisible(false);
		more.SetVisible(false);
		for (int i = 0; i < settingContent.component.Length; i++)
		{
			UIObject item = settingContent.component[i];

			if (start < i && item.isVisible())
			{
				item.rect.y = y;
				y = (int)(y + item.rect.height);
			}
			if (item == more)
			{
				start = i;
				if (more.isVisible())
					y = (int)(y + more.rect.height);
			}
		}

		settingContent.rect.height = y;
		backLabel2.rect.height = y - backLabel2.rect.y;
	}

	public override void OnPush(object param)
	{
		// An empty stack makes the popup open on its root list, not on the last sub menu shown.
		subMenuStack.Clear();

		switchToPrivetorIdFlag = false;

		WBId.SetVisible(false);
		more.SetVisible(false);
		// Rows are added again on every push because OnPopOver empties the scroll list. The more
		// row is left out of Amazon builds.
		scroll.UnshiftUIObject(redeemBtn);
		scroll.UnshiftUIObject(about);

		if (BuildSetting.ANDROID_PUBLISH_VERSION != "Amazon")
			scroll.UnshiftUIObject(more);
		scroll.UnshiftUIObject(language);
		scroll.UnshiftUIObject(notification);
		scroll.UnshiftUIObject(sound);
		scroll.UnshiftUIObject(mapSwitchItem);
		scroll.UnshiftUIObject(gameCenterId);
		scroll.UnshiftUIObject(privetorId);
		scroll.AutoLayout();

		scroll.MoveToTop();

		// Runs any pending transition to the end at once, so the popup is in the Normal state
		// before the open sound plays.
		while (curState != State.Normal)
			UpdateTransition();

		curState = State.Normal;

		PlayModalOpen();
	}

	public override void OnPop()
	{
		base.OnPop();
		// Forwards the pop to the notification page, so changed switches are saved even if the
		// whole popup closes while that page is open. Its openMenu flag keeps the send to one per
		// opening.
		pushMenu.OnPop();
		subMenuStack.Clear();
	}

	/// <summary>
	/// Runs after the close has finished. It empties the lists rebuilt on the next push, then fires
	/// and drops the close callback.
	/// </summary>
	public override void OnPopOver()
	{
		selectCountryMenu.Clear();
		WBIDMenu.Clear();
		scroll.clearUIObject();
		chooseLanguage.Clear();

		if (CloseCallback != null)
		{
			CloseCallback.Call(new object[0]);
			CloseCallback = null;
		}
	}

	public virtual void SetCloseCallback(ICallable callback)
	{
		CloseCallback = callback;
	}

	public virtual void OpenGamebleAfterPrivetorID()
	{
		HashObject seed = GameMain.instance().getSeed();
		// Unlike hasGalrinia, hasFreePlay is compared with the string "true", not unboxed as a
		// boolean.
		if (seed["hasFreePlay"] != null && RuntimeServices.EqualityOperator(seed["hasFreePlay"].Value, "true"))
			MenuMgr.instance.SwitchMenu("GambleMenu", null);
	}

	public override void DrawMask()
	{
		// The mask is tinted black at half alpha. The previous colour is restored so later drawing
		// is not darkened.
		Color oldColor = GUI.color;

		GUI.color = new Color(0f, 0f, 0f, 0.5f);

		mask.Draw();

		GUI.color = oldColor;
	}

	public override void DrawTitle()
	{
	}

	/// <summary>
	/// Draw the PlayerSetting.
	/// </summary>
	public override int Draw()
	{
		// Returns -1 when hidden and 0 otherwise. A disabled menu still paints but ignores every
		// non-Repaint event.
		if (!visible)
			return -1;

		if (disabled && Event.current.type != EventType.Repaint)
			return 0;

		DrawMask();

		base.Draw();

		Color tmpColor = GUI.color;

		Matrix4x4 oldMatrix = GUI.matrix;
		// The frame and close button are drawn after base.Draw so they sit on top. They use the
		// m_scale factor and m_color, and both the matrix and the colour are restored afterwards.
		Matrix4x4 tmpMatrix = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1.0f));
		GUI.matrix = tmpMatrix * oldMatrix;
		GUI.color = m_color;

		GUI.BeginGroup(rect);

		frameLabel.Draw();

		btnClose.Draw();

		GUI.EndGroup();

		GUI.color = tmpColor;
		GUI.matrix = oldMatrix;
		return 0;
	}

	public override void Update()
	{
		base.Update();
		scroll.Update();
	}

	void SetNotification(bool bPush)
	{
		Datas.instance().setPushNotification(bPush);
	}

	void OpenAbout(object param)
	{
		PushSubMenu(aboutMenu, param);
	}

	void OpenRater(object param)
	{
		NativeCaller.getInstance().RaterItunes(GameMain.instance().getRaterUrl(),
		Data.RATER_NOW, BuildSetting.CLIENT_VERSION);
	}

	public virtual void OpenPrivetorId(object param)
	{
		long kabamid = Datas.instance().getPrivetorId();
		// With an id of 0, the account page opens with false and a BI event is sent with position
		// 3 and code 0. Any other id opens the login state page.
		if (kabamid == 0)
		{
			PushSubMenu(privetorIdMenu, false);
			PrivetorId.BIPosition = 003;
			UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 0);
		}
		else
			PushSubMenu(loginState, null);
	}

	public virtual void OpenGameCenterId(object param)
	{
		PushSubMenu(gameCenterIdMenu, null);
	}

	void OpenWBId(object param)
	{
		PushSubMenu(WBIDMenu, false);
	}

	void OpenHelp(object param)
	{
		PushSubMenu(helpMenu, param);
	}

	void OpenLanguage(object param)
	{
		PushSubMenu(chooseLanguage, param);
	}

	void OpenSound(object param)
	{
		PushSubMenu(soundMenu, param);
	}

	void OpenMapSwitch(object param)
	{
		PushSubMenu(mapSwitchMenu, param);
	}

	void OpenPush(object param)
	{
		PushSubMenu(pushMenu, param);
	}

	void OpenMore(object param)
	{

	}

	void OpenRedeem(object param)
	{
		MenuMgr.instance.PushMenu("PromoDlg", null, "trans_pop");
	}

	public virtual void SwitchToLoginState()
	{
		// Clears the stack so the login state becomes the only sub menu, then finishes the
		// transition in the same call.
		subMenuStack.Clear();
		PushSubMenu(loginState, null);
		while (curState != State.Normal)
			UpdateTransition();
	}

	public virtual void SwitchToPrivetorID()
	{
		// The flag is set before the push so it is already true when privetorIdMenu receives
		// OnPush.
		subMenuStack.Clear();
		switchToPrivetorIdFlag = true;
		PushSubMenu(privetorIdMenu, true);
		//立刻就设置为kabamId菜单为当前菜单
		while (curState != State.Normal)
			UpdateTransition();
	}

	public virtual void SwitchToWBID()
	{
		subMenuStack.Clear();
		PushSubMenu(WBIDMenu, true);
		while (curState != State.Normal)
			UpdateTransition();
	}

	public virtual void SwitchToHelp()
	{
		subMenuStack.Clear();
		PushSubMenu(helpMenu, true);
		while (curState != State.Normal)
			UpdateTransition();
	}

	/// <summary>
	///  Closes the menu.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	public virtual void CloseMenu(object param)
	{
		// Before closing, a BI code is sent that depends on which account page is on top. The
		// whole popup is then popped, not just the sub menu.
		if (subMenuStack.length > 0)
		{
			if (subMenuStack[subMenuStack.length - 1] == privetorIdMenu)
				UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 2);
			else if (subMenuStack[subMenuStack.length - 1] == creatPrivetorIdMenu)
				UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 302);
			else if (subMenuStack[subMenuStack.length - 1] == login)
				UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 402);
		}
		MenuMgr.instance.PopMenu(string.Empty);
	}

	public override bool OnBackButton()
	{
		return false;
	}
}

[Serializable]
public class PushSubMenu : SubMenu
{
	public Label l_bg;

	public SoundItem item1;
	public SoundItem item2;
	public SoundItem item3;
	public Label l_tip;

	/// <summary>
	/// Switch states captured on push. Index i matches itemList[i] and item1 to item3.
	/// </summary>
	private Array vList;
	private Array itemList;
	/// <summary>
	/// The PUSH_TYPE preference. A value of 0 disables all three switches and shows the "global
	/// off" tip.
	/// </summary>
	private int global_set;

	/// <summary>
	/// True from OnPush until the settings are sent, so OnPop sends them at most once per opening
	/// even when called twice.
	/// </summary>
	private bool openMenu;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		title.txt = Data.getArString("Settings.Notification");
		item1.l_text.txt = Data.getArString("Settings.Notification_Title1");
		item1.b_switch.OnClick = item1_Click;
		item2.l_text.txt = Data.getArString("Settings.Notification_Title2");
		item2.b_switch.OnClick = item2_Click;
		item3.l_text.txt = Data.getArString("Settings.Notification_Title3");
		item3.b_switch.OnClick = item3_Click;

		item1.b_switch.textOn = item2.b_switch.textOn = item3.b_switch.textOn = Data.getArString("Settings.On");
		item1.b_switch.textOff = item2.b_switch.textOff = item3.b_switch.textOff = Data.getArString("Settings.Off");

		// Starts as three false entries until saveLocalSetting copies the real switch states.
		vList = new Array(new bool[3]);
		itemList = new Array(new SoundItem[] { item1, item2, item3 });
	}

	void saveLocalSetting()
	{
		SoundItem tmpItem = null;
		for (int i = 0; i < 3; i++)
		{
			tmpItem = (SoundItem)itemList[i];
			vList[i] = tmpItem.b_switch.on;
		}
	}

	/// <summary>
	/// Returns true at the first switch that differs from its saved value. For example, city_set 1
	/// makes vList[0] true, and turning that switch off makes this return true.
	/// </summary>
	bool isSettingModified()
	{
		SoundItem tmpItem = null;
		for (int i = 0; i < 3; i++)
		{
			tmpItem = (SoundItem)itemList[i];
			if (!RuntimeServices.EqualityOperator(vList[i], tmpItem.b_switch.on))
				return true;
		}
		return false;
	}

	public virtual void item1_Click(object param)
	{
	}

	public virtual void item2_Click(object param)
	{
	}

	public virtual void item3_Click(object param)
	{
	}

	public override void OnPush(object param)
	{
		openMenu = true;
		HashObject seed = GameMain.instance().getSeed();
		// The seed stores the flags as 1 or 0. If the push hash is missing, the switches keep
		// their current state.
		if (seed != null && seed["push"] != null)
		{
			item1.b_switch.SetOn(Global.INT32(seed["push"]["city_set"]) == 1);
			item2.b_switch.SetOn(Global.INT32(seed["push"]["march_set"]) == 1);
			item3.b_switch.SetOn(Global.INT32(seed["push"]["mail_set"]) == 1);
		}

		// The baseline is taken after the seed values are applied, so only changes the user makes
		// count as modified.
		saveLocalSetting();
		global_set = PlayerPrefs.GetInt("PUSH_TYPE", 0);

		item1.b_switch.disabled = item2.b_switch.disabled = item3.b_switch.disabled = global_set == 0;
		if (global_set == 0)
			l_tip.txt = Data.getArString("Settings.Notification_GlobalOff_Tip");
		else
			l_tip.txt = Data.getArString("Settings.Notification_GlobalOn_Tip");
	}

	public override void OnPop()
	{		
		if (isSettingModified() && openMenu)
		{
			HashObject seed = GameMain.instance().getSeed();
			if (seed != null && seed["push"] != null)
			{
				// The switch states are written back to the seed as 1 or 0 before sendPushSettings
				// runs.
				seed["push"]["city_set"] = new HashObject(Global.Bool2INT(item1.b_switch.on));
				seed["push"]["march_set"] = new HashObject(Global.Bool2INT(item2.b_switch.on));
				seed["push"]["mail_set"] = new HashObject(Global.Bool2INT(item3.b_switch.on));
			}
			openMenu = false;
			GameMain.instance().sendPushSettings();
		}
	}

	public override void Update()
	{

	}

	public override void DrawItem()
	{
		title.Draw();
		btnBack.Draw();

		// When notifications are off globally, l_bg is drawn after the items and covers them.
		// Otherwise it is drawn behind them.
		if (global_set == 0)
		{
			item1.Draw();
			item2.Draw();
			item3.Draw();
			l_bg.Draw();
		}
		else
		{
			l_bg.Draw();
			item1.Draw();
			item2.Draw();
			item3.Draw();
		}

		l_tip.Draw();
	}
}

[Serializable]
public class SelectCountry : SubMenu, IEventHandler
{
	[Serializable]
	public class CountryInfo
	{
		public string code;
		public string name;
		public bool selected;
	}

	/// <summary>
	/// The last picked country. Its selected flag is cleared on the next push or pick, so at most
	/// one entry is marked.
	/// </summary>
	CountryInfo selectedCountry;

	public ScrollList countryList;

	Array countryData;
	Array resultData;

	public Button btnSearch;

	public CountryItem countryTemplate;

	public TextField searchTF;

	public Button cancelBtn;

	public Hashtable countryHash = new Boo.Lang.Hash();

	public ICallable callback;
#region

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		// Row actions from the list are routed to handleItemAction on this object.
		countryList.itemDelegate = this;
		countryData = new Array();
		resultData = new Array();
		countryList.Init(countryTemplate);
		InitCountryData();
		btnSearch.OnClick = Search;
		cancelBtn.OnClick = Cancel;

		btnSearch.txt = Data.getArString("Common.Search");
		title.txt = Data.getArString("WbidModal.SelectCountry");
	}

	public override void Clear()
	{
		countryList.Clear();
	}

	public override void DrawItem()
	{
		title.Draw();
		btnBack.Draw();
		countryList.Draw();
		btnSearch.Draw();
		searchTF.Draw();
		cancelBtn.Draw();
	}

	public override void DrawBackground()
	{

	}

	public override void OnPush(object param)
	{
		if (selectedCountry != null)
			selectedCountry.selected = false;
		searchTF.txt = string.Empty;
		countryList.SetData(countryData);
	}

	public override void handleItemAction(string action, System.Object param)
	{
		switch (action)
		{
			// param must be a CountryInfo. The newly marked entry is passed to the callback, if
			// one is set.
			case "province_select":
				if (selectedCountry != null)
					selectedCountry.selected = false;
				selectedCountry = (CountryInfo)param;
				selectedCountry.selected = true;
				if (callback != null)
				{
					callback.Call(new object[] { selectedCountry });
				}
				break;
		}
	}

	/// <summary>
	/// Each entry must have the form "code:name". It is split on ':' and parts 0 and 1 become the
	/// code and the name, in list order.
	/// </summary>
	public void InitCountryData()
	{
		System.String[] countries = CountryCode.codes;
		if (countries != null)
		{
			CountryInfo countryInfo;
			Array tmpArray;
			foreach (System.String info in countries)
			{
				countryInfo = new CountryInfo();
				tmpArray = new Array(info.Split(new System.Char[] { ':' }));
				countryInfo.code = (string)tmpArray[0];
				countryInfo.name = (string)tmpArray[1];

				countryData.Push(countryInfo);
			}
		}

	}

	/// <summary>
	/// Returns the first entry whose code matches. An unknown code falls back to the first entry in
	/// the list.
	/// </summary>
	public CountryInfo getCountry(string code)
	{
		foreach (CountryInfo info in countryData)
		{
			if (info.code == code)
			{
				return info;
			}
		}

		return countryData[0] as CountryInfo;
	}

	/// <summary>
	/// An empty key returns without changing the list. Otherwise the key is upper-cased and matched
	/// as a case-sensitive substring of each name, so typing "us" searches for "US".
	/// </summary>
	public virtual void Search(object param)
	{
		string key = searchTF.txt;
		InputText.closeActiveInput();
		if (string.IsNullOrEmpty(key))
			return;
		key = key.ToUpper();
		countryList.ResetPos();
		resultData.Clear();
		for (int i = 0; i < countryData.Count; ++i)
		{
			CountryInfo info = countryData[i] as CountryInfo;
			if (info.name.Contains(key))
				resultData.Push(info);
		}
		countryList.SetData(resultData);
	}

	/// <summary>
	/// Clears the search text and shows the full country list again from the top.
	/// </summary>
	public virtual void Cancel(object param)
	{
		searchTF.txt = string.Empty;
		InputText.closeActiveInput();
		countryList.ResetPos();
		countryList.SetData(countryData);
	}

	public override void Update()
	{
		countryList.Update();
	}
#endregion
}


[Serializable]
public class SettingItem : FullClickItem
{
	public override int Draw()
	{
		// A hidden row returns 0 and draws nothing. Child rects are relative to the row because of
		// the group.
		if (!visible) return 0;

		GUI.BeginGroup(rect);

		if (description)
			description.Draw();
		DrawDefaultBtn();

		title.Draw();
		btnSelect.Draw();
		line.Draw();

		GUI.EndGroup();

		return 0;
	}

	/// <summary>
	/// Wraps the callable in an Action shared by the select and default buttons, so the whole row
	/// responds. The select arrow is shown only on iPhone.
	/// </summary>
	public virtual void SetClickFunc(ICallable clickFunc)
	{
		FullClickItem item = this;
		item.btnSelect.OnClick = new Action<object>(param => clickFunc.Call(new object[] { param }));
		item.btnDefault.OnClick = item.btnSelect.OnClick;

		item.btnSelect.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
	}
}

[Serializable]
public class ShareSubMenu : SubMenu
{
	public ShareContainer shareCon;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		// The container is set up right after the base so its Update and Draw, forwarded below,
		// have their state ready.
		shareCon.Init();
	}

	public override void OnPush(object param)
	{

	}

	/// <summary>
	/// Passes the share result string on to the container.
	/// </summary>
	public virtual void shareSendOk(string str)
	{
		shareCon.shareSendOk(str);
	}

	public override void Update()
	{
		base.Update();
		shareCon.Update();
	}

	public override void DrawItem()
	{
		title.Draw();
		btnBack.Draw();
		shareCon.Draw();
	}

	/// <summary>
	/// Left empty so no background is drawn behind the share content.
	/// </summary>
	public override void DrawBackground()
	{

	}
}

[Serializable]
public class SoundItem : UIObject
{
	public Label l_text;
	public SwitchButton b_switch;
	public SimpleLabel line;

	public virtual void Init(bool selected)
	{

	}

	/// <summary>
	/// Text, switch and line are drawn inside the item's rect group, so their rects are relative to
	/// the row.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		l_text.Draw();
		b_switch.Draw();
		line.Draw();
		GUI.EndGroup();
		return 0;
	}
}
