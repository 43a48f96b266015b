/*
 * Shows a PVE leaderboard popup with an overall tab and a per-map tab, each with its own radio
 * buttons for the ranking scope. Init builds the layout, both radio groups and a navigation
 * controller, and OnPush reads the map id and the elite flag from its parameter. Tab or radio
 * changes call ResetDataSource, which sends a paged PVELeaderBoard request; its callback sets the
 * tier fields and calls ChangeGotoBar or ResetListPos to lay out the tier bar and rank list.
 * FixedUpdate runs the tier-promotion animation through AnimUpdate, and Draw renders it using the
 * shared alpha and rect fields.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using fortress;

[System.Serializable]
public class LeagueBoardMenu : ComposedMenu {
	/// <summary>
	/// Integer codes for ResetListPos that choose which tier-bar widgets are shown; NoGotoBar hides
	/// the bar and gives the list 14 rows, while every other code shows some of the bar and leaves
	/// 11 rows.
	/// </summary>
	public static class Type {
		[NonSerialized]
		public static int NoGotoBar = 1 ;
		[NonSerialized]
		public static int NoAnim = 2 ;
		[NonSerialized]
		public static int Anim = 3 ;
		[NonSerialized]
		public static int Higher = 4 ;
		[NonSerialized]
		public static int Beginner = 5 ;
	}

	public SimpleLabel frameLabel;
	private Rect backRect;
	public SimpleLabel mask;
	public Label labelLine;
	public ToolBar listBar;
	public ToggleButton btnLeague;
	public ToggleButton btnTop;
	public ToggleButton btnAlliance;
	protected RadioGroup btn_group;
	protected RadioGroup btn_groupMap;
	public ToggleButton btnTopMap;
	public ToggleButton btnAllianceMap;
	public Button btnGoto;
	public Label itemBack;
	public Label curItemTitle;
	public Label curItemIcon;
	public Label curItemDesc;
	public Label nextItemTitle;
	public Label nextItemIcon;
	public Label nextItemDesc;
	public Label labelGotoLine;
	public Label animLabel;
	public Label lableShine1;
	public Label lableShine2;
	public Label curItemLevel;
	public Label nextItemLevel;
	public Label curItemDesc_1;
	public Label curItemLevel_1;
	public Label nextItemDesc_1;
	public Label nextItemLevel_1;
	
	public Label listTitle;
	public Label titleRank;
	public Label titleName;
	public Label titleScore;
	public ScrollList rankList;
	public FullClickItem itemTemplate;
	public Input2Page inputPager;
	public ComposedUIObj componentRec;
	
	private NavigatorController controller;
	public UIObject[] gotoUIList;
	public UIObject[] curTierArray;
	public UIObject[] curTierNoAnimArray;
	public UIObject[] curTierAnimArray;
	public UIObject[] curTierHighArray;
	public UIObject[] curTierNoArray;
	
	[NonSerialized]
		private static UnityScript.Lang.Array rankConfig;
	/// <summary>
	/// Set from PVELeaderBoard.curItem.Rank on a League response, or -1 for other scopes;
	/// handleClickGoto passes it to the detail menu.
	/// </summary>
	private int curScore;
	/// <summary>
	/// Tier configs: a smaller level is a higher tier, level 1 is the top (bMaxTier), and oldItem
	/// holds the tier before a promotion.
	/// </summary>
	private RankConfig curItem;
	private RankConfig nextItem;
	private RankConfig oldItem;
	private String curMapID;
	private String curPlayerAID;
	/// <summary>
	/// bMap picks the map query in ResetDataSource; bMaxTier and bFirstPVE are cleared on every
	/// response and choose the ChangeGotoBar branch.
	/// </summary>
	private bool bMap;
	private bool bMaxTier;
	private bool bFirstPVE;
	
	/// <summary>
	/// Animation phases, all gated by bUpdateAnim: bMoveAnim with bMoveEnd for the icon flight,
	/// bVertMoveEnd for the text scroll, bShineAnim for the pulsing shine.
	/// </summary>
	private bool bMoveAnim ;
	private bool bShineAnim ;
	private bool bMoveEnd ;
	private bool bVertMoveEnd ;
	/// <summary>
	/// Number of FixedUpdate steps the icon flight is divided into; every per-step speed is a
	/// distance divided by this.
	/// </summary>
	private int moveAnimTime;
	private float shineRightAlpha;
	private float curAlpha;
	private float itemAlpha;
	private Rect curItemRect;
	private Rect nextItemRect;
	public bool bUpdateAnim ;
	
	private int pageSize ;
	private int curPage ;
	/// <summary>
	/// True from the time a request is sent until its callback runs; IndexChanged ignores tab
	/// switches while it is set.
	/// </summary>
	private bool waitResponse ;
	private bool isElitePVE;
	
	private int listType;
	
	[NonSerialized]
	public static LeagueBoardMenu instance= null;
	
	/// <summary>
	/// Must run before OnPush, since it creates the radio groups, the controller and the tier
	/// widget arrays that later calls use.
	/// </summary>
	public override void Init ()
	{
		bShineAnim = false;
		bMoveAnim = false;
		bMoveEnd = true;
		bVertMoveEnd = true;
		moveAnimTime = 50;
		itemAlpha = 1.0f;
		bUpdateAnim = false;
		bFirstPVE = false;
		bMap = false;
		instance= this;
		// The restart callback drops the static instance so that after a game restart it does not
		// point at this menu.
		GameMain.instance().resgisterRestartFunc(new GeneralsCallable(delegate {
			instance= null;
			return null;
		}));
		bMaxTier = false;
		// Used as the alliance id in requests when the overall Alliance button is selected.
		curPlayerAID = string.Empty + Alliance.getInstance().MyAllianceId;
		((SimpleUIObj)title).txt = Data.getArString("PVERank.Title");
		
		listBar.toolbarStrings = new string[]{ Data.getArString("PVERank.Overall") , Data.getArString("PVERank.ThisMap") };		
		listBar.indexChangedFunc = IndexChanged ;
		listBar.Init();
		btnClose.OnClick = CloseMenu ;
		
		frameLabel.rect.x = 0 ;
		frameLabel.rect.y = 0 ;
		// The frame sits at the group origin and is 2 px wider and 5 px taller than the menu.
		frameLabel.rect.width = rect.width + 2;
		frameLabel.rect.height = rect.height + 5;
		if(frameLabel.mystyle.normal.background == null)
			frameLabel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/popup1_transparent");
		if(mask.mystyle.normal.background == null)
			mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");	
		Texture2D middleTexture = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom") ;
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(middleTexture, null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";		
		// Number of background tiles needed to fill the height minus 15; for example, a height of
		// 915 with 100 px tiles gives (900/100 + 1) = 10, and the int cast truncates any fraction.
		repeatTimes = (int)((rect.height - 15) / bgMiddleBodyPic.rect.height + 1);
		backRect = new Rect(5, 5, rect.width, rect.height - 15);
		btnGoto.OnClick = handleClickGoto ;
		itemBack.useTile = false;
		// Default slot positions; ChangeGotoBar overwrites curItemRect for each layout it picks.
		curItemRect = new Rect(60,305,200,40);
		curItemDesc.rect = new Rect(0,0,80,40);
		curItemLevel.rect = new Rect(110,0,40,40);
		nextItemRect = new Rect(422,310,200,40);
		nextItemDesc.rect = new Rect(0,0,80,40);
		nextItemLevel.rect = new Rect(100,0,30,40);
		((SimpleUIObj)curItemTitle).txt = Data.getArString("PVERank.MyCurTier");
		((SimpleUIObj)nextItemTitle).txt = Data.getArString("PVERank.MyNextTier");
		((SimpleUIObj)titleRank).txt = Data.getArString("Common.Ranking");
		((SimpleUIObj)titleName).txt = Data.getArString("Common.Name");
		((SimpleUIObj)titleScore).txt = Data.getArString("Common.Score");

		inputPager.Init();
		inputPager.pageChangedHandler = inputPager_Changed ;
		// InitRadioBtn must come first, because ResetRadioBtn uses btn_group and btn_groupMap,
		// which only it creates.
		InitRadioBtn ();
		this.ResetRadioBtn();
		
		// The controller holds componentRec, whose components are gotoUIList; Update and DrawItem
		// drive it through u_Update and DrawItems.
		this.controller = new NavigatorController();
		this.gotoUIList = new UIObject[] {labelLine,listBar,itemBack,btnGoto,curItemTitle,nextItemTitle,labelGotoLine,listTitle,titleRank,titleName,titleScore};
		this.componentRec.component = gotoUIList;
		this.controller.push(componentRec);
		// Contains every tier-bar widget; ResetListPos hides this whole set and then shows one of
		// the smaller arrays below.
		curTierArray = new SimpleUIObj[]{itemBack,btnGoto,labelGotoLine,curItemTitle,  curItemIcon,curItemDesc,curItemLevel,curItemDesc_1,curItemLevel_1,nextItemTitle,nextItemIcon,nextItemDesc,nextItemLevel
				,nextItemDesc_1,nextItemLevel_1,lableShine1,lableShine2,animLabel};
		curTierNoAnimArray = new SimpleUIObj[]{itemBack,btnGoto,labelGotoLine,curItemTitle,  curItemIcon,curItemDesc,nextItemTitle,nextItemIcon,nextItemDesc,nextItemLevel,lableShine1,lableShine2};
		curTierAnimArray = new SimpleUIObj[]{itemBack,btnGoto,labelGotoLine,curItemTitle,curItemIcon,curItemDesc,curItemDesc_1,
		                                        curItemLevel_1,nextItemTitle,nextItemIcon,nextItemDesc,nextItemLevel,nextItemDesc_1
		                                        ,nextItemLevel_1,animLabel};
		curTierHighArray = new SimpleUIObj[]{itemBack,btnGoto,labelGotoLine,curItemTitle,curItemIcon,curItemDesc}; // 无下个段位
		curTierNoArray = new SimpleUIObj[]{itemBack,btnGoto,curItemTitle};
		
		
		listType = Type.NoGotoBar ;
		waitResponse = false;
	}
	
	/// <summary>
	/// Builds two separate groups: the overall tab offers League, Top 100 and Alliance, while the
	/// map tab offers only Top 100 and Alliance.
	/// </summary>
	private void InitRadioBtn() {
		btnLeague.Init();
		btnLeague.SetHasDesc(true);
		btnLeague.SetDesc(Data.getArString("PVERank.League"));
		btnTop.Init();
		btnTop.SetHasDesc(true);
		btnTop.SetDesc(Data.getArString("PVERank.Top100"));
		btnAlliance.Init();
		btnAlliance.SetHasDesc(true);
		btnAlliance.SetDesc(Data.getArString("ModalTitle.Alliance"));
		btn_group = new RadioGroup();
		btn_group.addButton(btnLeague);
		btn_group.addButton(btnTop);
		btn_group.addButton(btnAlliance);
		// Selection changes in each group go to its own handler, and both handlers call
		// ResetDataSource.
		btn_group.buttonChangedFunc = buttonChangedFunc;
		
		
		btnTopMap.Init();
		btnTopMap.SetHasDesc(true);
		btnTopMap.SetDesc(Data.getArString("PVERank.Top100"));
		btnAllianceMap.Init();
		btnAllianceMap.SetHasDesc(true);
		btnAllianceMap.SetDesc(Data.getArString("ModalTitle.Alliance"));
		btn_groupMap = new RadioGroup();
		btn_groupMap.addButton(btnTopMap);
		btn_groupMap.addButton(btnAllianceMap);
		btn_groupMap.buttonChangedFunc = buttonMapChangedFunc;
	}

	/// <summary>
	/// Deselects all five buttons, so that a later setSelectedButton(..., true) leaves just one
	/// button selected.
	/// </summary>
	private void ResetRadioBtn()
	{
		btn_group.setSelectedButton(btnLeague, false);
		btn_group.setSelectedButton(btnTop, false);
		btn_group.setSelectedButton(btnAlliance, false);
		btn_groupMap.setSelectedButton(btnTopMap, false);
		btn_groupMap.setSelectedButton(btnAllianceMap, false);
	}
	
	public virtual void CloseMenu ()
	{
		MenuMgr.instance.PopMenu(string.Empty);
	}
	
	/// <summary>
	/// param must be a Hashtable with curMapID and isElitePVE keys; a null or non-Hashtable param
	/// makes data null, and indexing it throws. The menu opens on the map tab (index 1) with the
	/// bar-less list layout.
	/// </summary>
	public override void OnPush (object param)
	{
		Hashtable data = param as Hashtable ;
		curMapID = fortress.Global.GetString(data["curMapID"]);
		isElitePVE = fortress.Global.ToBool(data["isElitePVE"]);
		listBar.selectedIndex = 1;
		this.ResetListPos(Type.NoGotoBar);
	}
	
	/// <summary>
	/// Index 0 is the overall tab and 1 is the map tab; any other index clears bMap but leaves the
	/// radio groups as they are.
	/// </summary>
	public virtual void IndexChanged (int index)
	{
		if(waitResponse)
			return;
		switch(index)
		{
		case 0 :
			bMap = false;
			break;
		case 1 :
			bMap = true;
			break;
		default :
			bMap = false;
			break;
		}
		// bMap is set above before a button is selected here, because ResetDataSource reads bMap
		// to choose between the map query and the overall query.
		if(index == 1)
		{
			this.btn_group.SetDisable(true);
			this.btn_group.SetVisible(false);
			btn_groupMap.SetDisable(false);
			btn_groupMap.SetVisible(true);
			this.ResetRadioBtn();
			btn_groupMap.setSelectedButton(btnTopMap, true);
		}
		else
		{
			if(index == 0)
			{
				this.btn_group.SetDisable(false);
				this.btn_group.SetVisible(true);
				this.btn_groupMap.SetDisable(true);
				btn_groupMap.SetVisible(false);
				this.ResetRadioBtn();
				btn_group.setSelectedButton(btnLeague, true);
			}
		
		}
	}

	/// <summary>
	/// Fetches only while one of the map buttons is selected, and always starts from page index 1.
	/// </summary>
	public virtual void buttonMapChangedFunc (ToggleButton tb)
	{
		if(btnTopMap.selected == true || btnAllianceMap.selected == true)
			this.ResetDataSource(1);
	}

	/// <summary>
	/// Top 100 and Alliance start from page index 1; when neither is selected (League), page index
	/// 0 is requested.
	/// </summary>
	public virtual void buttonChangedFunc (ToggleButton tb)
	{
		if(btnTop.selected == true || btnAlliance.selected == true)
			this.ResetDataSource(1);
		else
			this.ResetDataSource(0);
	}
	
	/// <summary>
	/// Clears the list, hides all tier-bar widgets, shows the subset for iType, then moves the list
	/// header and list. NoGotoBar puts the header at y 220–223 and the list at 260 with 14×40 = 560
	/// px height; the other codes use y 355–359 and list y 395 with 11×40 = 440 px.
	/// </summary>
	private void ResetListPos(int iType)
	{
		try
		{
			rankList.Clear();
			rankList.ClearData();
			// This local shadows the static field of the same name; only its length is used below.
			UnityScript.Lang.Array rankConfig = PVELeaderBoard.GetPVEConfig() ;
			int t = iType;
			if(t== Type.NoGotoBar)
			{
				this.bUpdateAnim = false;
				foreach(UIObject ui in curTierArray)
				{
					ui.SetVisible(false);
				}
				listTitle.rect.y = 223;
				titleRank.rect.y = 220;
				titleName.rect.y = 220;
				titleScore.rect.y = 220;
				rankList.rect.y = 260;
				rankList.rowPerPage = 14;
				rankList.rect.height = rankList.rowPerPage * 40;
				rankList.Init(itemTemplate);
			}
			else if(t == Type.NoAnim)
			{
				this.bUpdateAnim = false;
				foreach(UIObject ui in curTierArray)
				{
					ui.SetVisible(false);
				}
				foreach(UIObject ui2 in curTierNoAnimArray)
				{
					ui2.SetVisible(true);
				}
				// The grade glyph is hidden for a level equal to 1 or to the number of config
				// entries; with 20 entries, levels 1 and 20 show no glyph.
				if(curItem.level == rankConfig.length || curItem.level == 1)
				{
					curItemLevel.SetVisible(false);
				}
				else
				{
					curItemLevel.SetVisible(true);
				}
				if(nextItem.level == rankConfig.length || nextItem.level == 1)
				{
					nextItemLevel.SetVisible(false);
				}
				else
				{
					nextItemLevel.SetVisible(true);
				}

				
				listTitle.rect.y = 359;
				titleRank.rect.y = 355;
				titleName.rect.y = 355;
				titleScore.rect.y = 355;
				rankList.rect.y = 395;
				rankList.rowPerPage = 11;
				rankList.rect.height = rankList.rowPerPage * 40;
				rankList.Init(itemTemplate);
			}
			else if( t == Type.Anim)
			{
				this.bUpdateAnim = true;
				foreach(UIObject ui in curTierArray)
				{
					ui.SetVisible(false);
				}
				foreach(UIObject ui2 in curTierAnimArray)
				{
					ui2.SetVisible(true);
				}
				// During the animation, the glyph is hidden if either the new tier or the old tier
				// is at the config-length level.
				if(curItem.level == rankConfig.length || oldItem.level == rankConfig.length)
				{
					curItemLevel.SetVisible(false);
				}
				else
				{
					curItemLevel.SetVisible(true);
				}
				listTitle.rect.y = 359;
				titleRank.rect.y = 355;
				titleName.rect.y = 355;
				titleScore.rect.y = 355;
				rankList.rect.y = 395;
				rankList.rowPerPage = 11;
				rankList.rect.height = rankList.rowPerPage * 40;
				rankList.Init(itemTemplate);
			}
			else if(t == Type.Higher)
			{
				bUpdateAnim = false;
				foreach(UIObject ui in curTierArray)
				{
					ui.SetVisible(false);
				}
				foreach(UIObject ui2 in curTierHighArray)
				{
					ui2.SetVisible(true);
				}
				listTitle.rect.y = 359;
				titleRank.rect.y = 355;
				titleName.rect.y = 355;
				titleScore.rect.y = 355;
				rankList.rect.y = 395;
				rankList.rowPerPage = 11;
				rankList.rect.height = rankList.rowPerPage * 40;
				rankList.Init(itemTemplate);
			}
			else if(t == Type.Beginner)
			{
				bUpdateAnim = false;
				foreach(UIObject ui in curTierArray)
				{
					ui.SetVisible(false);
				}
				foreach(UIObject ui2 in curTierNoArray)
				{
					ui2.SetVisible(true);
				}
				listTitle.rect.y = 359;
				titleRank.rect.y = 355;
				titleName.rect.y = 355;
				titleScore.rect.y = 355;
				rankList.rect.y = 395;
				rankList.rowPerPage = 11;
				rankList.rect.height = rankList.rowPerPage * 40;
				rankList.Init(itemTemplate);
			}
		}catch(Exception ex)
		{
			// Any exception, such as a null curItem in NoAnim, is only logged, so the widgets may
			// be left hidden from the first loop.
			fortress.Global.Log("change goto bar error" + iType);
		}
	}
	
	/// <summary>
	/// Picks the layout from bFirstPVE, then bMaxTier, then bUpdateAnim, fills the texts and
	/// textures for it, and calls ResetListPos with the matching code. The callback sets these
	/// flags before calling it.
	/// </summary>
	private void ChangeGotoBar()
	{
		String item = null;
		String grade = null;
		if(bFirstPVE)
		{
			curItemTitle.txt = Data.getArString("PVERank.NoTier");
			curItemTitle.rect = new Rect(45,220,500,130);
			ResetListPos(Type.Beginner);
		}
		else if(bMaxTier)
		{
			curItemRect = new Rect(150,285,200,40);
			curItemTitle.rect = new Rect(45,210,500,100);
			curItemIcon.rect  = new Rect(385,216,140,140);
			curItemTitle.txt = Data.getArString("PVERank.InHighest");
			curItemDesc.txt = Data.getArString(curItem.name);
			item = PVELeaderBoard.GetRankIconName( curItem.name);
			curItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item);
			ResetListPos(Type.Higher);
		}
		else
		{
			curItemRect = new Rect(55,305,200,40);
			curItemTitle.rect = new Rect(55,215,50,50);
			curItemIcon.rect  = new Rect(235,216,140,140);
			curItemTitle.txt = Data.getArString("PVERank.MyCurTier");
			nextItemTitle.txt = Data.getArString("PVERank.MyNextTier");
			if(bUpdateAnim)
			{
				curItemDesc_1.rect = new Rect(0,40,80,40);
				curItemLevel_1.rect = new Rect(110,40,40,40);
				nextItemDesc_1.rect = new Rect(0,30,80,40);
				nextItemLevel_1.rect = new Rect(90,30,30,40);
				// In the animated layout, the current slot shows the old tier and the next slot
				// shows the new tier (curItem), so the icon can fly from the next slot to the
				// current one.
				item = PVELeaderBoard.GetRankIconName( oldItem.name);
				curItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item) ;
				curItemDesc.txt = Data.getArString(oldItem.name);
				grade = "Textures/UI/Characters/" + "p" + oldItem.grade;
				curItemLevel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(grade);
				grade = "Textures/UI/Characters/" + "p" + curItem.grade;
				nextItemLevel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(grade);
				item = PVELeaderBoard.GetRankIconName(curItem.name);
				nextItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item) ;
				nextItemDesc.txt = Data.getArString(curItem.name);
				animLabel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item);
				// The flying icon starts exactly over the next-tier icon; AnimUpdate moves it
				// toward curItemIcon.
				animLabel.rect = nextItemIcon.rect ;
				curItemDesc.rect = new Rect(0,0,80,40);
				curItemLevel.rect = new Rect(110,0,40,40);
				nextItemDesc.rect = new Rect(0,0,80,40);
				nextItemLevel.rect = new Rect(90,0,30,40);
				ResetListPos(Type.Anim);
			}
			else
			{
				item = PVELeaderBoard.GetRankIconName(curItem.name);
				curItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item);
				curItemDesc.txt = Data.getArString(curItem.name);
				grade = "Textures/UI/Characters/" + "p" + curItem.grade;
				curItemLevel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(grade);
				item = PVELeaderBoard.GetRankIconName( nextItem.name);
				nextItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item);
				nextItemDesc.txt = Data.getArString(nextItem.name);
				grade = "Textures/UI/Characters/" + "p" + nextItem.grade;
				nextItemLevel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(grade);
				// The description width is measured from the styled text so the grade glyph sits
				// just after it; text measuring 75 px gives a desc width of 80 and a glyph x of
				// 80.
				float len = curItemDesc.mystyle.CalcSize(new GUIContent(curItemDesc.txt)).x;
				curItemDesc.rect = new Rect(0,0 ,len + 5,40);
				curItemLevel.rect = new Rect(curItemDesc.rect.width , 0 ,40,40);
				len = nextItemDesc.mystyle.CalcSize(new GUIContent(nextItemDesc.txt)).x;
				nextItemDesc.rect = new Rect(0,0 ,len + 5,40);
				nextItemLevel.rect = new Rect(nextItemDesc.rect.width,0,30,40);
				ResetListPos(Type.NoAnim);
			}
		}
	}
	
	public override void Update()
	{
		rankList.Update();
		controller.u_Update();
	}
	
	public override void FixedUpdate()
	{
		this.AnimUpdate();	
	}
	
	/// <summary>
	/// Runs three phases in order: the icon flies until it reaches the current slot, then the text
	/// rows scroll up while the shine pulses. Once the scroll ends, bUpdateAnim is cleared, which
	/// stops every phase, including the shine.
	/// </summary>
	public virtual void AnimUpdate()
	{
		if(bUpdateAnim)
		{
			if(bShineAnim)
			{
				// shineRightAlpha rises by 0.1 per second and wraps from 1.4 back to 0.6; curAlpha
				// follows a triangle, with 0.8 at 0.8 and 2 − 1.2 = 0.8 at 1.2. Below 0.6,
				// curAlpha keeps its old value.
				shineRightAlpha += 0.1f * Time.deltaTime;
				if(shineRightAlpha >=1.4f)
					shineRightAlpha = 0.6f;
				if(shineRightAlpha>1)
					curAlpha = 2 - shineRightAlpha;
				else
				{
					if(shineRightAlpha >= 0.6f)
						curAlpha = shineRightAlpha ;
				}
			}
			if(bMoveAnim && !bMoveEnd)
			{
				// The speeds come from the two fixed icon rects, so they stay constant; with the
				// current icon at x 235 and the next at x 435, the label moves 4 px left per step
				// and arrives after 50 steps.
				float moveXSpeed = (nextItemIcon.rect.x - curItemIcon.rect.x)/moveAnimTime;
				float moveYSpeed = (nextItemIcon.rect.y - curItemIcon.rect.y)/moveAnimTime;
				float moveWidthSpeed = (curItemIcon.rect.width - nextItemIcon.rect.width)/moveAnimTime;
				float moveHeightSpeed = (curItemIcon.rect.height - nextItemIcon.rect.height)/moveAnimTime;
				// The end test runs before the move, so the step on which the flight ends still
				// moves the label once more.
				if(animLabel.rect.x <= curItemIcon.rect.x)
				{
					bMoveEnd = true;
					string item = PVELeaderBoard.GetRankIconName(nextItem.name);
					nextItemIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + item) ;
					nextItemIcon.SetVisible(true);
					bShineAnim = true;
					lableShine1.SetVisible(true);
					lableShine2.SetVisible(true);
				}
				animLabel.rect.x = animLabel.rect.x - moveXSpeed;
				animLabel.rect.y = animLabel.rect.y  - moveYSpeed;
				animLabel.rect.width = animLabel.rect.width + moveWidthSpeed;
				animLabel.rect.height = animLabel.rect.height + moveHeightSpeed;
				// Fades the current icon by 1/50 per step; Draw applies itemAlpha only to
				// curItemIcon.
				itemAlpha -= 1.0f/moveAnimTime;
			}
			// Each step, the _1 copies are placed one row below the originals and then every row
			// moves up by a tenth of its height. With y 0 and a height of 40, that is 4 px per
			// step, so curItemDesc reaches −40 after 10 steps.
			if(bMoveEnd && !bVertMoveEnd)
			{
				curItemLevel_1.rect.x= curItemLevel.rect.x;
				curItemLevel_1.rect.y= (curItemLevel.rect.y + curItemLevel.rect.height);
				curItemLevel_1.rect.width = curItemLevel.rect.width;
				curItemLevel_1.rect.height = curItemLevel.rect.height;
				curItemDesc_1.rect.x = curItemDesc.rect.x;
				curItemDesc_1.rect.y= (curItemDesc.rect.y + curItemDesc.rect.height);
				curItemDesc_1.rect.width = curItemDesc.rect.width;
				curItemDesc_1.rect.height = curItemDesc.rect.height;
				curItemDesc_1.txt = nextItemDesc.txt;
				curItemLevel_1.mystyle.normal.background = nextItemLevel.mystyle.normal.background;
				nextItemLevel_1.rect.x= nextItemLevel.rect.x;
				nextItemLevel_1.rect.y= nextItemLevel.rect.y + nextItemLevel.rect.height;
				nextItemLevel_1.rect.width = nextItemLevel.rect.width;
				nextItemLevel_1.rect.height = nextItemLevel.rect.height;
				nextItemDesc_1.rect.x = nextItemDesc.rect.x;
				nextItemDesc_1.rect.y= nextItemDesc.rect.y + nextItemDesc.rect.height;
				nextItemDesc_1.rect.width = nextItemDesc.rect.width;
				nextItemDesc_1.rect.height = nextItemDesc.rect.height;
				nextItemDesc_1.txt = Data.getArString(nextItem.name);
				nextItemLevel_1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/" + string.Empty + nextItem.grade);
				if(curItemDesc.rect.y <= -40)
				{
					bVertMoveEnd = true;
					bUpdateAnim = false;
				}
				else
				{
					curItemDesc.rect.y = curItemDesc.rect.y - curItemDesc.rect.height/10;
					curItemDesc_1.rect.y = curItemDesc_1.rect.y - curItemDesc.rect.height/10;
					curItemLevel.rect.y = curItemLevel.rect.y - curItemDesc.rect.height/10;
					curItemLevel_1.rect.y = curItemLevel_1.rect.y - curItemDesc.rect.height/10;
					nextItemDesc.rect.y = nextItemDesc.rect.y - nextItemDesc.rect.height/10;
					nextItemDesc_1.rect.y = nextItemDesc_1.rect.y - nextItemDesc.rect.height/10;
					nextItemLevel.rect.y = nextItemLevel.rect.y - nextItemDesc.rect.height/10;
					nextItemLevel_1.rect.y = nextItemLevel_1.rect.y - nextItemDesc.rect.height/10;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when invisible, and 0 without drawing when disabled outside Repaint. Drawing is
	/// scaled by m_scale, and the desc/level rects are placed relative to curItemRect and
	/// nextItemRect through nested groups.
	/// </summary>
	public override int Draw ()
	{
		if(!visible)
			return -1 ;
		if( (disabled) && (Event.current.type != EventType.Repaint))
		{
			return 0;
		}
		DrawMask();
		base.Draw();
		Color orig = GUI.color;
		Matrix4x4 matrixBackup = GUI.matrix;
		Matrix4x4 scaleMatrix = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1));
		GUI.matrix = scaleMatrix * matrixBackup;
		
		GUI.BeginGroup(rect);
		frameLabel.Draw() ;
		btnClose.Draw();
		GUI.color = m_color;
		
		// The shine labels take curAlpha as their alpha; the colour is restored right after them.
		float alp = (float)curAlpha;
		Color editColor = GUI.color;
		editColor.a = alp;
		GUI.color = editColor;
		
		lableShine1.Draw();
		lableShine2.Draw();
		GUI.color = orig;
		
		// orig is read again so that the icon alpha below does not stack on the shine alpha.
		orig = GUI.color;
		alp = (float)itemAlpha;
		editColor = GUI.color;
		editColor.a = alp;
		GUI.color = editColor;

		curItemIcon.Draw();
		GUI.color = orig;
		// The next icon and the flying label are drawn at full alpha, after the colour has been
		// restored.
		nextItemIcon.Draw();
		animLabel.Draw();
		
		
		GUI.BeginGroup(curItemRect);
		curItemDesc.Draw();
		curItemLevel.Draw();
		curItemDesc_1.Draw();
		curItemLevel_1.Draw();
		GUI.EndGroup();
		GUI.BeginGroup(nextItemRect);
		nextItemDesc.Draw();
		nextItemLevel.Draw();
		nextItemDesc_1.Draw();
		nextItemLevel_1.Draw();
		GUI.EndGroup();
		
		GUI.EndGroup();
		// Restores the matrix; GUI.color was already restored above.
		GUI.matrix = matrixBackup;
		return 0;
	}
	
	public override void DrawTitle ()
	{
	}
	
	/// <summary>
	/// Draws the radio set that belongs to the selected tab, then the pager and the title over the
	/// list.
	/// </summary>
	public override void DrawItem ()
	{
		controller.DrawItems();
		rankList.Draw();
		if(listBar.selectedIndex == 0)
		{
			btnLeague.Draw();
			btnTop.Draw();
			btnAlliance.Draw();
			
		}else
		{
			btnTopMap.Draw();
			btnAllianceMap.Draw();
		}
		inputPager.Draw();
		title.Draw();
	}
	
	/// <summary>
	/// Draws the mask in black at 50% alpha.
	/// </summary>
	public override void DrawMask()
	{
		Color orig = GUI.color;
		GUI.color = new Color(0, 0, 0, 0.5f);
		mask.Draw();
		GUI.color = orig;
	}
	
	/// <summary>
	/// Draws only during Repaint, inside backRect.
	/// </summary>
	public override void DrawBackground ()
	{
		if(Event.current.type != EventType.Repaint)
			return ;
		GUI.BeginGroup(backRect);	
		DrawMiddleBg((int)(rect.width-30), 12);
		
		GUI.EndGroup();
	}
	
	public virtual void handleClickGoto()
	{
		MenuMgr.instance.PushMenu("LeagueBoardDetail" , curScore , "trans_horiz");
	}
	
	/// <summary>
	/// Requests only when there are pages and the chosen page differs from the one shown.
	/// </summary>
	protected virtual void inputPager_Changed (int pageIndex)
	{
		if(inputPager.getTotalPage() > 0 && curPage != pageIndex)
		{
			ResetDataSource(pageIndex);
		}
	}
	/// <summary>
	/// League or Top 100 map to their types; any other selection, including none, gives Alliance.
	/// </summary>
	private string CurType()
	{
		ToggleButton tbntn = this.btn_group.getSelectedButton();
		if(tbntn == this.btnLeague)
		{
			return  PVELeaderBoard.Type.League;
		}
		else if(tbntn == btnTop)
		{
			return PVELeaderBoard.Type.World;
		}
		return PVELeaderBoard.Type.Alliance;
	}

	private string CurTypeCurMap()
	{
		ToggleButton tbntn = this.btn_groupMap.getSelectedButton();
		if(tbntn == this.btnTopMap)
		{
			return  PVELeaderBoard.Type.World;
		}
		return PVELeaderBoard.Type.Alliance;
	}
	/// <summary>
	/// Builds the response callback, works out the page size, the period chapter id, the scope and
	/// the alliance id, then sends the request and sets waitResponse.
	/// </summary>
	private void ResetDataSource(int pageIndex)
	{
		LeagueBoardMenu self = this;
		Callback call = (Callback)delegate(UnityScript.Lang.Array source, int total , int pagesize ,int pageindex)
		{
			bFirstPVE = false;
			bMaxTier = false;
			// Ceiling division: total 25 with pagesize 11 gives 2 + 1 = 3 pages; a pagesize of 0
			// would throw.
			int allPageCnt = ((total/pagesize))+ ((total%pagesize) <= 0?0:1);
			// An empty League result on the overall tab shows the no-tier layout and sets the
			// pager to page 0.
			if(source.length == 0 && listBar.selectedIndex == 0 && this.btnLeague.selected == true)
			{
				bFirstPVE = true;
				self.ChangeGotoBar();
				curPage = 0;
				inputPager.setPages(0, allPageCnt);
				rankList.SetData(source);
				rankList.ResetPos();
				waitResponse = false;
				return ;
			}
			// A curRank level of -1 means the player has no rank.
			if(source.length > 0 && PVELeaderBoard.curRank.level != -1)
			{
				if(PVELeaderBoard.curRank.level != -1 && this.btnLeague.selected == true)
				{
					// A drop in level is a promotion; old level 5 to current level 4 starts the
					// animation.
					if(PVELeaderBoard.curRank.level < PVELeaderBoard.oldRank.level)
					{
						this.bUpdateAnim = true;
						bUpdateAnim = true;
						bMoveAnim = true;
						oldItem = PVELeaderBoard.oldRank;
						bMoveEnd = false;
						bVertMoveEnd = false;
					}
					this.curScore = PVELeaderBoard.curItem.Rank;
					curItem = PVELeaderBoard.curRank;
					// Above level 1, the next tier comes from nextRank; at level 1, bMaxTier is
					// set and nextItem is left as it was.
					if(curItem.level > 1)
					{
						nextItem = PVELeaderBoard.nextRank;
					}
					else if(curItem.level == 1)
					{
						bMaxTier = true;
					}
				}
				else
				{
					// For non-League scopes, the score is -1 and the tiers are empty configs.
					this.curScore = -1;
					curItem = new RankConfig();
					nextItem = new RankConfig();
				}
				if(listBar.selectedIndex == 0 && this.btnLeague.selected == true)
				{
					self.ChangeGotoBar();
				}else
					self.ResetListPos(Type.NoGotoBar);
			}
			else
			{
				if(listBar.selectedIndex == 0 && this.btnLeague.selected == true)
				{
					bFirstPVE = true;
					self.ChangeGotoBar();
				}else
					self.ResetListPos(Type.NoGotoBar);
			}
			rankList.SetData(source);
			rankList.ResetPos();
			waitResponse = false;
			curPage = pageindex;
			inputPager.setPages(pageindex, allPageCnt);
		}; 
		// 11 rows when the tier bar is shown (League on the overall tab), otherwise 14, matching
		// ResetListPos rowPerPage.
		if(this.btnLeague.selected == true && listBar.selectedIndex == 0)
		{
			pageSize = 11 ;
		}else
			pageSize = 14 ;
		String curMap = null ;
		int curoper = 0;
		
		// curoper becomes the chapter id only for a period PVE chapter; int.Parse throws if
		// curMapID is not numeric.
		if((curMapID != "0") && ( PVEManager.instance().GetPeriodChapterInfo() != null))
		{
			int ePVE = (isElitePVE == false ? (int)PlayerManager.TypeDifficult.NORMAL:(int)PlayerManager.TypeDifficult.ELITE);
			PVEChapter data = PVEManager.instance().getChapterByMapId(int.Parse(curMapID),ePVE);
			if(data!=null && data.isPeriodPVE == true)
			{
				curoper = data.Id;
			}
		}
		String curType = PVELeaderBoard.Type.World ;
		if(bMap)
		{
			curMap = curMapID;
			curType = this.CurTypeCurMap();
		}else
		{
			curMap = "0";
			curType = this.CurType();
		}
		String aid= null;
		// Only the overall tab's Alliance button sends the player's alliance id; otherwise "0" is
		// sent.
		if(btnAlliance.selected == true)
			aid = curPlayerAID ;
		else
			aid = "0" ;
		PVELeaderBoard.ReqPVELeaderBoard(call,  curType ,curMap, aid, pageIndex , pageSize , curoper,isElitePVE);
		waitResponse = true;
	}
	
	/// <summary>
	/// Empties the rank list when the menu is popped over.
	/// </summary>
	public override void OnPopOver ()
	{
		rankList.Clear();
	}
}
