/*
 * Runs a pick-a-box gamble menu with nine boxes on a 3x3 grid and two toolbar tabs: tab 0 is the
 * basic game, any other index is the advanced game. A small state machine (start, play, over,
 * gift) is driven by two methods: changeState runs one-time entry work, and DrawItem calls the
 * matching per-frame draw method. OnPush builds the box and gift arrays, wires the buttons and
 * calls indexChangeFunction(0). A tab change resets the boxes and, on the advanced tab, fetches
 * settings from GambleController before entering the start state. A box click sends chooseMmbCard
 * to the server; a good reply credits the prize, deducts tokens and plays the gift animation,
 * counted in frames. The nested description classes choose labels and buttons for each game
 * variant, and the code shares the seed hash, toolbarIndex and advanceGambleInfor throughout.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;

[System.Serializable] public class GambleMenu : ComposedMenu {
	public Button btnPlay;
	public Button btnBuyAndPlay;
	public Button btnOK;
	public Button btnFreeToken;
	public Button btnHelp;
	public Button btnBox1;
	public Button btnBox2;
	public Button btnBox3;
	public Button btnBox4;
	public Button btnBox5;
	public Button btnBox6;
	public Button btnBox7;
	public Button btnBox8;
	public Button btnBox9;
	public Label chaIcon;
	public Label chaIcon_specEvent;
	public Label chatFrame;
	public Label chatLight;
	public Tile chatBg;
	public Label ball;
	public Label lockLabel;
	public ToolBar toolBar;
	public Label lockDescription;
	public ItemPic picGift1;
	public ItemPic picGift2;
	public ItemPic picGift3;
	public ItemPic picGift4;
	public ItemPic picGift5;
	public ItemPic picGift6;
	public ItemPic picGift7;
	public ItemPic picGift8;
	public ItemPic picGift9;
	public Label explanationForGift;
	public Label giftName;
	public Texture2D picOpen;
	public Texture2D picUnopen;
	public Label labelMask;
	public Label labelMask1;
	public Label labelMask2;
	public Label labelMask3;
	public Label labelMask4;
	public Label labelMask5;
	public Label labelMaskFrame;
	public Label labelBackFrame;
	public Label labelBoxlight;
	public Label labelDescription;
	public Label lableDesc_ownToken;
	public ComposedUIObj giftsComposeObj;
	public ComposedUIObj boxesComposeObj;
	public ComposedUIObj wonComposeObj;
	public Label costStatus;
	public Label tipWin;
	public ItemPic labelIcon1;
	public ItemPic labelIcon2;
	public ItemPic labelIcon3;
	public Label labelAdvanceDes;
	
	/// <summary>
	/// The three reward icons that resetActivityPics fills, in order, from the advanced settings'
	/// reward list.
	/// </summary>
	private ItemPic[] lableIconArr;
	
	private object g_boxes;
	private int g_prize;
	private int g_rewardBoxId;
	/// <summary>
	/// Owned token count, refreshed by stateStart, stateOver and ResetToDefault; stateOver compares
	/// it with standardNum.
	/// </summary>
	private int g_tokenCount;
	/// <summary>
	/// Prize item id from the last good box reply; menuGift builds the won item's name and
	/// description keys from it.
	/// </summary>
	private int g_itemPrize;
	
    /// <summary>
    /// Seed hash, re-read on every OnPush. The code reads "hasFreePlay", "hasAdvanced",
    /// "hasAdvancedEventItemId" and the player title from it, and writes some of these flags back
    /// after a play.
    /// </summary>
    private HashObject seed;
	/// <summary>
	/// Column and row origins of the box grid. Box index i uses column i%3 and row (i - i%3)/3; for
	/// example, i=5 gives column 2 (x 400) and row 1 (y 225).
	/// </summary>
	[System.NonSerialized] static int[] POSITION_X = new int[] { 50, 225, 400 };
	[System.NonSerialized] static int[] POSITION_Y = new int[] { 65, 225, 385 };
	/// <summary>
	/// Gift grid origins. Each gift sits 20 px right of and 35 px below the top-left corner of its
	/// box.
	/// </summary>
	[System.NonSerialized] static int[] POSITION_GIFT_X = new int[] { 70, 245, 420 };
	[System.NonSerialized] static int[] POSITION_GIFT_Y = new int[] { 100, 260, 420 };
	public int magnifyTimes = 10;
	/// <summary>
	/// State ids kept in g_curMenuState.
	/// </summary>
	[System.NonSerialized] static int MENU_START = 1;
	[System.NonSerialized] static int MENU_PLAY = 2;
	[System.NonSerialized] static int MENU_OVER = 3;
	[System.NonSerialized] static int MENU_GIFT = 4;
	/// <summary>
	/// Frame counts for menuGift. The first PAUSE frames show the box light, the next DURATION
	/// frames move and grow the chosen box and gift, and from frame 20 the result is shown.
	/// calculateSpeed divides each distance by DURATION so the move ends on time.
	/// </summary>
	[System.NonSerialized] static int DURATION = 10;
	[System.NonSerialized] static int PAUSE = 10;
	/// <summary>
	/// Gems per token. Buying 3 missing tokens costs 15 gems.
	/// </summary>
	[System.NonSerialized] static int ITEM_COST = 5;
	/// <summary>
	/// Item id used as the token in every game that is not the special event; GetTokenID swaps it
	/// for the event item.
	/// </summary>
	[System.NonSerialized] static int IID = 599;
	/// <summary>
	/// Frame counter for the gift animation. It is set to 0 on a good reply, on OK and on retry,
	/// and menuGift increments it once per drawn frame.
	/// </summary>
	private int g_account;
	/// <summary>
	/// Parallel arrays where index i holds box and gift number i+1. They are built in OnPush, not
	/// in Init, so every grid method needs OnPush to have run first.
	/// </summary>
	private Button[] g_btnBoxes;
	private ItemPic[] g_labelPics;
	
	/// <summary>
	/// Vertical start and copy count used by drawChatTile to stack the chat background.
	/// </summary>
	public int chatTileStartY = 155;
	public int chatTileRepeatTimes = 2;
	
	private int g_curMenuState;
	/// <summary>
	/// The picked box and its gift. Both are null until a box is picked, and menuGift draws nothing
	/// while either is null.
	/// </summary>
	private Button g_rewardBox;
	private ItemPic g_rewardGift;
	private bool g_hasTakenFreeGamble;
	/// <summary>
	/// While true, handleBoxByID ignores clicks. It is set on push and on OK, and handlePlay clears
	/// it, so a box can only be picked after a play starts.
	/// </summary>
	private bool g_hasChooseBox;
	/// <summary>
	/// Makes menuGift place the gift and compute speeds only on the first frame of each gift
	/// animation.
	/// </summary>
	private bool g_hasCalculateSpeed;
	/// <summary>
	/// Chosen box and gift coordinates relative to their compose containers, captured before they
	/// leave the containers so they can be drawn alone at container position plus offset.
	/// </summary>
	private int g_boxOldPosX;
	private int g_boxOldPosY;
	private int g_giftOldPosX;
	private int g_giftOldPosY;
	/// <summary>
	/// Default sizes of a box, the box light and a gift, restored by resetBoxesPositionToNormal
	/// after menuGift has enlarged them.
	/// </summary>
	private Vector2 g_originalBox = new Vector2(147, 128);
	private Vector2 g_originalLight = new Vector2(223, 212);
	private Vector2 g_originalGift = new Vector2(80, 80);
	/// <summary>
	/// Animation targets; OnPush overwrites both.
	/// </summary>
	private Vector2 g_movePosBox = new Vector2(230, 500);
	private Vector2 g_movePosGift = new Vector2(285, 580);
	/// <summary>
	/// Per-frame displacement of box and gift, computed by calculateSpeed.
	/// </summary>
	private Vector2 g_speedBox = new Vector2(0, 0);
	private Vector2 g_speedGift = new Vector2(0, 0);
	/// <summary>
	/// Cached result of CheckHadPlayedAdvancedGame, refreshed on tab change, on push and after a
	/// first advanced play.
	/// </summary>
	private bool hasPlayAdvanceGame;
	private int toolbarIndex;
	private bool isDrawComponent = false;
	/// <summary>
	/// When true, the start and over screens also draw the three reward icons and the advanced
	/// description. indexChangeFunction clears it, and changeBallPicAndString sets it for the
	/// special-event and activity variants.
	/// </summary>
	private bool bAdvanceGame = false;
	
	/// <summary>
	/// Advanced settings. This stays null until the first settings reply, and several advanced
	/// branches read its fields.
	/// </summary>
	private AdvanceGambleInfor advanceGambleInfor;
	
	private string strMerLinWords;
	private string strDescription;
	private string strDesc_OwnToken;
	
	/// <summary>
	/// Tokens stateOver requires before offering Play: 1 for basic, needToken for the activity
	/// variant. Other branches leave it as it was; OnPush resets it to 0.
	/// </summary>
	private int standardNum;
	
	private void boxTransition()
	{
		MenuMgr.instance.PushMenu("InventoryMenu", null);
	}

	/// <summary>
	/// Per-frame speed that brings each rect to its target in DURATION steps. For a box at x 50 and
	/// a target of 240, dx is 190/10 = 19 px per frame. Both rects must already hold screen
	/// positions; menuPlay and menuGift set them first.
	/// </summary>
	private void calculateSpeed()
	{
		float dx = 0, dy = 0;
		
		dx = (this.g_movePosBox.x - this.g_rewardBox.rect.x) / DURATION;
		dy = (this.g_movePosBox.y - this.g_rewardBox.rect.y) / DURATION;
		this.g_speedBox = new Vector2(dx, dy);
		
		dx = (this.g_movePosGift.x - this.g_rewardGift.rect.x) / DURATION;
		dy = (this.g_movePosGift.y - this.g_rewardGift.rect.y) / DURATION;
		this.g_speedGift = new Vector2(dx, dy);
	}

	/// <summary>
	/// Initialises every widget, lays the three reward icons in a row at y 500, 130 px apart, and
	/// sets up the toolbar colours, the chat background tile, the tab labels, the tab callback and
	/// the lock icon.
	/// </summary>
	public override void Init()
	{
		this.btnBox1.Init();
		this.btnBox2.Init();
		this.btnBox3.Init();
		this.btnBox4.Init();
		this.btnBox5.Init();
		this.btnBox6.Init();
		this.btnBox7.Init();
		this.btnBox8.Init();
		this.btnBox9.Init();
		this.picGift1.Init();
		this.picGift2.Init();
		this.picGift3.Init();
		this.picGift4.Init();
		this.picGift5.Init();
		this.picGift6.Init();
		this.picGift7.Init();
		this.picGift8.Init();
		this.picGift9.Init();
		this.btnFreeToken.Init();
		this.btnPlay.Init();
		this.btnBuyAndPlay.Init();
		this.btnOK.Init();
		this.btnHelp.Init();
		this.chaIcon.Init();
		this.chaIcon_specEvent.Init();
		this.chatFrame.Init();
		this.chatLight.Init();
		this.labelMask.Init();
		this.labelMask1.Init();
		this.labelMask2.Init();
		this.labelMask4.Init();
		this.labelMask5.Init();
		this.labelMask3.Init();
		this.labelBackFrame.Init();
		this.labelMaskFrame.Init();
		this.labelBoxlight.Init();
		this.labelDescription.Init();
		this.lableDesc_ownToken.Init();
		this.costStatus.Init();
		this.tipWin.Init();
		this.labelIcon1.Init();
		this.labelIcon2.Init();
		this.labelIcon3.Init();
		this.labelAdvanceDes.Init();
		
		this.labelIcon1.rect.x = 130;
		this.labelIcon1.rect.y = 500;
		this.labelIcon2.rect.x = 260;
		this.labelIcon2.rect.y = 500;
		this.labelIcon3.rect.x = 390;
		this.labelIcon3.rect.y = 500;
		
		lableIconArr = new ItemPic[] { this.labelIcon1, this.labelIcon2, this.labelIcon3 };
		base.Init();
		this.explanationForGift.Init();
		this.giftName.Init();
		this.lockLabel.Init();
		this.ball.Init();
		this.lockDescription.Init();
		this.toolBar.Init();
		this.toolBar.setColorChangedValue( new Color( 0x14 / 255.0f, 0x14 / 255.0f, 0, 0 ), 5, 2, new Color( 0x9b / 255.0f, 0x6f / 255.0f, 0x3c / 255.0f, 1 ) );
		
		// The chat background takes the "ui_paper_bottom" tile but is resized to 425x90, the size
		// drawChatTile stacks by.
		this.chatBg.spt = TextureMgr.instance().BackgroundSpt();
		this.chatBg.rect = this.chatBg.spt.GetTileRect("ui_paper_bottom");
		Rect bgRect = this.chatBg.rect;
		bgRect.width = 425;
		bgRect.height = 90;
		this.chatBg.rect = bgRect;
		this.chatBg.name = "ui_paper_bottom";
		
		this.toolBar.toolbarStrings = new string[] {fortress.Data.getArString("fortuna_gamble.BasicGame"),
			fortress.Data.getArString("fortuna_gamble.AdvancedGame")};
		// The toolbar calls this on every tab switch; OnPush also calls it directly with 0.
		this.toolBar.indexChangedFunc = new System.Action<int>(this.indexChangeFunction);
		
		this.lockLabel.useTile = true;
		this.lockLabel.tile.spt = TextureMgr.instance().ElseIconSpt();
		this.lockLabel.tile.name = "Multi_city_Lock";
	}

	/// <summary>
	/// Handles a tab switch. Colour operations are cleared on the advanced tab. On the basic tab,
	/// the advanced tab (index 1) is highlighted while it is unlocked and never played.
	/// </summary>
	private void indexChangeFunction(int _value)
	{
		toolbarIndex = _value;
		hasPlayAdvanceGame = CheckHadPlayedAdvancedGame();
		bAdvanceGame = false;
		if (_value != 0)
		{
			toolBar.clearColorOperation();
		}
		else
		{
			if (isUnlock && !hasPlayAdvanceGame)
			{
				toolBar.changeColorByIndex(1);
			}
		}
		if (this.g_curMenuState != GambleMenu.MENU_START || this.g_curMenuState != GambleMenu.MENU_OVER)
		{
			// Returns every box and gift to its slot and container, forgets the picked box, and
			// rewires, closes and disables all boxes, so nothing can be picked before a play
			// starts.
			this.resetBoxesPositionToNormal();
			this.addAllBoxAndGift();
			this.g_rewardBox = null;
			this.g_rewardGift = null;
			this.g_hasChooseBox = false;
			this.g_hasCalculateSpeed = false;
			this.g_boxOldPosX = 0;
			this.g_boxOldPosY = 0;
			
			this.initiateMenu();
			this.changeBoxPic(false);
			this.setBoxesDisabled(true);
		}
		if (_value != 0)
		{
			// The advanced start screen reads advanceGambleInfor, so the state change waits for
			// the reply; a failure goes to errorBack's retry dialog.
			getAdvanceGambleSetting(new CallableDelegate(new System.Action<AdvanceGambleInfor>(delegate(AdvanceGambleInfor data)
			{
				onReceivedAdvancedSetting(data);
			})),
			new CallableDelegate(new System.Action<string, string>(delegate(string message, string code)
			{
				errorBack(message, code);
			})));
		}
		else
		{
			this.changeState(GambleMenu.MENU_START);
		}
	}

	/// <summary>
	/// Wraps GambleController.GetAdvancedGambleInfo. Only a reply whose "ok" converts to true is
	/// parsed from "data" and passed to callback; any other reply calls neither callback. Transport
	/// errors forward their message and code. Both callbacks receive their arguments as an object
	/// array.
	/// </summary>
	public virtual void getAdvanceGambleSetting(ICallable callback, ICallable errorCallback)
	{
		GambleController.GetAdvancedGambleInfo(new CallableDelegate(new System.Action<HashObject>(delegate(HashObject result) {
			if (System.Convert.ToBoolean(result["ok"].Value))
			{
				AdvanceGambleInfor data = new AdvanceGambleInfor();
				data.parser(result["data"]);
				if (callback != null)
				{
					callback.Call(new object[] { data });
				}
			}
		})), new CallableDelegate(new System.Action<string, string>(delegate(string ErrorMgr, string ErrorCode) {
			if (errorCallback != null)
			{
				errorCallback.Call(new object[] { ErrorMgr, ErrorCode });
			}
		})));
	}
	
	/// <summary>
	/// Stores the settings, then enters the start state, whose descriptors read them.
	/// </summary>
	private void onReceivedAdvancedSetting(AdvanceGambleInfor data)
	{
		advanceGambleInfor = data;
		this.changeState(GambleMenu.MENU_START);
	}
	
	/// <summary>
	/// Shows a dialog that cannot be closed, with only Retry and Exit, so the menu never stays on
	/// the advanced tab without settings.
	/// </summary>
	private void errorBack(string message, string code)
	{
		ConfirmDialog confirmDlg = MenuMgr.getInstance().getConfirmDialog();
		confirmDlg.setButtonText(fortress.Data.getArString("FTE.Retry"), fortress.Data.getArString("PremiumChance.Exit"));
		confirmDlg.SetCloseAble(false);
		MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Error.err_3001"), string.Empty,
			new CallableDelegate(new System.Action(delegate() {
				retryFunc();
			})),
			new CallableDelegate(new System.Action(delegate() {
				closeFunc();
			}))
		);
	}
	
	/// <summary>
	/// Pops the dialog, closes and resets all boxes and the frame counter, then requests settings
	/// again. Another failure comes back here through errorBack.
	/// </summary>
	private void retryFunc()
	{
		MenuMgr.getInstance().PopMenu(string.Empty);
		this.g_hasChooseBox = false;
		this.resetBoxesPositionToNormal();
		this.addAllBoxAndGift();
		this.changeBoxPic(false);
		g_account = 0;
		this.getAdvanceGambleSetting(new CallableDelegate(new System.Action<AdvanceGambleInfor>(delegate(AdvanceGambleInfor data){
			onReceivedAdvancedSetting(data);
		})), new CallableDelegate(new System.Action<string, string>(delegate(string message, string code){
			errorBack(message, code);
		})));
	}
	
	/// <summary>
	/// Pops the dialog and then closes this menu.
	/// </summary>
	private void closeFunc()
	{
		MenuMgr.getInstance().PopMenu(string.Empty);
		close();
	}
	
	/// <summary>
	/// Hides all three icons, then shows one per reward. Rewards beyond the third are ignored: two
	/// rewards show icons 1 and 2 and leave icon 3 hidden. Each element must be a GambleReward.
	/// </summary>
	void resetActivityPics(UnityScript.Lang.Array arr)
	{
		this.labelIcon1.SetVisible(false);
		this.labelIcon2.SetVisible(false);
		this.labelIcon3.SetVisible(false);
		
		ItemPic pic = null;
		for (int i = 0; i < arr.length; i++)
		{
			if (i >= this.lableIconArr.Length)
			{
				return;
			}
			
			pic = this.lableIconArr[i];
			pic.SetId((arr[i] as GambleReward).id);
			pic.SetVisible(true);
		}
	}

	/// <summary>
	/// Picks the description variant. The special event (advanced tab only) comes first. Basic is
	/// Free when seed "hasFreePlay" is the string "true", and Normal otherwise. Advanced uses
	/// Activity when it has been played and the settings flag an activity, Normal when it has been
	/// played, and Discount when it has not.
	/// </summary>
	void changeBallPicAndString(int index)
	{
		int currTokenCount = this.g_tokenCount;
		
		this.btnPlay.rect.y = 700;
		this.btnBuyAndPlay.rect.y = 700;
		this.btnFreeToken.rect.y = 700;
		this.labelDescription.rect.y = 540;
		
		// Every variant must get SetOwner before Display, because SetOwner snapshots the token
		// counts that Display uses.
		IDisplayDescription discriptor = null;
		
		if (this.CheckIsSpecialAdvancedGame())
		{
			discriptor = new DisplayDescription_ShootGame();
			discriptor.SetOwner(this);
			discriptor.Display();
			this.resetActivityPics(advanceGambleInfor.rewardsArr);
			bAdvanceGame = true;
		}
		else if (index == 0)
		{
			standardNum = 1;
			ball.useTile = true;
			ball.tile.spt = TextureMgr.instance().ElseIconSpt();
			ball.tile.name = "character_morgause_images1";
			strMerLinWords = fortress.Data.getArString("fortuna_gamble.PlayTitle");
			if (this.seed["hasFreePlay"] != null && "true".Equals(this.seed["hasFreePlay"].Value))
			{
				discriptor = new DisplayDescription_Basic_Free();
				discriptor.SetOwner(this);
				discriptor.Display();
			}
			else
			{
				discriptor = new DisplayDescription_Basic_Normal();
				discriptor.SetOwner(this);
				discriptor.Display();
			}
		}
		else
		{
			if (this.hasPlayAdvanceGame && this.advanceGambleInfor.hasActivity)
			{
				bAdvanceGame = true;
				discriptor = new DisplayDescription_AdvancedGame_Activity();
				discriptor.SetOwner(this);
				discriptor.Display();
				this.resetActivityPics(advanceGambleInfor.rewardsArr);
				standardNum = this.advanceGambleInfor.needToken;
			}
			else
			{
				this.ball.useTile = true;
				this.ball.tile.spt = TextureMgr.instance().ElseIconSpt();
				this.ball.tile.name = "character_morgause_images2";
				this.strMerLinWords = fortress.Data.getArString("fortuna_gamble.PlayTitle_Adv");
				
				if (this.hasPlayAdvanceGame)
				{
					discriptor = new DisplayDescription_AdvancedGame_Normal();
				}
				else
				{
					discriptor = new DisplayDescription_AdvancedGame_Discount();	// 优惠明显展示版
				}
				discriptor.SetOwner(this);
				discriptor.Display();
			}
		}
	}
	
	/// <summary>
	/// True only when the player title in the seed is at least 10 and the advanced game is open; a
	/// title of 9 stays locked.
	/// </summary>
	private bool isUnlock
	{
		get{
			int titleId = Global.INT32(seed["player"]["title"]);
			return titleId >= 10 && isOpenAdVGame;
		}
	}
	
	/// <summary>
	/// Opens the inventory on tab index 2.
	/// </summary>
	void handleInventory()
	{
		object param = new Hash(){{"selectedTab", 2}};
        MenuMgr.getInstance().PushMenu("InventoryMenu", param);
	}

	/// <summary>
	/// Id is 1-based, so box 1 is index 0; ids outside 1..9 throw. The rects must still hold
	/// grid-relative positions, which handleBoxClick ensures by resetting them first.
	/// </summary>
	void setBoxAndGiftByID(int Id)
	{
		this.g_rewardBox = g_btnBoxes[Id-1];
		this.g_rewardGift = g_labelPics[Id-1];
		this.g_boxOldPosX = (int)this.g_rewardBox.rect.x;
		this.g_boxOldPosY = (int)this.g_rewardBox.rect.y;
		this.g_giftOldPosX = (int)this.g_rewardGift.rect.x;
		this.g_giftOldPosY = (int)this.g_rewardGift.rect.y;
	}
	
	/// <summary>
	/// Takes one pick per play. The boxes are disabled and the server request is sent, with
	/// isAdvanced 0 for tab 0 and 1 otherwise. The chosen box is then taken out of the containers
	/// so menuPlay and menuGift can draw it on top by itself.
	/// </summary>
	void handleBoxByID(int id)
	{
		if (g_hasChooseBox)
		{
			return;
		}
		this.setBoxesDisabled(true);
		
		int isAdvanced = toolbarIndex == 0 ? 0 : 1;
		chooseMmbCard(isAdvanced);

		this.g_rewardBoxId = id;
		this.setBoxAndGiftByID(g_rewardBoxId);
		this.addBoxesAndGiftsExceptID(g_rewardBoxId);
		
		this.g_hasChooseBox = true;
		this.g_hasCalculateSpeed = false;
	}
	
	/// <summary>
	/// Clears both containers and adds all nine boxes and gifts in grid order.
	/// </summary>
	void addAllBoxAndGift()
	{
		boxesComposeObj.clearUIObject();
		giftsComposeObj.clearUIObject();
		
		Button btn = null;
		UIObject gift = null;
		for (int i = 0; i < this.g_btnBoxes.Length; i++)
		{
			btn = this.g_btnBoxes[i];
			gift = this.g_labelPics[i];
			boxesComposeObj.addUIObject(btn);
			giftsComposeObj.addUIObject(gift);
		}
	}
	
	/// <summary>
	/// Changes the box pic.
	/// </summary>
	/// <param name="isOpen">If set to <c>true</c> is open.</param>
	void changeBoxPic(bool isOpen)
	{
		Button btn = null;
		for (int i = 0; i < this.g_btnBoxes.Length; i++)
		{
			btn = this.g_btnBoxes[i];	
			if (isOpen)
			{
				btn.mystyle.normal.background = this.picOpen;
			}
			else
			{
				btn.mystyle.normal.background = this.picUnopen;
			}
		}
	}
	
	/// <summary>
	/// Like addAllBoxAndGift but skips the 1-based Id; Id 4 leaves out index 3, and eight boxes
	/// remain.
	/// </summary>
	void addBoxesAndGiftsExceptID(int Id)
	{
		boxesComposeObj.clearUIObject();
		giftsComposeObj.clearUIObject();
		
		Button btn = null;
		UIObject gift = null;
		for (int i = 0; i < this.g_btnBoxes.Length; i++)
		{
			if (Id != i+1)
			{
				btn = this.g_btnBoxes[i];
				gift = this.g_labelPics[i];
				boxesComposeObj.addUIObject(btn);
				giftsComposeObj.addUIObject(gift);
			}
		}
	}
	
	/// <summary>
	/// Overrides the base title drawing with nothing; the head title is set through menuHead.
	/// </summary>
	public override void DrawTitle()
	{
		
	}

	/// <summary>
	/// Stacks chatTileRepeatTimes copies of the chat tile at x 170, each one tile height below the
	/// last. With the defaults of 155, 2 copies and a 90 px height, they draw at y 155 and 245.
	/// </summary>
	void drawChatTile()
	{
		for (int i = 0; i < this.chatTileRepeatTimes - 1; i++)
		{
			this.chatBg.Draw(new Rect(170, this.chatTileStartY + i * this.chatBg.rect.height, this.chatBg.rect.width, this.chatBg.rect.height), true);
		}
		this.chatBg.Draw(new Rect(170, this.chatTileStartY + (this.chatTileRepeatTimes - 1) * this.chatBg.rect.height, this.chatBg.rect.width, this.chatBg.rect.height), true);
	}

	/// <summary>
	/// Draws the toolbar every frame and the lock icon whenever the game is locked. On a locked
	/// advanced tab, only the lock description follows. Otherwise it draws the chat frame, the
	/// character (the event icon for the special event), the cost text, Help on the advanced tab,
	/// and the current state's screen.
	/// </summary>
	public override void DrawItem()
	{
		this.toolBar.Draw();
		
		if (!this.isUnlock)
		{
			this.lockLabel.Draw();
		}
		
		if ((toolbarIndex != 0 && !this.isUnlock))
		{
			this.lockDescription.Draw();
		}
		else
		{
			chatFrame.Draw();
			chatLight.Draw();
			if (this.CheckIsSpecialAdvancedGame())
			{
				this.chaIcon_specEvent.Draw();
			}
			else
			{
				this.chaIcon.Draw();
			}
			this.costStatus.Draw();
			if (toolbarIndex != 0)
			{
				this.btnHelp.Draw();
			}
			
			if (this.g_curMenuState == GambleMenu.MENU_START)
			{
				this.menuStart();
			}
			else if (this.g_curMenuState == GambleMenu.MENU_PLAY)
			{
				this.menuPlay();
			}
			else if (this.g_curMenuState == GambleMenu.MENU_OVER)
			{
				this.menuOver();
			}
			else if (this.g_curMenuState == GambleMenu.MENU_GIFT)
			{
				this.menuGift();
			}
		}
	}

	/// <summary>
	/// Stores the state before running its entry work, so entry methods already see the new state.
	/// Only start and over have entry work.
	/// </summary>
	void changeState(int state)
	{
		this.g_curMenuState = state;
		if (state == GambleMenu.MENU_START)
		{
			this.stateStart();
		}
		else if (state == GambleMenu.MENU_PLAY)
		{
			this.statePlay();
		}
		else if (state == GambleMenu.MENU_OVER)
		{
			this.stateOver();
		}
		else if (state == GambleMenu.MENU_GIFT)
		{
			this.stateGift();
		}
	}

	/// <summary>
	/// Draws the head and the middle background, then the top frame at bgStartY, which OnPush sets
	/// to 149.
	/// </summary>
	public override void DrawBackground()
	{
		
		this.menuHead.Draw();
		this.DrawMiddleBg();
		frameTop.rect = new Rect(0, this.bgStartY, frameTop.rect.width, frameTop.rect.height);
		frameTop.Draw(true);
	}
	
	/// <summary>
	/// Reads a fresh seed from GameMain rather than the cached one. A missing key or 0 means
	/// closed. CheckHadPlayedAdvancedGame treats 2 as not yet played, and chooseMmbCard writes 1
	/// after the first advanced play.
	/// </summary>
	bool isOpenAdVGame
	{
		get{
			HashObject seed = GameMain.instance().getSeed();
			bool opened = seed["hasAdvanced"] != null && !RuntimeServices.EqualityOperator(seed["hasAdvanced"].Value, 0);
			return opened;
		}
	}

    /// <summary>
    /// Order matters here. The seed is read before the played and unlocked checks. The box arrays
    /// are built before indexChangeFunction(0), which walks them. The boxes are reset last with
    /// picking blocked.
    /// </summary>
    public override void OnPush(object param)
    {
        base.OnPush(param);
		this.seed = GameMain.instance().getSeed();
		this.bgStartY = 149;
		
		this.toolbarIndex = 0;
		this.standardNum = 0;
		
		this.toolBar.selectedIndex = this.toolbarIndex;
		
		this.hasPlayAdvanceGame = CheckHadPlayedAdvancedGame();
		
		if (this.isOpenAdVGame)
		{
			this.lockDescription.txt = fortress.Data.getArString("fortuna_gamble.LockedAdv");
		}
		else
		{
			this.lockDescription.txt = fortress.Data.getArString("fortuna_gamble.ClosedAdv");
		}
		
		// Both branches end with colour operations cleared. The highlight for an unplayed advanced
		// tab is then applied by indexChangeFunction(0).
		if (this.isOpenAdVGame && this.isUnlock && !this.hasPlayAdvanceGame)
		{
			this.toolBar.clearColorOperation();
		}
		else
		{
			this.toolBar.changeColorByIndex(1);	// 无论如何,加减色统统恢复初始态;
			this.toolBar.clearColorOperation();
		}
		
		g_btnBoxes = new Button[]{this.btnBox1, this.btnBox2, this.btnBox3, this.btnBox4, this.btnBox5,
			this.btnBox6, this.btnBox7, this.btnBox8, this.btnBox9};
		g_labelPics = new ItemPic[]{this.picGift1, this.picGift2, this.picGift3, this.picGift4,
			this.picGift5, this.picGift6, this.picGift7, this.picGift8, this.picGift9};
	    
        menuHead.setTitle(fortress.Data.getArString("fortuna_gamble.MerlinGift"));
		
		// Runs the basic-tab reset and enters the start state, which fills labels and buttons.
		indexChangeFunction(0);
		
		this.btnOK.txt = (fortress.Data.getArString("Common.OK_Button")).ToUpper();
		this.btnBuyAndPlay.txt = fortress.Data.getArString("fortuna_gamble.play_buyAndPlayButton");
		this.btnPlay.txt = fortress.Data.getArString("fortuna_gamble.play_playButton");
		this.btnFreeToken.txt = fortress.Data.getArString("fortuna_gamble.play_DailyFree");

		
		this.g_movePosBox = new Vector2(240, 465);
		this.g_movePosGift = new Vector2(270, 530);
		this.btnBuyAndPlay.OnClick = (System.Action)delegate() {
			this.handlePlayAndBuy();
		};
		this.btnPlay.OnClick = (System.Action)delegate() {
			this.handlePlay();
		};
		// The free button runs the same play path. The free play is recognised from the seed flag
		// when the box reply arrives.
		this.btnFreeToken.OnClick = (System.Action)delegate() {
			this.handlePlay();
		};
		this.btnOK.OnClick = (System.Action)delegate() {
			this.handleOK();
		};
		this.btnHelp.OnClick = (System.Action)delegate() {
			this.handleHelp();
		};
		this.resetBoxesPositionToNormal();
		this.addAllBoxAndGift();
		this.g_rewardBox = null;
		this.g_rewardGift = null;
		// Blocks box picks until handlePlay clears this.
		this.g_hasChooseBox = true;
		this.g_hasCalculateSpeed = false;
		this.g_boxOldPosX = 0;
		this.g_boxOldPosY = 0;
		
		this.initiateMenu();
		this.changeBoxPic(false);
		this.setBoxesDisabled(true);
    }
	
	/// <summary>
	/// Gives each box the click parameter 1..9 and the shared click handler, and enables it.
	/// Callers then disable the boxes again until play.
	/// </summary>
	void initiateMenu()
	{
		Button btn = null;
		for (int i = 0; i < g_btnBoxes.Length; i++)
		{
			btn = g_btnBoxes[i];
			btn.clickParam = i + 1;
			btn.OnClick = (System.Action<object>)delegate(object param) {
				this.handleBoxClick(param);
			};
			btn.SetDisabled(false);
		}
	}
	
	/// <summary>
	/// Sets the boxes disabled.
	/// </summary>
	/// <param name="_enable">If set to <c>true</c> _enable.</param>
	void setBoxesDisabled(bool _enable)
	{
		Button btn = null;
		for (int i = 0; i < g_btnBoxes.Length; i++)
		{
			btn = g_btnBoxes[i];
			btn.SetDisabled(_enable);
		}
	}
	
	/// <summary>
	/// Restores the grid slot and the default size of every box and gift, and the light size. The
	/// sizes matter because menuGift enlarges the chosen box and gift each frame.
	/// </summary>
	void resetBoxesPositionToNormal()
	{
		Button btn = null;
		UIObject img = null;
		for (int i = 0; i < g_btnBoxes.Length; i++)
		{
			btn = g_btnBoxes[i];
			img = g_labelPics[i];
			btn.rect = new Rect(POSITION_X[i%3], POSITION_Y[(i - i % 3) / 3], this.g_originalBox.x, this.g_originalBox.y);
			img.rect = new Rect(POSITION_GIFT_X[i%3], POSITION_GIFT_Y[(i - i % 3) / 3], this.g_originalGift.x, this.g_originalGift.y);
		}
		labelBoxlight.rect.width = this.g_originalLight.x;
		labelBoxlight.rect.height = this.g_originalLight.y;
	}
	
	/// <summary>
	/// Moves gifts back to their slots without changing their sizes.
	/// </summary>
	void resetGiftsPositionToNormal()
	{
		UIObject img = null;
		for (int i = 0; i < g_labelPics.Length; i++)
		{
			img = g_labelPics[i];
			img.rect.x = POSITION_GIFT_X[i%3];
			img.rect.y = POSITION_GIFT_Y[(i - i % 3) / 3];
		}
	}
	
	/// <summary>
	/// Refreshes the owned tokens, then rebuilds the start screen's labels and buttons for the
	/// current tab.
	/// </summary>
	void stateStart()
	{
		this.g_tokenCount = this.GetOwnedTokenCount();
		this.changeBallPicAndString(this.toolbarIndex);
	}
	
	/// <summary>
	/// Draw order gives layering: boxes first, then the frame and masks over them, then the text,
	/// the reward icons when bAdvanceGame is set, and the buttons on top.
	/// </summary>
	void menuStart()
	{
		boxesComposeObj.Draw();
		labelBackFrame.Draw();
		labelMask.Draw();
		this.renderMask();
		labelMaskFrame.Draw();
		labelDescription.Draw();
		if (this.bAdvanceGame)
		{
			labelIcon1.Draw();
			labelIcon2.Draw();
			labelIcon3.Draw();
			labelAdvanceDes.Draw();
		}
		lableDesc_ownToken.Draw();
		btnFreeToken.Draw();
		btnPlay.Draw();
		btnBuyAndPlay.Draw();
	}

	/// <summary>
	/// The plural key is used only above 1, so 0 and 1 both use the singular; 3 gives "3 " plus the
	/// plural string.
	/// </summary>
	string generateTokenNum(int num)
	{
		string numStr = null;
		if (num > 1)
		{
			numStr = num + " " + fortress.Data.getArString("fortuna_gamble.Tokens");
		}
		else
		{
			numStr = num + " " + fortress.Data.getArString("fortuna_gamble.Token");
		}
		return numStr;
	}

	/// <summary>
	/// Buys only the shortfall. Needing 6 with 2 owned buys 4, after CheckGems approves 20 gems.
	/// When nothing is missing, or CheckGems refuses, nothing happens.
	/// </summary>
	void handlePlayAndBuy()
	{
		int currTokenCount = this.GetOwnedTokenCount();
		int desr = this.GetRequiedTokens() - currTokenCount;
		
		if (desr > 0)
		{
			if (Payment.instance().CheckGems(desr * ITEM_COST))
			{
				gainMoreToken(desr);
			}
		}
	}
	
	/// <summary>
	/// Allows a pick without checking tokens. The special event instead opens the separate game
	/// pane with its required count, token id, tutorial flag and theme.
	/// </summary>
	void handlePlay()
	{
		this.g_hasChooseBox = false;
		
		if (this.CheckIsSpecialAdvancedGame())
		{
			Hashtable uiParam = new Hashtable();
			uiParam["requiredToken"] = this.GetRequiedTokens();
			uiParam["tokenId"] = this.GetTokenID();
			uiParam["showTutorial"] = this.CheckShouldShowTutorial_ShootGame();
#region theme
			uiParam["themeCategory"] = this.GetThemeCategory();
#endregion
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.BFGamePane, uiParam, true);
		}
		else
		{
			this.changeState(GambleMenu.MENU_PLAY);
        	this.setBoxesDisabled(false);
		}
	}
	
	void statePlay()
	{
		
	}

	/// <summary>
	/// Before a pick, the frames are drawn under the boxes. After a pick, the rest of the boxes sit
	/// under the frame and mask, while the light and the chosen box are drawn on top. Each frame
	/// re-anchors the chosen box at its saved offset plus the container position, with the light 37
	/// px left and 11 px up.
	/// </summary>
	void menuPlay()
	{
		if (!g_hasChooseBox)
		{
			labelBackFrame.Draw();
			labelMaskFrame.Draw();
			
		}
		boxesComposeObj.Draw();
		if (g_hasChooseBox)
		{
			labelBackFrame.Draw();
			labelMask.Draw();
			labelMaskFrame.Draw();
			
			labelBoxlight.Draw();
			g_rewardBox.Draw();
			g_rewardBox.rect.x = this.g_boxOldPosX + boxesComposeObj.rect.x;
            g_rewardBox.rect.y = this.g_boxOldPosY + boxesComposeObj.rect.y;
			
			labelBoxlight.rect.x = this.g_boxOldPosX + boxesComposeObj.rect.x - 37;
            labelBoxlight.rect.y = this.g_boxOldPosY + boxesComposeObj.rect.y - 11;
		}
	}
	
	/// <summary>
	/// Resets positions before recording the pick, so setBoxAndGiftByID captures grid-relative
	/// coordinates.
	/// </summary>
	void handleBoxClick(object param)
	{
		int id = Global.INT32(param);
		this.resetBoxesPositionToNormal();
		this.handleBoxByID(id);
	}
	
	/// <summary>
	/// A missing "hasAdvanced" means not played; any value other than 2 means played.
	/// </summary>
	bool CheckHadPlayedAdvancedGame()
	{
		int hasPlayAdvancedGame = this.seed["hasAdvanced"] != null && !RuntimeServices.EqualityOperator(this.seed["hasAdvanced"].Value, 2) ? 1 : 0;
		return hasPlayAdvancedGame != 0;
	}
	
	/// <summary>
	/// True only when "hasAdvancedEventItemId" is 2; ResetToDefault writes 1, which turns it off.
	/// </summary>
	bool CheckShouldShowTutorial_ShootGame()
	{
		bool shouldShowTutorial = false;
		if (this.seed["hasAdvancedEventItemId"] != null)
		{
			shouldShowTutorial = (Global.INT32(this.seed["hasAdvancedEventItemId"]) == 2);
		}
		return shouldShowTutorial;
	}
	
	bool CheckHasEnoughToken()
	{
		int ownedToken = this.GetOwnedTokenCount();
		int costToken = this.GetRequiedTokens();
		bool enough = ownedToken >= costToken ? true : false;
		return enough;
	}
	
	bool CheckIsAdvancedGame()
	{
		return this.toolbarIndex == 0 ? false : true;
	}
	
	/// <summary>
	/// True only on the advanced tab, once settings are loaded and they flag the special event.
	/// </summary>
	bool CheckIsSpecialAdvancedGame()
	{
		bool isSpecialEvent = false;
		if (CheckIsAdvancedGame())
		{
			if (advanceGambleInfor != null)
			{
				isSpecialEvent = advanceGambleInfor.isSpecialEvent ? true : false;
			}
		}
		return isSpecialEvent;
	}
	
	int GetTokenID()
	{
		int tokenId = IID;
		if (CheckIsSpecialAdvancedGame())
		{
			tokenId = advanceGambleInfor.itemId_specEvent;
		}
		else
		{
			tokenId = IID;
		}
		return tokenId;
	}
	
	int GetOwnedTokenCount()
	{
		int count = (int)MyItems.instance().countForItem(this.GetTokenID());
		return count;
	}
	
	#region theme
	/// <summary>
	/// Defaults to theme 1 until settings arrive.
	/// </summary>
	int GetThemeCategory()
	{
		return (advanceGambleInfor == null ? 1 : advanceGambleInfor.themeCategory);
	}
	#endregion
	
	/// <summary>
	/// Basic with the free flag costs 0, and the special event costs its item count. Advanced, once
	/// played, costs needToken with an activity and 6 without. Every other case, such as paid basic
	/// or a first advanced play, costs 1.
	/// </summary>
	int GetRequiedTokens()
	{
		int costToken = 0;
		if (this.seed["hasFreePlay"] != null && "true".Equals(this.seed["hasFreePlay"].Value)
				&& !this.CheckIsAdvancedGame())
		{
			costToken = 0;
		}
		else
		{
			if (this.CheckIsSpecialAdvancedGame())
			{
				costToken = advanceGambleInfor.itemCount_specEvent;
			}
			else if (this.CheckIsAdvancedGame() && this.CheckHadPlayedAdvancedGame() && this.advanceGambleInfor.hasActivity)
			{
				costToken = this.advanceGambleInfor.needToken;
			}
			else if (this.CheckIsAdvancedGame() && this.CheckHadPlayedAdvancedGame() && !this.advanceGambleInfor.hasActivity)	// 优惠明显展示版
			{
				costToken = 6;
			}
			else
			{
				costToken = 1;
			}
		}
		return costToken;
	}

	/// <summary>
	/// Hides all play buttons, then shows one. Basic with the free flag shows Free. A played
	/// advanced game shows Play when tokens reach standardNum, and otherwise Buy for the shortfall;
	/// with standardNum 3 and 1 owned the label reads Buy 2. An unplayed advanced game needs one
	/// token. Paid basic shows Play or a buy button with play text.
	/// </summary>
	void stateOver()
	{
		this.g_tokenCount = this.GetOwnedTokenCount();
		this.btnFreeToken.SetVisible(false);
		this.btnBuyAndPlay.SetVisible(false);
		this.btnPlay.SetVisible(false);
		
		if (this.seed["hasFreePlay"] != null && "true".Equals(this.seed["hasFreePlay"].Value) && this.toolbarIndex == 0)
		{
			this.btnFreeToken.SetVisible(true);
		}
		else if (this.toolbarIndex != 0)
		{
			if (this.hasPlayAdvanceGame)
			{
				if (this.g_tokenCount >= standardNum)
				{
					this.btnPlay.SetVisible(true);
				}
				else
				{
					this.btnBuyAndPlay.txt = fortress.Data.getArString("Common.Buy") + " " + generateTokenNum(standardNum - g_tokenCount);
					this.btnBuyAndPlay.SetVisible(true);
				}
			}
			else
			{
				if (this.g_tokenCount > 0)
				{
					this.btnPlay.SetVisible(true);
				}
				else
				{
					this.btnBuyAndPlay.SetVisible(true);
					this.btnBuyAndPlay.txt = fortress.Data.getArString("Common.Buy") + " " + generateTokenNum(1);
				}
			}
		}
		else
		{
			if (this.g_tokenCount > 0)
			{
				this.btnPlay.SetVisible(true);
			}
			else
			{
				this.btnBuyAndPlay.SetVisible(true);
				this.btnBuyAndPlay.txt = fortress.Data.getArString("fortuna_gamble.play_playButton");
			}
		}
	}
	
	/// <summary>
	/// Same layering as menuStart but without the owned-token line.
	/// </summary>
	void menuOver()
	{
		this.boxesComposeObj.Draw();
		this.labelBackFrame.Draw();
		this.labelMask.Draw();
		this.renderMask();
		this.labelMaskFrame.Draw();
		this.labelDescription.Draw();
		if (this.bAdvanceGame)
		{
			this.labelIcon1.Draw();
			this.labelIcon2.Draw();
			this.labelIcon3.Draw();
			this.labelAdvanceDes.Draw();
		}
		this.btnBuyAndPlay.Draw();
		this.btnPlay.Draw();
		this.btnFreeToken.Draw();
	}
	/// <summary>
	/// Returns to the start screen with picks blocked, restores the layout, closes the boxes and
	/// zeroes the frame counter.
	/// </summary>
	void handleOK()
	{
		this.changeState(GambleMenu.MENU_START);
		this.g_hasChooseBox = true;
		this.resetBoxesPositionToNormal();
		this.addAllBoxAndGift();
		this.changeBoxPic(false);
		g_account = 0;
	}
	
	/// <summary>
	/// Does nothing until settings are loaded, then opens the help pane with the prize list.
	/// </summary>
	void handleHelp()
	{
		if (this.advanceGambleInfor == null)
		{
			return;
		}
		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.HelpController, this.advanceGambleInfor.prizeList);
	}
	
	void stateGift()
	{
	}
	
	/// <summary>
	/// The counter rises before drawing, so the light shows on frames 1 to 9. From frame 10 the
	/// mask covers the other boxes.
	/// </summary>
	void menuGift()
	{
		if (this.g_rewardBox == null || this.g_rewardGift == null)
		{
			return;
		}
		g_account = g_account + 1;
		boxesComposeObj.Draw();
		giftsComposeObj.Draw();
		
		this.labelBackFrame.Draw();
		if (this.g_account < PAUSE)
		{
			labelBoxlight.Draw();
		}
		else
		{
			this.labelMask.Draw();
			this.renderMask();
		}
		this.labelMaskFrame.Draw();
		
		this.g_rewardBox.Draw();
	
	
		// On the first gift frame, the gift moves from its container-relative slot to a screen
		// position, and the speeds are measured from there.
		if (!this.g_hasCalculateSpeed)
		{
			this.g_rewardGift.rect.x = this.giftsComposeObj.rect.x + this.g_giftOldPosX;
			this.g_rewardGift.rect.y = this.giftsComposeObj.rect.y + this.g_giftOldPosY;
			this.calculateSpeed();
			this.g_hasCalculateSpeed = true;
		}
		
		this.g_rewardGift.Draw();
		
		// For frames 10 to 19, the box grows 6 px and the gift 3 px per frame while both move by
		// their speeds. After 10 steps the box is 60 px larger and each rect has covered its full
		// distance to its target.
		if (g_account < DURATION + PAUSE && g_account >= PAUSE)
		{
			// 临时放大、闪烁boxpos, giftpos
			this.g_rewardBox.rect.width = this.g_rewardBox.rect.width + 6;
			this.g_rewardBox.rect.height = this.g_rewardBox.rect.height + 6;
			this.g_rewardBox.rect.x = this.g_rewardBox.rect.x + g_speedBox.x;
			this.g_rewardBox.rect.y = this.g_rewardBox.rect.y + g_speedBox.y;
			
			Rect r = new Rect(this.g_rewardGift.rect.x + this.g_speedGift.x, this.g_rewardGift.rect.y + this.g_speedGift.y,
				this.g_rewardGift.rect.width + 3, this.g_rewardGift.rect.height + 3);
			this.g_rewardGift.SetSize(r);
		}
		else if (g_account >= DURATION + PAUSE)
		{
			btnOK.Draw();
			this.giftName.txt = fortress.Data.getArString("itemName.i" + this.g_itemPrize);
			this.explanationForGift.txt = fortress.Data.getArString("itemDesc.i" + this.g_itemPrize);
			wonComposeObj.Draw();
		}
		
	}
	
	void renderMask()
	{
		this.labelMask1.Draw();
	}
	
	/// <summary>
	/// Puts the prize under the chosen box and the other returned ids under the rest, in order.
	/// Every entry equal to the prize is dropped from the others. For box 3 with boxes [7,5,9] and
	/// prize 5, slots 1 and 2 get 7 and 9, slot 3 gets 5, and slots 4 to 9 get id 0 and keep their
	/// old picture.
	/// </summary>
	void changeGiftPic(HashObject _result, int isAdvanced)
	{
		int prizeId = Global.INT32(_result["prize"]);
		UnityScript.Lang.Array boxes = new UnityScript.Lang.Array((object[])Global.GetObjectValues(_result["boxes"]));
		UnityScript.Lang.Array others = new UnityScript.Lang.Array();
		ItemPic img = null;
		int i = 0;
		while (i < boxes.length)
		{
			if (!RuntimeServices.EqualityOperator(prizeId, (boxes[i] as HashObject).Value))
			{
				others.push(boxes[i]);
			}
			i++;
		}
		int j = 0;
		i = 0;
		while (i < this.g_labelPics.Length)
		{
			img = this.g_labelPics[i];
			int id = 0;
			if (i + 1 == this.g_rewardBoxId)
			{
				id = prizeId;
			}
			else if (j < others.length)
			{
				id = Global.INT32(others[j] as HashObject);
				j++;
			}
			if (id > 0)
			{
				img.SetId(id);
			}
			i++;
		}
	}
	
	public override void OnPopOver()
	{
		base.OnPopOver();
	}
	
	/// <summary>
	/// Sends the tab flag and the token cost, computed before the reply arrives. Local deduction
	/// follows the same cases as GetRequiedTokens: clear the free flag, take one token, take 6 or
	/// needToken, or take one on a first advanced play.
	/// </summary>
	public virtual void chooseMmbCard(int isAdvanced)
	{
		int tokenCount = GetRequiedTokens();
		
		// The reward is credited and tokens are deducted locally only when the server replies ok.
		// A failed reply is logged and the boxes are made choosable again.
		ICallable callback = new CallableDelegate(new System.Action<HashObject>(delegate(HashObject result) {
			if (System.Convert.ToBoolean(result["ok"].Value))
			{
				this.g_itemPrize = Global.INT32(result["prize"]);
				MyItems.instance().AddItem(this.g_itemPrize);
				
				// The gifts go back to their slots, the boxes open and the gift pictures are
				// filled before the gift state starts, because menuGift reads these rects on its
				// first frame.
				this.resetGiftsPositionToNormal();
				this.changeBoxPic(true);
				this.changeGiftPic(result, isAdvanced);
				this.g_account = 0;
				
				if (this.seed["hasFreePlay"] != null && "true".Equals(this.seed["hasFreePlay"].Value) && isAdvanced == 0)
				{
					this.seed["hasFreePlay"].Value = "false";
					MenuMgr.getInstance().MainChrom.chromBtnGamble.SetCnt(0);
				}
				else if (isAdvanced == 0)
				{
					if (MyItems.instance().countForItem(GambleMenu.IID) > 0)
					{
						MyItems.instance().subtractItem(GambleMenu.IID);
					}
				}
				else
				{
					if (this.CheckHadPlayedAdvancedGame())
					{
						if (!this.advanceGambleInfor.hasActivity)	// 优惠明显展示版
						{
							MyItems.instance().subtractItem(GambleMenu.IID, 6);		// 优惠明显展示版
						}
						else
						{
							MyItems.instance().subtractItem(GambleMenu.IID, this.advanceGambleInfor.needToken);
						}
					}
					else
					{
						if (MyItems.instance().countForItem(GambleMenu.IID) > 0)
						{
							MyItems.instance().subtractItem(GambleMenu.IID);
						}
						// Marks the advanced game as played and refreshes the cache, so later
						// costs use the played branches.
						this.seed["hasAdvanced"].Value = 1;	// 玩过高级游戏
						this.hasPlayAdvanceGame = this.CheckHadPlayedAdvancedGame();
					}
				}
				this.g_prize = Global.INT32(result["prize"]);
				this.g_boxes = result["boxes"];
				this.changeState(GambleMenu.MENU_GIFT);
				SoundMgr.instance().PlayEffect("rare_drop", false);
			}
			else
			{
				Global.Log("chooseMmbCard is error");
				// Restores picking only if the menu is still in the play state.
				if (this.g_curMenuState == GambleMenu.MENU_PLAY)
				{
					this.resetBoxesPositionToNormal();
					this.addAllBoxAndGift();
					this.g_hasChooseBox = false;
					this.setBoxesDisabled(false);
				}
			}
		}));
		GambleController.GetResultForSelectChest(isAdvanced, tokenCount, callback);
	}
	
	/// <summary>
	/// The toolbar needs its own update call alongside the base update.
	/// </summary>
	public override void Update()
	{
		base.Update();
		this.toolBar.Update();
	}

	/// <summary>
	/// Refreshes the token count, sets the event flag to 1 so CheckShouldShowTutorial_ShootGame
	/// returns false from then on, and goes back to the start screen.
	/// </summary>
	public virtual void ResetToDefault()
	{
		this.g_tokenCount = this.GetOwnedTokenCount();
		if (this.seed["hasAdvancedEventItemId"] != null)
		{
			this.seed["hasAdvancedEventItemId"].Value = 1;
		}
		this.changeState(GambleMenu.MENU_START);
	}
	
	/// <summary>
	/// Requests [IID] from the single-token endpoint, or [IID, num] from the bulk endpoint when num
	/// is more than 1. Gold-coin payment applies when "isWorldGem" is missing or false. There is no
	/// error callback, and a reply that is not ok changes nothing.
	/// </summary>
	public virtual void gainMoreToken(int num)
	{
		UnityScript.Lang.Array arrItem = new UnityScript.Lang.Array();
		arrItem.Add(IID);
		if (num > 1)
		{
			arrItem.Add(num);
		}
		
		ICallable callback = new CallableDelegate(new System.Action<HashObject>(delegate(HashObject result) {
			
			if (System.Convert.ToBoolean(result["ok"].Value))
			{
				bool goldCoinPayment = result["isWorldGem"] == null || RuntimeServices.EqualityOperator(result["isWorldGem"].Value, false);
				
				if (num > 1)
				{
					UnityScript.Lang.Array resultArr = new UnityScript.Lang.Array((object[])Global.GetObjectValues(result["result"]));
					int count = num;
					// Cost:
					Payment.instance().SubtractGems(ITEM_COST * count, goldCoinPayment);
					// Listing:
					MyItems.instance().AddItem(IID, count);
					// UI:
					this.changeState(GambleMenu.MENU_OVER);
					// After a bulk buy the over screen shows and the boxes stay disabled until
					// Play.
					this.setBoxesDisabled(true);
					this.g_hasChooseBox = false;
				}
				else
				{
					// Cost:
					Payment.instance().SubtractGems(ITEM_COST, goldCoinPayment);
					// Listing:
					MyItems.instance().AddItem(IID);
					// UI:
					if (this.toolbarIndex != 0) 
					{
						// After a single buy, the advanced tab returns to the start screen, while
						// the basic tab goes straight to play with the boxes enabled.
						this.changeState(GambleMenu.MENU_START);
						this.setBoxesDisabled(true);
						this.g_hasChooseBox = false;
					}
					else
					{
						this.changeState(GambleMenu.MENU_PLAY);
						this.setBoxesDisabled(false);
						this.g_hasChooseBox = false;
					}
				}
			}
		}));
		
		if (num > 1)
		{
			UnityNet.reqGetTokens(arrItem, callback, null);
		}
		else
		{
			UnityNet.reqGetToken(arrItem, callback, null);
		}
	}
	
	/// <summary>
	/// Lets a delegate be passed as ICallable. Call forwards the array to DynamicInvoke, so its
	/// length and element types must match the delegate's parameters, or the call throws.
	/// </summary>
	private class CallableDelegate : ICallable
	{
		private System.Delegate target;
		
		public CallableDelegate(System.Delegate target)
		{
			this.target = target;
		}
		
		public object Call(object[] args)
		{
			return this.target.DynamicInvoke(args);
		}
	}
	
	/// <summary>
	/// Base descriptor. SetOwner snapshots cost, owned count and shortfall, with the shortfall
	/// clamped at 0: cost 6 with 8 owned gives 0. Display then sets positions, labels and buttons
	/// in that order.
	/// </summary>
	[System.Serializable]
	class IDisplayDescription
	{
		protected GambleMenu menu;
		protected int costToken;
		protected int ownedToken;
		protected int remainRequiredCount;
		
		public virtual void SetOwner(GambleMenu menu)
		{
			this.menu = menu;
			costToken = menu.GetRequiedTokens();
			ownedToken = menu.GetOwnedTokenCount();
			remainRequiredCount = System.Math.Max(costToken - ownedToken, 0);
		}
		
		public virtual void Display()
		{
			SetPositionOfUIObjects();
			SetLabels();
			SetButton();
		}
		
		protected virtual void SetPositionOfUIObjects()
		{
			menu.btnPlay.rect.y = 700;
			menu.btnBuyAndPlay.rect.y = 700;
			menu.btnFreeToken.rect.y = 700;
			menu.labelDescription.rect.y = 540;
			menu.lableDesc_ownToken.rect.y = 600;
		}
		
		/// <summary>
		/// Buy for the shortfall when short, otherwise a blue Play.
		/// </summary>
		protected virtual void SetButton()
		{
			menu.btnFreeToken.SetVisible(false);
			menu.btnPlay.SetVisible(false);
			menu.btnBuyAndPlay.SetVisible(false);
			
			if (ownedToken < costToken)
			{
				menu.btnBuyAndPlay.SetVisible(true);
				menu.btnBuyAndPlay.txt = fortress.Data.getArString("Common.Buy") + " " + menu.generateTokenNum(remainRequiredCount);
			}
			else
			{
				menu.btnPlay.SetVisible(true);
				menu.btnPlay.changeToBlue();
			}
		}
		
		protected virtual void SetLabels()
		{
			if (menu.isOpenAdVGame)
			{
				menu.lockDescription.txt = fortress.Data.getArString("fortuna_gamble.LockedAdv");
			}
			else
			{
				menu.lockDescription.txt = fortress.Data.getArString("fortuna_gamble.ClosedAdv");
			}
			
			if (ownedToken < costToken)
			{
				menu.labelDescription.txt = GetDescription_NotEnoughToken();
				menu.lableDesc_ownToken.SetTextColor(Color.red);
			}
			else
			{
				menu.labelDescription.txt = GetDescription_UseToken();
				menu.lableDesc_ownToken.SetTextColor(Color.white);
			}
			
			menu.lableDesc_ownToken.txt = GetDescription_YouOwn();
			menu.costStatus.txt = GetDescription_Dialog();
			
			menu.menuHead.setTitle(GetMenuHeadTitle());
		}
		
		/// <summary>
		/// Adds the gem price of the shortfall: cost 6 with 2 owned shows a cost of 20 gems.
		/// </summary>
		protected virtual string GetDescription_NotEnoughToken()
		{
			return GetDescription_UseToken() + "\n" +
				fortress.Data.getArString("Common.Cost") + ": " + (costToken - ownedToken) * GambleMenu.ITEM_COST + " " + fortress.Data.getArString("MainChrome.Tab_Gems");
		}
		
		protected virtual string GetDescription_Dialog()
		{
			return fortress.Data.getArString("fortuna_gamble.PlayDescription");
		}
		
		protected virtual string GetDescription_YouOwn()
		{
        	return fortress.Data.getArString("Common.youOwn") + ": " + menu.generateTokenNum(ownedToken);
		}
		
		protected virtual string GetDescription_UseToken()
		{
			return fortress.Data.getArString("fortuna_gamble.UseToken");
		}
		
		protected virtual string GetMenuHeadTitle()
		{
			return fortress.Data.getArString("fortuna_gamble.MerlinGift");
		}
	}
	
	/// <summary>
	/// Places buttons and text lower to make room for the reward icons and description. SetButton
	/// re-checks tokens with fresh counts instead of the snapshot.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_AdvancedGame_Activity : IDisplayDescription
	{
		protected override void SetPositionOfUIObjects()
		{
			menu.btnPlay.rect.y = 800;
			menu.btnBuyAndPlay.rect.y = 800;
			menu.btnFreeToken.rect.y = 800;
			menu.labelDescription.rect.y = 660;
			menu.lableDesc_ownToken.rect.y = 720;
		}
		
		protected override void SetLabels ()
		{
			base.SetLabels ();
			menu.labelAdvanceDes.txt = menu.advanceGambleInfor.description + "\n";
		}
		
		protected override void SetButton ()
		{
			base.SetButton ();
			if (!menu.CheckHasEnoughToken())
			{
				menu.btnBuyAndPlay.SetVisible(true);
				menu.btnBuyAndPlay.txt = fortress.Data.getArString("Common.Buy") + " " + menu.generateTokenNum(remainRequiredCount);
			}
			else
			{
				menu.btnPlay.SetVisible(true);
			}
		}
		
		protected override string GetDescription_UseToken()
		{
			return fortress.Data.getArString("fortuna_gamble.UseToken_Adv_var", new int[]{costToken});
		}
	}
	
	/// <summary>
	/// Always shows Play, greyed when short, and never Buy; the not-enough text leaves out the gem
	/// price.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_ShootGame : IDisplayDescription
	{
		protected override void SetPositionOfUIObjects()
		{
			menu.btnPlay.rect.y = 800;
			menu.btnBuyAndPlay.rect.y = 800;
			menu.btnFreeToken.rect.y = 800;
			menu.labelDescription.rect.y = 660;
			menu.lableDesc_ownToken.rect.y = 720;
		}
		
		protected override string GetDescription_UseToken()
		{
			string itemName = fortress.Data.getArString("itemName.i" + menu.advanceGambleInfor.itemId_specEvent);
			return fortress.Data.getArString("fortuna_gamble.UseItem", new object[]{itemName, costToken});
		}
		
		protected override string GetDescription_YouOwn()
		{
			return fortress.Data.getArString("fortuna_gamble.OwnItemAmount", new int[]{ownedToken});
		}
		
		protected override string GetMenuHeadTitle()
		{
			return fortress.Data.getArString("fortuna_gamble.LegolasGift");
		}
		
		protected override string GetDescription_Dialog()
		{
			return fortress.Data.getArString("fortuna_gamble.PlayDesc");
		}
		
		protected override string GetDescription_NotEnoughToken()
		{
			return GetDescription_UseToken();
		}
		
		protected override void SetButton()
		{
			base.SetButton();
			menu.btnPlay.txt = fortress.Data.getArString("fortuna_gamble.play_playButton");
			menu.btnBuyAndPlay.SetVisible(false);
			menu.btnPlay.SetVisible(true);
			if (ownedToken < costToken)
			{
				menu.btnPlay.changeToGrey();
			}
			else
			{
				menu.btnPlay.changeToBlue();
			}
		}
	}
	
	/// <summary>
	/// Differs from the base only in its use-token text.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_AdvancedGame_Normal : IDisplayDescription
	{
		protected override string GetDescription_UseToken()
		{
			return fortress.Data.getArString("fortuna_gamble.UseToken_Adv");
		}
	}
	
	/// <summary>
	/// Moves the description up to 510 and the owned-token line down to 640.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_AdvancedGame_Discount : IDisplayDescription	// 优惠明显展示版
	{
		protected override void SetPositionOfUIObjects()
		{
			base.SetPositionOfUIObjects ();
			menu.labelDescription.rect.y = 510;
			menu.lableDesc_ownToken.rect.y = 640;
		}
		
		protected override string GetDescription_UseToken()
		{
			return fortress.Data.getArString("fortuna_gamble.UseToken_AdvDisc");
		}
	}
	
	/// <summary>
	/// Shows only the free button.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_Basic_Free : IDisplayDescription
	{
		protected override void SetButton ()
		{
			base.SetButton ();
			menu.btnPlay.SetVisible(false);
			menu.btnBuyAndPlay.SetVisible(false);
			menu.btnFreeToken.SetVisible(true);
		}
	}
	
	/// <summary>
	/// Gives the buy button the generic buy-and-play label.
	/// </summary>
	[System.Serializable]
	class DisplayDescription_Basic_Normal : IDisplayDescription
	{
		protected override void SetButton ()
		{
			base.SetButton ();
			menu.btnBuyAndPlay.txt = fortress.Data.getArString("fortuna_gamble.play_buyAndPlayButton");
		}
	}
}
