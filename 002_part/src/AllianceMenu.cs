/*
 * Runs the alliance screen: a toolbar of tabs over a shared menu head, with one tab object, curUI,
 * receiving each Draw, Update and FixedUpdate. Init builds the tab objects and chat support once.
 * OnPush resets the screen to a hidden toolbar and no current tab, then requests alliance data.
 * The layout is settled when handleNotification receives "alliance_info_loaded", which picks the
 * join/info view or the member tabs. indexChangedFunc then switches tabs and background, and
 * OnPopOver destroys the views.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class AllianceMenu : Menu {
	public MenuHead menuHead;
	public MenuHead clone_menuHead;
	public ToolBar toolBar;
	public AllianceInfo1 info1;
	public AllianceInfo2 info2;
	public AllianceMembers tab_member;
	public AlliancesTab tab_alliances;
	public AllianceReportTab tab_report;
	protected Texture2D backgoundPaper;
	protected Texture2D backgoundWood;
	/// <summary>
	/// Tab views indexed by toolbar position; slots 2 and 3 both hold tab_alliances, so a remapped
	/// index still finds the right object.
	/// </summary>
	protected UnityScript.Lang.Array tabUI;
	/// <summary>
	/// Raw toolbar index used to look up curUI; unlike currentIndex it is never remapped for the
	/// glory tab.
	/// </summary>
	protected int tabIndex;
	protected BaseAllianceTab curUI;
	AllianceVO avo;
	UnityScript.Lang.Array tabStrings;
	/// <summary>
	/// Top of the background frame: 90 with no toolbar, 150 once the member toolbar is shown.
	/// </summary>
	protected int bgY = 90;
	protected bool bgDrawable = true;
	AndroidChat androidChat;
	/// <summary>
	/// Index after the glory remap in indexChangedFunc, read by CanShowChatBar; reset to 0 on push
	/// and on this menu's pop.
	/// </summary>
	int currentIndex;
	public Label gloryIcon;
	bool gloryFlag = true;

	public override void Init () {
		tabUI = new UnityScript.Lang.Array ();
		backgoundWood = UnityEngine.Resources.Load ("Textures/UI/button/tab_selected", typeof(Texture2D)) as Texture2D;
		backgoundPaper = UnityEngine.Resources.Load ("Textures/UI/button/tab2_selected", typeof(Texture2D)) as Texture2D;
		HashObject seed = GameMain.instance ().getSeed ();
		gloryIcon.SetVisible (false);
		// gloryFlag stays true when the seed has no "gloryTabFlag"; otherwise both seed flags must
		// be true.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator (seed ["gloryTabFlag"], null)) {
			gloryFlag = fortress.Global.ToBool (seed ["gloryTabFlag"]) && fortress.Global.ToBool (seed ["gloryFlag"]);
		}
		// Four labels with the glory tab, three without; indexChangedFunc shifts index 2 to 3 in
		// the three-label case so it still means the alliance list.
		if (gloryFlag)
			tabStrings = new string[] {
				fortress.Data.getArString ("Common.Info"),
				fortress.Data.getArString ("Alliance.Members"),
				fortress.Data.getArString ("Glory.TabTitle"),
				fortress.Data.getArString ("Common.Alliances")
			};
		else
			tabStrings = new string[] {
				fortress.Data.getArString ("Common.Info"),
				fortress.Data.getArString ("Alliance.Members"),
				fortress.Data.getArString ("Common.Alliances")
			};
		toolBar.toolbarStrings = tabStrings.ToBuiltin (typeof(string)) as string[];
		toolBar.rect.width = 600;
		// The head is cloned before the tabs receive it through setMenuHead below, so every tab
		// shares this one instance.
		menuHead = UnityEngine.Object.Instantiate (clone_menuHead) as MenuHead;
		menuHead.Init ();
		toolBar.Init ();
		// info1 and info2 come from prefabs, while the other tabs are serialized fields; all of
		// them get Init before setMenuHead.
		GameObject prefab = TextureMgr.instance ().LoadPrefab ("menu/alliance/info/AllianceInfo1") as GameObject;
		info1 = prefab.GetComponent ("AllianceInfo1") as AllianceInfo1;
		prefab = TextureMgr.instance ().LoadPrefab ("menu/alliance/info/AllianceInfo2") as GameObject;
		info2 = prefab.GetComponent ("AllianceInfo2") as AllianceInfo2;

		info1.Init ();
		info2.Init ();
		tab_member.Init ();
		tab_alliances.Init ();
		tab_report.Init ();

		info1.setMenuHead (menuHead);
		info2.setMenuHead (menuHead);
		tab_member.setMenuHead (menuHead);
		tab_alliances.setMenuHead (menuHead);
		tab_report.setMenuHead (menuHead);

		toolBar.selectedIndex = 0;
		toolBar.indexChangedFunc = indexChangedFunc;
		toolBar.mystyle.onNormal.background = backgoundWood;
		toolBar.mystyle.active.background = backgoundWood;
		bgMiddleBodyPic.name = "ui_bg_wood";
		androidChat = new AndroidChat ();
		tab_report.SetAndroidChat (androidChat);
		androidChat.TargetMenu = this;
		androidChat.OnInit ();
		// The chat bar asks this menu, through CanShowChatBar, whether it may appear.
		androidChat.CanShowBar = new DelegateCallable(CanShowChatBar);
		tab_report.wallCon.SetAndroidChat (androidChat);
	}

	/// <summary>
	/// True only when this menu is on top, the wall tab (index 4) is current and the report tab
	/// agrees; a null top gives false.
	/// </summary>
	bool CanShowChatBar (Menu top)
	{
		if (top == null)
			return false;
		if (top != this)
			return false;
		if (currentIndex != 4)
			return false;
		return tab_report.CanShowChatBar ();
	}

	/// <summary>
	/// Stores the remapped index, then lets the chat re-evaluate its bar against the current top
	/// menu.
	/// </summary>
	void OnIndexChanged (int index)
	{ 
		currentIndex = index;
		androidChat.ShowChatBar (MenuMgr.instance.Top () as Menu);
	}

	public override void DrawItem () {
		toolBar.Draw ();
		if (gloryFlag)
			gloryIcon.Draw ();
		if (curUI)
			curUI.Draw ();
	}

	public virtual void SetBgDrawAble(bool b){
		bgDrawable = b;
	}

	/// <summary>
	/// The menu head draws even when the background is switched off; the top frame sits 4 pixels
	/// above bgY.
	/// </summary>
	public override void DrawBackground () {
		menuHead.Draw ();
		if(!bgDrawable) return;
		DrawMiddleBg();
		if(frameTop.spt!=null){
			frameTop.rect = new Rect(0, bgY-4, frameTop.rect.width, frameTop.rect.height);
			frameTop.Draw(true);
		}
	}

	/// <summary>
	/// No tab is current and the toolbar is hidden until alliance info arrives, so only the menu
	/// head draws meanwhile.
	/// </summary>
	public override void OnPush (object param) {
		base.OnPush (param);
		bgDrawable = true;
		bgStartY = 90;
		menuHead.setTitle (fortress.Data.getArString ("ModalTitle.Alliance"));
		menuHead.updateGold ();
		Alliance.getInstance ().reqAllianceInfo ();
        // A negative param means the caller gave no level, so the highest level of building type 8
        // in the current city is used instead.
        int pp = fortress.Global.INT32(param);
		if(pp<0)
			pp = Building.instance().getMaxLevelForType(8, GameMain.instance().getCurCityId());
		info1.setEmbassLevel(pp);
		info1.SetVisible (false);
		info2.SetVisible (false);
		info1.showRoot();
		info2.showRoot();
		tab_member.showRoot();
		tab_alliances.showRoot ();
		tab_report.showRoot();
		toolBar.SelectTab (0);
		toolBar.SetVisible (false);
		curUI = null;
		tabIndex = 0;
		bgMiddleBodyPic.name = "ui_bg_wood";
		toolBar.mystyle.onNormal.background = backgoundWood;
		toolBar.mystyle.active.background = backgoundWood;
		toolBar.mystyle.onNormal.textColor = Color.white;
		toolBar.mystyle.active.textColor = Color.white;
		currentIndex = 0;
        // The values 100 and 101 are also passed on to info1's button handler after setup.
        if (pp==100 || pp==101)
				info1.PopBtnHandler (pp);
	}

	public override void handleNotification(string type,object body)
	{
		// The chat sees every notification before this menu handles it.
		androidChat.handleNotification (type, body);
		switch (type) {
			case "alliace_donate_more":
				info2.LeftHandler ();
				break;

			case "alliance_info_loaded":
			case "alliance_ext_info_change":
				allianceInfoLoaded ();
				break;
			case "alliance_buff_info_change":
				allianceBuffInfoChanged();
				break;

			case "alliace_member_promote":
				tab_member.UpdateMemberItems ();
				break;
			case "top_menu_change":
			{
				// The body is an array of [top menu, next menu, action]; popping this menu clears
				// the wall index so the chat bar is not shown for it.
				var changeArgs = body as UnityScript.Lang.Array;
				if(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(changeArgs,null)) return;
				var top = changeArgs[0] as Menu;
				var next = changeArgs[1] as Menu;
				var action = changeArgs[2] as string;
				if (action=="pop" && this==top)
					currentIndex = 0;
				androidChat.ShowChatBar (next);
			}
			break;
		}
	}

	protected virtual void allianceBuffInfoChanged () {
		if (avo != null) {
			info2.SyncAllianceBuffInfo ();
		}
	}

	/// <summary>
	/// With an alliance, slot 0 shows info2 and the other tabs fill slots 1 to 4; without one, slot
	/// 0 shows info1 and the first tab is forced.
	/// </summary>
	protected virtual void allianceInfoLoaded () {
		avo = Alliance.getInstance ().myAlliance;
		if (avo != null) {		
			toolBar.SetVisible (true);
			tabUI [0] = info2;
			info2.SetVisible (true);
			gloryIcon.SetVisible (true);
			info2.updateTitle ();
			tabUI [1] = tab_member;
			tabUI [2] = tab_alliances;
			tabUI [3] = tab_alliances;
			tabUI [4] = tab_report;
			// The background moves down 60 pixels to leave room for the toolbar.
			bgY = 150;
			bgStartY = 150;
			info2.showAllianceInfo (avo);
			tab_member.leadCon.showLeaders();
			tab_report.wallCon.setWallItemAdmin(0, avo.isAdmin());
		} else {
			bgY = 90;
			bgStartY = 90;
			toolBar.SetVisible (false);
			tabUI [0] = info1;
			tabIndex = 0;
			toolBar.SelectTab (0);
			info1.initData ();
			info1.SetVisible (true);
			gloryIcon.SetVisible (false);
		}
		// A member keeps the tab that was selected before the reload; without an alliance it is
		// the first.
		curUI = tabUI [tabIndex] as BaseAllianceTab;
	}

	public override void Update () {
		menuHead.Update ();
		if (curUI)
			curUI.Update ();
	}

	public override void FixedUpdate () {
		if (curUI)
			curUI.FixedUpdate ();
	}

	/// <summary>
	/// curUI is picked from the raw index before the glory remap. Example without glory: index 2
	/// gives tabUI[2] = tab_alliances, and case 3 shows its alliance list.
	/// </summary>
	public virtual void indexChangedFunc (int index) {
		tabIndex = index;
		curUI = tabUI [index] as BaseAllianceTab;
		InputText.closeActiveInput ();
		tab_report.wallCon.AfterUIClose ();
		// Clears any back handler the previous tab set on the shared head.
		menuHead.leftHandler = null;
		if (index == 2 && !gloryFlag) index++;
		switch (index)
        {case 0:
		{
				bgMiddleBodyPic.name = "ui_bg_wood";
				var height1 = 224;
				Rect rect = this.bgMiddleBodyPic.rect;
				rect.height = height1;
				Rect rect2 = this.bgMiddleBodyPic.rect = rect;
				// Tile count is a ceiling division: a 900-pixel menu gives (899 / 224) + 1 = 5.01,
				// so 5 tiles, while 896 gives exactly 4.
				repeatTimes = ((int)((this.rect.height - 1) / this.bgMiddleBodyPic.rect.height + 1));
				toolBar.mystyle.onNormal.background = backgoundWood;
				toolBar.mystyle.active.background = backgoundWood;
				toolBar.mystyle.onNormal.textColor = Color.white;
				toolBar.mystyle.active.textColor = Color.white;
			}
			break;
        case 1:
		{
				bgMiddleBodyPic.name = "ui_bg_wood";
				var height2 = 224;
				Rect rect = this.bgMiddleBodyPic.rect;
				rect.height = height2;
				Rect rect2 = this.bgMiddleBodyPic.rect = rect;
				repeatTimes = ((int)((this.rect.height - 1) / this.bgMiddleBodyPic.rect.height + 1));
				toolBar.mystyle.onNormal.background = backgoundWood;
				toolBar.mystyle.active.background = backgoundWood;
				toolBar.mystyle.onNormal.textColor = Color.white;
				toolBar.mystyle.active.textColor = Color.white;
				tab_member.showMembers ();
			}
			break;
        case 2:
		{
				bgMiddleBodyPic.name = "ui_bg_wood";
				var height3 = 224;
				Rect rect = this.bgMiddleBodyPic.rect;
				rect.height = height3;
				Rect rect2 = this.bgMiddleBodyPic.rect = rect;
				repeatTimes = ((int)((this.rect.height - 1) / this.bgMiddleBodyPic.rect.height + 1));
				toolBar.mystyle.onNormal.background = backgoundWood;
				toolBar.mystyle.active.background = backgoundWood;
				toolBar.mystyle.onNormal.textColor = Color.white;
				toolBar.mystyle.active.textColor = Color.white;
				tab_alliances.ClearForDetail ();
				tab_alliances.showGloryList ();
			}
			break;
        case 3:
		{
				bgMiddleBodyPic.name = "ui_bg_wood";
				var height4 = 224;
				Rect rect = this.bgMiddleBodyPic.rect;
				rect.height = height4;
				Rect rect2 = this.bgMiddleBodyPic.rect = rect;
				repeatTimes = ((int)((this.rect.height - 1) / this.bgMiddleBodyPic.rect.height + 1));
				toolBar.mystyle.onNormal.background = backgoundWood;
				toolBar.mystyle.active.background = backgoundWood;
				toolBar.mystyle.onNormal.textColor = Color.white;
				toolBar.mystyle.active.textColor = Color.white;
				tab_alliances.ClearForDetail ();
				tab_alliances.showAllianceList ();
			}
			break;
        case 4:
		{
				// The wall tab uses a paper tile half as tall and leaves the toolbar style as the
				// previous tab set it.
				bgMiddleBodyPic.name = "ui_paper_bottom";
				var height5 = 112;
				Rect rect = this.bgMiddleBodyPic.rect;
				rect.height = height5;
				Rect rect2 = this.bgMiddleBodyPic.rect = rect;
				repeatTimes = ((int)((this.rect.height - 1) / this.bgMiddleBodyPic.rect.height + 1));
				tab_report.wallCon.PreUIShow ();
				tab_report.showWall ();
			}
			break;
		}
		OnIndexChanged (index);
	}

	/// <summary>
	/// info1, info2 and the head are destroyed and nulled, and the tab slots are emptied, so Init
	/// must run again before the next push.
	/// </summary>
	public override void OnPopOver () {
		info1.Clear ();
		UIObject.TryDestroy (info1);
		info1 = null;
		info2.Clear ();
		UIObject.TryDestroy (info2);
		info2 = null;
		tab_member.Clear ();
		tab_alliances.Clear ();
		tab_report.Clear ();
		for (int i = 0; i < tabUI.length; i++) {
			UIObject.TryDestroy(tabUI [i] as UIObject);
			tabUI [i] = null;
		}
		tabUI.Clear ();
		UIObject.TryDestroy (menuHead);
		menuHead = null;
	}

	/// <summary>
	/// Before alliance info loads curUI is null, so there is no navigator and the back button uses
	/// the base menu behaviour.
	/// </summary>
	public override INavigatorController getmyNavigator ()
	{
		return curUI == null ? null : curUI.getmyNavigator ();
	}

	public override bool OnBackButton()
	{
		return curUI != null ? curUI.OnBackButton() : base.OnBackButton();
	}

	public virtual void AllianceWallReturn(){
		var wallCon = tab_report.wallCon;
		wallCon.Return();
	}

	public virtual void AllianceWallHide(){
		var wallCon = tab_report.wallCon;
		wallCon.Hide();
	}
	
	public virtual void SetWallMoveSpeed (float fHeight) {
		tab_report.wallCon.setMoveSpeed (fHeight);
	}
}
