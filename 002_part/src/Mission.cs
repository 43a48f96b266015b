/*
 * Runs a menu with two tabs: a quest list and a PVE campaign view. The quest tab shows quests
 * grouped under headers, plus one recommended quest with Go and Claim buttons. Init wires the
 * toolbar, the buttons and a NavigatorController whose root is componentRec. OnPush checks whether
 * PVE is allowed from the game seed, rebuilds the list through resetDataArray and may switch to
 * the campaign tab. pushSubMenu and popSubMenu push a quest detail view onto the controller and
 * pop it off again. Update refreshes the energy digits and the regeneration timer each frame, and
 * DrawItem draws the controller stack with the frame and badge overlays.
 */
using UnityEngine;
using fortress;

using System;
using System.Collections;
using Array = UnityScript.Lang.Array;

[System.Serializable]public class Mission : Menu, IEventHandler {
	[System.Serializable]
	public class MissionItem {
		public bool isTitle;
		public string name;
		public bool isFinished;
		public bool needDivideLine;
		public int id;
		public string title;
	}

	/// <summary>
	/// Matches the literal index 0 that indexChangedFunc and handleClick test for the quest tab, as
	/// PVETabIndex does for index 1.
	/// </summary>
	public static int QuestTabIndex = 0;

	public ToolBar toolBar;
	public bool drawFrameTile=false;

	public Label framelbl;

	public ScrollList scrollList;
	public MIssionItemObj missionItemObj;
	public QuestListItem listItem;

	public MenuHead menuHead;
	public MenuHead clone_menuHead;

	public ScrollView scrollView;

	//pve campaign
	public Label chapterTitleBg;
	public Label chapterTitle;
	public ScrollList scrolllistChapters;
	public ChapterItem chapterListItem;
	/// <summary>
	/// Chapters interleaved with separator chapters that have bGroupSep set, rebuilt by
	/// updateCurChapter and by the callback in resetCampaignUI.
	/// </summary>
	public Array g_chapterList;

	public Label chapterGoto;

	public Label titleRec;
	public Label titleBg;
	public Label titleStar;
	public static int PVETabIndex = 1;


	public Label EnergyHeart;
	public Label EnergyAddBG;
	public Label EnergyAddMask;
	public Label EnergyNum1;
	public Label EnergyNum2;
	public Label EnergyNum3;
	public static int buttonWidth = 210;
	public Button btnAddEnergy;
	public Label timeRemaining;
	public Label finishDescription;
	public Label iconWomen;
	public Label itemGoto;
	public Label itemTitle;
	public Button btnAchievement;
	public Label bottomBg;
	public Label itemBg;
	public Label itemDivide;
	public ComposedUIObj componentRec;
	public Button btnGoto;
	public Button btnClaim;
	public Label finishBg;

	/// <summary>
	/// Set by pushChapterMenu and read later by openChapter and showFTE, which run after an async
	/// fetch or a delayed Invoke, so it must not change in between.
	/// </summary>
	private int _ClickChapterId = 0;
	/// <summary>
	/// Mirrors whether resetDataArray found a recommended quest; handleClick returns early when
	/// false because g_displayRec is then null.
	/// </summary>
	private bool hasRecomandQuest = false;
	private Texture2D characterIconTexture;

	/// <summary>
	/// Keyed by group title, each value an Array of Quests.QuestItem, as taken from
	/// Quests.nonRecommandQuests.
	/// </summary>
	private Hashtable g_displayQuests;
	private Quests.QuestItem g_displayRec;

	private int g_curQuestID;

	private object questlist;
	private object arStrings;

	public Label newChapter;
	public Label lockPVE;
	/// <summary>
	/// Navigation stack for this menu: componentRec is pushed as the root in Init, and pushSubMenu
	/// pushes scrollView above it.
	/// </summary>
	private NavigatorController controller;
	private Array g_listDataArray;
	private bool showPVE;

	/// <summary>
	/// Widget sets swapped into componentRec.component when switching between the quest view and
	/// the campaign view.
	/// </summary>
	public UIObject[] questUIList;
	public UIObject[] campainUIList = new UIObject[0];
	private bool bOpenPVE;
	private PVEChapter chapter;
	private int mapid;

	/// <summary>
	/// Turns true on the first DrawItem call and stays true.
	/// </summary>
	private bool g_isGetItems = false;
	public override void Init(){
		toolBar.Init ();
		toolBar.selectedIndex = 0;
		toolBar.indexChangedFunc = indexChangedFunc;
		missionItemObj.Init();
		g_displayQuests = new Hashtable();
		g_listDataArray = new Array();

		// Works on a fresh instance cloned from clone_menuHead; OnPopOver destroys this instance
		// and sets the field to null.
		menuHead = (MenuHead)Instantiate(clone_menuHead);
		menuHead.Init();

		titleRec.Init();
		titleBg.Init();
		chapterTitleBg.Init();
		titleStar.Init();


		iconWomen.Init();
		itemGoto.Init();
		itemTitle.Init();
		btnAchievement.Init();
		finishDescription.Init();
		bottomBg.Init();
		btnClaim.Init();
		btnClaim.OnClick = new System.Action(handleClaim);
		btnAddEnergy.OnClick = new System.Action(handleBuyEnergy);

		timeRemaining.SetVisible(false);
		timeRemaining.txt = string.Empty;

		// The energy add background is drawn as a single tile of the else-icon sprite, not a
		// stretched texture.
		EnergyAddBG.useTile = true;
		EnergyAddBG.drawTileByGraphics = true;
		EnergyAddBG.Sprite = TextureMgr.instance().ElseIconSpt();
		EnergyAddBG.TileName = "Multi_city_icon_Green";

		btnClaim.txt = fortress.Data.getArString( "fortuna_gamble.win_claimButton");
		bottomBg.SetVisible(false);

		// The controller must exist before componentRec is pushed as its root below.
		controller = new NavigatorController();

		// Both lists take a template item that is used to render each row.
		scrollList.Init(listItem);

		scrolllistChapters.Init(chapterListItem);

		controller.push(componentRec);
		finishBg.Init();
		// Runs after each push onto the controller; see pushedFunc.
		controller.pushedFunc = pushedFunc;

		btnGoto.OnClick = new System.Action(handleClick);

		itemBg.useTile = true;
		itemBg.tile.spt = TextureMgr.instance().BackgroundSpt();
		itemBg.tile.name = "Mail_Unread-messages";

		titleBg.useTile = true;
		titleBg.tile.spt = TextureMgr.instance().BackgroundSpt();
		titleBg.tile.name = "title bar";

		// Quest-tab widgets. componentRec starts with this set, and indexChangedFunc restores it
		// when the quest tab is selected.
		questUIList = new UIObject[]{scrollList, itemBg, titleBg, finishBg, titleStar, bottomBg, itemTitle, iconWomen, btnClaim, btnGoto, itemGoto, btnAchievement, titleRec,itemDivide,finishDescription,framelbl,toolBar};
		campainUIList = new UIObject[]{scrolllistChapters, itemBg, titleBg, EnergyHeart, EnergyNum1, EnergyNum2, EnergyNum3, EnergyAddBG, btnAddEnergy, timeRemaining, itemTitle, iconWomen, btnGoto, chapterGoto, titleRec,itemDivide,framelbl,toolBar};
		componentRec.component = questUIList;

		showPVE = true;
		bOpenPVE = false;
		g_chapterList = new Array();
	}
	
	/// <summary>
	/// Asks PVEManager to open the energy purchase for slot 0 and hands the result to the
	/// event-done dialog.
	/// </summary>
	void handleBuyEnergy() {
		MenuMgr.instance.PushEventDoneDialog( PVEManager.instance().openBuyEnergy(0) );
	}

	void clickAchievement() {
	}

	/// <summary>
	/// Claims only when a recommended quest is shown; successClaim runs once the reward request
	/// returns.
	/// </summary>
	void handleClaim() {
		if( !object.ReferenceEquals( g_displayRec, null ) ) {
			Quests.instance().getReward( g_displayRec.questId, new DelegateCallable(successClaim) );
		}
	}

	/// <summary>
	/// Both listed notifications are ignored, as are all other types.
	/// </summary>
	override public void handleNotification(string type, object body) {
		switch(type) {
			case "onMarchOK":
				break;
			case "ota_download":
				break;
		}
	}

	/// <summary>
	/// Invoke looks up playClaimMusic by name, so renaming that method breaks the one-second
	/// delayed sound. The quest id is read before resetDisplayInfor replaces g_displayRec.
	/// </summary>
	void successClaim(HashObject param) {
		this.Invoke("playClaimMusic",1);

		resetDisplayInfor(g_displayRec.questId);
	}

	void playClaimMusic() {
		SoundMgr.instance().PlayEffect("quest_complete", false);
	}

	/// <summary>
	/// Rebuilds the list, then reports the quest's rewards as a message, two "name: count" pairs
	/// per line. Example with rewards A×1, B×2, C×3: header, newline, "A: 1  B: 2  ", newline, "C:
	/// 3  ".
	/// </summary>
	public virtual void resetDisplayInfor(int _id)
	{
		resetDataArray();
		scrollList.SetData(g_listDataArray);
			
		string reward =fortress.Data.getArString("QuestsModal.ClaimReward");
		reward += "\n";
			
		Array rewardList =Quests.instance().rewards(_id);
		int breakLine = 0;
		Quests.DataReward dr = null;
		for(int i = 0;i<rewardList.length;i++) {
			dr = rewardList[i] as Quests.DataReward;
			reward += dr.name+": "+dr.count+"  ";
			breakLine ++;
			if(breakLine == 2) {
				breakLine = 0;
				reward +="\n";
			}
		}
		MenuMgr.instance.PushMessage(reward);
	}
	
	/// <summary>
	/// On the quest tab with a recommended quest, opens its detail view through pushSubMenu. On the
	/// campaign tab, only the frame layout is adjusted.
	/// </summary>
	void handleClick() {
		if(toolBar.selectedIndex ==0) {
			if(!hasRecomandQuest)return;
			MissionItem mi = new MissionItem();
			mi.id = g_displayRec.questId;
			mi.isFinished = g_displayRec.isFinish;
			// 80 is the background start used while a sub view is shown; popSubMenu and OnPush
			// restore 130.
			bgStartY = 80;
			framelbl.SetRectWHFromTile();
			pushSubMenu(mi);
		}
		else
		{
			bgStartY = 80;
			drawFrameTile= true;
			framelbl.SetRectWHFromTile();
		}
	}

	/// <summary>
	/// Advances the first-time tutorial to its claim-reward step after the detail view is pushed.
	/// </summary>
	virtual protected void pushedFunc(NavigatorController nc) {
		ServiceLocator.GetFteMgr().showFTENext(FTEConstant.Step.TASK_2_CLICK_REWARD);
	}

	/// <summary>
	/// Hides the new-chapter and lock badges so they don't overlap the detail view. The view is
	/// laid out and scrolled to the top before the push, so the first frame shows its top.
	/// </summary>
	public virtual void pushSubMenu(object _data) 
	{
		if(newChapter.visible)newChapter.SetVisible(false);
		if(lockPVE.visible)lockPVE.SetVisible(false);


		drawFrameTile = true;
		bgStartY = 80;
		missionItemObj.setData(_data);
		scrollView.AutoLayout();
		scrollView.MoveToTop();
		controller.push(scrollView);
	}

	/// <summary>
	/// The map id is ignored; it forwards to the one-argument overload.
	/// </summary>
	private void pushChapterMenu(PVEChapter _data,int mid)
	{
		pushChapterMenu(_data);
	}
	/// <summary>
	/// Opening a chapter while the new-chapter badge shows marks it as seen and refreshes the main
	/// chrome icon. If the chapter's history isn't synced yet, openChapter runs only after
	/// CheckPastPveData calls back.
	/// </summary>
	public virtual void pushChapterMenu(PVEChapter _data)
	{
		if(newChapter.visible)
		{
			fortress.Data.SetNewPVEChapter(1);
			if(MenuMgr.getInstance().MainChrom!=null)
				MenuMgr.getInstance().MainChrom.UpdatePVEIcon();
			newChapter.SetVisible(false);
		}
		_ClickChapterId=_data.Id;
		if(_data.hasSyncHistory == false)
			_data.CheckPastPveData(_data.Id,0,new DelegateCallable(openChapter));
		else
			openChapter();
	}

	/// <summary>
	/// showPVE becomes true only when pve_enable is nonzero and the player's level is at least
	/// unlock_level. If any of the three seed keys is missing, showPVE keeps its previous value,
	/// which Init sets to true.
	/// </summary>
	private void checkPVE()
	{
		HashObject datas = GameMain.instance().getSeed();
		if(datas["campaign_config"] != null && datas["campaign_config"]["pve_enable"] != null && datas["campaign_config"]["unlock_level"] != null) {
			showPVE = !(fortress.Global.INT32(datas["campaign_config"]["pve_enable"]) == 0)&&fortress.Global.INT32(datas["campaign_config"]["unlock_level"]) <= GameMain.instance().getPlayerLevel();
		}
	}
	/// <summary>
	/// Does nothing if the stored chapter id no longer resolves. Otherwise it swaps Mission for
	/// PVEMapMenu and schedules showFTE after 0.3 seconds.
	/// </summary>
	private void openChapter()
	{
		PVEChapter chap=PVEManager.instance().GetPveChapter(_ClickChapterId, 0);
		if(chap == null)return;
		MenuMgr.instance.PopMenu("Mission");
		MenuMgr.instance.PushMenu("PVEMapMenu",chap,"trans_horiz");
		this.Invoke("showFTE",0.3f);
	}

	/// <summary>
	/// Skipped when device info is missing or the device is low-end. The chapter's narrative is
	/// shown only while its stored order is 0, and SetPVEChapterOrder is called first so that later
	/// openings skip it.
	/// </summary>
	void showFTE() {
		fortress.Data.DeviceInfo info = ((fortress.Data)global::Datas.instance()).getDeviceInfo();
		if(info == null||info.LowendDevices())return;
		PVEChapter chapter=PVEManager.instance().GetPveChapter(_ClickChapterId, 0);
		int chapterIndex = PVEManager.instance().getOrderById(chapter.Id, 0);
		int order = fortress.Data.getPVEChapterOrder(chapterIndex);
		if(order == 0) {
			fortress.Data.SetPVEChapterOrder(chapterIndex);
			if(chapter.narrative != null) {
				// StoryMenu receives the narratives, a NodeType marking a PVE chapter, and the
				// chapter Id under param.
				HashObject data = new HashObject(new Boo.Lang.Hash{
					{"narratives",chapter.narrative}
				});
				data["NodeType"] = new HashObject(new Boo.Lang.Hash{
					{"NodeType",StoryNodeType.pveChapter}
				});
				data["param"] = new HashObject(new Boo.Lang.Hash{
					{"Id",chapter.Id}
				});
				MenuMgr.instance.PushMenu("StoryMenu",data,"trans_immediate");
			}
		}
	}
	
	/// <summary>
	/// Pops the detail view and closes any PVEMapMenu, then restores the list layout. The quest
	/// list is rebuilt only when the pop is not a back action and the quest tab is selected. The
	/// badges are then recomputed from the PVE flags.
	/// </summary>
	public virtual void popSubMenu(bool isBack) {
		controller.pop();

		MenuMgr.instance.PopMenu("PVEMapMenu","trans_immediate");
		bgStartY = 130;
		drawFrameTile= false;
		if(!isBack && toolBar.selectedIndex ==0) {
			resetDataArray();
			scrollList.SetData(g_listDataArray);
		}
		if(fortress.Data.HasNewPVEChapter()&&showPVE)
			newChapter.SetVisible(true);
		else
			newChapter.SetVisible(false);
		if(!showPVE || !(fortress.Data.EnablePVE))
			lockPVE.SetVisible(true);
		else
			lockPVE.SetVisible(false);
	}

	/// <summary>
	/// frameTop is pinned at y = 70 on each frame while drawFrameTile is set; both badges are drawn
	/// last so they sit above the controller's items.
	/// </summary>
	public override void DrawItem() {
		if(!g_isGetItems)g_isGetItems=true;
		controller.DrawItems();
		if(drawFrameTile)
		{
			int height = 70;
			frameTop.rect = new Rect(frameTop.rect.x,height,frameTop.rect.width,frameTop.rect.height);
			frameTop.Draw();
		}
		newChapter.Draw();
		lockPVE.Draw();
	}
	/// <summary>
	/// Picks digit textures from "Textures/UI/icon/" plus a single digit. Example: 47 gives
	/// EnergyNum1 "7" at x 449.4 and EnergyNum2 "4" at x 431.7. Counts of 100 or more leave the
	/// digits unchanged.
	/// </summary>
	private void updateNum(int energyCount)
	{
		if(energyCount<10)
		{
			EnergyNum1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/"+energyCount);
			EnergyNum2.SetVisible(false);
			EnergyNum3.SetVisible(false);
			EnergyNum1.rect.x = 440.1f;
		}else if(energyCount<100)
		{
			EnergyNum1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/"+energyCount%10);
			EnergyNum2.SetVisible(true);
			EnergyNum2.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/"+energyCount/10);
			EnergyNum1.rect.x = 449.4f;
			EnergyNum2.rect.x = 431.7f;
		}
	}
	/// <summary>
	/// Reads energy slot 0 on each frame. When isEnergyLimited is false, the countdown and the buy
	/// button show; otherwise the buy controls hide and the stamina-full text shows.
	/// </summary>
	public override void Update() {
		menuHead.Update();
		controller.u_Update();
		PVEEnergy energy = PVEManager.instance().GetCurEnergy(0);
		long leftTime = PVEManager.instance().getEnergyTimeRemaining(energy);
		int energyCount=energy.GetCurEnergy();
		if(showPVE)
		updateNum(energyCount);
		if(!PVEManager.instance().isEnergyLimited(energy))
		{
			timeRemaining.SetVisible(true);
			EnergyAddBG.SetVisible(true);
			btnAddEnergy.SetVisible(true);
			if(leftTime > 0) {
				timeRemaining.txt = timeFormat(leftTime);
			} else {
				// When no time is left, two spaces are shown rather than an empty string.
				timeRemaining.txt = "  ";
			}
		}
		else
		{
			EnergyAddBG.SetVisible(false);
			btnAddEnergy.SetVisible(false);
			timeRemaining.txt = fortress.Data.getArString("Pve.StaminaFull");
		}
	}

	/// <summary>
	/// Enforces the campaign title text on every fixed step. Coming-soon is checked second, so it
	/// wins when both conditions hold.
	/// </summary>
	public override void FixedUpdate()
	{
		controller.u_FixedUpdate();
		if(toolBar.selectedIndex==1)
		{
			if(!showPVE) 
				itemTitle.txt = fortress.Data.getArString("Pve.FeaturedLocked");
			if(!(fortress.Data.EnablePVE)) 
				itemTitle.txt = fortress.Data.getArString("Common.ComingSoon");
		}
	}

	/// <summary>
	/// Asks Quests to rebuild its display data and takes the grouped quests and the recommended
	/// quest from it. It then flattens them into g_listDataArray: one header row per group followed
	/// by its quest rows. Group order follows Hashtable enumeration, which is not sorted.
	/// </summary>
	private void resetDataArray() {
		Quests.instance().createDisplayInfor();
		g_displayQuests = Quests.instance().nonRecommandQuests;
		g_displayRec = Quests.instance().recommandQuest;
		g_listDataArray.clear();
		// Without a recommended quest, the recommended-quest widgets hide and the
		// all-quests-finished text shows instead.
		if(!object.ReferenceEquals(g_displayRec, null)) {
			hasRecomandQuest = true;

			btnGoto.visible = true;
			if(g_displayRec.isFinish == true) {
				btnClaim.visible = true;
				finishBg.visible = true;
				btnGoto.rect.x = 0;
			} else {
				btnClaim.visible = false;
				finishBg.visible = false;
				btnGoto.rect.x = 0;
			}

			// Localized name key, e.g. quest id 12 gives "questName.q12".
			itemTitle.txt = fortress.Data.getArString( "questName."+ "q" + g_displayRec.questId) + string.Empty;
			// The Go hint label shows only when running on the iPhone player.
			itemGoto.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
		} else {
			hasRecomandQuest = false;

			btnGoto.visible = false;
			btnClaim.visible = false;
			finishBg.visible = false;
			itemGoto.visible = false;
			itemTitle.visible = false;
			finishDescription.visible = true;
			titleRec.visible = false;
			titleStar.visible = false;
		}

		MissionItem item = null;
		Quests.QuestItem dataItem = null;
		foreach( DictionaryEntry diction in g_displayQuests ) {
			Array questDisplayList = diction.Value as Array;
			item = new MissionItem();
			item.isTitle = true;
			item.title = diction.Key as string;
			g_listDataArray.push(item);
			for( int i=0; i < questDisplayList.length; i++ ) {
				item = new MissionItem();
				dataItem = questDisplayList[ i ] as Quests.QuestItem;
				// The last quest in a group gets no divider line under it.
				if(i == questDisplayList.length-1) {
					item.isTitle = false;
					item.name = fortress.Data.getArString( "questName."+ "q" + dataItem.questId);
					item.isFinished = dataItem.isFinish;
					item.needDivideLine = false;
					item.id = dataItem.questId;
				} else {
					item.isTitle = false;
					item.name = fortress.Data.getArString( "questName."+ "q" + dataItem.questId);
					item.isFinished = dataItem.isFinish;
					item.needDivideLine = true;
					item.id = dataItem.questId;
				}
				g_listDataArray.push(item);
			}
		}
	}

	public override void Awake() {

		base.Awake();
	}

	/// <summary>
	/// Unwinds any pushed detail view before the menu closes, so the next open starts at the root.
	/// </summary>
	public override void OnPop() {
		if(controller.uiNumbers>0)
			controller.pop2Root();
		MenuMgr.getInstance().MainChrom.StopQuestAnimation();

		base.OnPop();
	}

	public override void OnPushOver() {
	}
	
	/// <summary>
	/// Clears both lists, restores scene music and destroys the cloned header.
	/// </summary>
	public override void OnPopOver() {
		scrolllistChapters.Clear();
		g_chapterList.clear();
		scrollList.Clear();
		GameMain.instance().PlaySceneMusic();
		
		UIObject.TryDestroy(menuHead);
		menuHead = null;
	}

	/// <summary>
	/// Resets the toolbar to the quest tab with Quest and Campaign labels, sets the layout offsets,
	/// loads the background and frame tiles, and rebuilds the quest list.
	/// </summary>
	public override void OnPush(object param) {
		bool isIpadUI =true;
		base.OnPush(param);
		checkPVE();
		if(fortress.Data.EnablePVE == isIpadUI) {
			toolBar.SetVisible(true);
			toolBar.toolbarStrings = new string[]{fortress.Data.getArString( "ModalTitle.Quest"),fortress.Data.getArString( "ModalTitle.Campaign")};
			toolBar.selectedIndex = 0;
			bgStartY = 130;
			componentRec.rect.y = 50;
			scrollList.rect.height = 605;
		}
		else {
			toolBar.SetVisible(true);
			toolBar.toolbarStrings = new string[]{fortress.Data.getArString( "ModalTitle.Quest"),fortress.Data.getArString( "ModalTitle.Campaign")};
			toolBar.selectedIndex = 0;
			bgStartY = 130;
			componentRec.rect.y = 50;
			scrollList.rect.height = 605;
		}
		MenuMgr.getInstance().MainChrom.StopQuestAnimation();

		Texture2D bodyspt = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
		bgMiddleBodyPic.spt =SELSARENSprite.CreatSprite(bodyspt,null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";
		// Number of background tiles needed to cover the menu height. Example: a height of 960 and
		// a tile height of 100 give (959/100 + 1), which truncates to 10.
		repeatTimes = (int)( (rect.height-1) / bgMiddleBodyPic.rect.height + 1);
		
		frameTop.spt = TextureMgr.instance().BackgroundSpt();
		frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
		
		// Rect is a struct, so it is copied, modified and assigned back.
		Rect frameRect = frameTop.rect;
		frameRect.y = 70;
		frameRect.x = 0;
		frameTop.rect = frameRect;
		frameTop.name = "frame_metal_top";
		
		iconWomen.visible = true;
		itemGoto.visible = true;
		itemTitle.visible = true;
		titleRec.visible = true;
		finishDescription.visible = false;
		titleStar.visible = true;
		btnGoto.visible = false;
		
		drawFrameTile= false;
		framelbl.tile = frameTop;
		framelbl.useTile = true;
		framelbl.SetRectWHFromTile();
		
		finishDescription.txt = fortress.Data.getArString("QuestsModal.QuestsFinish");
		
		menuHead.setTitle(fortress.Data.getArString( "ModalTitle.Quest"));
		menuHead.updateGold();
		titleRec.txt = fortress.Data.getArString( "Common.Recommended" );
		
		btnAchievement.SetVisible(false);
		questlist = ((fortress.Data)global::Datas.instance()).questlist();

		this.resetDataArray();
		// The list is handed to scrollList only when it has rows.
		if(g_listDataArray.length != 0) {
			scrollList.SetData(g_listDataArray);
		}
		#region PVE
		if(fortress.Data.HasNewPVEChapter()&&showPVE)
			newChapter.SetVisible(true);
		else
			newChapter.SetVisible(false);
		bool isPVe = false; 
		HashObject datas = GameMain.instance().getSeed();
		// lockPVE stays visible unless showPVE holds and the seed's pve_enable is nonzero.
		if(datas["campaign_config"] != null && datas["campaign_config"]["pve_enable"] != null) {
			isPVe = !(fortress.Global.INT32(datas["campaign_config"]["pve_enable"]) == 0);
		}
		if(showPVE && isPVe)
			lockPVE.SetVisible(false);
		else
			lockPVE.SetVisible(true);
		scrolllistChapters.SetVisible(showPVE);
		timeRemaining.SetVisible(showPVE);
		chapterTitle.SetVisible(showPVE);
		
		EnergyHeart.SetVisible(showPVE);
		EnergyNum1.SetVisible(showPVE);
		EnergyNum2.SetVisible(showPVE);
		EnergyNum3.SetVisible(showPVE);
		EnergyAddBG.SetVisible(showPVE);
		btnAddEnergy.SetVisible(showPVE);
		chapterGoto.SetVisible(showPVE);
		#endregion
		// A "lid" entry selects the campaign tab and derives the chapter: lid / 1000 gives mapid,
		// and mapid / 1000 gives chapterId. Example: lid 3004005 gives mapid 3004 and chapterId 3.
		// Firing indexChangedFunc swaps this menu for CampaignMenu before chapter and bOpenPVE are
		// set.
		if(!((param as Hashtable) == null) && (param as Hashtable)["lid"] != null) {
			toolBar.selectedIndex = 1;
			long lid = fortress.Global.INT64((param as Hashtable)["lid"]);
			mapid = (int)(lid/1000);//chapterId+mapid
			int chapterId = mapid/1000;
			if(toolBar.indexChangedFunc != null)toolBar.indexChangedFunc(toolBar.selectedIndex);
			chapter = PVEManager.instance().GetPveChapter(chapterId,0);
			bOpenPVE = true;
		}
		// A parameter equal to the boxed int 1 also opens the campaign tab.
		if(object.Equals(param, 1)) {
			toolBar.selectedIndex = 1;
			if(toolBar.indexChangedFunc != null)toolBar.indexChangedFunc(toolBar.selectedIndex);
		}
	}

	/// <summary>
	/// Tab 0 rebuilds the list only if it is empty, then restores the quest titles and widget set.
	/// Tab 1 closes Mission and opens CampaignMenu in its place.
	/// </summary>
	virtual protected void indexChangedFunc(int index) {
		if(index == 0) {
			if(g_listDataArray.length == 0) {
				resetDataArray();
				scrollList.SetData(g_listDataArray);
			}
			
			if(!object.ReferenceEquals( g_displayRec, null)) {
				btnGoto.SetVisible(true);
				itemTitle.txt = fortress.Data.getArString( "questName." + "q" + g_displayRec.questId );
			}
			titleRec.txt = fortress.Data.getArString( "Common.Recommended" );
			menuHead.setTitle(fortress.Data.getArString( "ModalTitle.Quest"));
			componentRec.component = questUIList;
			
		} else if(index == 1) {
			MenuMgr.instance.PopMenu("Mission");
			MenuMgr.instance.PushMenu("CampaignMenu",null);
		}
	}

	/// <summary>
	/// Pops the top menu by empty name, then Mission, then opens CampaignMenu.
	/// </summary>
	private void OkClick() {
		MenuMgr.instance.PopMenu( string.Empty );
		MenuMgr.instance.PopMenu("Mission");
		MenuMgr.instance.PushMenu("CampaignMenu",null);
	}
	
	/// <summary>
	/// When PVE is locked or disabled, the Go button hides and a status title shows. Otherwise the
	/// chapter list is built only after CheckPveData calls back.
	/// </summary>
	private void resetCampaignUI() {
		if(toolBar.selectedIndex == 1) {
			itemTitle.visible = true;
			menuHead.setTitle(fortress.Data.getArString( "ModalTitle.Campaign" ));
			titleRec.txt =  fortress.Data.getArString( "Common.Current" );
			if(!showPVE || !(fortress.Data.EnablePVE)) {
				btnGoto.SetVisible(false);
				if(!showPVE)
					itemTitle.txt = fortress.Data.getArString("Pve.FeaturedLocked");
				if(!(fortress.Data.EnablePVE))
					itemTitle.txt = fortress.Data.getArString("Common.ComingSoon");
				componentRec.component = campainUIList;
			} else {
				timeRemaining.SetVisible(true);
				timeRemaining.txt = string.Empty;
				System.Action updateChapterView = delegate {
					itemTitle.txt = PVEManager.instance().CurrentChapter().Name;
					Array list = PVEManager.instance().GetChaptersArray(0);
					g_chapterList.clear();					
					// Index 0 is read directly, so the chapter array must not be empty here.
					int currentGroupID = (list[0] as PVEChapter).groupID;
					PVEChapter chpt = new PVEChapter(null,0);
					chpt.groupID = currentGroupID;
					chpt.bGroupSep = true;
					g_chapterList.push(chpt);
					for(int i = 0; i < list.length; ++i)
					{
						PVEChapter pc = list[i] as PVEChapter;
						int id = pc.groupID;
						if( currentGroupID != id) {
							chpt = new PVEChapter(null,0);
							chpt.bGroupSep = true;
							chpt.groupID = id;
							g_chapterList.push(chpt);
							currentGroupID = id;
						}
						g_chapterList.push(pc);
					}
					scrolllistChapters.SetData(g_chapterList);
					componentRec.component = campainUIList;
					btnGoto.SetVisible(true);
					scrolllistChapters.SetVisible(showPVE);
					chapterTitle.SetVisible(showPVE);
					chapterGoto.SetVisible(showPVE);
				};
				PVEManager.instance().CheckPveData(new DelegateCallable(updateChapterView));
			} // if game server not support PVE ,showing 'coming soon'

		}
	}
	/// <summary>
	/// ut is in seconds and is multiplied into 100-nanosecond ticks. Hours are total hours, not
	/// capped at 24. Examples: 3725 gives "1h2m", 125 gives "2m5s", 45 gives "45s", and 0 gives an
	/// empty string.
	/// </summary>
	private string timeFormat(long ut)
	{
		System.TimeSpan ts = new System.TimeSpan(ut*10000000);
		int hr = Mathf.FloorToInt((float)ts.TotalHours);
		if(hr <= 0)
			if(ts.Minutes < 1)
				if(ts.Seconds < 1)
					return "";
				else
					return ts.Seconds+"s";
			else
				return ts.Minutes+"m"+ts.Seconds+"s";
		else
			return hr+"h"+ts.Minutes+"m";
	}
	
	/// <summary>
	/// Rebuilds g_chapterList with a separator before each run of chapters sharing a groupID.
	/// Example: groups 1, 1, 2 give sep1, c, c, sep2, c.
	/// </summary>
	public virtual void updateCurChapter()
	{
		itemTitle.txt = PVEManager.instance().CurrentChapter().Name;
		Array list = PVEManager.instance().GetChaptersArray(0);
		int currentGroupID = (list[0] as PVEChapter).groupID;
		g_chapterList.clear();
		PVEChapter chpt = new PVEChapter(null,0);
		chpt.groupID = currentGroupID;
		chpt.bGroupSep = true;
		g_chapterList.push(chpt);
		for(int i = 0; i < list.length; ++i)
		{
			PVEChapter pc = list[i] as PVEChapter;
			int id = pc.groupID;
			if( currentGroupID != id) {
				chpt = new PVEChapter(null,0);
				chpt.bGroupSep = true;
				chpt.groupID = id;
				g_chapterList.push(chpt);
				currentGroupID =id;
			}
			g_chapterList.push(pc);
		}
		scrolllistChapters.SetData(g_chapterList);
	}

	/// <summary>
	/// Empty on purpose; the title is drawn by menuHead in DrawBackground.
	/// </summary>
	public override void DrawTitle() {
	}

	override public void DrawBackground() {
		menuHead.Draw();
		DrawMiddleBg();
	}
	/// <summary>
	/// Exposes the menu's own stack so outside code pushes and pops within this menu.
	/// </summary>
	public override INavigatorController getmyNavigator() {
		return controller;
	}
	
	/// <summary>
	/// Item actions are ignored by this menu.
	/// </summary>
	public override void handleItemAction(string action, object @params) {
	}
}
