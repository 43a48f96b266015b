/*
 * Runs the campaign screen, with three toolbar tabs: normal campaign chapters, elite campaign
 * chapters and the alliance boss list. Init builds one widget group per tab. Each tab change goes
 * through indexChangedFunc, which checks unlock conditions read from the game seed and then
 * installs a nested drawer object. The drawer shows only its group and asks PVEManager for data,
 * rebuilding the widgets in a callback. Per-frame Update and DrawItem keep the energy counter, the
 * boss cooldown and the reward flash current. Boss attacks leave a march result that is opened as
 * a report a few seconds later, or when the menu closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using fortress;
using Array = UnityScript.Lang.Array;
using Hash = Boo.Lang.Hash;

[System.Serializable]
public partial class CampaignMenu : Menu, IEventHandler
{
	public ToolBar toolBar;
	public MenuHead menuHead;
	public MenuHead clone_menuHead;
	public bool drawFrameTile = false;
	public Label framelbl;
	public Label chapterTitleBg;
	public Label chapterTitle;
	public ScrollList scrolllistChapters;
	public ChapterItem chapterListItem;
	public Button btnCooldown;
	public Label coolDwonBG;
	public Button btnRefresh;
	public Button btnAttack;
	public Button btnGetReward;
	public ScrollList scrollAllianceBoss;
	public Label newAllianceBoss;
	public Label actionBack;
	public AllianceBossItem aBossItem;
	public PageItem pageItem;
	public Label newAllianceMask;
	/// <summary>
	/// Id of the boss the player picked on the alliance boss tab, or -1 when nothing is picked;
	/// SelectBoss sets it even if no list entry matched.
	/// </summary>
	public int selectBossID;
	/// <summary>
	/// Raw data entry of the picked boss; its "selected" flag must be 1 for
	/// GetCampaignTypeBySelectedBoss to report a campaign type.
	/// </summary>
	public HashObject selectBoss;
	/// <summary>
	/// Map id to focus on the alliance boss tab, or -1; when set, the tab loads only the bosses
	/// active on that map and auto-selects the first one.
	/// </summary>
	public long selectMapID;
	public int selectedBossCampaignType;
	public AllianceBossItem selectBossItem;
	public Label coolDownTime;
	/// <summary>
	/// Remaining boss cooldown in seconds for the picked boss's campaign type, counted down by
	/// RefreshAllianceBossCoolDownTime.
	/// </summary>
	private long coolTime;
	private int g_rewardCount = 0;
	/// <summary>
	/// Report table kept after a winning march so OpenResult can show it once the win screen is
	/// done.
	/// </summary>
	private Hashtable resultData;
	/// <summary>
	/// Becomes true once a march report detail menu has been pushed, so OnPopOver does not open the
	/// report a second time.
	/// </summary>
	private bool g_openReport = false;
	public Array g_allianceBoss;
	public Input2Page inputPager;
	/// <summary>
	/// Number of alliance bosses shown per page of the boss list.
	/// </summary>
	private int pageSize = 15;
	private int curPage;
	/// <summary>
	/// Result of the latest alliance boss march, set by OnAllianceBossMarch and cleared when the
	/// menu closes.
	/// </summary>
	private HashObject marchResult = null;
	
	[System.NonSerialized]
	public static int buttonWidth = 210;
	/// <summary>
	/// True between OnPush and OnPopOver; the data callbacks of the campaign drawers return at once
	/// when it is false.
	/// </summary>
	private bool menuOpen = false;
	public Array g_chapterList;
	public Label chapterGoto;
	public Label titleRec;
	public Label titleBg;
	
	//for elite campaign
	public ScrollList eliteUI_scrollListChapter;
	public ChapterItem eliteUI_chapterListItem;
	public Label eliteUI_bg;
	public Label eliteUI_titleBg;
	public Label eliteUI_iconGoto;
	public Label eliteUI_potionIcon;
	public Label eliteUI_maskBg;
	public Label eliteUI_chainLeft;
	public Label eliteUI_chainRight;
	public Label eliteUI_scrollListBg;
	public Label eliteUI_lockPVE;
	
	public Label EnergyHeart;
	public Label EnergyAddBG;
	public Label EnergyAddMask;
	public Label EnergyNum1;
	public Label EnergyNum2;
	public Label EnergyNum3;
	public Button btnAddEnergy;
	public Label timeRemaining;
	public Label iconWomen;
	public Label itemTitle;
	public Label itemDesc;
	public Label itemBg;
	public Label itemDivide;
	public ComposedUIObj componentRec;
	public Button btnGoto;
	public Label timeLeft;
	public Label iconChest;
	public ShadowLabel iconChestShadow;
	public RotateUI flashBackLight;
	/// <summary>
	/// Id of the chapter last clicked, kept so openChapter and the delayed story calls can look it
	/// up again after an async load.
	/// </summary>
	private int _ClickChapterId = 0;
	private Texture2D characterIconTexture;
	
	private Hashtable g_displayQuests;
	private Quests.QuestItem g_displayRec;
	private int g_curQuestID;
	private System.Object questlist;
	private System.Object arStrings;
	public Label newChapter;
	public Label lockPVE;
	
	[SerializeField]
	private Color fontColor_normal;
	[SerializeField]
	private Color fontColor_elite;
	
	private NavigatorController controller;
	
	private bool showPVE;
	private bool bOpenPVE = false;
	private int mapid;
	
	private bool g_isGetItems = false;
	/// <summary>
	/// Unix time of the last boss list refresh; the refresh button turns blue again 3 seconds
	/// later.
	/// </summary>
	private long g_refreshTime;
	public UIObject[] campainUIList = new UIObject[0];
	public UIObject[] eliteCampaignUIList = new UIObject[0];
	public UIObject[] allianceBossUIList = new UIObject[0];
	
	public Label flashLabel;
	private bool bShowFlash = false;
	private float curFlashAlpha = 0.5f;
	public float flashAlphaSpeed = 1.0f;
	private int curFlashDir = 0;
	
	/// <summary>
	/// Unix time of the last cooldown step, used to subtract only the seconds that passed since the
	/// previous frame.
	/// </summary>
	public long getAllianceBossTime = 0;
	private bool isUnlockedEliteCampaign = false;
	private bool isEnoughLevelForElite = false;
	
	[System.NonSerialized]
	private static int TOOLBAR_INDEX_CAMPAIGN = 0;
	[System.NonSerialized]
    private static int TOOLBAR_INDEX_ELITE = 1;
	[System.NonSerialized]
    private static int TOOLBAR_INDEX_ALLIENCEBOSS = 2;
	
    /// <summary>
    /// Toolbar index that was selected before the latest SetToolbarSelectedIndex call.
    /// </summary>
    private int lastToobarIndex = -1;
	private bool isEnabledEliteCampaign = false;
	/// <summary>
	/// Player level needed for the elite campaign, read from the seed and shown in the locked-level
	/// dialog.
	/// </summary>
	private int limitLevel_Elite = 1;

    /// <summary>
    /// Must run before OnPush: it creates the menu head, the navigator controller and the three
    /// widget groups that the drawers and Update use.
    /// </summary>
    public override void Init ()
    {    
		titleRec.rect.x = 60;
		toolBar.Init();
		SetToolbarSelectedIndex(TOOLBAR_INDEX_CAMPAIGN);
		toolBar.indexChangedFunc = indexChangedFunc;
		// The menu head is instantiated from a template; OnPopOver destroys this copy and sets the
		// field to null.
		menuHead = (MenuHead)GameObject.Instantiate(clone_menuHead);
		menuHead.Init();
		titleRec.Init();
		titleBg.Init();
		chapterTitleBg.Init();
		iconWomen.Init();
		itemTitle.Init();
		itemDesc.Init();
		eliteUI_scrollListChapter.Init();
		eliteUI_bg.Init();
		eliteUI_potionIcon.Init();
		eliteUI_iconGoto.Init();
		eliteUI_titleBg.Init();
		eliteUI_maskBg.Init();
		eliteUI_chainLeft.Init();
		eliteUI_chainRight.Init();
		eliteUI_scrollListBg.Init();
		eliteUI_lockPVE.Init();
		
		btnAddEnergy.OnClick = handleBuyEnergy;
		EnergyAddBG.useTile = true;
		EnergyAddBG.drawTileByGraphics = true;
		EnergyAddBG.Sprite = TextureMgr.instance ().ElseIconSpt ();
		EnergyAddBG.TileName = "Multi_city_icon_Green";
		coolDwonBG.useTile = true;
		coolDwonBG.drawTileByGraphics = true;
		coolDwonBG.Sprite = TextureMgr.instance ().ElseIconSpt ();
		coolDwonBG.TileName = "Multi_city_icon_Green";

		controller = new NavigatorController();
		scrolllistChapters.Init(chapterListItem);
		eliteUI_scrollListChapter.Init(eliteUI_chapterListItem);
		// The controller draws and updates whatever array is assigned to componentRec.component,
		// so switching tabs only swaps that array.
		controller.push(componentRec);//item list
		btnGoto.OnClick = handleClick;
		itemBg.useTile = true;
		itemBg.tile.spt = TextureMgr.instance ().BackgroundSpt ();
		itemBg.tile.name = "Mail_Unread-messages";
		titleBg.useTile = true;
		titleBg.tile.spt = TextureMgr.instance ().BackgroundSpt ();
		titleBg.tile.name = "title bar";
		actionBack.useTile = true;
		actionBack.tile.spt = TextureMgr.instance ().BackgroundSpt ();
		actionBack.tile.name = "tool bar_bottom";
		
		// Some widgets (energy digits, item title, titleRec, framelbl and others) belong to more
		// than one group, so the drawers hide the other groups before showing their own.
		campainUIList = new UIObject[]
		{
			scrolllistChapters,
			itemBg,
			titleBg,
			
			EnergyHeart,
			EnergyNum1,
			EnergyNum2,
			EnergyNum3,
			EnergyAddBG,
			btnAddEnergy,
			timeRemaining,
			
			itemTitle,
			itemDesc,
			btnGoto,
			iconWomen,
			chapterGoto,
			
			titleRec,
			itemDivide,
			framelbl,
			
			flashBackLight,
			iconChestShadow,
			iconChest,
			timeLeft,
		};
		
		eliteCampaignUIList = new UIObject[]
		{
			eliteUI_scrollListBg,
			eliteUI_scrollListChapter,
			eliteUI_bg,
			eliteUI_maskBg,
			eliteUI_titleBg,
			eliteUI_potionIcon,
			EnergyNum1,
			EnergyNum2,
			EnergyNum3,
			btnAddEnergy,
			timeRemaining,
			
			itemTitle,
			itemDesc,
			btnGoto,
			iconWomen,
			eliteUI_iconGoto,
			eliteUI_chainLeft,
			eliteUI_chainRight,
			
			titleRec,
			itemDivide,
			framelbl,
			
			flashBackLight,
			iconChestShadow,
			iconChest,
			timeLeft,
		};
		
		allianceBossUIList = new UIObject[]
		{
	        scrollAllianceBoss,
			titleBg,
			titleRec,
			coolDwonBG,
			btnCooldown,
			coolDownTime,
			actionBack,
			btnRefresh,
			btnAttack,
			btnGetReward,
			inputPager,
	
			framelbl,
			
			newAllianceMask,
			newAllianceBoss,
		};
		
		// The normal campaign group is shown by default until a tab drawer replaces it.
		componentRec.component = campainUIList;
		showPVE = true;
		bOpenPVE = false;
		g_chapterList = new Array();
		btnRefresh.txt = fortress.Data.getArString ("Allianceboss.refresh");
		btnAttack.txt = fortress.Data.getArString ("Common.Attack");
		btnGetReward.txt = fortress.Data.getArString ("Allianceboss.list");
		btnRefresh.OnClick = (Action)RefreshBoss;
		btnAttack.OnClick =   AttckBoss;
		btnGetReward.OnClick = GetRewards;
		g_allianceBoss = new Array();
		btnCooldown.OnClick = handleBuyCoolDown;
		scrollAllianceBoss.Init(aBossItem);
		inputPager.Init();
		inputPager.pageChangedHandler = inputPager_Changed;
		selectBossID = -1;
		selectBossItem = null;
		g_rewardCount = 0;
		marchResult = null;
		// Toolbar captions follow the tab index order 0, 1, 2.
		toolBar.toolbarStrings = new string[]{fortress.Data.getArString ("ModalTitle.Campaign"),fortress.Data.getArString ("Campaign.EliteCampaign"), fortress.Data.getArString ("ModalTitle.AllianceBoss")};

		flashBackLight.InitSpeed (16, 1);
		bShowFlash = false;
    }
	
	private void ResetFontColor()
	{
		// The elite tab uses its own text color for the item title and description; every other
		// tab uses the normal color.
		Color curColor = CheckIsCampaign_Elite() ? fontColor_elite : fontColor_normal;
		itemTitle.SetTextColor(curColor);
		itemDesc.SetTextColor(curColor);
	}
	
	/// <summary>
	/// Reloads the cooldown for the given campaign type and hides the cooldown widgets if none is
	/// left; it never shows them.
	/// </summary>
	public virtual void RefreshCoolDown (int campaignType)
	{
		coolTime = PVEManager.instance().GetAllianceBossCoolDownTime(campaignType);
		if  (coolTime <= 0)
			HideAllianceBossCoolDownTime();
	}
	
	private void SetUIObjectVisibleByGroup(UIObject[] uiGroup,bool visible)
	{
		for (int i = 0; i < uiGroup.Length; ++i)
		{
			UIObject uiObject = uiGroup[i];
			uiObject.SetVisible(visible);
		}
	}
	
	/// <summary>
	/// Records the old index before changing it; it only changes the selection and does not itself
	/// rebuild the view.
	/// </summary>
	private void SetToolbarSelectedIndex(int index)
	{
		lastToobarIndex = toolBar.selectedIndex;
		toolBar.selectedIndex = index;
	}
	
	public virtual int GetSelectedIndex()
	{
		return toolBar.selectedIndex;
	}
	
	private bool CheckIsCampaign_AllianceBoss()
	{
		return GetSelectedIndex() == TOOLBAR_INDEX_ALLIENCEBOSS;
	}
	
	private bool CheckIsCampaign_Normal()
	{
		return GetSelectedIndex() == TOOLBAR_INDEX_CAMPAIGN;
	}
	
	private bool CheckIsCampaign_Elite()
	{
		return GetSelectedIndex() == TOOLBAR_INDEX_ELITE;
	}
	
	/// <summary>
	/// Acts only when pages exist and a different page was chosen; it clears every boss's selection
	/// flag and the picked ids before loading the new page.
	/// </summary>
	private void inputPager_Changed (int pageIndex)
	{
		if (inputPager.getTotalPage () > 0 && curPage != pageIndex) {
			selectBossID = - 1;
			selectMapID = - 1;
			for (int i = 0; i < g_allianceBoss.length; i ++) {
				HashObject bossData = g_allianceBoss [i] as HashObject;
				bossData ["selected"].Value = 0;
			}
			ResetDataSource (pageIndex);
		}
	}
	/// <summary>
	/// Shows one page of g_allianceBoss. On the last page the end equals the total count; for
	/// example 32 bosses give 3 pages, page 2 is items 15 to 30 and page 3 is items 30 to 32.
	/// </summary>
	private void ResetDataSource (int pageIndex)
	{
		int maxpage = (g_allianceBoss.length - 1) / pageSize + 1;
		int start = (pageIndex - 1) * pageSize;
		int end = 0;
		if (pageIndex == maxpage) {
			end = start + g_allianceBoss.length - (pageIndex - 1) * pageSize;
		} else {
			end = pageIndex * pageSize;
		}
		Array newDataSource = g_allianceBoss.Slice (start, end);
		scrollAllianceBoss.Clear ();
		scrollAllianceBoss.SetData (newDataSource);		
		scrollAllianceBoss.ResetPos ();	
		curPage = pageIndex;
	}
	
	/// <summary>
	/// Returns the energy object of the current tab, or null on the alliance boss tab.
	/// </summary>
	private PVEEnergy GetEnergyObject()
	{
		PVEEnergy energyObj = null;
		if (CheckIsCampaign_Normal())
			energyObj = PVEManager.instance().energy_normal;
		else if (CheckIsCampaign_Elite())
			energyObj = PVEManager.instance().energy_elite;
		return energyObj;
	}
	
	private void handleBuyEnergy ()
	{
		// The campaign type passed is 1 on the elite tab and 0 otherwise.
		MenuMgr.instance.PushEventDoneDialog(PVEManager.instance().openBuyEnergy(GetCampaignTypeByTabIndex()));
	}

	/// <summary>
	/// Offers the cooldown purchase only when a boss is picked, its cooldown is still running and
	/// the gem check for the configured price passes.
	/// </summary>
	private void handleBuyCoolDown ()
	{
		int campaignType = GetCampaignTypeBySelectedBoss();
		if (campaignType >= 0 && coolTime > 0)
		{
			int price = PVEManager.instance().GetAllianceBossCoolDownPrice(campaignType);
			bool Cansubmit = false;
	    	if (Payment.instance().CheckGems(price)){
	    		Cansubmit = true;	
	    	} 
		    	
		    if (Cansubmit){
		    	MenuMgr.instance.PushEventDoneDialog(PVEManager.instance().openBuyCoolDown(campaignType));
		    }
		}
	}
	
	private void RefreshBoss ()
	{
		RefreshBoss(false);
	}
	
	/// <summary>
	/// Clears the picked boss and every boss's selection flag, then rebuilds the boss tab through a
	/// new drawer. The refresh button stays grey until RefreshAllianceBossCoolDownTime sees 3
	/// seconds have passed since g_refreshTime.
	/// </summary>
	public virtual void RefreshBoss (bool bForce)
	{
		selectMapID = - 1;
		selectBossID = - 1;
		selectedBossCampaignType = -1;
		for (int i = 0; i < g_allianceBoss.length; i ++) {
			HashObject bossData = g_allianceBoss [i] as HashObject;
			bossData ["selected"].Value = 0;
		}
		long nowUnixtime = GameMain.unixtime();
		resetAllianceBoss();
		btnRefresh.changeToGrey();
		g_refreshTime = nowUnixtime;
	}
	
	/// <summary>
	/// Builds a level for the picked boss and opens the march menu. It stops quietly if no boss is
	/// picked or if the boss info, chapter or map cannot be found.
	/// </summary>
	private void AttckBoss ()
	{
		int campaignType = GetCampaignTypeBySelectedBoss();
		if (campaignType >= 0)
		{
			int bossType = fortress.Global.INT32(selectBoss["boss_type"].Value);
			BossInfo bossInfo = AllianceBossGDS.instance().getBossByID(bossType);
			if (bossInfo == null)
				return;
			long bossTrueID = fortress.Global.INT64(selectBoss["mapId"]);
			// The map id divided by 1000 gives the chapter id; for example, map 12005 belongs to
			// chapter 12.
			int cid = (int)(bossTrueID / 1000);
			PVEChapter selchapter = PVEManager.instance().GetPveChapter(cid, campaignType);
			
			PVEMap map = null;
			if (selchapter != null) 
				map = selchapter.getMapbyId((int)bossTrueID);
			
			if (map == null)
				return;
			
			// The level id is the map id's digits followed by "001", so map 12005 gives 12005001.
			long mid = fortress.Global.INT64(bossTrueID + "001");
			int bossid = bossType;
			int level = fortress.Global.INT32(selectBoss["level"].Value);
			long alivetime = fortress.Global.INT64(selectBoss["alive_time"].Value);
			long hp = fortress.Global.INT64(selectBoss["hp"].Value);
			int x = map.abx;
			int y = map.aby;
			int round = fortress.Global.INT32(selectBoss["round"].Value);
			
			HashObject levelObj = PVEManager.instance()
				.CreateAllianceBossDataForPVELevel(mid,(int)bossTrueID,bossid,level,alivetime,hp,x,y,round,campaignType,bossInfo);
			
			PVELevel pveLevel = new PVELevel(levelObj);
			pveLevel.curMapID = (int)bossTrueID;
			MenuMgr.instance.PushMenu("PVEMarchMenu", pveLevel, "trans_pop");
		}
	}
	/// <summary>
	/// Asks PVEManager to check for rewards and opens the rewards menu only if the check set
	/// bRewards.
	/// </summary>
	private void GetRewards ()
	{
		 Action callback =
		 	delegate() {
				Debug.Log("callback + " + PVEManager.instance().bRewards );
				if (PVEManager.instance().bRewards) {
				 MenuMgr.instance.PushMenu("AllianceBossRewards", null, "trans_pop");	
				}
			};
		 PVEManager.instance().CheckAllianceReward(new DelegateCallable(callback));
	}
	
	/// <summary>
	/// Moves the background up to 80 and shows the top frame while the map is open; popSubMenu sets
	/// both back. The chapter PVEManager marks as highlighted for the current tab is then opened.
	/// </summary>
	private void handleClick (){
		bgStartY = 80;
		drawFrameTile = true;
	    framelbl.SetRectWHFromTile();
		PVEManager.instance().RetrieveHighlightChapter(CheckIsCampaign_Elite(), new DelegateCallable((PVEChapter chapter) => pushChapterMenu(chapter)));
	}	
	
	private void pushChapterMenu(PVEChapter chapter, int mid)
	{
		pushChapterMenu(chapter);
	}
	
	/// <summary>
	/// Null chapters are ignored. If the new-chapter badge is showing, the seen flag is stored and
	/// the main chrome icon refreshed. Chapters with no synced history load it first and open in
	/// the callback.
	/// </summary>
	public virtual void pushChapterMenu (PVEChapter _data)
	{
		if (_data == null) return;
		if (newChapter.visible) {
			fortress.Data.SetNewPVEChapter (1);
			if (MenuMgr.getInstance ().MainChrom != null)
				MenuMgr.getInstance ().MainChrom.UpdatePVEIcon ();
		}
		_ClickChapterId = _data.Id;
		//if the data isn't loaded, load it first
		if (!_data.hasSyncHistory) {
			_data.CheckPastPveData (_data.Id, GetCampaignTypeByTabIndex(), new DelegateCallable(openChapter));
		} else {
			openChapter ();
		}
	}
	
	/// <summary>
	/// showPVE changes only when all three campaign keys are present, so it otherwise keeps its
	/// last value. The elite enabled and level flags likewise keep their old value when their keys
	/// are missing. The elite-on flag is always reassigned.
	/// </summary>
	private void InitUnlockConditionBySeed ()
	{
		HashObject seed = GameMain.instance().getSeed();
		if  (seed["campaign_config"] != null &&
			seed["campaign_config"]["pve_enable"]!= null && 
			seed["campaign_config"]["unlock_level"] != null)
		{
			showPVE = fortress.Global.INT32(seed["campaign_config"]["pve_enable"]) != 0 
				&& fortress.Global.INT32(seed["campaign_config"]["unlock_level"]) <= GameMain.instance().getPlayerLevel();
		}
		
		if  (seed["elite_campaign_config"] != null)
		{
			if  (seed["elite_campaign_config"]["elite_pve_enable"]!= null)
			{
				int intEnabled = fortress.Global.INT32(seed["elite_campaign_config"]["elite_pve_enable"]);
				isEnabledEliteCampaign = intEnabled > 0;
			}
			
			if  (seed["elite_campaign_config"]["elite_unlock_level"]!= null)
			{
				int level = fortress.Global.INT32(seed["xp"]["lvl"]);
				limitLevel_Elite = fortress.Global.INT32(seed["elite_campaign_config"]["elite_unlock_level"]);
				isEnoughLevelForElite = level >= limitLevel_Elite;
			}
		}
		
		if (seed["elite_campaign_on"] != null && fortress.Global.INT32(seed["elite_campaign_on"]) > 0) {
			isUnlockedEliteCampaign = true;
		} else {
			isUnlockedEliteCampaign = false;
		}
		
	}
	
	/// <summary>
	/// The elite tab is usable only when all three elite conditions from the seed hold.
	/// </summary>
	private bool CheckCouldEnableEliteCampaign()
	{
		bool canEnable = false;
		canEnable = isEnoughLevelForElite && isUnlockedEliteCampaign && isEnabledEliteCampaign;
		return canEnable;
	}
	
	private int GetCampaignTypeByTabIndex()
	{
		int campaignType = -1;
		if (CheckIsCampaign_Elite())
			campaignType = 1;
		else
			campaignType = 0;
		return campaignType;
	}
	
	/// <summary>
	/// Looks the chapter up again by the stored id, so the result of an async load is used. After
	/// the map menu opens, the story check runs 0.3 seconds later.
	/// </summary>
	private void openChapter ()
	{

		PVEChapter chapter = PVEManager.instance().GetPveChapter(_ClickChapterId, GetCampaignTypeByTabIndex());
		if (chapter == null) return;
		MenuMgr.instance.PushMenu ("PVEMapMenu", chapter, "trans_horiz");
		if (chapter.isPeriodPVE)
			Invoke ("showPeriodStory",0.3f);
		else
			Invoke ("showFTE",0.3f);
	}
	
	private void openPeriodChapter()
	{
	}
	
	/// <summary>
	/// Skipped on low-end devices or when device info is missing. The period story plays only while
	/// the chapter's first level has not been passed.
	/// </summary>
	private void showPeriodStory(){
		Data.DeviceInfo info = global::Datas.instance ().getDeviceInfo ();
		if (info == null || info.LowendDevices ())
			return;
		
		PVEChapter chapter = PVEManager.instance().GetPveChapter(_ClickChapterId, (int)PVEManager.PVECampaignType.Campaign_Chapter_Period);
		if  (chapter.narrative != null && !chapter.HasPassedFirstLevel()){
			HashObject passparam = new HashObject(new Hash{{"narratives",chapter.narrative}});
			passparam["NodeType"] = new HashObject(new Hash{{"NodeType",StoryNodeType.periodChapter}});
			passparam["param"] = new HashObject(new Hash{{"Id",chapter.Id}});
			MenuMgr.instance.PushMenu ("StoryMenu", passparam, "trans_immediate");
		}
	}
	
	/// <summary>
	/// The saved chapter order moves up before the narrative check, so a chapter's story plays only
	/// the first time its order passes the saved one, and a chapter with no narrative still
	/// advances the order.
	/// </summary>
	private void showFTE (){
		Data.DeviceInfo info = global::Datas.instance ().getDeviceInfo ();
		if (info == null || info.LowendDevices ())
			return;
		
		PVEChapter chapter = PVEManager.instance().GetPveChapter(_ClickChapterId, GetCampaignTypeByTabIndex());
		int order = PVEManager.instance().getOrderById(chapter.Id, GetCampaignTypeByTabIndex());
		if (order > fortress.Data.CurPVEChapterOrder ()) {
			fortress.Data.SetCurPVEChapterOrder (order);
			if  (chapter.narrative != null ){
				HashObject passparam = new HashObject(new Hash{{"narratives",chapter.narrative}});
				passparam["NodeType"] = new HashObject(new Hash{{"NodeType",StoryNodeType.pveChapter}});
				passparam["param"] = new HashObject(new Hash{{"Id",chapter.Id}});
				MenuMgr.instance.PushMenu ("StoryMenu", passparam, "trans_immediate");
			}
		}
	}
	
	/// <summary>
	/// Called when the map menu is closed. It re-reads the seed conditions, undoes handleClick's
	/// layout changes and, if the boss tab was active, switches back to the normal campaign tab and
	/// rebuilds it.
	/// </summary>
	public virtual void popSubMenu (bool isBack)
	{
		InitUnlockConditionBySeed();
		MenuMgr.instance.PopMenu ("PVEMapMenu", "trans_immediate");
		bgStartY = 130;
		drawFrameTile = false;
		
		bool hasNewPVEChapter = fortress.Data.HasNewPVEChapter ();
		newChapter.SetVisible (true);
		lockPVE.SetVisible (!showPVE || (!fortress.Data.EnablePVE));
		if (CheckIsCampaign_AllianceBoss ())
		{
			SetToolbarSelectedIndex(TOOLBAR_INDEX_CAMPAIGN);
			if (toolBar.indexChangedFunc != null)
				toolBar.indexChangedFunc(GetSelectedIndex());
		}
	}
	
	/// <summary>
	/// Leaves the map menu for the boss tab. The stored map id and campaign type make the boss
	/// drawer load only that map's active bosses and pick the first one.
	/// </summary>
	public virtual void popAllianceMenu (long mapId,int campaignType)
	{
		MenuMgr.instance.PopMenu ("PVEMapMenu", "trans_immediate");
		bgStartY = 130;
		drawFrameTile = false;
		selectMapID = mapId;
		selectedBossCampaignType = campaignType;
		newAllianceBoss.SetVisible (false);
		newAllianceMask.SetVisible (false);
		
		SetToolbarSelectedIndex(TOOLBAR_INDEX_ALLIENCEBOSS);
		if (toolBar.indexChangedFunc != null)
			toolBar.indexChangedFunc(GetSelectedIndex());
	}
	
	public override void DrawItem ()
	{
		if (!g_isGetItems) {
			g_isGetItems = true;
		}
		// The frame is drawn only while a chapter map is open; see handleClick and popSubMenu.
		if (drawFrameTile) {
			Rect frameRect = frameTop.rect;
			frameRect.y = 70;
			frameTop.rect = frameRect;
			frameTop.Draw ();
		}
		controller.DrawItems ();
		menuHead.Draw ();
		toolBar.Draw ();
		newChapter.Draw ();
		lockPVE.Draw ();
		eliteUI_lockPVE.Draw();
		// The reward flash alpha moves between 0.3 and 1.0 at flashAlphaSpeed per second; at speed
		// 1, one rise from 0.3 to 1.0 takes 0.7 seconds.
		if (bShowFlash)
        {
			if (curFlashDir == 0)
			{
				curFlashAlpha+=flashAlphaSpeed * Time.deltaTime;
				if (curFlashAlpha >= 1.0f)
				{
					curFlashDir = 1;
				}
			}else{
				curFlashAlpha-=flashAlphaSpeed * Time.deltaTime;
				if (curFlashAlpha <= 0.3f)
				{
					curFlashDir = 0;
				}
			}
			// The GUI alpha is set only for the flash label and then restored, so later draws are
			// not faded.
			float oldAlpha = GUI.color.a;
			float curAlpha = curFlashAlpha;
			Color curColor = GUI.color;
			curColor.a = curAlpha;
			GUI.color = curColor;
			flashLabel.Draw();
			float restoreAlpha = oldAlpha;
			Color restoreColor = GUI.color;
			restoreColor.a = restoreAlpha;
			GUI.color = restoreColor;
        }
	}

	/// <summary>
	/// Draws the object again 10 pixels right and down in translucent black as a drop shadow, then
	/// restores its rect and the GUI color.
	/// </summary>
	private void DrawShadow (UIObject uiObject){
		
		Color oldcolor = GUI.color;
		GUI.color = new Color (0, 0, 0, 0.64f);
		
		Rect oldrect = uiObject.rect;
		Rect newrect = oldrect;
		newrect.x += 10;
		newrect.y += 10;
		uiObject.rect = newrect;
		uiObject.Draw ();
		uiObject.rect = oldrect;
		
		GUI.color = oldcolor;
	}
	
	/// <summary>
	/// Shows the energy as up to three digit textures, with EnergyNum1 as the ones digit. For
	/// example, 123 shows 3, 2 and 1 at x 456, 438 and 420, while 7 shows only the ones digit at x
	/// 440.
	/// </summary>
	private void updateNum (int energy)
	{
		if (energy < 10) {
			EnergyNum1.SetVisible (true);
			EnergyNum1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy);
			EnergyNum2.SetVisible (false);
			EnergyNum3.SetVisible (false);
			EnergyNum1.rect.x = 440;
		} else if(energy < 100){
			EnergyNum1.SetVisible (true);
			EnergyNum1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy % 10);
			EnergyNum2.SetVisible (true);
			EnergyNum2.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy / 10);
			EnergyNum3.SetVisible (false);		
			EnergyNum1.rect.x = 450;
			EnergyNum2.rect.x = 432;
		} else {
			EnergyNum1.SetVisible (true);
			EnergyNum1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy % 100 % 10);
			EnergyNum2.SetVisible (true);
			EnergyNum2.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy % 100 / 10);
			EnergyNum3.SetVisible (true);
			EnergyNum3.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/icon/" + energy / 100);
			EnergyNum1.rect.x = 456;
			EnergyNum2.rect.x = 438;
			EnergyNum3.rect.x = 420;
		}	
	}
	
	/// <summary>
	/// Runs only on the campaign tabs. While isEnergyLimited is false it shows the buy button and
	/// the refill countdown, blank when no time is left; when it is true it hides the buy controls
	/// and shows the full-stamina text.
	/// </summary>
	private void UpdateEnergy ()
	{
		if (!CheckIsCampaign_AllianceBoss()) {
			PVEEnergy energyObj = PVEManager.instance().GetCurEnergy(GetCampaignTypeByTabIndex());
			if (energyObj != null) {
				long time = PVEManager.instance().getEnergyTimeRemaining(energyObj);
				int energy = energyObj.GetCurEnergy();
				long nowTime = GameMain.unixtime();
				if (!PVEManager.instance().isEnergyLimited(energyObj)) {
					this.timeRemaining.SetVisible (true);
					this.EnergyAddBG.SetVisible (true);
					this.btnAddEnergy.SetVisible (true);
					if (time > 0) {
						this.timeRemaining.txt = timeFormat (time);
					} else {
						this.timeRemaining.txt = "  ";
					}
				} else {
					this.EnergyAddBG.SetVisible (false);
					this.btnAddEnergy.SetVisible (false);
					this.timeRemaining.txt = fortress.Data.getArString ("Pve.StaminaFull");
				}
				updateNum (energy);
			}
		}
	}
	
	/// <summary>
	/// The boss cooldown counts down only on the boss tab. The period chapter countdown and its
	/// spinning light update every frame while a period chapter exists.
	/// </summary>
	public override void Update ()
	{
		menuHead.Update ();
		controller.u_Update();

		UpdateEnergy ();
		
		if (CheckIsCampaign_AllianceBoss())
			RefreshAllianceBossCoolDownTime();
		
		PVEManager.PeriodChapterInfo periodChapter = PVEManager.instance().GetPeriodChapterInfo();
		if  (periodChapter != null)
		{
			timeLeft.txt =  periodChapter.FormatTimeLeft();
	        flashBackLight.Update();
		}
	}
	
	/// <summary>
	/// Subtracts the seconds elapsed since getAllianceBossTime from the stored cooldown, clamps at
	/// 0 and writes it back to PVEManager. For example, 120 left and 2 seconds elapsed stores 118.
	/// With no boss picked, the attack button is greyed instead.
	/// </summary>
	private void RefreshAllianceBossCoolDownTime()
	{
		int campaignType = GetCampaignTypeBySelectedBoss();
		if (campaignType >= 0)
		{
			long nowtime = GameMain.unixtime();
			coolTime = PVEManager.instance().GetAllianceBossCoolDownTime(campaignType);
			if  (coolTime > 0)
			{
			long changetime = nowtime - getAllianceBossTime;
			coolTime -= changetime;
			if (coolTime < 0)
				coolTime = 0;
			PVEManager.instance().SetAllianceBossCoolDownTime(campaignType,coolTime);
			coolDownTime.txt = fortress.Global.timeFormatStr(coolTime);
			getAllianceBossTime = nowtime;
			ShowAllianceBossCoolDownTime();
			}else{
				PVEManager.instance().SetAllianceBossCoolDownTime(campaignType,0);
				HideAllianceBossCoolDownTime();				
			}
			if (nowtime - g_refreshTime >= 3)
				btnRefresh.changeToBlue();
		}else{
			btnAttack.changeToGrey();
		}
	}
	
	/// <summary>
	/// On the normal tab, a locked or disabled campaign title is reapplied each fixed step; the
	/// coming-soon text wins because it is assigned last.
	/// </summary>
	public override void FixedUpdate ()
	{
		controller.u_FixedUpdate();
		if (CheckIsCampaign_Normal()){
			if(!showPVE){
				itemTitle.txt = fortress.Data.getArString("Pve.FeaturedLocked");
				iconWomen.mystyle.normal.background = TextureMgr.instance().LoadTexture ("Quest_Morgause", TexturePath.DECORATION);
				itemTitle.rect.y = 161;
				itemTitle.mystyle.alignment = TextAnchor.MiddleCenter;
				itemTitle.font = FontType.ButtonBlue20;
			}
			if (!fortress.Data.EnablePVE)
				itemTitle.txt = fortress.Data.getArString("Common.ComingSoon");
		}
	}
	
	/// <summary>
	/// Clears the lists, restores the city music and cancels pending Invoke calls, including a
	/// delayed march report. A march result whose report was never opened is then shown through
	/// OnpenMarchReportOnClose.
	/// </summary>
	public override void OnPopOver ()
	{
		scrolllistChapters.Clear();
		eliteUI_scrollListChapter.Clear();
		g_chapterList.clear();
		g_allianceBoss.Clear();
		scrollAllianceBoss.Clear();
        // play city scence music
        GameMain.instance().PlaySceneMusic();
        UIObject.TryDestroy(menuHead);
        menuHead = null;
        menuOpen = false;
		controller.clear();
		CancelInvoke ();
		if (!g_openReport) {
			OnpenMarchReportOnClose();
		}
		marchResult = null;
	}
	
	/// <summary>
	/// Resets the layout, reads the unlock conditions and boss cooldown prices from the seed, then
	/// chooses a tab from param and builds it.
	/// </summary>
	public override void OnPush (object param)
	{
		menuHead.setTitle (string.Empty);
		toolBar.SetVisible(true);
		bgStartY = 130;
		componentRec.rect.y = 50;
		itemTitle.txt = string.Empty;
		itemDesc.txt = string.Empty;
		selectMapID = -1;
		g_openReport = false;
		newAllianceBoss.SetVisible(false);
		newAllianceMask.SetVisible(false);
		base.OnPush(param);
        menuOpen = true;
		InitUnlockConditionBySeed();
		Texture2D asset = (Texture2D)TextureMgr.instance().LoadTexture ("Textures/UI/background/ui_paper_bottom");
		
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite (asset, null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect ("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";
		// Number of background tiles needed to cover the menu height, rounded up: height 960 with
		// 300-high tiles gives (959 / 300) + 1, so 4.
		repeatTimes = (int)((rect.height - 1) / bgMiddleBodyPic.rect.height + 1);
		
		frameTop.spt = TextureMgr.instance ().BackgroundSpt ();
		frameTop.rect = frameTop.spt.GetTileRect ("frame_metal_top");
		Rect frameRect = frameTop.rect;
		frameRect.y = 70;
		frameRect.x = 0;
		frameTop.rect = frameRect;
		frameTop.name = "frame_metal_top";
		
		btnGoto.SetVisible (false);
		
		drawFrameTile = false;
		framelbl.tile = frameTop;
		framelbl.useTile = true;
		framelbl.SetRectWHFromTile ();
		
		newChapter.SetVisible (true);
		
		bool enabelPve = false;
		HashObject seed = GameMain.instance().getSeed();
		if  (seed["campaign_config"] != null &&
			seed["campaign_config"]["pve_enable"]!= null)
			enabelPve = fortress.Global.INT32(seed["campaign_config"]["pve_enable"]) != 0;
		
		lockPVE.SetVisible (!showPVE || (!enabelPve));
		
		scrolllistChapters.SetVisible (showPVE);
		timeRemaining.SetVisible (showPVE);
		chapterTitle.SetVisible (showPVE);
		chapterGoto.SetVisible (showPVE);
		EnergyHeart.SetVisible (showPVE);
		EnergyNum1.SetVisible (false); 
		EnergyNum2.SetVisible (false); 
		EnergyNum3.SetVisible (false);
		EnergyAddBG.SetVisible (false);
		btnAddEnergy.SetVisible (false);
		timeRemaining.txt = string.Empty;
		
		// A table holding "lid" opens the boss tab; the level id divided by 1000 is kept as the
		// map id.
		if (param as Hashtable != null && (param as Hashtable)["lid"] != null) {
			SetToolbarSelectedIndex(TOOLBAR_INDEX_ALLIENCEBOSS);
			long mapId = fortress.Global.INT64 ((param as Hashtable)["lid"]);
			mapid = (int)(mapId / 1000);
			int cid = mapid / 1000;
			bOpenPVE = true;
		}
		
		if  (seed != null)
		{
			if (seed["apResetCdGem"] != null)
				PVEManager.instance().SetAllianceBossCoolDownPrice((int)PVEManager.PVECampaignType.Campaign_Chapter,fortress.Global.INT32(seed["apResetCdGem"].Value));
			
			if (seed["apEliteResetCdGem"] != null)
				PVEManager.instance().SetAllianceBossCoolDownPrice((int)PVEManager.PVECampaignType.Campaign_Chapter_Elite,fortress.Global.INT32(seed["apEliteResetCdGem"].Value));
			
			// Boss data from the seed is applied only once PVEManager reports g_initOK.
			if  (seed["activeApLevel"]!= null && PVEManager.instance().g_initOK)
				PVEManager.instance().UpdateAllianceBoss(seed["activeApLevel"],(int)PVEManager.PVECampaignType.Campaign_Chapter);
			
			if  (seed["activeApEliteLevel"] != null && PVEManager.instance().g_initOK)
				PVEManager.instance().UpdateAllianceBoss(seed["activeApEliteLevel"],(int)PVEManager.PVECampaignType.Campaign_Chapter_Elite);
		}
		eliteUI_lockPVE.SetVisible(!CheckCouldEnableEliteCampaign());
		int toolbarIndex = TOOLBAR_INDEX_CAMPAIGN;
		// Without a parameter the elite tab opens when it is usable, otherwise the normal campaign
		// tab.
		toolbarIndex = CheckCouldEnableEliteCampaign()?TOOLBAR_INDEX_ELITE:TOOLBAR_INDEX_CAMPAIGN;
		// Any non-null parameter overrides the default tab: 0 or 1 picks that tab, 2 picks the
		// alliance boss tab, and larger values also pick that tab and are kept as the map id to
		// focus; a table (a level id, handled above) keeps the alliance boss tab.
		if (param != null)
		{
			int paramIndex = (param as Hashtable) != null ? TOOLBAR_INDEX_ALLIENCEBOSS : fortress.Global.INT32(param);
			if  (paramIndex <= TOOLBAR_INDEX_ELITE)
				toolbarIndex = paramIndex;
			else {
				toolbarIndex = TOOLBAR_INDEX_ALLIENCEBOSS;	
				if (paramIndex > TOOLBAR_INDEX_ALLIENCEBOSS)
					selectMapID = paramIndex;
			}
		}
		SetToolbarSelectedIndex(toolbarIndex);
		// Called directly so the chosen tab's drawer builds the view.
		indexChangedFunc(toolbarIndex);
	}

	private void InitComponetForCampaign ()
	{
		bShowFlash = false;
		selectBossID = - 1;
		selectMapID = - 1;
		titleRec.rect.x = 60;
		timeLeft.SetVisible (false);
		iconChest.SetVisible (false);	
		iconChestShadow.SetVisible (false);
		flashBackLight.SetVisible (false);
		iconWomen.SetVisible (false);
		timeRemaining.SetVisible (true);
		timeRemaining.txt = string.Empty;
	}
	
	/// <summary>
	/// Returns -1 unless a boss is picked and its "selected" flag is 1; otherwise returns the
	/// boss's "type" value as the campaign type.
	/// </summary>
	public virtual int GetCampaignTypeBySelectedBoss()
	{
		return (selectBoss == null || fortress.Global.INT32(selectBoss["selected"].Value) != 1) ? - 1 : fortress.Global.INT32(selectBoss["type"]);
	}
	
	// The drawer of the window kind on show (campaign, elite campaign, alliance boss).
	private IWindowerDrawer currentWindowDrawer;

	/// <summary>
	/// Each reset creates a new drawer for the tab and runs it. The campaign drawers finish their
	/// work in a data callback, so ResetFontColor runs before that data arrives.
	/// </summary>
	public virtual void resetCampaignUI ()
	{
		currentWindowDrawer = new WindowDrawer_Campaign_Normal();
		currentWindowDrawer.SetWindow(this);
		currentWindowDrawer.DrawComponents();
		ResetFontColor();
	}
	
	private void resetEliteCampaignUI ()
	{
		
		currentWindowDrawer = new WindowDrawer_Campaign_Elite();
		currentWindowDrawer.SetWindow(this);
		currentWindowDrawer.DrawComponents();
		ResetFontColor();
	}
	
	private void resetAllianceBoss ()
	{
		currentWindowDrawer = new WindowDrawer_AllianceBoss();
		currentWindowDrawer.SetWindow(this);
		currentWindowDrawer.DrawComponents();
	}
	
	/// <summary>
	/// Builds the view for the chosen tab. The elite tab is checked in order for enabled, unlocked
	/// and player level, and the first failure shows a dialog. The boss tab needs alliance data in
	/// the seed. Each dialog's button runs OnRefusedAndReturnNomral.
	/// </summary>
	protected virtual void indexChangedFunc(int index)
	{
		if (index == TOOLBAR_INDEX_CAMPAIGN)
		{
			resetCampaignUI();
		}
		else if (index == TOOLBAR_INDEX_ELITE)
		{		
			if (!isEnabledEliteCampaign)
			{
				Hashtable dialogParam = new Hashtable
				{
					{"Msg", fortress.Data.getArString("Common.ComingSoon")},
					{"isShowCloseButton", false},
					{"isShowInputText", false},
					{"btnHandler", new Action(OnRefusedAndReturnNomral)},
					{"btnTxt", fortress.Data.getArString ("Common.OK_Button")},
				};
				PushEventDoneDialog(dialogParam, new Action(OnRefusedAndReturnNomral));
				return;
			}
			
			if (!isUnlockedEliteCampaign)
			{
				Hashtable dialogParam = new Hashtable
				{
					{"Msg", fortress.Data.getArString("Campaign.EliteCampaignUnlock")},
					{"isShowCloseButton", false},
					{"isShowInputText", false},
					{"btnHandler", new Action(OnRefusedAndReturnNomral)},
					{"btnTxt", fortress.Data.getArString ("Common.OK_Button")},
				};
				PushEventDoneDialog(dialogParam, new Action(OnRefusedAndReturnNomral));
				return;
			}
			
			if (!isEnoughLevelForElite)
			{
				Hashtable dialogParam = new Hashtable
				{
					{"Msg", fortress.Data.getArString("ElitePve.FeaturedLocked",new KArray(limitLevel_Elite.ToString()))},
					{"isShowCloseButton", false},
					{"isShowInputText", false},
					{"btnHandler", new Action(OnRefusedAndReturnNomral)},
					{"btnTxt", fortress.Data.getArString ("Common.OK_Button")},
				};
				PushEventDoneDialog(dialogParam, new Action(OnRefusedAndReturnNomral));
				return;
			}
				
			resetEliteCampaignUI();
		}
		else if (index == TOOLBAR_INDEX_ALLIENCEBOSS)
		{
            // Stamping the refresh time here keeps the refresh button grey for 3 seconds after
            // entering the tab.
            g_refreshTime = GameMain.unixtime();
            object alliances = GameMain.instance().getSeed()["allianceDiplomacies"];
			bool bAlliances = false;
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(alliances))
				bAlliances = true;
			if (!bAlliances)
			{
				Hashtable dialogParam = null;
				 dialogParam = new Hashtable
				{
					{"Msg", fortress.Data.getArString("Allianceboss.noalliance")},
					{"isShowCloseButton", false},
					{"isShowInputText", false},
					{"btnHandler", new Action(OnRefusedAndReturnNomral)},
					{"btnTxt", fortress.Data.getArString ("Common.OK_Button")},
				};
				PushEventDoneDialog(dialogParam, new Action(OnRefusedAndReturnNomral));
			}
			else 
			{
				UnselectBoss();
				resetAllianceBoss();
			}
		}
	}
	
	/// <summary>
	/// Sets the shared done dialog's layout and clears its old callback before pushing it with the
	/// given parameters.
	/// </summary>
	private void PushEventDoneDialog(Hashtable dialogparam, Action callback)
	{
		EventDoneDialog doneDialog = MenuMgr.instance.getEventDoneDialog();
		doneDialog.DisableLabels();
		doneDialog._callBack = null;
		doneDialog.setLayout(600, 380);
		doneDialog.setMsgLayout(70, 140, 0, 100);
		doneDialog.btnConfirm.rect = new Rect(160, 251, 280, 80);
		MenuMgr.instance.PushEventDoneDialog(dialogparam);
	}
	
	/// <summary>
	/// Coroutine that waits until the menu transition state reaches Show before pushing the dialog.
	/// </summary>
	private IEnumerator OpenInputPage(Hashtable _table)
	{
		while (MenuMgr.instance.GetTranState() != MENUSTATE.Show) {
			yield return null;	
		}
		MenuMgr.instance.PushEventDoneDialog(_table);
	}
	
	/// <summary>
	/// Closes the message box and puts the toolbar selection back on the normal campaign tab.
	/// </summary>
	private void OnRefusedAndReturnNomral()
	{
		Debug.Log("+++OnRefusedAndReturnNomral");
		MenuMgr.instance.PopMenu(string.Empty);//Close MessageBox
		SetToolbarSelectedIndex(TOOLBAR_INDEX_CAMPAIGN);
	}
	
	/// <summary>
	/// levelID / 1000 (cid) is passed as the map id and cid / 1000 (mid) as the chapter id; for
	/// example 12005001 gives 12005 and 12. If the picked boss matches, it is marked as attacked;
	/// otherwise the boss is picked first. Nothing happens outside the boss tab.
	/// </summary>
	public virtual void SetBossAttack (long levelID,int campaignType)
	{
		int bossTrueID = 0;
	    int cid = (int)(levelID / 1000);
		int mid = cid / 1000;
		PVEChapter chapter = PVEManager.instance().GetPveChapter(mid,campaignType);
		if (chapter != null) 
		{
			PVEMap map = chapter.getMapbyId(cid);
			if (map != null)bossTrueID = map.allianceBossTrueID;
		}
		
		if (CheckIsCampaign_AllianceBoss () && selectBossItem != null && selectBossID == bossTrueID && selectBossItem.CampaignType == campaignType) {
			selectBossItem.SetBossAttack();
			selectMapID = -1;
		}else if (CheckIsCampaign_AllianceBoss () && levelID != 0){
			SelectBoss (bossTrueID,campaignType);
			if  (selectBossItem != null)
				selectBossItem.SetBossAttack();
			selectMapID = -1;
		}
	}
	
	/// <summary>
	/// Clears the selection only if the given id is the one currently picked.
	/// </summary>
	public virtual void ClearSelect(int bossTrueID)
	{
		if (bossTrueID == selectBossID) {
			selectBossID = -1;
			selectBoss = null;
			selectBossItem = null;
			selectedBossCampaignType = -1;
		}
	}
	
	/// <summary>
	/// Re-enables the boss buttons. For each march of type 11 that has fight data, it opens the
	/// battle report with the player as attacker, then asks for a seed update.
	/// </summary>
	private void OnpenMarchReportOnClose()
	{
		btnRefresh.changeToBlue();
		btnGetReward.changeToBlue();
		btnAttack.changeToBlue();
		if (marchResult != null) {
			Array keys = _Global.GetObjectKeys(marchResult);
			int mapid;
			mapid = 0;
			HashObject seed = GameMain.instance().getSeed();
			for (int i = 0; i < keys.length; i ++) {
				// Each result key is split on 'c' and the part at index 1 is parsed as a number.
				mapid = fortress.Global.INT32((keys [i] as string).Split(new char[]{'c'})[1]);
				Array subkeys = _Global.GetObjectKeys(marchResult[keys[i] as string]);
				for (int j = 0; j < subkeys.length; j ++) {
					HashObject curreport = marchResult [keys [i] as string][subkeys [j] as string];
					if (curreport["marchType"] != null && fortress.Global.INT32 (curreport["marchType"]) == 11) {
						if (marchResult [keys [i] as string] [subkeys [j] as string] ["fght"] != null) {
							string atknm = seed["players"] ["u" + global::Datas.instance ().tvuid ()] ["n"].Value as string;
							HashObject header = new HashObject(new Hash{{"atknm",atknm},{"defnm",fortress.Data.getArString("Common.Enemy")}});
							HashObject data = marchResult [keys [i] as string] [subkeys [j] as string];
							Hashtable ht = new Hashtable () {{"data", data}, {"header", header}};
							MenuMgr.getInstance ().PushMenu ("SubEmailDetail", ht, "trans_pop");
						}
					}
				}
		    }
			UpdateSeed.instance().update_seed_ajax(true, null);
		}
	}
	
	/// <summary>
	/// Runs 3 seconds after a boss march. A win opens the win menu and keeps the report in
	/// resultData for OpenResult; any other result opens the report at once and sets g_openReport.
	/// It then updates the seed, refreshes the boss list and re-enables the buttons.
	/// </summary>
	public virtual void OnpenMarchReport ()
	{
		if (marchResult != null) {
			Array keys = _Global.GetObjectKeys(marchResult);
			int mapid;
			mapid = 0;
			HashObject seed = GameMain.instance().getSeed();
			for (int i = 0; i < keys.length; i ++) {
				mapid = fortress.Global.INT32((keys [i] as string).Split(new char[]{'c'})[1]);
				Array subkeys = _Global.GetObjectKeys(marchResult[keys[i] as string]);
				for (int j = 0; j < subkeys.length; j ++) {
					HashObject curreport = marchResult [keys [i] as string][subkeys [j] as string];
					if (curreport["marchType"] != null && fortress.Global.INT32 (curreport["marchType"]) == 11) {
						if (marchResult [keys [i] as string] [subkeys [j] as string] ["fght"] != null) {
							string atknm = seed["players"] ["u" + global::Datas.instance ().tvuid ()] ["n"].Value as string;
							HashObject header = new HashObject(new Hash{{"atknm",atknm},{"defnm",fortress.Data.getArString("Common.Enemy")},{"battle",1}});
							HashObject data = marchResult [keys [i] as string] [subkeys [j] as string];
							Hashtable ht = new Hashtable () {{"data", data}, {"header", header}};
							if (data ["winner"] != null && fortress.Global.INT32(data ["winner"].Value) == 1 ){
								int bossType = 0;
								if  (data["boss_type"] != null)
								{
									bossType = fortress.Global.INT32(data["boss_type"].Value);
									int eliteCampaignType = 0;
									if  (data["eliteAlliance"] != null)eliteCampaignType = fortress.Global.INT32(data["eliteAlliance"].Value);
									BossInfo bossInfo = AllianceBossGDS.instance().getBossByID(bossType);
									if  (bossInfo != null)MenuMgr.instance.PushMenu ("AllianceWinMenu",new Hash{{"allianceBoss",bossInfo},{"campaignType",eliteCampaignType}},"trans_pop");
								}
								resultData = ht;
							}
							else
							{
								g_openReport = true;
								MenuMgr.getInstance ().PushMenu ("SubEmailDetail", ht, "trans_pop");
							}
						}
					}
				}
			}
			UpdateSeed.instance().update_seed_ajax(true, null);
			RefreshBoss(true);
			btnRefresh.changeToBlue();
			btnGetReward.changeToBlue();
			btnAttack.changeToBlue();
		}
	}
	
	public virtual void OpenResult ()
	{
		g_openReport = true;
		MenuMgr.getInstance ().PushMenu ("SubEmailDetail", resultData, "trans_pop");
	}
	
	/// <summary>
	/// Greys the boss buttons while the march is resolving. OnPopOver cancels this delayed call if
	/// the menu closes first.
	/// </summary>
	public virtual void OnAllianceBossMarch(HashObject result)
	{
		marchResult = result;
		btnRefresh.changeToGrey();
		btnGetReward.changeToGrey();
		btnAttack.changeToGrey();
		Invoke ("OnpenMarchReport", 3);
	}
	
	/// <summary>
	/// Marks as selected only the boss whose id and type match and whose status is 1, clears the
	/// flag on all others and finds the matching list item. selectBossID is set and the attack
	/// button turns blue even if nothing matched.
	/// </summary>
	public virtual void SelectBoss (int bossID,int campaignType)
	{
		int i = 0;
		for (; i < g_allianceBoss.length; i ++) {
			HashObject bossData = g_allianceBoss [i] as HashObject;
			int bId = fortress.Global.INT32 (bossData ["id"]);
			int cType = fortress.Global.INT32 (bossData ["type"].Value);
			int status = fortress.Global.INT32 (bossData ["status"].Value);
			if (bossID == bId && campaignType == cType && status == 1) {
				bossData ["selected"].Value = 1;
				selectBoss = bossData;
				RefreshAllianceBossCoolDownTime();
			} else
				bossData ["selected"].Value = 0;
		}
		
		i = 0;
		for (; i < scrollAllianceBoss.items.length; i ++) {
			AllianceBossItem item = scrollAllianceBoss.items [i] as AllianceBossItem;
			if (item.bossTrueID == bossID && item.CampaignType == campaignType) {
				selectBossItem = item;
			}
		}
		selectBossID = bossID;
		btnAttack.changeToBlue();
	}

    private void UnselectBoss()
    {
        selectBoss = null;
        selectBossID = -1;
    }

	private void ShowAllianceBossCoolDownTime ()
	{
		btnCooldown.SetVisible(true);
		coolDwonBG.SetVisible(true);
		coolDownTime.SetVisible(true);
		titleRec.SetVisible(true);
	}
	
	private void HideAllianceBossCoolDownTime ()
	{
		btnCooldown.SetVisible(false);
		coolDwonBG.SetVisible(false);
		coolDownTime.SetVisible(false);
		titleRec.SetVisible(false);
	}
	
	public virtual void EnableScrollist (bool bEnable)
	{
		scrollAllianceBoss.updateable = bEnable;
	}
	
	/// <summary>
	/// Falls back to the boss list on any tab other than the two campaign tabs.
	/// </summary>
	private ScrollList GetCurrentScrollList()
	{
		ScrollList scroll = null;
		if (CheckIsCampaign_Normal())
			scroll = scrolllistChapters;
		else if (CheckIsCampaign_Elite())
			scroll = eliteUI_scrollListChapter;
		else
			scroll = scrollAllianceBoss;
		return scroll;
	}
	
	/// <summary>
	/// With a period chapter, shows its name, countdown, icon, description and chest with a
	/// spinning light; otherwise shows the current chapter name.
	/// </summary>
	private void ShowTimePve()
	{
		this.timeLeft.SetVisible(false);
		this.iconChest.SetVisible(false);
		this.iconChestShadow.SetVisible(false);
		this.flashBackLight.SetVisible(false);
		
		PVEManager.PeriodChapterInfo pci = PVEManager.instance().GetPeriodChapterInfo();
		if (pci != null) {
			this.itemTitle.txt = pci.GetName();
			this.timeLeft.SetVisible(true);
			this.timeLeft.txt = pci.FormatTimeLeft();
			this.itemTitle.rect.y = 120;
			this.itemTitle.mystyle.alignment = TextAnchor.MiddleLeft;
			this.itemTitle.font = fortress.FontType.Button20;
			this.iconWomen.mystyle.normal.background = TextureMgr.instance().LoadTexture (pci.icon, TexturePath.DECORATION);
			this.itemDesc.SetVisible (true);
			this.itemDesc.txt = pci.GetDesc();
			this.iconChest.SetVisible(true);
			this.iconChestShadow.SetVisible(true);
			this.flashBackLight.SetVisible(true);
			this.flashBackLight.Begin();
		}
		else
			ShowChapterName();
	}
	
	private void ShowChapterName()
	{
		if (PVEManager.instance().CurrentChapter() != null)
			this.itemTitle.txt = PVEManager.instance().CurrentChapter().Name;
		else
			this.itemTitle.txt = string.Empty;
		this.iconWomen.mystyle.normal.background = TextureMgr.instance().LoadTexture ("Quest_Morgause", TexturePath.DECORATION);
		this.itemTitle.rect.y = 161;
		this.itemTitle.mystyle.alignment = TextAnchor.MiddleCenter;
		this.itemTitle.font = fortress.FontType.ButtonBlue20;
		this.itemDesc.SetVisible(false);
	}
	
	/// <summary>
	/// Rebuilds the chapter list for the current campaign tab. A separator entry is inserted before
	/// the first chapter and each time the group id changes, so groups 1, 1, 2 give [sep 1, ch, ch,
	/// sep 2, ch]. The first entry's group is read before the loop, so the list must hold at least
	/// one chapter.
	/// </summary>
	private void UpdateChapterList()
	{
		if (CheckIsCampaign_Normal() || CheckIsCampaign_Elite())
		{
			Array _List = PVEManager.instance().GetChaptersArray(GetCampaignTypeByTabIndex());
			
			g_chapterList.clear();
			int groupid = (_List[0] as PVEChapter).groupID;
			PVEChapter chapter = new PVEChapter(null,GetCampaignTypeByTabIndex());
			chapter.groupID = groupid;
			chapter.bGroupSep = true;
			g_chapterList.push(chapter);
			
			for (int i = 0;i < _List.length; i++)
			{
				PVEChapter ct = _List[i] as PVEChapter;
				int ctgroupid = ct.groupID;
				if  (groupid != ctgroupid)
				{
					chapter = new PVEChapter(null,GetCampaignTypeByTabIndex());
					chapter.bGroupSep = true;
					chapter.groupID = ctgroupid;
					g_chapterList.push(chapter);
					groupid = ctgroupid;
				}
				g_chapterList.push(ct);
			}
	
			this.GetCurrentScrollList().SetData(g_chapterList);
			
			this.btnGoto.SetVisible(showPVE);
			this.GetCurrentScrollList().SetVisible(showPVE);
			this.chapterTitle.SetVisible(showPVE);
			this.chapterGoto.SetVisible(showPVE);
		}
	}

	/// <summary>
	/// Formats seconds as hours and minutes when at least an hour remains, otherwise as minutes and
	/// seconds or seconds alone: 3725 gives "1h2m", 125 gives "2m5s", 45 gives "45s" and 0 gives
	/// "".
	/// </summary>
	private string timeFormat (long ut)
	{
		TimeSpan ts = new TimeSpan (ut * TimeSpan.TicksPerSecond);
		int hour = Mathf.FloorToInt ((float)ts.TotalHours);
		return hour > 0 ? hour + "h" + ts.Minutes + "m" : 
			ts.Minutes < 1 ? ts.Seconds < 1 ? "" : ts.Seconds + "s" : ts.Minutes + "m" + ts.Seconds + "s";
	}

	/// <summary>
	/// Sets the title from the period chapter when one exists, otherwise from the current chapter,
	/// then rebuilds the grouped list the same way as UpdateChapterList.
	/// </summary>
	public virtual void updateCurChapter ()
	{
		if (PVEManager.instance().GetPeriodChapterInfo() != null)
			this.itemTitle.txt = PVEManager.instance().GetPeriodChapterInfo().GetName();
		else
			this.itemTitle.txt = PVEManager.instance().CurrentChapter().Name;
		
		Array _List = PVEManager.instance().GetChaptersArray(GetCampaignTypeByTabIndex());
		
		g_chapterList.clear();
		int groupid = (_List[0] as PVEChapter).groupID;
		PVEChapter chapter = new PVEChapter(null,GetCampaignTypeByTabIndex());
		chapter.groupID = groupid;
		chapter.bGroupSep = true;
		g_chapterList.push(chapter);
		
		for (int i = 0;i < _List.length; i++)
		{
			PVEChapter ct = _List[i] as PVEChapter;
			int ctgroupid = ct.groupID;
			if  (groupid != ctgroupid)
			{
				chapter = new PVEChapter(null,GetCampaignTypeByTabIndex());
				chapter.bGroupSep = true;
				chapter.groupID = ctgroupid;
				g_chapterList.push(chapter);
				groupid = ctgroupid;
			}
			g_chapterList.push(ct);
		}
		this.GetCurrentScrollList().SetData(g_chapterList);
	}
	
	public override void DrawBackground ()
	{
		DrawMiddleBg();
	}
	
	public override INavigatorController getmyNavigator ()
	{
		return controller;	
	}
	
	//--Components State Control Object classes--
	[System.Serializable]
	private class IWindowerDrawer
	{
		protected CampaignMenu menu;
		
		public virtual void SetWindow(CampaignMenu param)
		{
			this.menu = param;
		}
		
		public virtual void DrawComponents()
		{
			InitComponents();
		}
		
		protected virtual void InitComponents()
		{
		}
	}
	
	[System.Serializable]
	private class WindowDrawer_Campaign : IWindowerDrawer
	{
		/// <summary>
		/// Resets the shared campaign widgets, then starts the data request whose callback fills
		/// the tab.
		/// </summary>
		protected override void InitComponents()
		{
			menu.bShowFlash = false;
			menu.selectBossID = -1;
			menu.selectMapID = -1;
			menu.titleRec.rect.x = 60;
			menu.timeLeft.SetVisible (false);
			menu.iconChest.SetVisible (false);	
			menu.iconChestShadow.SetVisible (false);
			menu.flashBackLight.SetVisible (false);
			menu.iconWomen.SetVisible (false);
			menu.timeRemaining.SetVisible (true);
			menu.timeRemaining.txt = string.Empty;
			
			SendRequestForPVEData();
		}
		
		protected virtual void SendRequestForPVEData ()
		{
		}
		
		protected virtual bool CheckNeedSyncPveData()
		{
			return true;
		}
		
		protected virtual void ResetComponentByPveData()
		{
		}
	}
	
	[System.Serializable]
	private class WindowDrawer_Campaign_Normal : WindowDrawer_Campaign
	{
		/// <summary>
		/// Data callback for the normal tab. It hides the other two groups before showing its own
		/// so that shared widgets stay visible, then sets locked texts, the period or chapter
		/// header, the chapter list and the energy display.
		/// </summary>
		protected override void ResetComponentByPveData()
		{
			if (!menu.menuOpen) return;
			menu.SetUIObjectVisibleByGroup(menu.allianceBossUIList,false);
			menu.SetUIObjectVisibleByGroup(menu.eliteCampaignUIList,false);

			menu.SetUIObjectVisibleByGroup(menu.campainUIList,true);
			menu.EnergyNum1.SetVisible (menu.showPVE); 
			menu.EnergyNum2.SetVisible (menu.showPVE); 
			menu.EnergyNum3.SetVisible (menu.showPVE);
			menu.timeLeft.SetVisible (menu.showPVE);
			menu.iconChest.SetVisible (menu.showPVE);	
			menu.iconChestShadow.SetVisible (menu.showPVE);
			menu.flashBackLight.SetVisible (menu.showPVE);
			menu.timeRemaining.SetVisible (menu.showPVE);
			menu.btnAddEnergy.SetVisible (menu.showPVE);
			// The coming-soon text is assigned after the locked text, so it wins when both apply.
			if (menu.showPVE == false || !fortress.Data.EnablePVE) {
				menu.btnGoto.SetVisible (false);
				if (menu.showPVE == false) {
					menu.itemTitle.txt = fortress.Data.getArString ("Pve.FeaturedLocked");
				}
				if (!fortress.Data.EnablePVE) {
					menu.itemTitle.txt = fortress.Data.getArString ("Common.ComingSoon");
				}
			}
			menu.EnergyHeart.SetVisible (menu.showPVE);
			menu.itemTitle.SetVisible (true);
			menu.menuHead.setTitle (fortress.Data.getArString ("ModalTitle.Campaign"));
			menu.titleRec.txt = fortress.Data.getArString ("Common.Current");
			
			if (menu.showPVE && fortress.Data.EnablePVE) {
				menu.ShowTimePve();
			}
			
			menu.iconWomen.SetVisible (true);
			menu.UpdateChapterList ();
			menu.UpdateEnergy ();
			menu.componentRec.component = menu.campainUIList;
		}
		
		/// <summary>
		/// The normal tab always syncs; the sync flag 0 is set before requesting data.
		/// </summary>
		protected override void SendRequestForPVEData ()
		{
			if (CheckNeedSyncPveData()) {
				PVEManager.instance().SetNeedSync(0);
				PVEManager.instance().CheckPveData(new DelegateCallable(ResetComponentByPveData));
			}
		}
	}
	
	[System.Serializable]
	private class WindowDrawer_Campaign_Elite : WindowDrawer_Campaign
	{
		/// <summary>
		/// Data callback for the elite tab, mirroring the normal one with the elite group and
		/// title.
		/// </summary>
		protected override void ResetComponentByPveData()
		{	
			if (!menu.menuOpen) return;
			menu.SetUIObjectVisibleByGroup(menu.allianceBossUIList,false);
			menu.SetUIObjectVisibleByGroup(menu.campainUIList,false);
			menu.SetUIObjectVisibleByGroup(menu.eliteCampaignUIList,true);
			
			menu.eliteUI_potionIcon.SetVisible (menu.showPVE);
			menu.eliteUI_lockPVE.SetVisible(!menu.showPVE && !menu.isUnlockedEliteCampaign);
			menu.menuHead.setTitle (fortress.Data.getArString ("Campaign.EliteCampaign"));
			
			if (menu.showPVE && fortress.Data.EnablePVE) {
				menu.ShowTimePve();
			}
			menu.iconWomen.SetVisible (true);
			menu.UpdateChapterList ();
			menu.UpdateEnergy ();
			menu.componentRec.component = menu.eliteCampaignUIList;
		}
		
		/// <summary>
		/// Elite data is requested only when all three elite conditions hold; otherwise no callback
		/// runs and the elite widgets are not rebuilt.
		/// </summary>
		protected override bool CheckNeedSyncPveData()
		{
			return menu.CheckCouldEnableEliteCampaign();
		}
		
		
		protected override void SendRequestForPVEData ()
		{
			if (CheckNeedSyncPveData()) {
				PVEManager.instance().SetNeedSync(1);
				PVEManager.instance().CheckPveData_Elite(new DelegateCallable(ResetComponentByPveData));
			}
		}
	}
	
	[System.Serializable]
	private class WindowDrawer_AllianceBoss : IWindowerDrawer
	{
		/// <summary>
		/// Shows the boss group, clears the pick and greys the pager, then asks PVEManager for boss
		/// data; the view is filled in resetscroll when that data arrives.
		/// </summary>
		protected override void InitComponents()
		{
			menu.menuHead.setTitle (fortress.Data.getArString ("ModalTitle.AllianceBoss"));
			if (menu.CheckIsCampaign_AllianceBoss ()) {
				menu.SetUIObjectVisibleByGroup(menu.campainUIList,false);
				menu.SetUIObjectVisibleByGroup(menu.eliteCampaignUIList,false);
				
				menu.SetUIObjectVisibleByGroup(menu.allianceBossUIList,true);

				menu.newAllianceBoss.SetVisible (false);
				menu.newAllianceMask.SetVisible (false);
				menu.EnableScrollist (true);
				menu.inputPager.setAllGray ();
				menu.selectBossID = - 1;
				menu.selectBossItem = null;
				
				// Runs only if the boss tab is still selected when the data arrives. It loads
				// either one map's active bosses or all bosses, shows the first page, turns on the
				// reward flash when rewards are waiting, shows or hides the cooldown and stamps
				// the countdown start.
				Action resetscroll = () => {
					if (menu.CheckIsCampaign_AllianceBoss ()) {
						int selectedCampaignType = menu.GetCampaignTypeBySelectedBoss();
						menu.titleRec.rect.x = 260;
						menu.titleRec.txt = fortress.Data.getArString ("Allianceboss.CD");
						if (menu.selectMapID != - 1)
							menu.g_allianceBoss = PVEManager.instance().getActiveAllianceBoss (menu.selectMapID,menu.selectedBossCampaignType);
						else
							menu.g_allianceBoss = PVEManager.instance().getAllianceBoss ();
						menu.coolTime = PVEManager.instance().GetAllianceBossCoolDownTime (selectedCampaignType);
						menu.g_rewardCount = PVEManager.instance().g_rewardCount;
						if (menu.g_rewardCount > 0) {
							menu.bShowFlash = true;
							menu.btnGetReward.changeToBlue ();
						} else {
							menu.bShowFlash = false;
							menu.curFlashAlpha = 0.5f;
							menu.curFlashDir = 0;
							menu.btnGetReward.changeToGrey ();
						}
						menu.coolDownTime.txt = "  " + fortress.Global.timeFormatStr (menu.coolTime);
						if (menu.g_allianceBoss.length > 0) {
							// For example, 16 bosses with a page size of 15 give (15 / 15) + 1 = 2
							// pages, and the pager turns active only when there is more than one
							// page.
							int maxpage = (menu.g_allianceBoss.length - 1) / menu.pageSize + 1;
							menu.curPage = 1;
							menu.inputPager.setPages (1, maxpage);
							if (maxpage > 1) {
								menu.inputPager.setToNormal ();
							}
							menu.ResetDataSource (menu.curPage);
							if (menu.selectMapID != - 1) {
								// With a focused map, the first item on the page is picked
								// automatically.
								AllianceBossItem abItem = menu.scrollAllianceBoss.items [0] as AllianceBossItem;
								menu.SelectBoss (abItem.bossTrueID,abItem.CampaignType);
							}
						} else {
							menu.newAllianceBoss.txt = fortress.Data.getArString ("Allianceboss.ActiveBoss");
							menu.newAllianceBoss.SetVisible (true);
							menu.newAllianceMask.SetVisible (true);
						}
						menu.componentRec.component = menu.allianceBossUIList;
						if (menu.coolTime > 0)
							menu.ShowAllianceBossCoolDownTime ();
						else
							menu.HideAllianceBossCoolDownTime ();

						menu.getAllianceBossTime = GameMain.unixtime ();
					} else
						Debug.Log ("????+++++");
				};
				PVEManager.instance().CheckAllianceBoss(new DelegateCallable(resetscroll));
			}
		}
	}
}
