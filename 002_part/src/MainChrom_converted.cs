/*
 * Runs the main on-screen chrome in Unity's immediate-mode GUI: the head with player, city and
 * resource figures, the build, train and march progress lists, two chat lines, a scrolling row of
 * menu buttons, the offer and mini-game button groups, and the moon and event icons. Init wires
 * handlers and layout once, and InitMoon runs two seconds after it. OnPush rebuilds the progress
 * lists and the seed-driven icons each time the menu is shown. Update runs every frame, drains
 * socket callbacks and calls SecondUpdate about once a second to refresh timers, chat and the head
 * from GameMain's seed. Draw paints it all, and the isClick methods hit-test parts of it by
 * scaling the 640x960 layout to screen pixels.
 */
using System;
using System.Collections.Generic;
using Fortress = fortress;

[System.Serializable]
public partial class MainChrom : Menu
{
    /// <summary>
    /// Drawn in place of the head whenever the scene level is the world scene; see Draw.
    /// </summary>
    public CoordinateBar coordinateBar;

    /// <summary>
    /// Init gives both bars the background sprite. topBar covers the top 105 layout units and
    /// bottomBar the bottom 105 of this menu's rect.
    /// </summary>
    public Tile topBar;
    public Tile bottomBar;
    public Button btnRoundTower;

    /// <summary>
    /// MoonFbxObj is only a template. InitMoon instantiates it once into MoonFbxObjColone and takes
    /// MoonMove and MoonCtr from that clone, so these fields stay null until InitMoon has run, two
    /// seconds after Init.
    /// </summary>
    public UnityEngine.GameObject MoonFbxObj;
    public UnityEngine.GameObject MoonFbxObjColone;
    public bool enableUpdateMoon = false;
    public MoonModelCtr MoonCtr;
    public MoonMovement MoonMove;
    public Button MonnBtn;
    public Label MoonTime;

    /// <summary>
    /// selectedBtnTexture and normalBtnTexture mark which of the three queue tabs is current.
    /// upTexture and downBtnTexture are the two arrow states of the show-list and chat toggle
    /// buttons.
    /// </summary>
    public UnityEngine.Texture2D selectedBtnTexture;
    public UnityEngine.Texture2D normalBtnTexture;
    public UnityEngine.Texture2D upTexture;
    public UnityEngine.Texture2D downBtnTexture;

    public Button btnBuildQueue;

    public Button btnShowList;

    public Button btnShowHideChat;

    // Buffer
    public BuffIcon buffObj;

    public Button btnBeginner;
    public Button btnBlueLight;
    public Button btnAllianceWar;
    public Label labelAllianceWar;
    private long allianceWarStartTime;
    private long allianceWarEndTime;
    private long allianceWarRewardTime;
    private bool isAllianceWarOpen = false;
    private bool bShowAllianceWarToaster = false;
    private bool bShowAllianceWarEndToaster = false;
    private bool bShowSiegeStartToaster = false;
    private bool bShowSiegeMarchToaster = false;
    public Button btnAlliwarSiegeBtn;
    public Label lblAlliwarSiegeBtn;
    /// <summary>
    /// State of PlayAnimation's ping-pong: curAlpha moves one unit per second between 0 and 1, and
    /// bAddAlpha says which way it is going.
    /// </summary>
    private float curAlpha = 1.0f;
    private bool bAddAlpha = false;
    private UnityEngine.Color attackColor;

    //button group
    public ButtonGroup btnGroup;

    //SignUp Button
    public Label lblSignupDay;
    public Label lblSignupMonth;
    public Button btnSignup;
    public Label lb_SignupLight;

    public Label labelBeginnerTimer;
    /// <summary>
    /// Unix time in seconds when the running slot-1 or slot-2 offer ends. InitBtnOffer may derive
    /// it from hasTime, but UpdateBuffer overwrites it with the seed's endTime every second.
    /// </summary>
    long beginnerTimeEnd;

    //GE
    public Button btnEventCenter = null;

    public RotateUI eventAnimation = null;

    public Button btnWorldBoss = null;

    //WorldMerge
    public Button btnWorldMerge;

    public Label labelWorldMerge;
    public MeshPainter gfxWorldMerge = null;

    //SALES
    public SaleIconItem btnSaleIcon;

    public Button btnUniversalOffer;

    public Label labelOfferTimer;

    /// <summary>
    /// End time of the t3 offer, set the same way as beginnerTimeEnd: from hasTime in InitBtnOffer,
    /// then from endTime in UpdateBuffer.
    /// </summary>
    private long OfferTimeEnd;
    public Button btnPVE;
    private bool bShowSmaug = false;

    //minigame
    public ButtonGroup miniGameBtnGroup;

    public Button btnWheel;
    public Label labelWheel;
    /// <summary>
    /// showWheel and showMemGame are recomputed every second by UpdateMiniGameBtns and decide which
    /// buttons join miniGameBtnGroup.
    /// </summary>
    public bool showWheel = false;
    public Button btnMemGame;
    public Label labMemGame;
    /// <summary>
    /// Cached grey state, so SetMemGameIconGrey reloads textures only when the state changes.
    /// </summary>
    public bool isMemGameGrey = false;
    public bool showMemGame = false;
    /// <summary>
    /// Unix time read by InitBtnOffer; hasTime offsets in the seed are added to it.
    /// </summary>
    public long mainStartTime;
    /// <summary>
    /// Payloads built in InitBtnOffer and passed to the offer menus. offer1 belongs to the
    /// slot-1/slot-2 offer. offer2 belongs to the t3 offer, and its offerType picks the pane in
    /// OpenUniversalOffer.
    /// </summary>
    public System.Collections.Hashtable offer1;
    public System.Collections.Hashtable offer2;
    /// <summary>
    /// Index (1 or 2) of the activity slot found running. It stays 8 until one is found, and
    /// OpenBeginnerOffer passes it to Payment.setCurNoticeType.
    /// </summary>
    public int curSlot1Offer = 8;
    /// <summary>
    /// Slot whose isTop is 1 (1, 2 or 3), or 8 when InitBtnOffer finds none. UpdateBuffer moves it
    /// when the current notice's offer expires, and OpenPayment passes it on.
    /// </summary>
    public int topOfferType;
    /// <summary>
    /// Last non-zero height of the current list, recorded by ShowProgress.
    /// </summary>
    private int progressListHeight;

    //UI_RESIZING2
    bool mightStart = true;

    bool gloryStart = true;
    /// <summary>
    /// Vertical positions of the might and glory labels inside the 25-unit-high clip group drawn in
    /// DrawMainHead. mightStart and gloryStart say whether each label is still moving in the
    /// current phase.
    /// </summary>
    private float mightRollPos;
    private float gloryRollPos;
    /// <summary>
    /// Read from the seed in OnPush. When false, the glory label is never drawn and SetMightDisplay
    /// never runs.
    /// </summary>
    private bool gloryFlag;
    /// <summary>
    /// Set in OnPush to moveHeight / moveTime = 20 / 0.5 = 40 layout units per second.
    /// </summary>
    private float moveSpeed;
    /// <summary>
    /// Picks the phase: true means might rolls out while glory rolls in, false the reverse.
    /// </summary>
    private bool mightMoveStart = true;
    /// <summary>
    /// Seconds the current label has rested. SetMightDisplay moves nothing until this passes
    /// displayTime, which is 3 s.
    /// </summary>
    private float showTime = 0;
    private float moveTime = 0.5f;
    private int moveHeight = 20;
    private float displayTime = 3.0f;
    /// <summary>
    /// A leaving label keeps moving while above maxLimit (-20), but it is hidden and parked at
    /// moveHeight (20) as soon as it reaches minLimint (-11), so -11 is where each roll-out ends.
    /// </summary>
    private int maxLimit = -20;
    private int minLimint = -20 + 9;

    // UI_RESIZING2

    // Btn
    public Button btnSwitchView;
    //END

    //Chat
    public Button btnChat;

    public Button btnOverView;

    //Money
    public Button btnMoney;

    //Alliance
    public Button btnSoDa;

    //SoDaArea
    public Label mightLeftBg;

    public Label mightMiddleBg;
    public Label mightRightBg;
    // END

    //ToolBar
    public Button btnTrain;

    public Button btnMarch;
    public Button btnBoost;
    public Button btnRes;
    public Button btnHome;
    public Button btnCities;
    /// <summary>
    /// Text colours used by getTextColorByType: red for exception lines and black for the default
    /// case.
    /// </summary>
    public UnityEngine.Color redColor;
    public UnityEngine.Color blackColor;
    public ToolBar cityBar;

    //END

    // PROGRESS
    public ProgressSlot progressSlot;

    /// <summary>
    /// Reused slots. Each of these four is instantiated from the progressSlot template on first use
    /// and afterwards only re-initialised.
    /// </summary>
    public ProgressSlot buildSlot;
    public ProgressSlot researchSlot;
    public ProgressSlot trainSlot;
    public ProgressSlot wallTrainSlot;
    /// <summary>
    /// Pool scanned by addMarchProgress. It reads indices 0 to 10, so the array needs at least 11
    /// entries.
    /// </summary>
    public ProgressSlot[] marchSlots;

    /// <summary>
    /// Only one of the three lists is shown at a time, under the queue tabs, and curProgressList
    /// names that one. Research slots also go into buidingList.
    /// </summary>
    public ProgressList buidingList;
    public ProgressList trainList;
    public ProgressList marchList;

    // END

    //Chat
    public Label chatText;

    public Label chatText1;
    public Label chatText2;
    public Label chatIcon1;
    public Label chatIcon2;

    public Label money;

    /// <summary>
    /// Chat line icons picked by getTextureByType from each message's type.
    /// </summary>
    public UnityEngine.Texture2D TextureGlobal;
    public UnityEngine.Texture2D TextureAlliance;
    public UnityEngine.Texture2D TextureWhisper;

    private UnityEngine.Texture2D unhideIcon;

    // end

    // SoDaArea
    public Label userName;

    public Label level;
    public Label might;
    public Label glory;
    public Label crown;
    public Label food;
    public Label gold;
    public Label pearl;
    public Label lumber;
    public Label stone;
    public Label steel;
    public Label citycoord;
    public Label cityName;
    public Label hiddenTroopsIcon;
    public Label time;
    public PercentBar xpBar;
    public Label cityBack;
    public Label l_city;

    public Label redFrame;
    /// <summary>
    /// Taken from redFrame's GameObject in Init. It plays while CityQueue reports an attack and
    /// stops otherwise.
    /// </summary>
    private TweenLabelAlpha tweenLabelAlpha;

    //END

    // progress
    private ProgressList curProgressList;

    /// <summary>
    /// List display state as ChangeQueueState derives it: 0 hidden, 1 partly shown, 2 fully shown.
    /// ClickShowList uses 1 to choose ShowPart over ShowAll.
    /// </summary>
    private int curProgressState;

    //END
    private float flashTime = 0;

    private bool bHightlight;

    // Get more Resource
    private long goldBase;

    private long foodBase;
    private long lumberBase;
    private long ironBase;
    private long stoneBase;
    private float foodPro;
    private float lumberPro;
    private float ironPro;
    private float stonePro;
    private float tax;

    // END

    // Notification

    //UI_RESIZING2
    public NotifyBug trainNote;

    public NotifyBug buildNote;
    public NotifyBug marchNote;

    /// <summary>
    /// Entries of the scrolling button row. InitChromBtn sets their icon, caption and count and
    /// places them.
    /// </summary>
    public ChromeButtonObj chromBtnQuest;
    public ChromeButtonObj chromBtnMail;
    public ChromeButtonObj chromBtnGamble;
    public ChromeButtonObj chromBtnAlliance;
    public ChromeButtonObj chromBtnShop;

    public ChromeButtonObj chromBtnSetting;

    public ChromeButtonObj chromBtnLeaderBoard ;
    public ChromeButtonObj chromBtnShare ;
    public ChromeButtonObj chromBtnPVE ;
    public ChromeButtonObj chromBtnGear;
    // UI_RESIZING2

    public Label lblLeft;
    public Label lblRight;
    public Label lblSlider;
    public ScrollView chromBtnsScroll ;

    public ShortcutSlot trainShortcut;
    public ShortcutSlot researchShortcut;
    // END

    // Sales
    saleNotice saleItem;
    // End of Sales

    ///Test buttons
    public SimpleButton btnTest1;
    public SimpleButton btnTest2;
    // Email

    int mailCnt = 0;

    /// <summary>
    /// Drawn only in the world scene, next to the coordinate bar.
    /// </summary>
    public LoadingLabel waitingLabel;
    public GemsAnimation gemsAnimation;

    public Label noticeRow;
    public Label noticeIcon;
    public Button noticeButton;
    Notice noticeUrgent;

    /// <summary>
    /// Level held for the delayed openPVEReport call.
    /// </summary>
    private PVELevel pvelevel ;

    //Fog
    public Label map_Fog;

    //Fake Button
    public Button btnFake;

    /// <summary>
    /// Width limit, in GUI units, that calculateLength fits a chat message to.
    /// </summary>
    private int wordsLength = 434;

    /// <summary>
    /// The quest notice animation plays only while the player level is below this value; see
    /// setQuestTipForMainchrom.
    /// </summary>
    [System.NonSerialized]
    public static int LEVEL_LIMIT_QUEST_ANIMATION = 5;

    public override void Awake()
    {
        // The resource labels start blank so that nothing stale shows before the first UpdateHead
        // fills them.
        base.Awake();
        gold.txt = string.Empty;
        food.txt = string.Empty;
        stone.txt = string.Empty;
        steel.txt = string.Empty;
        lumber.txt = string.Empty;
        pearl.txt = string.Empty;
    }

    public override void Init()
    {
        // Starts false so the seed check below, and the one in OnUpdateSeed, can only turn the PVE
        // button on.
        bShowSmaug = false;
        // Pins the menu to the origin while keeping its size. The bar rects below are computed
        // from rect.height.
        rect = new UnityEngine.Rect(0, 0, rect.width, rect.height);

        unhideIcon = TextureMgr.instance().LoadTexture("hide_troop_icon2", TextureType.ICON_ACTION);

        waitingLabel.layout = new UnityEngine.Rect(266, 416, 128, 128);
        waitingLabel.Init();

        // Unity's Invoke runs InitMoon two seconds later, so every moon field may still be null
        // during the first frames. DrawMainHead checks MoonCtr for that.
        this.Invoke("InitMoon", 2f);

        coordinateBar.Init();
        chromBtnsScroll.Init();

        m_scale = 1;
        btnBuildQueue.OnClick = ClickBuildQueue;
        btnTrain.OnClick = ClickTrainQueue;
        btnMarch.OnClick = ClickMarchQueue;

        // The building list is current at start, matching the selected texture set on its tab.
        curProgressList = buidingList;
        btnBuildQueue.mystyle.normal.background = selectedBtnTexture;

        // END

        //ToolBar
        btnSwitchView.OnClick = SwitchView;

        // With lastFinishedQuestNum at 0, the first positive quest count passed to
        // setQuestTipForMainchrom can start the animation.
        isPlayQuestAnimation = false;
        lastFinishedQuestNum = 0;

        // The cast picks the one-argument openAlliance overload, which reads an optional menu
        // parameter.
        chromBtnAlliance.OnClick = (Action<object>)openAlliance;
        chromBtnGamble.OnClick = OpenGamble;
        chromBtnMail.OnClick = OpenEmail;
        chromBtnQuest.OnClick = OpenMission;
        chromBtnShop.OnClick = OpenShop;
        chromBtnSetting.OnClick = OpenSetting;
        chromBtnLeaderBoard.OnClick = OpenLeaderBoard;
        chromBtnShare.OnClick = OpenShare;
        chromBtnPVE.OnClick = OpenPVE;
        chromBtnGear.OnClick = OpenGear;

        btnMoney.OnClick = OpenPayment;

        btnChat.OnClick = OpenChat;
        btnShowList.OnClick = ClickShowList;

        btnShowHideChat.OnClick = clickShowHideChat;
        btnShowHideChat.mystyle.normal.background = downBtnTexture;

        // The event center button stays hidden until OnUpdateSeed finds a texture for it. Its
        // spinning overlay uses the same click handler.
        btnEventCenter.OnClick = reqEventCenter;
        btnEventCenter.SetVisible(false);

        eventAnimation.OnClick = reqEventCenter;

        btnWorldMerge.OnClick = OpenWorldMergeMenu;
        // Hidden until OnUpdateSeed finds a worldboss entry under geEvent in the seed.
        btnWorldBoss.SetVisible(false);
        btnWorldBoss.OnClick = handleWorldBoss;

        //END
        buidingList.Init();
        trainList.Init();
        marchList.Init();

        buffObj.Init ();

        chatText1.Init ();
        chatText2.Init ();

        chatIcon1.Init ();
        chatIcon2.Init ();

        btnRoundTower.Init ();
        btnRoundTower.OnClick = handleEventIcon;

        labelWheel.txt = string.Empty;
        labMemGame.txt = string.Empty;
        chatText1.txt = string.Empty;
        chatText2.txt = string.Empty;

        chatIcon1.mystyle.normal.background = null;
        chatIcon2.mystyle.normal.background = null;

        // All three lists start at layout y 787 with zero height. refreshBottomButtonPos later
        // moves the current list so that its bottom sits just above the chat toggle.
        marchList.rect = new UnityEngine.Rect(150, 787, 490, 0);
        trainList.rect = new UnityEngine.Rect(150, 787, 490, 0);
        buidingList.rect = new UnityEngine.Rect(150, 787, 490, 0);

        Datas datas = Datas.instance();

        #region	Button Localized Text
        btnMoney.txt = Fortress.Data.getArString("Common.GetMore");
        btnMarch.txt = Fortress.Data.getArString("Common.March");
        btnTrain.txt = Fortress.Data.getArString("Common.Train");
        btnBuildQueue.txt = Fortress.Data.getArString("Common.Building");
        #endregion	Button Localized Text

        //UI_RESIZING2
        HashObject seed = GameMain.instance().getSeed();
        // A hide_smaug value of 1 shows the PVE button. Any other value, or a missing key, leaves
        // it hidden.
        if (seed["hide_smaug"] != null && Fortress.Global.INT32(seed["hide_smaug"].Value) == 1)
            bShowSmaug = true;
        btnPVE.SetVisible(bShowSmaug); 
        
        // The sign-up button, its two date labels and its light are shown only when
        // SignUpCalendar.Enable() is true.
        btnSignup.SetVisible(SignUpCalendar.Enable());
        lblSignupDay.SetVisible(SignUpCalendar.Enable());
        lblSignupMonth.SetVisible(SignUpCalendar.Enable());
        btnSignup.OnClick = OpenSignup;
        lb_SignupLight.SetVisible(SignUpCalendar.Enable());

        // The beginner offer button and its timer stay hidden until UpdateBuffer finds a running
        // offer.
        btnBeginner.SetVisible(false);
        labelBeginnerTimer.SetVisible(false);
        btnBeginner.OnClick = OpenBeginnerOffer;
        btnUniversalOffer.OnClick = OpenUniversalOffer;

        btnPVE.OnClick = OpenPVE;
        btnWheel.OnClick = OpenWheelGame;
        btnMemGame.OnClick = OpenMemGame;

        // The offer group is built before the mini-game group. Both are then refreshed once a
        // second, by UpdateBuffer and UpdateMiniGameBtns.
        InitBtnOffer();
        InitMiniGameBtns();
        // UI_RESIZING2
        isAllianceWarOpen = true;
        bShowAllianceWarToaster = true;
        bShowAllianceWarEndToaster = true;
        bShowSiegeStartToaster = false;
        bShowSiegeMarchToaster = false;

        // Each badge is right-aligned to its tab: a tab ending at x 200 with a 40-wide badge puts
        // the badge at x 160.
        buildNote.rect.x = btnBuildQueue.rect.xMax - buildNote.rect.width;
        marchNote.rect.x = btnMarch.rect.xMax - marchNote.rect.width;
        trainNote.rect.x = btnTrain.rect.xMax - trainNote.rect.width;
        researchShortcut.description.txt = Fortress.Data.getArString("Common.StartResearch");
        researchShortcut.btnSelect.txt = Fortress.Data.getArString("Common.BtnNow");
        researchShortcut.btnSelect.OnClick = OpenAcademy;
        trainShortcut.description.txt = Fortress.Data.getArString("Common.StartTrain");
        trainShortcut.btnSelect.txt = Fortress.Data.getArString("Common.BtnNow");
        trainShortcut.btnSelect.OnClick = OpenBarrack;
        // END
        //		SoDaArea
        money.txt = string.Empty;
        level.txt = string.Empty;
        userName.txt = string.Empty;
        citycoord.txt = string.Empty;
        cityName.txt = string.Empty;
        time.txt = string.Empty;
        crown.useTile = true;
        crown.drawTileByGraphics = true;
        crown.Sprite = TextureMgr.instance().ElseIconSpt();
        crown.TileName = "Button_UserInfo_Crown";
        crown.tile.SetSpriteEdge(0);
        researchShortcut.SetVisible(false);
        trainShortcut.SetVisible(false);

        bottomBar.spt = TextureMgr.instance().BackgroundSpt();
        // The bottom bar fills the last 105 units of the menu's height at a width of 640.
        bottomBar.rect = new UnityEngine.Rect(0, rect.height - 105, 640, 105);
        bottomBar.name = "tool bar_bottom";

        topBar.name = "tool bar_bottom";
        topBar.spt = TextureMgr.instance().BackgroundSpt();
        topBar.rect = new UnityEngine.Rect(0, 0, 640, 105);

        // Unread mail and unread reports are added into one count.
        mailCnt = Fortress.Global.INT32(seed["newMailCount"]) + Fortress.Global.INT32(seed["newReportCount"]);

        btnCities.OnClick = OpenCities;
        btnHome.OnClick = OpenPlayerInfo;
        // The second value passed is nextlvlxp plus one: 99 becomes 100.
        int nextXP = Fortress.Global.INT32(seed["xp"]["nextlvlxp"]) + 1;
        xpBar.Init (Fortress.Global.INT32(seed["xp"]["xp"]), nextXP);
        // END

        cityBack.useTile = true;
        cityBack.drawTileByGraphics = true;
        cityBack.Sprite = TextureMgr.instance().ElseIconSpt();
        cityBack.TileName = "city_background";
        cityBack.tile.SetSpriteEdge(0);
        l_city.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/building/c", TextureType.ITEM);

        // The red frame and its tween follow CityQueue's NotifyAttack here, and again on each
        // AttackInfo notification.
        tweenLabelAlpha = redFrame.gameObject.GetComponent(typeof(TweenLabelAlpha)) as TweenLabelAlpha;
        tweenLabelAlpha.Init ();

        if (CityQueue.instance().NotifyAttack)
        {
            tweenLabelAlpha.Play();
            redFrame.SetVisible(true);
        }
        else
        {
            tweenLabelAlpha.Stop();
            redFrame.SetVisible(false);
        }

        // InitChromBtn also resets the notice row and the sale icon, and Init repeats those steps
        // after it. The button therefore ends up with OpenNoticePop as its handler.
        InitChromBtn () ;
        SetBtnMoneyStyle(Payment.instance().IsDisplayRealGems());
        btnRoundTower.SetDisabled(false);
        buffObj.SetDisabled(false);

        noticeRow.SetVisible(false);
        noticeIcon.SetVisible(false);
        noticeButton.SetVisible(false);
        noticeUrgent = null;
        saleItem = null;

        noticeIcon.useTile = true;
        noticeIcon.tile.spt = TextureMgr.instance().DefaultSpt();
        noticeIcon.tile.name = string.Empty;

        noticeButton.OnClick = OpenNoticePop;

        updateSalesIcon();
        UpdateGearIcon();
        //fog
        map_Fog.SetVisible(false);

        attackColor = new UnityEngine.Color(0.77254903f, 0.51372550f, 0.48235294f, 1.0f);

        // Might shows at y 2 while glory waits hidden at y 20. The roll positions copy these
        // values so SetMightDisplay starts from them.
        might.rect.y = 2;
        glory.rect.y = 20;

        mightRollPos = 2;
        gloryRollPos = 20;

        glory.SetVisible(false);
        might.SetVisible(true);
        mightStart = true;
        gloryStart = true;

        // eventbutton animation
        eventAnimation.InitSpeed(32, 1);
        // While this flag is set, OnUpdateSeed may start the event animation. reqEventCenter
        // clears it.
        eventAnimationFlag = true;

        // CheckIsClickedUIObjects tests only these two objects.
        maskOfUIObjects = new UnityScript.Lang.Array();
        maskOfUIObjects.push(btnWorldBoss);
        maskOfUIObjects.push(MonnBtn);
    }

    private UnityScript.Lang.Array maskOfUIObjects;
    private bool eventAnimationFlag;


    private void OpenNoticePop()
    {
        // Hides the urgent-notice row first. The popup opens only when ChatNotices holds at least
        // one notice, and the buff and round-tower buttons are enabled either way.
        noticeRow.SetVisible(false);
        noticeIcon.SetVisible(false);
        noticeButton.SetVisible(false);

        UnityScript.Lang.Array arr = ChatNotices.instance().GetNoticesList();
        if (null != arr && arr.length > 0)
            MenuMgr.instance.PushMenu("NoticePopup", null, "trans_pop");

        buffObj.SetDisabled(false);
        btnRoundTower.SetDisabled(false);
    }

    private void InitBtnOffer()
    {
        // The group is initialised to move left. Buttons are added below only for offers the seed
        // marks as running.
        btnGroup.Init(ButtonGroup.MoveDirect.Left);

        HashObject seed = GameMain.instance().getSeed();
        // 8 is the value kept when no running slot has isTop 1. A running slot with isTop 1
        // replaces it with 1, 2 or 3, and t3 is checked last, so it can override 1 or 2.
        topOfferType = 8;
        mainStartTime = GameMain.unixtime();

        // Only the first of t1 and t2 with isRunning 1 is used. The break leaves the loop after
        // it, so btnBeginner joins the group at most once.
        for(int index = 1; index <= 2; index++)
        {
            if(seed["activity"] != null && seed["activity"]["t" + index] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["activity"]["t" + index]["isRunning"].Value, 1))
            {
                curSlot1Offer = index;
                // hasTime, when present, is an offset added to mainStartTime; without it, endTime
                // is taken as an absolute time. For example, a start of 1000 with hasTime 600
                // gives 1600.
                if(seed["activity"]["t" + index]["hasTime"] != null)
                    beginnerTimeEnd = mainStartTime + Fortress.Global.INT64(seed["activity"]["t" + index]["hasTime"]);
                else
                    beginnerTimeEnd = Fortress.Global.INT64(seed["activity"]["t" + index]["endTime"]);

                HashObject offerInfo = seed["activity"]["t" + index]["offer"];

                labelBeginnerTimer.txt = string.Empty;

                if(Fortress.Global.INT32(seed["activity"]["t" + index]["isTop"].Value) == 1)
                    topOfferType = index;
                // offer1 is built only when the offer carries an offerId. It copies the chest,
                // price and string fields under the key names the offer menu reads.
                if(offerInfo != null && offerInfo["offerId"] != null)
                {
                    offer1 = new Boo.Lang.Hash
                    {
                        {"chestId",offerInfo["rewardChestID"].Value},
                        {"offerId",offerInfo["offerId"].Value},
                        {"stringID",offerInfo["stringId"].Value},
                        {"worth",offerInfo["chestWorth"].Value},
                        {"buyDirect",offerInfo["buyDirect"].Value},
                        {"pricePoint",offerInfo["pricePoint"].Value},
                        {"pricePointType",offerInfo["pricePointType"].Value},

                    }; ;
                }

                btnGroup.AddBtn(btnBeginner);
                btnGroup.AddLabel(labelBeginnerTimer);

                break;
            }
        }

        // The t3 slot is handled separately from t1 and t2 and can be shown together with one of
        // them.
        if(seed["activity"] != null && seed["activity"]["t3"] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["activity"]["t3"]["isRunning"].Value, 1))
        {
            if(seed["activity"]["t3"]["hasTime"] != null)
                OfferTimeEnd = mainStartTime + Fortress.Global.INT64(seed["activity"]["t3"]["hasTime"]);
            else
                OfferTimeEnd = Fortress.Global.INT64(seed["activity"]["t3"]["endTime"]);

            HashObject offerInfo = seed["activity"]["t3"]["offer"];

            if(Fortress.Global.INT32(seed["activity"]["t3"]["isTop"].Value) == 1)
                topOfferType = 3;
            // An offerId of "-1" forces offerType 1. Any other offer takes offerType from the
            // seed, and its offerId becomes null when the offer has none.
            if(offerInfo != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(offerInfo["offerId"].Value, "-1"))  //Esale Notice
            {
                offer2 = new Boo.Lang.Hash
                {
                    {"offer",offerInfo},
						{ "offerType", 1 }, //show EsaleNoticePop
						{ "endTime" , seed["activity"]["t3"]["endTime" ].Value},
						{"offerId",offerInfo["offerId"].Value},
					};
            }
            else //real offer notice
            {
                offer2 = new Boo.Lang.Hash
                {
                    {"offer",offerInfo},
						{"offerType",seed["activity"]["t3"]["offerType"].Value},
						{"endTime" , seed["activity"]["t3"]["endTime" ].Value},
						{"offerId",(offerInfo != null && offerInfo["offerId"] != null) ? offerInfo["offerId"].Value : null},
					}; ;
            }

            btnGroup.AddBtn(btnUniversalOffer);
            btnGroup.AddLabel(labelOfferTimer);

        }
        // AutoAlignBtn lays out whatever was added. With no running slot, the group stays empty.
        btnGroup.AutoAlignBtn();
    }

    private void InitMiniGameBtns()
    {
        // Forcing the colour textures first gives later, non-forced calls a known state to compare
        // against.
        SetMemGameIconGrey(false, true);

        miniGameBtnGroup.Init(ButtonGroup.MoveDirect.Right);
        // Fills the group once now; after this, UpdateMiniGameBtns repeats every second from
        // SecondUpdate.
        UpdateMiniGameBtns(GameMain.unixtime());
        miniGameBtnGroup.AutoAlignBtn();
    }

    private void SetMemGameIconGrey(bool isGrey, bool force)
    {
        // Reloads both textures only when force is set or the state actually changes, so the
        // once-a-second caller does no loading when nothing changed.
        if(force || isMemGameGrey != isGrey)
        {
            isMemGameGrey = isGrey;
            if(isMemGameGrey)
            {
                btnMemGame.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/memory_game_icon_grey");
                btnMemGame.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/memory_game_icon_grey");
            } else
            {
                btnMemGame.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/memory_game_icon");
                btnMemGame.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/memory_game_icon");
            }
        }
    }

    private void UpdateMiniGameBtns(long gameTime)
    {
        // Starts false on every call and is set only when a memoryGame entry's clearTime is still
        // ahead.
        showMemGame = false;
        HashObject seed = GameMain.instance().getSeed();
        if(seed["memoryGame"] != null && !seed["memoryGame"].IsEmpty)
        {
            long clearTime = Fortress.Global.INT64(seed["memoryGame"]["clearTime"].Value);
            if(clearTime > gameTime)
            {
                showMemGame = true;
                // With gameTime 1000, endTime 900 and clearTime 1600, endTime minus gameTime is
                // -100. The label then counts the 600 s to clearTime and the icon turns grey. With
                // endTime 1300 it counts 300 s in colour.
                long endTime = Fortress.Global.INT64(seed["memoryGame"]["endTime"].Value) - gameTime;
                if(endTime <= 0)
                {
                    labMemGame.txt = Fortress.Global.timeFormatShortStr(clearTime - gameTime, false);
                    SetMemGameIconGrey(true, false);
                } else
                {
                    labMemGame.txt = Fortress.Global.timeFormatShortStr(endTime, false);
                    SetMemGameIconGrey(false, false);
                }
            }
        }

        if(!showMemGame)
        {
            // No entry, or a clearTime already past, leaves the label at 0s and the icon grey.
            labMemGame.txt = "0s";
            SetMemGameIconGrey(true, false);
        }

        // The wheel's visibility and time text come entirely from WheelGameDataProvider.
        showWheel = WheelGameDataProvider.GetInstance().IsWheelGameEnabled;

        if(showWheel == true)
            labelWheel.txt = WheelGameDataProvider.GetInstance().TimeLeftStr(false);
        else
            labelWheel.txt = "0s";

        // The group is rebuilt only while its moveState is Fold_Normal. In any other state the
        // current buttons stay until a later second. The memory game is added before the wheel.
        if(miniGameBtnGroup.moveState == ButtonGroup.MoveState.Fold_Normal)
        {
            miniGameBtnGroup.Clear();
            if(showMemGame == true)
            {
                miniGameBtnGroup.AddBtn(btnMemGame);
                miniGameBtnGroup.AddLabel(labMemGame);
            }

            if(showWheel == true)
            {
                miniGameBtnGroup.AddBtn(btnWheel);
                miniGameBtnGroup.AddLabel(labelWheel);
            }

            miniGameBtnGroup.AutoAlignBtn();
        }
    }

    private void PlayAnimation()
    {
        // Ping-pongs curAlpha at one unit per second: from 1 it reaches 0 after about a second,
        // flips bAddAlpha and climbs back. The clamps absorb any overshoot from a long frame.
        if(!bAddAlpha)
        {
            curAlpha -= 1.0f * UnityEngine.Time.deltaTime;
        } else
        {
            curAlpha += 1.0f * UnityEngine.Time.deltaTime;
        }

        if(curAlpha <= 0)
        {
            curAlpha = 0.0f;
            bAddAlpha = true;
        } else if(curAlpha >= 1.0f)
        {
            curAlpha = 1.0f;
            bAddAlpha = false;
        }
    }

    public virtual void CheckAllianceWar()
    {

    }

    private void InitChromBtn()
    {
        HashObject seed = GameMain.instance().getSeed();

        // Every row button is initialised before it is placed or given data.
        chromBtnQuest.Init() ;
        chromBtnMail.Init () ;
        chromBtnGamble.Init () ;
        chromBtnAlliance.Init () ;
        chromBtnShop.Init () ;

        chromBtnLeaderBoard.Init();
        chromBtnSetting.Init ();
        chromBtnShare.Init();
        chromBtnPVE.Init();
        chromBtnGear.Init();
        // The row is cleared before it is refilled, so repeated calls add no duplicates. The order
        // of addUIObject calls is the row's order, with lblLeft, lblSlider and lblRight at the two
        // ends and between the two button runs.
        chromBtnsScroll.clearUIObject();

        chromBtnsScroll.addUIObject(lblLeft);
        chromBtnsScroll.addUIObject(chromBtnShop);
        chromBtnsScroll.addUIObject(chromBtnQuest);
        chromBtnsScroll.addUIObject(chromBtnAlliance);
        chromBtnsScroll.addUIObject(chromBtnMail);
        chromBtnsScroll.addUIObject(chromBtnGamble);
        chromBtnsScroll.addUIObject(lblSlider);
        chromBtnsScroll.addUIObject(chromBtnPVE);
        chromBtnsScroll.addUIObject(chromBtnGear);
        chromBtnsScroll.addUIObject(chromBtnLeaderBoard);
        chromBtnsScroll.addUIObject(chromBtnSetting);
        chromBtnsScroll.addUIObject(chromBtnShare);
        chromBtnsScroll.addUIObject(lblRight);

        lblRight.rect.width = 32;

        // AutoLayout places everything first. The x assignments further down then override it for
        // the two button runs.
        chromBtnsScroll.AutoLayout();

        Datas datas = Datas.instance();

        // Each button receives an icon name, a localized caption and a starting count of 0.
        chromBtnQuest.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_quests" },
            { "txt", Fortress.Data.getArString("MainChrome.QuestsTab_Title") },
            { "num", 0 }
        });

        chromBtnMail.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_Mail" },
            { "txt", Fortress.Data.getArString("MainChrome.MessagesTab_Title") },
            { "num", 0 }
        }) ;

        chromBtnGamble.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_item" },
            { "txt", Fortress.Data.getArString("Common.Gamble") },
            { "num", 0 }
        }) ;
        chromBtnAlliance.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_Allise" },
            { "txt", Fortress.Data.getArString("MainChrome.AllianceTab_Title") },
            { "num", 0 }
        }) ;

        chromBtnShop.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_shop" },
            { "txt", Fortress.Data.getArString("Common.Inventory") },
            { "num", 0 }
        }) ;

        chromBtnLeaderBoard.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_leaderboard" },
            { "txt", Fortress.Data.getArString("Common.Rank") },
            { "num", 0 }
        });

        chromBtnSetting.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_setting" },
            { "txt", Fortress.Data.getArString("Common.Settings_Title") },
            { "num", 0 }
        }) ;

        chromBtnShare.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_share" },
            { "txt", Fortress.Data.getArString("Common.Share") },
            { "num", 0 }
        });

        chromBtnGear.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_gear" },
            { "txt", Fortress.Data.getArString("Common.Gear") },
            { "num", 0 }
        });

        chromBtnPVE.setData(new Boo.Lang.Hash
        {
            { "icon", "button_icon_PVE" },
            { "txt", Fortress.Data.getArString("Common.Campaign") },
            { "num", 0 }
        });

        // These lines run after AutoLayout and space the buttons 94 units apart, starting from
        // chromBtnShop and chromBtnPVE. For example, Shop at x 20 puts Quest at 114, Alliance at
        // 208, Mail at 302 and Gamble at 396.
        chromBtnQuest.rect.x = chromBtnShop.rect.x + 94;
        chromBtnAlliance.rect.x = chromBtnQuest.rect.x + 94;
        chromBtnMail.rect.x = chromBtnAlliance.rect.x + 94;
        chromBtnGamble.rect.x = chromBtnMail.rect.x + 94;

        chromBtnGear.rect.x = chromBtnPVE.rect.x + 94;
        chromBtnLeaderBoard.rect.x = chromBtnGear.rect.x + 94;
        chromBtnSetting.rect.x = chromBtnLeaderBoard.rect.x + 94;
        chromBtnShare.rect.x = chromBtnSetting.rect.x + 94;

        // Only the exact string "true" in hasFreePlay sets the gamble count to 1. Anything else,
        // or a missing key, sets 0.
        if (seed["hasFreePlay"] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["hasFreePlay"].Value, "true"))
            chromBtnGamble.SetCnt (1);
        else
            chromBtnGamble.SetCnt (0);

        SetBtnMoneyStyle(Payment.instance().IsDisplayRealGems());
        btnRoundTower.SetDisabled(false);
        buffObj.SetDisabled(false);

        noticeRow.SetVisible(false);
        noticeIcon.SetVisible(false);
        noticeButton.SetVisible(false);
        noticeUrgent = null;
        saleItem = null;

        noticeIcon.useTile = true;
        noticeIcon.tile.spt = TextureMgr.instance().DefaultSpt();
        noticeIcon.tile.name = string.Empty;

        // This handler does the same steps as OpenNoticePop. Init assigns OpenNoticePop after
        // calling this method, so after Init the button runs that method instead.
        noticeButton.OnClick = () =>
        {
            noticeRow.SetVisible(false);
            noticeIcon.SetVisible(false);
            noticeButton.SetVisible(false);

            UnityScript.Lang.Array arr = ChatNotices.instance().GetNoticesList();
            if (null != arr && arr.length > 0)
                MenuMgr.instance.PushMenu("NoticePopup", null, "trans_pop");

            buffObj.SetDisabled(false);
            btnRoundTower.SetDisabled(false);
        };
        updateSalesIcon();
        UpdateGearIcon();
        //fog
        map_Fog.SetVisible(false);
        // Runs last so that the resource bar matches the current city.
        AdjustLakeTownIcon();
    }

    private void AdjustLakeTownIcon()
    {
        // City order 99 gets its own resource-bar textures and a six-label layout that includes
        // pearl. Other cities place five labels and leave pearl where it was, since DrawResource
        // draws pearl only for order 99.
        if(GameMain.instance() != null && GameMain.instance().getCurCityOrder() == 99)    //LakeTown
        {
            btnRes.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/laketown_resource_normal");
            btnRes.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/laketown_resource_down");
            gold.rect.x = 383.2f;
            food.rect.x = 12.92f;
            stone.rect.x = 195;
            steel.rect.x = 285.5f;
            lumber.rect.x = 104;
            pearl.rect.x = 476;
        } else
        {
            btnRes.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_resource bar_normal");
            btnRes.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_resource bar_down");
            gold.rect.x = 460;
            food.rect.x = 74;
            stone.rect.x = 265;
            steel.rect.x = 365;
            lumber.rect.x = 170;
        }
    }

    private void AdjustSoDaIcon()
    {
        // Fixed head layout, applied on every OnPush. The red attack frame's region is set here as
        // well.
        mightMiddleBg.rect.width = 194;
        mightRightBg.rect.x = 241.13f;
        xpBar.rect.width = 155;

        userName.rect.x = 100;
        cityName.rect.x = 336;
        citycoord.rect.x = 333.9f;
        btnCities.rect.x = 241.5f;
        btnCities.rect.width = 252;
        might.rect.x = 0;
        glory.rect.x = 0;
        might.rect.width = 193;
        glory.rect.width = 193;
        hiddenTroopsIcon.rect.x = 260;

        l_city.rect.x = 280.3f;
        l_city.rect.width = 90;

        cityBack.rect.x = 274.3f;
        cityBack.rect.width = 108;

        btnHome.rect.width = 247;
        redFrame.Region = new UnityEngine.Rect(251.4f, 9f, 232.5f, 73.3f);
    }

    public virtual void InitMoon()
    {
        // The clone is created at world position (1000, 0, 0) with no rotation. Its MoonMovement,
        // and the MoonModelCtr on a child, are looked up on the clone.
        MoonFbxObjColone = UnityEngine.Object.Instantiate(MoonFbxObj, new UnityEngine.Vector3(1000f, 0f, 0f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        MoonMove = MoonFbxObjColone.GetComponent("MoonMovement") as MoonMovement;
        MoonCtr = MoonFbxObjColone.GetComponentInChildren(typeof(MoonModelCtr)) as MoonModelCtr;

        MoonMove.Init();

        HashObject seed = GameMain.instance().getSeed();

        // An enableMoon value of 0 locks the moon system and any other value unlocks it. A missing
        // key leaves SystemLock as it was.
        if(seed["serverSetting"] != null && seed["serverSetting"]["enableMoon"] != null)
            MoonDataPhase1.instance().SystemLock = Fortress.Global.INT32(seed["serverSetting"]["enableMoon"]) == 0 ? true : false;

        // The clone is activated, and phase data synced, only when m1 data exists under
        // moon_runes.
        if(seed["moon_runes"] != null && seed["moon_runes"]["m1"] != null)
        {
            MoonDataPhase1.instance().SyncData(seed["moon_runes"]["m1"]);
            MoonFbxObjColone.SetActive(true);
        }

        // MonnBtn starts hidden here. DrawMainHead draws the moon model only while the button is
        // visible.
        MonnBtn.SetVisible(false);
        enableUpdateMoon = true;
        MonnBtn.OnClick = handleMoonRune;

        // The y position shifts with the screen's aspect ratio. A 1080x1920 screen gives 1.5 -
        // 1.778 = -0.278, times 24 is about -6.7, so y is about 353.3; a ratio of exactly 1.5
        // gives 360.
        MoonTime.rect.y = 360 + (1.5f - float.Parse(UnityEngine.Screen.height.ToString()) / float.Parse(UnityEngine.Screen.width.ToString())) * 24;

        // The moon rune tutorial manager is initialised last, after the moon data has been synced.
        ServiceLocator.GetMoonRuneFteMgr().Init();
    }

    public virtual void SetBtnMoneyStyle(bool isReal)
    {
        // Blue button textures are used when real gems are not displayed, green ones when they
        // are.
        if(!isReal)
        {
            btnMoney.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal");
            btnMoney.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down");
        } else
        {
            btnMoney.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_normal");
            btnMoney.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_green_down");
        }
    }

    private void OpenCities(object param)
    {
        // Opening the city list stops the attack highlight on the city box.
        this.tweenLabelAlpha.Stop();
        this.redFrame.SetVisible(false);

        MenuMgr.instance.PushMenu("NewCities", null, "trans_pop");
    }

    private void OpenBarrack(object param)
    {
        // getPositionForType returns -1 when no building of type 13 exists, and that case shows
        // the train warning. Otherwise the building opens and, if BarrackMenu is found, its tab 1
        // is selected.
        var buildingPosition = Building.instance().getPositionForType(13);
        if (-1 == buildingPosition)
        {
            var errObj = Fortress.Data.getArString("MainChrome.trainWarning");
            ErrorMgr.instance().PushError("", errObj);
        }
        else
        {
            Building.instance().openStandardBuilding(13, buildingPosition);
            var barrack = MenuMgr.getInstance().getMenu("BarrackMenu");
            if (barrack)
                barrack.SendMenuMessage("SelectTab", 1);
        }
    }

    private void OpenPlayerInfo(object param)
    {
        MenuMgr.instance.PushMenu("PlayerInfo", null);
    }

    private void OpenSetting()
    {
        MenuMgr.instance.PushMenu("PlayerSetting", null, "trans_pop");
    }

    public virtual void OpenShare()
    {
        MenuMgr.instance.PushMenu("NewShareMenu", null);
    }

    private void OpenAcademy(object param)
    {
        // Same pattern for building type 11: open it and select toolbar index 1 of
        // AcademyBuilding, or show the research warning when its position is -1.
        int buildingPosition = Building.instance().getPositionForType(11);
        if (-1 != buildingPosition)
        {
            Building.instance().openStandardBuilding(11, buildingPosition);
            AcademyBuilding academy = MenuMgr.instance.GetMenu("AcademyBuilding") as AcademyBuilding;
            academy.toolBar.selectedIndex = 1;
        } else
        {
            string errStr = Fortress.Data.getArString("MainChrome.researchWarning");
            ErrorMgr.instance().PushError("", errStr);
        }
    }

    private void OpenEmail()
    {
        // An empty hash is passed instead of null.
        Boo.Lang.Hash curParam = new Boo.Lang.Hash();
        MenuMgr.instance.PushMenu("EmailMenu", curParam);
    }

    private void OpenWheelGame()
    {
        MenuMgr.instance.PushMenu("WheelGameMenu", null);
    }

    private void OpenMemGame()
    {
        // The memory game opens as an NGUI pane through MenuMgrCS, not through MenuMgr.
        MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MemGame, null, true);
    }

    // BUTTON EVENTS
    public virtual void ClickBuildQueue(object param)
    {
        // In the world scene, any tile info popup is closed first.
        if (GameMain.instance().getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            GameMain.instance().hideTileInfoPopup();
        // Clicking a tab other than the current one swaps lists, shows the new list partly and
        // highlights its tab. Clicking the current tab instead cycles it through ChangeQueueState.
        if (curProgressList && curProgressList != buidingList)
        {
            curProgressList.Hide();
            curProgressList = buidingList;
            curProgressState = 1;
            curProgressList.ShowPart();
            btnBuildQueue.mystyle.normal.background = selectedBtnTexture;
            btnTrain.mystyle.normal.background = normalBtnTexture;
            btnMarch.mystyle.normal.background = normalBtnTexture;

            CheckQueueState();
        } else
        {
            ChangeQueueState();
        }

        // The new list may have a different height, so its y is recomputed to keep its bottom on
        // the chat toggle.
        refreshBottomButtonPos();
    }

    public virtual void ChangeQueueState()
    {
        // An empty list never toggles.
        if (curProgressList.GetItemsCnt() == 0)
            return;
        if (curProgressList.IsHide())
            curProgressState = 0;
        else if (curProgressList.IsShowAll())
            curProgressState = 2;
        else
            curProgressState = 1;

        // The state read from the list is advanced modulo 2. Hidden (0) becomes 1 and shows part;
        // partly shown (1) becomes 0 and hides; fully shown (2) becomes 3 % 2 = 1 and drops back
        // to part.
        curProgressState++;
        curProgressState %= 2;
        if (curProgressState == 0)
        {
            curProgressList.Hide();
            btnShowList.mystyle.normal.background = upTexture;
        } else if (curProgressState == 1)
        {
            curProgressList.ShowPart();
            btnShowList.mystyle.normal.background = downBtnTexture;
        } else if (curProgressState == 2)
        {
            curProgressList.ShowAll();
            btnShowList.mystyle.normal.background = downBtnTexture;
        }
    }

    public virtual void CheckQueueState()
    {
        // The arrow points down only when the current list is shown and has items. A hidden or
        // empty list shows the up arrow.
        if (curProgressList && !curProgressList.IsHide())
        {
            if (curProgressList.GetItemsCnt() == 0)
                btnShowList.mystyle.normal.background = upTexture;
            else
                btnShowList.mystyle.normal.background = downBtnTexture;
        } else
            btnShowList.mystyle.normal.background = upTexture;
    }

    public virtual void ClickMarchQueue(object param)
    {
        if (GameMain.instance().getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            GameMain.instance().hideTileInfoPopup();
        // Same swap-or-cycle logic as ClickBuildQueue, with the march tab highlighted.
        if (curProgressList && curProgressList != marchList)
        {
            curProgressList.Hide();
            curProgressList = marchList;
            curProgressState = 1;
            curProgressList.ShowPart();
            btnBuildQueue.mystyle.normal.background = normalBtnTexture;
            btnTrain.mystyle.normal.background = normalBtnTexture;
            btnMarch.mystyle.normal.background = selectedBtnTexture;

            CheckQueueState();
        } else
        {
            ChangeQueueState();
        }

        refreshBottomButtonPos();
    }

    public virtual void ClickTrainQueue(object param)
    {
        if (GameMain.instance().getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            GameMain.instance().hideTileInfoPopup();
        // Same swap-or-cycle logic for the train tab.
        if (curProgressList != trainList)
        {
            curProgressList.Hide();
            curProgressList = trainList;
            curProgressState = 1;
            curProgressList.ShowPart();
            btnBuildQueue.mystyle.normal.background = normalBtnTexture;
            btnTrain.mystyle.normal.background = selectedBtnTexture;
            btnMarch.mystyle.normal.background = normalBtnTexture;

            CheckQueueState();
        } else
        {
            ChangeQueueState();
        }

        refreshBottomButtonPos();
    }

    public virtual void clickShowHideChat()
    {
        bool isShow = false;

        // btnChat's visibility decides the direction. Hiding moves the toggle down by the chat
        // text's height and showing moves it back up by the same amount, so repeated clicks return
        // it to the same y.
        if (btnChat.IsVisible())
        {
            isShow = false;
            btnShowHideChat.mystyle.normal.background = upTexture;
            btnShowHideChat.rect.y += chatText.rect.height;
        } else
        {
            isShow = true;
            btnShowHideChat.mystyle.normal.background = downBtnTexture;
            btnShowHideChat.rect.y -= chatText.rect.height;
        }
        // Keeps the list's bottom 2 units below the toggle's bottom. A toggle at y 800 with height
        // 40 and a list 120 high puts the list at 800 + 40 - 120 + 2 = 722.
        curProgressList.rect.y = btnShowHideChat.rect.y + btnShowHideChat.rect.height - curProgressList.rect.height + 2;

        btnChat.SetVisible(isShow);
        chatText.SetVisible(isShow);
        chatText2.SetVisible(isShow);
        chatText1.SetVisible(isShow);
        chatIcon1.SetVisible(isShow);
        chatIcon2.SetVisible(isShow);
    }

    public virtual void ShowChatBar()
    {
        // Only shows the chat; when it is already visible, nothing happens.
        if (btnChat.IsVisible())
            return;
        clickShowHideChat();
    }

    public virtual void refreshBottomButtonPos()
    {
        // Same anchoring formula as in clickShowHideChat. It is called after any change of list
        // height, and ShowProgress then hangs the tabs off this y.
        curProgressList.rect.y = btnShowHideChat.rect.y + btnShowHideChat.rect.height - curProgressList.rect.height + 2;
    }

    public virtual void ClickShowList(object param)
    {
        if (GameMain.instance().getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            GameMain.instance().hideTileInfoPopup();
        // An empty list ignores the click, matching ChangeQueueState.
        if (curProgressList.GetItemsCnt() == 0)
            return;
        if (!curProgressList.IsHide())
        {
            btnShowList.mystyle.normal.background = upTexture;
            curProgressList.Hide();
        } else
        {
            btnShowList.mystyle.normal.background = downBtnTexture;
            // Reopens the list at its last state: part when curProgressState is 1, the full list
            // otherwise.
            if (curProgressState == 1)
                curProgressList.ShowPart();
            else
                curProgressList.ShowAll();
        }

        refreshBottomButtonPos();
    }

    public virtual void HideAllList()
    {
        // All three lists are hidden, not only the current one, before the current list is
        // re-anchored.
        btnShowList.mystyle.normal.background = upTexture;
        buidingList.Hide();
        trainList.Hide();
        marchList.Hide();
        curProgressList.Hide();

        refreshBottomButtonPos();
    }

    protected virtual UnityEngine.Texture2D getTextureByType(string _type, int RaceId)
    {
        // Messages of type "globle" from races 1 and 2 get no icon. Alliance, officer,
        // alliance_boss, alliance_req and alc_rq_answer all share TextureAlliance. Exception and
        // unknown types get null.
        if (_type == "globle")
        {
            if (RaceId == 1 || RaceId == 2)
                return null;
            return TextureGlobal;
        }
        else if (_type == "whisper")
            return TextureWhisper;
        else if (_type == "alliance" || _type == "officer" || _type == "alliance_boss")
            return TextureAlliance;
        else if (_type == "alliance_req")
            return TextureAlliance;
        else if (_type == "alc_rq_answer")
            return TextureAlliance;
        else if (_type == "exception")
            return null;
        return null;
    }

    protected virtual UnityEngine.Color getTextColorByType(string _type, int RaceId, int UserId)
    {
        // Checked in order: whispers use the race's whisper colour; global and alliance lines use
        // the self colour for the player's own id, the race colour for races 1 and 2, and black
        // otherwise; exceptions are red; anything else is black.
        if (_type == "whisper")
        {

            return MessageItem.GetColorForWhisper(RaceId);
        }
        else if (_type == "globle" || _type == "alliance")
        {
            if (UserId == Datas.instance().tvuid())
            {
                return MessageItem.GetColorForSelf(RaceId);
            }
            if (RaceId == 1 || RaceId == 2)
                return MessageItem.GetColorForRace(RaceId);

            return blackColor;
        }
        else if (_type == "exception")
            return redColor;
        return blackColor;
    }

    protected virtual void setChatData(Label chatText, Label chatIcon, System.Collections.Hashtable chatData)
    {
        // Reads the message, RaceId, type and UserId keys from one chat entry. The type and ids
        // pick the icon and colour.
        string Message = Fortress.Global.GetString(chatData[("message")]);
        int RaceId = Util.ToInt32(chatData[("RaceId")]);
        string type = Util.ToString(chatData[("type")]);
        int UserId = Util.ToInt32(chatData["UserId"]);
        chatText.txt = Message;
        chatIcon.mystyle.normal.background = getTextureByType(type, RaceId);
        chatText.mystyle.normal.textColor = getTextColorByType(type, RaceId, UserId);
    }

    private string calculateLength(string message)
    {
        string destMsg = message;
        string MessageAfterInter = destMsg;
        float maxWidth = 0;
        float minWidth = 0;
        int intery = 0;
        bool isFirstTime = true;
        int strLLen = 0;
        int strRLen = destMsg.Length;

        // A message whose width already fits within wordsLength (434) is returned unchanged.
        chatText1.mystyle.CalcMinMaxWidth(new UnityEngine.GUIContent(message), out minWidth, out maxWidth);
        if (maxWidth <= wordsLength)
        {
            return MessageAfterInter;
        } else
        {
            // Binary search over the prefix length. For a 100-character message the first try is
            // 50: too wide moves the upper bound to 50, narrower than 394 moves the lower bound to
            // 50, and anything in between is kept.
            while (true)
            {
                intery = (strRLen + strLLen) / 2;
                MessageAfterInter = message.Substring(0, intery);

                // When the midpoint equals the lower bound, the range cannot shrink any further,
                // so the loop stops with that prefix.
                if (intery == strLLen) break;

                chatText1.mystyle.CalcMinMaxWidth(new UnityEngine.GUIContent(MessageAfterInter), out minWidth, out maxWidth);
                if (maxWidth > wordsLength)
                {
                    strRLen = intery;
                    continue;
                }

                if (maxWidth < wordsLength - 40)
                {
                    strLLen = intery;
                    continue;
                }
                break;
            }

            // A shortened message always ends with an ellipsis of three dots.
            return MessageAfterInter + "...";
        }
    }

    private float timer;
    private bool isSyncMainChromChat = false;
    private bool isSyncOtherText = false;
    private bool isPlayQuestAnimation = false;
    private int lastFinishedQuestNum = 0;

    public override void Update()
    {
        // Nothing ticks while hidden, including the socket callback queue.
        if (!visible) return;

        // Subtracting 1 instead of resetting keeps the remainder. For example, 0.98 plus a 0.05
        // frame gives 1.03, which fires SecondUpdate and leaves 0.03.
        timer += UnityEngine.Time.deltaTime;
        if (timer > 1.0f)
        {
            timer -= 1.0f;
            SecondUpdate();
        }

        // The might/glory roll runs only when the seed enabled the glory label.
        if (gloryFlag)
            SetMightDisplay();
        buffObj.Update();
        buffObj.UpdateFrame();

        //update gems animation
        if (gemsAnimation)
            gemsAnimation.Update();

        waitingLabel.Update();

        // The moon's remaining time is recalculated every frame, before the scroll row and the
        // button groups update.
        MoonDataPhase1.instance().CalcRemainingTime();
        chromBtnsScroll.Update();
        btnGroup.Update();
        miniGameBtnGroup.Update();
        /// add socket reveive handlers
        SocketAdapter.Update(UnityEngine.Time.deltaTime);
        while (SocketAdapter.HandlersQueue != null && SocketAdapter.HandlersQueue.length > 0)
        {
            SocketCallBack Cb = SocketAdapter.HandlersQueue.Pop() as SocketCallBack;
            if (Cb != null)
                Cb.Do();
        }

        // for play event animation
        eventAnimation.Update();
    }

    // The once-a-second work: the offer timers, the chat lines and the head's figures.
    private void SecondUpdate()
    {
        UpdateBuffer();
        UpdateMiniGameBtns(GameMain.unixtime());
        UpdateChatText();
        UpdateHead();
        // The building and march queues' rows count down; those that ended leave them.
        buidingList.UpdateData();
        // Build and march rows count down here. The train list is refreshed elsewhere, through
        // AddTrainProgress.
        marchList.UpdateData();
    }

    // The head: the player's name, level, might and gems, the city's name and place, and the city's
    // resources as they grow.
    private void UpdateHead()
    {
        HashObject seed = GameMain.instance().getSeed();
        int cityId = GameMain.instance().getCurCityId();
        // The name is looked up in the players table under "u" followed by the player's own id.
        userName.txt = Fortress.Global.GetString(seed["players"]["u" + Datas.instance().tvuid()]["n"]);
        level.txt = GameMain.instance().getPlayerLevel().ToString();
        might.txt = Fortress.Global.NumFormat(Fortress.Global.INT64(seed["player"]["might"]));
        money.txt = Payment.instance().DisplayGems.ToString();
        cityName.txt = GameMain.instance().getCityNameById(cityId);
        UnityEngine.Vector2 coor = GameMain.instance().getCurCityCoor(cityId);
        // Coordinates are shown as "(x,y)".
        citycoord.txt = "(" + coor.x + "," + coor.y + ")";
        // The array index is the resource type passed to getCountForType: 0 gold, 1 food, 2
        // lumber, 3 stone, 4 steel, 7 pearl. Types 5 and 6 have no label and are skipped.
        Label[] counts = { gold, food, lumber, stone, steel, null, null, pearl };
        for (int i = 0; i < counts.Length; i++)
            if (counts[i] != null)
                counts[i].txt = Fortress.Global.NumSimlify((long)Resource.instance().getCountForType(i, cityId));
    }

    private bool isNeedSyncChat(bool isMainChrom)
    {
        // The main chrome's answer is isSyncMainChromChat and any other view's answer is
        // isSyncOtherText, so each view is told whether the other one refreshed since its own last
        // refresh.
        bool isNeedSync = isMainChrom;
        if (isMainChrom)
        {
            isNeedSync = isSyncMainChromChat;
        }

        if (!isNeedSync && !isMainChrom)
        {
            isNeedSync = isSyncOtherText;
        }

        return isNeedSync;
    }

    private void SyncChat(bool isMainChrom)
    {
        // A main chrome refresh asks the other view to refresh, and the other view's refresh asks
        // the main chrome. For example, after the main chrome refreshes, isSyncOtherText is true,
        // so the next call with isMainChrom false refreshes even without new chat.
        if (isMainChrom)
        {
            isSyncOtherText = true;
            isSyncMainChromChat = false;
        } else
        {
            isSyncMainChromChat = true;
            isSyncOtherText = false;
        }
    }

    private long g_countForChattext ;	//for chat, no need to refresh imediately. but need to refresh again after unhide this page
    private long g_curTime ;
    private int g_updateChatInterval = 1 ;	//for chat, do not need to refresh so frequently ;no need refresh imediately.

    private void UpdateChatText()
    {
        // The main chrome passes its own two lines and forceUpdate false, so it refreshes only
        // when the chat source flags an update or the other view asked for a sync.
        UpdateChatText(chatText1, chatText2, chatIcon1, chatIcon2, true, false);
    }

    public virtual void UpdateChatText(Label _chatText1, Label _chatText2, Label _chatIcon1, Label _chatIcon2, bool isMainChrom, bool forceUpdate)
    {
        //限制刷新频率//同时显示一个就可以了。
        //同时刷新这个两个界面。
        g_curTime = GameMain.unixtime();
        // g_countForChattext starts at 0, so the first call passes. With an interval of 1, later
        // calls within the same unix second are skipped. The field is shared, so a call from
        // either view uses up that second for both.
        if (g_curTime - g_countForChattext >= g_updateChatInterval)
        {
            g_countForChattext = g_curTime ;

            UnityScript.Lang.Array arr = new UnityScript.Lang.Array() ;

            // bChatSocket selects the message source: SocketConnect when set, ChatData otherwise.
            // Both branches fill the lines the same way.
            if (Fortress.Data.bChatSocket)	//socket 连接
            {
                if (SocketConnect.getInstance().isNeedUpdateMainchrom || isNeedSyncChat(isMainChrom) || forceUpdate)
                {
                    // Both lines and icons are cleared before filling. With one message the second
                    // line stays blank, and with none both do.
                    arr = SocketConnect.getInstance().generateMesForMainChrom(_chatText1);
                    _chatText1.txt = string.Empty;
                    _chatText2.txt = string.Empty;
                    _chatIcon1.mystyle.normal.background = null;
                    _chatIcon2.mystyle.normal.background = null;
                    if (arr.length > 0)
                        setChatData(_chatText1, _chatIcon1, arr[0] as System.Collections.Hashtable);
                    if (arr.length > 1)
                        setChatData(_chatText2, _chatIcon2, arr[1] as System.Collections.Hashtable);

                    // Records which view just refreshed, so the other view refreshes on its next
                    // call.
                    SyncChat(isMainChrom);
                }
            }
            else	//chat
            {
                if (ChatData.getInstance().isNeedUpdateMainChrom || isNeedSyncChat(isMainChrom) || forceUpdate)
                {
                    arr = ChatData.getInstance().generateMesForMainChrom(_chatText1);
                    _chatText1.txt = string.Empty;
                    _chatText2.txt = string.Empty;
                    _chatIcon1.mystyle.normal.background = null;
                    _chatIcon2.mystyle.normal.background = null;

                    if (arr.length > 0)
                        setChatData(_chatText1, _chatIcon1, arr[0] as System.Collections.Hashtable);
                    if (arr.length > 1)
                        setChatData(_chatText2, _chatIcon2, arr[1] as System.Collections.Hashtable);

                    SyncChat(isMainChrom);

                }
            }
        }
    }

    // one function to update MightDisplay
    private void SetMightDisplay()
    {
        // Each label rests for 3 s before any movement starts.
        showTime += UnityEngine.Time.deltaTime;
        if (showTime <= displayTime) return;

        // The step is speed times frame time: 40 units per second over a 0.02 s frame is 0.8
        // units.
        float delta = moveSpeed * UnityEngine.Time.deltaTime;

        if (mightMoveStart) // mightMove
        {
            // The leaving label moves up from y 2 while it is still moving.
            if (mightRollPos > maxLimit && mightStart)
            {
                if (!might.isVisible()) might.SetVisible(true);
                mightRollPos -= delta;
                mightStart = true;
            }

            // Reaching -11 hides might and parks it at 20, below the group, ready to roll back in
            // during the other phase. At 40 units per second it takes 13 / 40 = 0.325 s to get
            // from 2 to -11.
            if (mightRollPos <= minLimint)
            {
                might.SetVisible(false);
                mightRollPos = moveHeight;
                mightStart = false;
            }

            // The entering label climbs from 20 until it passes 0, about 0.5 s, and is then
            // snapped to 2, the resting position.
            if (gloryRollPos > 0 && gloryStart)
            {
                if (!glory.isVisible()) glory.SetVisible(true);
                gloryRollPos -= delta;
                gloryStart = true;
            } else
            {
                gloryRollPos = 2;
                gloryStart = false;
            }

            might.rect.y = mightRollPos;
            glory.rect.y = gloryRollPos;

            // Once both labels have stopped, the phase flips, both flags are re-armed and the 3 s
            // rest starts again.
            if (!mightStart && !gloryStart)
            {
                mightMoveStart = false;
                gloryStart = true;
                mightStart = true;
                showTime = 0;
            }
        } else // gloryMove
        {
            // The mirror of the phase above: glory leaves upward and might climbs back from 20 to
            // rest at 2.
            if (gloryRollPos > maxLimit && gloryStart)
            {
                if (!glory.isVisible()) glory.SetVisible(true);
                gloryRollPos -= delta;
                gloryStart = true;
            }

            if (gloryRollPos <= minLimint)
            {
                glory.SetVisible(false);
                gloryRollPos = moveHeight;
                gloryStart = false;
            }

            if (mightRollPos > 0 && mightStart)
            {
                if (!might.isVisible()) might.SetVisible(true);
                mightRollPos -= delta;
                mightStart = true;
            } else
            {
                mightRollPos = 2;
                mightStart = false;
            }

            might.rect.y = mightRollPos;
            glory.rect.y = gloryRollPos;

            if (!mightStart && !gloryStart)
            {
                mightMoveStart = true;
                showTime = 0;
                gloryStart = true;
                mightStart = true;
            }
        }
    }

    // one function to update buffer
    private void UpdateBuffer()
    {
        // val is true, so the comparisons with it below are plain truth tests.
        const bool val = true;
        HashObject seed = GameMain.instance().getSeed();
        long nowTime = GameMain.unixtime();

        bool isShowBeginner = false;
        bool isShowOffer = false;
        bool isShowBluelight = false;

        // As in InitBtnOffer, only the first of t1 and t2 with isRunning 1 is looked at.
        for(int i = 1; i <= 2; i++)
        {
            if(seed["activity"] != null && seed["activity"]["t" + i] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["activity"]["t" + i]["isRunning"].Value, 1))
            {
                curSlot1Offer = i;
                // Here the end time is always the seed's absolute endTime, replacing any
                // hasTime-based value that InitBtnOffer set.
                beginnerTimeEnd = Fortress.Global.INT64(seed["activity"]["t" + i]["endTime"]);
                isShowBeginner = beginnerTimeEnd > nowTime;

                btnBeginner.SetVisible(isShowBeginner);
                labelBeginnerTimer.SetVisible(isShowBeginner);
                // A remaining time of at least 259200 shows the Common.Special text, otherwise a
                // countdown. For example, 300000 left shows the text and 3600 left shows a
                // formatted hour.
                labelBeginnerTimer.txt = beginnerTimeEnd - nowTime >= 259200 ? Fortress.Data.getArString("Common.Special") : Fortress.Global.timeFormatShortStr(beginnerTimeEnd - nowTime, false);

                // Writing the result back into the seed means an expired slot no longer matches
                // isRunning 1 in later seconds or in InitBtnOffer.
                seed["activity"]["t" + i]["isRunning"].Value = isShowBeginner ? 1 : 0;

                // If the expired slot is the one Payment currently notices, the top offer moves to
                // 3 when t3 is running and to 8 otherwise.
                if(!isShowBeginner && Payment.currentNoticeType == i)
                    topOfferType = Fortress.Global.INT32(seed["activity"]["t3"]["isRunning"]) != 1 ? 8 : 3;

                break;
            }
        }

        // With no running or unexpired slot, the beginner button and its timer are hidden.
        if(!isShowBeginner)
        {
            btnBeginner.SetVisible(false);
            labelBeginnerTimer.SetVisible(false);
        }

        if(seed["activity"] != null && seed["activity"]["t3"] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["activity"]["t3"]["isRunning"].Value, 1))
        {
            OfferTimeEnd = Fortress.Global.INT64(seed["activity"]["t3"]["endTime"]);
            isShowOffer = OfferTimeEnd > nowTime;

            btnUniversalOffer.SetVisible(isShowOffer);
            labelOfferTimer.SetVisible(isShowOffer);
            // Same Common.Special threshold as the beginner timer.
            labelOfferTimer.txt = OfferTimeEnd - nowTime >= 259200 ? Fortress.Data.getArString("Common.Special") : Fortress.Global.timeFormatShortStr(OfferTimeEnd - nowTime, false);

            seed["activity"]["t3"]["isRunning"].Value = isShowOffer ? 1 : 0;

            // When t3 expires while it is Payment's current notice, topOfferType moves to the
            // first running slot, 1 or 2. If none is running, a value of 3 becomes 8 and any other
            // value is left as it was.
            if(!isShowOffer && Payment.currentNoticeType == 3)
            {
                for(int i = 1; i <= 2; i++)
                {
                    if(seed["activity"]["t" + i] != null && Fortress.Global.INT32(seed["activity"]["t" + i]["isRunning"]) == 1)
                    {
                        topOfferType = i;
                        break;
                    }
                }

                if(topOfferType == 3)
                    topOfferType = 8;
            }
        } else
        {
            btnUniversalOffer.SetVisible(false);
            labelOfferTimer.SetVisible(false);
        }

        // The blue light shows only when payingStatus is 2, and then follows
        // blueLightData.showIcon.
        isShowBluelight = seed["activity"] != null && Fortress.Global.INT32(seed["activity"]["payingStatus"]) == 2 ? Payment.instance().blueLightData.showIcon : false;

        // The group is rebuilt only in the Fold_Normal state, in the order beginner, universal
        // offer, blue light. In other states the current layout stays until a later second.
        if(btnGroup.moveState == ButtonGroup.MoveState.Fold_Normal)
        {
            btnGroup.Clear();
            if(isShowBeginner == val)
            {
                btnGroup.AddBtn(btnBeginner);
                btnGroup.AddLabel(labelBeginnerTimer);
            }

            if(isShowOffer == val)
            {
                btnGroup.AddBtn(btnUniversalOffer);
                btnGroup.AddLabel(labelOfferTimer);
            }

            // The blue light adds only a null label and no button.
            if(isShowBluelight == val)
                btnGroup.AddLabel(null);

            btnGroup.AutoAlignBtn();
        }
    }

    public virtual void setQuestTipForMainchrom(int _questNum)
    {
        // The count is always shown. The animation starts only when the count rises and the level
        // is below LEVEL_LIMIT_QUEST_ANIMATION: going from 2 to 3 at level 4 plays it, at level 5
        // it only records 3. A count of 0 stops it.
        chromBtnQuest.SetCnt(_questNum);
        if(_questNum > this.lastFinishedQuestNum && GameMain.instance().getPlayerLevel()<LEVEL_LIMIT_QUEST_ANIMATION)
        {
            chromBtnQuest.PlayNoticeAnimation();
            this.lastFinishedQuestNum = _questNum ;
        } else
        {
            this.lastFinishedQuestNum = _questNum;
            if (_questNum == 0)
                this.chromBtnQuest.StopNoticeAnimation();
        }
    }

    public virtual void StopQuestAnimation()
    {
        this.chromBtnQuest.StopNoticeAnimation();
    }

    public virtual void OpenGamble(object clickParam)
    {
        MenuMgr.instance.PushMenu("GambleMenu",null);
    }

    public virtual void OpenLeaderBoard(object param)
    {
        MenuMgr.instance.PushMenu("LeaderboardMenu", null);
    }

    private void OpenShop()
    {
        var p = new Boo.Lang.Hash
        {
            {"selectedTab", 0}
        };
        
        MenuMgr.getInstance().PushMenu("InventoryMenu", p);
    }

    public virtual void OpenGear()
    {
        // Clearing the new-gear flag and refreshing the icon happen before the building check, so
        // the dot clears even when no type-15 building exists.
        if (Fortress.Data.NewGear() > 0)
        {
            Fortress.Data.SetNewGear(0);
            UpdateGearIcon();
        }

        // A position of -1 means no building of type 15, which shows the error. Otherwise the
        // building opens and BlackSmithMenu is sent tab index 1.
        var bp = Building.instance().getPositionForType(15);
        if (bp == -1)
        {
            var eD = ErrorMgr.instance().m_errorDialog;

            ErrorMgr.instance().PushError("", Fortress.Data.getArString("Gear.BuildBlackSmith"));
        }
        else
        {
            Building.instance().openStandardBuilding(15, bp);
            MenuMgr.getInstance().GetMenu("BlackSmithMenu").SendMenuMessage("SetTablIndex", 1);
        }
    }

    public virtual void OpenChat()
    {
        MenuMgr.instance.PushMenu("ChatMenu", null);
    }

    public virtual void OpenMission()
    {
        MenuMgr.instance.PushMenu("Mission", null);
    }

    public virtual void OpenPayment()
    {
        // The payment menu is pushed first, then told which offer slot is on top.
        MenuMgr.instance.PushPaymentMenu(1);
        Payment.setCurNoticeType(topOfferType);
    }

    private void OpenAllianceWar()
    {
        MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.AllianceWar, null);
    }

    private void OpenAllianceWarSiege()
    {
        MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.AllianceWarSiege, null);
    }

    public virtual void OpenBeginnerOffer()
    {
        // The notice type is set to the running slot, curSlot1Offer, before the push that carries
        // offer1.
        MenuMgr.instance.PushMenu("BeginnerOffer", null, "trans_pop");
        Payment.setCurNoticeType(curSlot1Offer);
        MenuMgr.instance.PushMenu("BeginnerOffer", offer1, "trans_pop");
    }

    public virtual void OpenUniversalOffer()
    {
        // Notice type 3 is set, and offer2's offerType picks the pane. Values other than 1, 2 and
        // 3 open nothing.
        Payment.setCurNoticeType(3);
        int offerType = Fortress.Global.INT32(offer2["offerType"]);
        switch(offerType)
        {
        case 1: //EsaleNotice
            MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.FlashSalesEntry, offer2);
            break;
        case 2: //CommonOffer
            MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.CommonOffer, offer2);
            break;
        case 3: //Compose (Esale + Common)
            MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ComposeOffer, offer2);
            break;
        }
    }

    public virtual void OpenPVE()
    {
        MenuMgr.instance.PushMenu("CampaignMenu", null);
    }

    public virtual void OpenSignup()
    {
        MenuMgr.instance.PushMenu("SignupPop", null, "trans_pop");
    }

    public virtual void OpenBlueLight()
    {
        // The hide flag is set on the blue light data before it is opened from the main chrome.
        Payment.instance().blueLightData.hide_flag = true;
        Payment.instance().blueLightData.openWithMainChrome();
        MenuMgr.instance.PushMenu("BlueLight", null, "trans_pop");
    }

    public virtual void openAlliance() { openAlliance(null); }

    public virtual void openAlliance(object param)
    {
        var cityId = 0;
        var embassyCount = 0;
        var paramValue = 0;

        HashObject seed = GameMain.instance().getSeed();
        // The city list comes from the seed each time. An empty list leaves embassyCount at 0
        // and shows the build-an-embassy error.
        UnityScript.Lang.Array cities = (UnityScript.Lang.Array)fortress.Global.GetObjectValues(seed["cities"]);

        // A null or false param leaves paramValue at 0.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(param))
            paramValue = Fortress.Global.INT32(param);
        // Stops at the first city that has a building of type 8. embassyCount keeps that city's
        // count, or the last city's count when none has one.
        for (var index = 0; index < cities.length; index++)
        {
            cityId = Fortress.Global.INT32((cities[index] as HashObject)[fortress.Global.ap + 0]);
            embassyCount = Building.instance().getCountForType(8, cityId);

            if (embassyCount > 0)
            {
                break;
            }
        }

        // No such building shows the embassy error. Otherwise a param of 100 or 101 goes to
        // AllianceMenu as it is, and anything else sends the embassy count; for example, a null
        // param with one such building sends 1.
        if (0 == embassyCount)
        {
            var eD = ErrorMgr.instance().m_errorDialog;

            ErrorMgr.instance().PushError("", Fortress.Data.getArString("Alliance.BuildAnEmbassy"));
        }
        else if (_Global.IsValueInArray(new int[] { 100, 101 }, paramValue))
            MenuMgr.getInstance().PushMenu("AllianceMenu", paramValue);
        else
            MenuMgr.getInstance().PushMenu("AllianceMenu", embassyCount);
    }

    //UI_RESIZING2

    public override void DrawItem()
    {
        // While disabled, only Repaint passes, so the items still paint but take no input.
        if (this.disabled && UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
            return;

        btnSwitchView.Draw();
        chatText.Draw();
        chatText1.Draw();
        chatText2.Draw();

        chatIcon1.Draw();
        chatIcon2.Draw();
        btnChat.Draw();

        btnEventCenter.Draw();

        btnWorldBoss.Draw();

        // ShowProgress positions the queue tabs on the current list before it draws them.
        ShowProgress();

        trainNote.Draw();
        buildNote.Draw();
        marchNote.Draw();

        chromBtnsScroll.Draw();
    }

    public virtual void DrawMainHead()
    {
        // The top bar and the clock are painted before the disabled check, on every repaint.
        if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint)
        {
            topBar.Draw();
            time.Draw();
        }

        if (this.disabled && UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
            return;

        // Resource labels are drawn before the city button and its decorations.
        DrawResource();

        btnCities.Draw();
        cityBack.Draw();
        l_city.Draw();

        // The frame is tinted red only while it is drawn, and GUI.color is reset to white
        // afterwards so later controls keep their colours.
        if (redFrame != null && redFrame.visible)
        {
            UnityEngine.GUI.color = UnityEngine.Color.red;
            redFrame.Draw();
            UnityEngine.GUI.color = UnityEngine.Color.white;
        }

        citycoord.Draw();
        cityName.Draw();

        hiddenTroopsIcon.Draw();

        buffObj.Draw();
        btnRoundTower.Draw();

        btnSaleIcon.Draw();

        lb_SignupLight.Draw();
        btnSignup.Draw();
        lblSignupDay.Draw();
        lblSignupMonth.Draw();

        btnGroup.Draw();
        miniGameBtnGroup.Draw();

        btnMoney.Draw();
        btnHome.Draw();

        money.Draw();
        crown.Draw();
        level.Draw();
        mightLeftBg.Draw();
        mightMiddleBg.Draw();
        mightRightBg.Draw();

        // Might and glory are drawn inside a group 194 by 25 units wide and high, so a label
        // rolled to y -11 or parked at 20 is clipped away.
        UnityEngine.Rect area = new UnityEngine.Rect(26.010f, 60.3f, 194, 25);
        UnityEngine.GUI.BeginGroup(area);
        might.Draw();
        if (gloryFlag)
            glory.Draw();
        UnityEngine.GUI.EndGroup();

        userName.Draw();
        xpBar.Draw();

        if (gemsAnimation)
            gemsAnimation.Draw();

        noticeRow.Draw();
        noticeButton.Draw();
        noticeIcon.Draw();

        /// moon
        MonnBtn.Draw();
        // The moon model and its timer are drawn only when the moon is unlocked, the first-time
        // tutorial manager exists and is finished, MonnBtn is visible and InitMoon has set
        // MoonCtr.
        if (!MoonDataPhase1.instance().SystemLock && ServiceLocator.GetFteMgr() != null && ServiceLocator.GetFteMgr().isFinished && MonnBtn.IsVisible() && this.MoonCtr != null)
        {
            MoonCtr.Draw();
            this.MoonTime.Draw();
        }

        // The moon rune tutorial is drawn only while the new-player tutorial is not running and
        // the moon rune tutorial has not started.
        if (!ServiceLocator.GetNewFteMgr().IsDoingFte && !ServiceLocator.GetMoonRuneFteMgr().isStarted())
            ServiceLocator.GetMoonRuneFteMgr().Draw();

        btnFake.Draw();

        btnWorldMerge.Draw();
        labelWorldMerge.Draw();
        gfxWorldMerge.Draw();
    }

    public override void DrawBackground()
    {
        // The bottom bar is paint-only and ignores input events.
        if (UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
            return;
        bottomBar.Draw();
    }

    public override int Draw()
    {
        // A hidden menu returns -1; every other path returns 0.
        if (!visible)
            return -1;

        // A disabled menu skips everything except Repaint.
        if (this.disabled && UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
            return 0;

        // Everything up to EndGroup is laid out relative to this menu's rect.
        UnityEngine.GUI.BeginGroup(rect);
        this.DrawBackground();

        this.DrawTitle();

        var gameMain = GameMain.instance();
        // In Repaint the head is painted first and the items over it. In other events the items
        // are handled first, so they receive clicks before the head does. The world scene swaps
        // the head for the coordinate bar and waiting label.
        if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint)
        {
            if (gameMain && gameMain.getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            {
                this.coordinateBar.Draw();
                this.waitingLabel.Draw();
            }
            else
                this.DrawMainHead();
            this.DrawItem();
        }
        else
        {
            this.DrawItem();
            if (gameMain && gameMain.getScenceLevel() == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            {
                this.coordinateBar.Draw();
                this.waitingLabel.Draw();
            }
            else
                this.DrawMainHead();
        }

        ServiceLocator.GetTipFteMgr().Draw(new UnityScript.Lang.Array(new[] { 1 }));

        UnityEngine.GUI.EndGroup();

        // Drawn after EndGroup, so its rect is in the parent's coordinates, not the menu's.
        eventAnimation.Draw();

        return 0;
    }

    public virtual void AddBuildProgress(QueueItem queueitem)
    {
        int curCityID = GameMain.instance().getCurCityId();

        // A given item whose needed value is 0 adds nothing.
        if (queueitem != null && (int)queueitem.needed == 0)
            return;

        // One build slot is kept and re-initialised for each new build.
        if (this.buildSlot == null)
            this.buildSlot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);

        this.buidingList.UpdateData();

        // A null item means the first queued build of the current city; initItemToList calls it
        // this way.
        if (queueitem == null)
            queueitem = BuildingQueueMgr.instance().first(curCityID);

        buildSlot.Init(queueitem);
        if (queueitem.level > 0)
            buildSlot.changeBackground(blueBackground); //upgrade building, set slot background to blue
        else
            buildSlot.changeBackground(redBackground); //new building, set slot background to red

        // The shortcut is hidden once a build or research slot exists.
        researchShortcut.SetVisible(false);
        this.buidingList.AddItem(buildSlot);

        // The list is refreshed again after adding and shown partly, and then the arrow state is
        // updated.
        this.buidingList.UpdateData();
        this.buidingList.ShowPart();

        CheckQueueState();
    }

    public virtual void addResearchProgress(QueueItem qItem)
    {
        // Research slots also go into buidingList, reusing one instance across calls.
        if (this.researchSlot == null)
            this.researchSlot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);

        this.buidingList.UpdateData();

        this.researchSlot.Init(qItem);
        researchShortcut.SetVisible(false);
        this.buidingList.AddItem(this.researchSlot);

        this.buidingList.UpdateData();
        this.buidingList.ShowPart();

        CheckQueueState();
    }

    private void OpenWorldMergeMenu()
    {
        // Clearing ShowButtonGfx keeps the effect off when UpdateWorldMerge next runs.
        Fortress.WorldMerge.WorldMergeMan.GetInstance().ShowButtonGfx = false;
        gfxWorldMerge.GetComponent<UVAnimation>().Stop();
        gfxWorldMerge.SetVisible(false);
        Fortress.WorldMerge.WorldMergeMan.GetInstance().OpenWorldMergeMenu(false);
    }

    private void reqEventCenter()
    {
        // Clearing eventAnimationFlag stops OnUpdateSeed from starting the animation again.
        eventAnimation.SetVisible(false);
        eventAnimationFlag = false;
        EventCenter.getInstance().reqGetEventList(false);
    }

    public virtual void AddTrainProgress()
    {
        // The train list is rebuilt from scratch, barracks queue first, then walls. Each uses its
        // own reused slot.
        this.trainList.Clear();
        QueueItem queueItem = Barracks.instance().Queue.First();
        if (queueItem != null)
        {
            if (this.trainSlot == null)
                this.trainSlot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
            this.trainSlot.Init(queueItem);
            this.trainList.AddItem(this.trainSlot);
        }
        // The walls queue is read separately, so both queues' first items can be listed together.
        queueItem = Walls.instance().Queue.First();

        if (queueItem != null)
        {
            if (wallTrainSlot == null)
                wallTrainSlot = (ProgressSlot)UnityEngine.Object.Instantiate(progressSlot);
            wallTrainSlot.Init(queueItem);
            trainList.AddItem(wallTrainSlot);
        }
        trainShortcut.SetVisible(false);

        trainList.UpdateData();
        trainList.ShowPart();

        CheckQueueState();
    }

    public virtual void updateSalesIcon()
    {

        UnityScript.Lang.Array noticeList = saleNotices.instance().GetNoticesList();
        // The sale icon is hidden when there are no notices or while a tutorial is running.
        // Otherwise it shows the first notice.
        if (null == noticeList || noticeList.length == 0 || FTEMgr.isFTERuning())
        {
            btnSaleIcon.SetVisible(false);
        } else
        {
            saleItem = noticeList[0] as saleNotice;
            btnSaleIcon.Init(saleItem);
            btnSaleIcon.SetVisible(true);
        }
    }

    public virtual void UpdateWorldMerge()
    {
        // The button and label show for any merge status other than None. The animated effect also
        // needs ShowButtonGfx.
        bool visible = Fortress.WorldMerge.WorldMergeMan.GetInstance().Status != Fortress.WorldMerge.WorldMergeStatus.None;
        btnWorldMerge.SetVisible(visible);
        labelWorldMerge.SetVisible(visible);

        bool visibleGfx = false;
        if(visible && Fortress.WorldMerge.WorldMergeMan.GetInstance().ShowButtonGfx)
            visibleGfx = true;
        gfxWorldMerge.SetVisible(visibleGfx);

        if (visibleGfx)
            gfxWorldMerge.GetComponent<UVAnimation>().Play();
        else
            gfxWorldMerge.GetComponent<UVAnimation>().Stop();
    }

    public virtual void addMarchProgress(QueueItem qItem)
    {
        // The list is refreshed first so that finished slots can report willBeRemoved.
        this.marchList.UpdateData();
        int index = 0;
        int i = 0;
        // Uses the first empty index, creating a slot there, or the first slot about to be
        // removed. If none of the 11 qualifies, index stays 0 and slot 0 is re-initialised.
        for (i = 0; i < 11; i++)
        {
            if (this.marchSlots[i] == null)
            {
                index = i;
                this.marchSlots[index] = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
                break;
            }
            if (this.marchSlots[i].willBeRemoved())
            {
                index = i;
                break;
            }
        }
        // Every march slot's bar gets a width of 379 before Init.
        var progressWidth = 379;
        this.marchSlots[index].progressBar.rect.width = progressWidth;
        this.marchSlots[index].Init(qItem);
        this.marchList.AddItem(this.marchSlots[index]);

        this.marchList.UpdateData();
        // This switches to the march tab. If marches are already current, the call cycles the list
        // through ChangeQueueState.
        this.ClickMarchQueue(null);
        // Up to three marches are shown in full; more show the current one through ShowCur.
        if (this.marchList.items.length <= 3)
        {
            this.marchList.ShowAll();
        } else
        {
            this.marchList.ShowCur();
        }
    }

    public override void OnPush(object param)
    {
        // Blue light stays hidden and the head layout is reapplied each time the menu is pushed.
        btnBlueLight.SetVisible(false);
        AdjustSoDaIcon();

        HashObject seed = GameMain.instance().getSeed();
        // A missing gloryFlag keeps the previous value.
        if(seed["gloryFlag"] != null)
            gloryFlag = Fortress.Global.ToBool(seed["gloryFlag"]);

        chromBtnsScroll.MoveToTop();
        // The build list becomes current again on every push, and the lists are rebuilt from the
        // queues.
        curProgressList = buidingList;
        InitProgress();
        curProgressList.ShowPart();

        CityQueue.instance().CheckNewCtiyRequirement();

        btnRoundTower.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/UI/decoration/RoundTower_icon", TextureType.ITEM);
        btnRoundTower.mystyle.active.background = TextureConfig.instance().LoadTextureByPath("Textures/UI/decoration/RoundTower_icon", TextureType.ITEM);

        // The chat bar is forced open on push.
        ShowChatBar () ;

        // Seed-driven icons and the head are refreshed right away, so there is no wait for the
        // first SecondUpdate.
        OnUpdateSeed();
        UpdateHead();

        // Resets the might/glory roll: 20 / 0.5 = 40 units per second, starting with the might
        // phase and a fresh 3 s rest.
        moveSpeed = moveHeight / moveTime;
        mightMoveStart = true;
        showTime = 0;
    }

    public virtual void InitProgress()
    {
        // The lists are given this menu, and the build tab is marked selected before the lists are
        // filled.
        buidingList.Init(this);
        trainList.Init(this);
        marchList.Init(this);

        btnBuildQueue.mystyle.normal.background = selectedBtnTexture;
        btnTrain.mystyle.normal.background = normalBtnTexture;
        btnMarch.mystyle.normal.background = normalBtnTexture;

        initItemToList();
    }

    public virtual void InitAfterChangeCity()
    {
        // After a city change, every list is emptied before it is refilled for the new city id.
        buidingList.Clear();
        trainList.Clear();
        marchList.Clear();
        initItemToList();
        researchShortcut.SetVisible(false);
        trainShortcut.SetVisible(false);
        AdjustLakeTownIcon();
    }

    private void initItemToList()
    {
        int curCityID = GameMain.instance().getCurCityId();
        ProgressSlot slot = null;

        // The first build goes through AddBuildProgress so that it reuses buildSlot and gets its
        // blue or red background.
        if (BuildingQueueMgr.instance().first(curCityID) != null)
            AddBuildProgress(null);

        // Research, barracks and walls each get a new slot instance here rather than the reused
        // fields.
        if (Research.instance().getItemAtQueue(0, curCityID) != null)
        {
            slot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
            slot.Init(Research.instance().getItemAtQueue(0, curCityID));
            buidingList.AddItem(slot);
        }

        if (Barracks.instance().Queue.First() != null)
        {
            slot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
            slot.Init(Barracks.instance().Queue.First());
            this.trainList.AddItem(slot);
        }
        if (Walls.instance().Queue.First() != null)
        {
            slot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
            slot.Init(Walls.instance().Queue.First());
            trainList.AddItem(slot);
        }

        // Every item of the city's march queue, and then of its scout queue, is added to the march
        // list.
        BaseQueue marchqueue = March.instance().getQueue(curCityID);
        int i;
        if (marchqueue != null)
        {
            for (i = 0; i < marchqueue.itemList.length; i++)
            {
                slot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
                slot.Init((QueueItem)marchqueue.itemList[i]);
                this.marchList.AddItem(slot);
            }
        }
        BaseQueue downqueue = Scout.instance().getQueue(curCityID);
        if (downqueue != null)
        {
            for (i = 0; i < downqueue.itemList.length; i++)
            {
                slot = (ProgressSlot)UnityEngine.Object.Instantiate(this.progressSlot);
                slot.Init((QueueItem)downqueue.itemList[i]);
                this.marchList.AddItem(slot);
            }
        }
        CheckQueueState();
    }

    public virtual void ShowProgress()
    {
        if (this.curProgressList != null)
        {
            // Tabs sit on the list's top edge and badges straddle the tabs' top edge. A list at y
            // 722 with 50-high tabs puts the tabs at 672, and a 30-high badge at 657.
            btnBuildQueue.rect.y = this.curProgressList.rect.y - btnBuildQueue.rect.height;
            btnTrain.rect.y = this.curProgressList.rect.y - btnTrain.rect.height;
            btnMarch.rect.y = this.curProgressList.rect.y - btnMarch.rect.height;
            buildNote.rect.y = btnBuildQueue.rect.y - buildNote.rect.height / 2;
            marchNote.rect.y = btnMarch.rect.y - marchNote.rect.height / 2;
            trainNote.rect.y = btnTrain.rect.y - trainNote.rect.height / 2;
            btnShowList.rect.y = this.curProgressList.rect.y - btnShowList.rect.height;

            btnBuildQueue.Draw();
            btnTrain.Draw();
            btnMarch.Draw();
            btnShowList.Draw();

            btnShowHideChat.Draw();

            curProgressList.Draw();
            // A height of 0, a hidden list, does not overwrite the last recorded height.
            if (curProgressList.rect.height > 0)
                progressListHeight = (int)curProgressList.rect.height;
        }
    }

    public virtual void DrawResource()
    {
        // Pearl is drawn only when the current city order is 99.
        btnRes.Draw();
        gold.Draw();
        food.Draw();
        stone.Draw();
        steel.Draw();
        lumber.Draw();
        if (GameMain.instance() != null && GameMain.instance().getCurCityOrder() == 99)   //LakeTown
            pearl.Draw();
    }

    /// <summary>
    /// Switches the view.
    /// </summary>
    public virtual void SwitchView(object param)
    {
        // The pressed texture is set before the view advances, and the tip tutorial is reset to
        // step 0.
        btnSwitchView.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_switchview_down");
        GameMain.instance().NextViewState();

        ServiceLocator.GetTipFteMgr().SetStep(0);
    }

    private readonly string CITY_VIEW_TEX = "Textures/UI/button/button_switchview_city_normal";
    private readonly string FIELD_VIEW_TEX = "Textures/UI/button/button_switchview_field_normal";

    /// <summary>
    /// Sets the view image.
    /// </summary>
    public virtual void SetView(int level)
    {
        // The world scene uses the world-map texture. Otherwise the view state picks city or
        // field, and the city view uses a separate texture for city order 99.
        if (level == Fortress.GameMainCS.WORLD_SCENCE_LEVEL)
            btnSwitchView.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_switchview_worldmap_normal");
        else if (GameMain.instance().GetViewState() == ViewState.CITY)
        {
            if (GameMain.instance().getCurCityOrder() == 99)
                btnSwitchView.mystyle.normal.background = TextureMgr.instance().LoadTexture("button_switchview_city_laketown", TexturePath.BUTTON);
            else
                btnSwitchView.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath(CITY_VIEW_TEX, TextureType.ITEM);
        } else if (GameMain.instance().GetViewState() == ViewState.FIELD)
            btnSwitchView.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath(FIELD_VIEW_TEX, TextureType.ITEM);
    }

    public UnityEngine.Texture2D redBackground;
    public UnityEngine.Texture2D blueBackground;

    public virtual UnityEngine.Vector2 getProgressAreaTopLeft()
    {

        UnityEngine.Vector2 res = new UnityEngine.Vector2();

        // x is the smaller of the two left edges. y is the top of btnShowList measured from the
        // bottom of the 960-high layout.
        res.x = btnShowList.rect.x >= curProgressList.rect.x ?
            curProgressList.rect.x : btnShowList.rect.x;

        //求得btnShowList 左上角的坐标。
        //界面要求是640*960 坐标，所以转为这个坐标系的才。
        res.y = 960 - btnShowList.rect.y;

        // Scales layout units to screen pixels. On a 1080x1920 screen, x 150 becomes 253.1, and
        // btnShowList at y 672 gives 960 - 672 = 288, which becomes 576.
        float ratio = UnityEngine.Screen.width / 640.0f;
        res.x *= ratio;

        ratio = UnityEngine.Screen.height / 960.0f;
        res.y *= ratio;

        return res;
    }

    public virtual bool isClickUrgentNotice(UnityEngine.Vector2 mousePos)
    {
        return isClickUIObject(noticeButton, mousePos);
    }

    public virtual bool isClickBtnSignup(UnityEngine.Vector2 mousePos)
    {
        return isClickUIObject(btnSignup, mousePos);
    }

    public virtual bool isClickOffer(UnityEngine.Vector2 mousePos)
    {
        // An empty group is never hit. mousePos is compared with its y measured from the screen
        // bottom, flipped here against the group's top-origin rect.
        if(btnGroup.btnNum > 0)
        {
            int btnGroupX = (int)(btnGroup.rect.x * UnityEngine.Screen.width / 640.0f);
            int btnGroupY = (int)(btnGroup.rect.y * UnityEngine.Screen.height / 960.0f);
            int btnGroupWidth = (int)(btnGroup.rect.width * UnityEngine.Screen.height / 640.0f);
            int btnGroupHeight = (int)(btnGroup.rect.height * UnityEngine.Screen.height / 960.0f);

            if(mousePos.x > btnGroupX && mousePos.x <= btnGroupX + btnGroupWidth
                && (UnityEngine.Screen.height - mousePos.y > btnGroupY) && (UnityEngine.Screen.height - mousePos.y <= btnGroupY + btnGroupHeight))
                return true;
        }
        return false;
    }

    public virtual bool isClickMiniGames(UnityEngine.Vector2 mousePos)
    {
        // Same test as isClickOffer, for the mini-game group.
        if(miniGameBtnGroup.btnNum > 0)
        {
            int x = (int)(miniGameBtnGroup.rect.x * UnityEngine.Screen.width / 640.0f);
            int y = (int)(miniGameBtnGroup.rect.y * UnityEngine.Screen.height / 960.0f);
            int width = (int)(miniGameBtnGroup.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(miniGameBtnGroup.rect.height * UnityEngine.Screen.height / 960.0f);

            if(mousePos.x > x && mousePos.x <= x + width && (UnityEngine.Screen.height - mousePos.y > y && UnityEngine.Screen.height - mousePos.y <= y + height))
                return true;
        }
        return false;
    }

    public virtual bool isClickEventCenter(UnityEngine.Vector2 mousePos)
    {
        // Tested whenever the button exists, even while it is hidden.
        if(null != btnEventCenter)
        {
            int x = (int)(btnEventCenter.rect.x * UnityEngine.Screen.width / 640.0f);
            int y = (int)(btnEventCenter.rect.y * UnityEngine.Screen.height / 960.0f);
            int width = (int)(btnEventCenter.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(btnEventCenter.rect.height * UnityEngine.Screen.height / 960.0f);

            if(mousePos.x > x && mousePos.x <= x + width && (UnityEngine.Screen.height - mousePos.y > y && UnityEngine.Screen.height - mousePos.y <= y + height))
                return true;
        }

        return false;
    }

    private bool isClickUIObject(UIObject ui, UnityEngine.Vector2 mousePos)
    {
        // Hidden objects are never hit. mousePos is flipped to a top-origin y and compared with
        // the scaled rect; on a 1080x1920 screen, rect x 100 and y 200 become 168 and 400, and a
        // mouse y of 1400 becomes 520.
        if(ui.isVisible())
        {
            UnityEngine.Vector2 pos = new UnityEngine.Vector2(mousePos.x, UnityEngine.Screen.height - mousePos.y);
            int x = (int)(ui.rect.x * UnityEngine.Screen.width / 640.0f);
            int y = (int)(ui.rect.y * UnityEngine.Screen.height / 960.0f);
            int width = (int)(ui.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(ui.rect.height * UnityEngine.Screen.height / 960.0f);

            if(pos.x > x && pos.x <= x + width && (pos.y > y && pos.y <= y + height))
                return true;
        }

        return false;
    }

    public virtual bool CheckIsClickedUIObjects(UnityEngine.Vector2 mousePos)
    {
        // Returns on the first hit among the mask objects, skipping entries that are not
        // UIObjects.
        for(int i = 0; i < maskOfUIObjects.length; ++i)
        {
            UIObject uiObject = maskOfUIObjects[i] as UIObject;
            if(uiObject != null && this.isClickUIObject(uiObject, mousePos))
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool isClickAllianceSiegeBtn(UnityEngine.Vector2 mousePos)
    {
        return this.isClickUIObject(btnAlliwarSiegeBtn, mousePos);
    }

    public virtual bool isClickBuff(UnityEngine.Vector2 mousePos)
    {
        // Only the left and bottom edges are tested: any point to the right of the scaled button x
        // and above its scaled bottom edge, both in bottom-origin screen pixels, counts as a hit.
        float x = buffObj.simpleBtn.rect.x;
        float y = 960 - (buffObj.simpleBtn.rect.y + buffObj.rect.y + buffObj.simpleBtn.rect.height);

        x *= UnityEngine.Screen.width / 640.0f;
        y *= UnityEngine.Screen.height / 960.0f;

        if (!(mousePos.x <= x || mousePos.y <= y))
        {
            return true;
        }

        return false;
    }

    public virtual bool isClickEventBtn(UnityEngine.Vector2 mousePos)
    {
        if (btnRoundTower.isVisible())
        {
            int localX = (int)(btnRoundTower.rect.x * UnityEngine.Screen.width / 640.0f);
            // The rect is converted to bottom-origin before scaling by using 960 - y - height as
            // its lower edge.
            int localY = (int)((960 - btnRoundTower.rect.y - btnRoundTower.rect.height) * UnityEngine.Screen.height / 960.0f);
            int width = (int)(btnRoundTower.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(btnRoundTower.rect.height * UnityEngine.Screen.height / 960.0f);

            if (mousePos.x > localX && mousePos.x <= localX + width && (mousePos.y > localY && mousePos.y <= localY + height))
                return true;
        }

        return false;
    }

    public virtual bool isClickWorldMerge(UnityEngine.Vector2 mousePos)
    {
        if(btnWorldMerge.isVisible() && this.isClickUIObject(btnWorldMerge, mousePos))
        {
            return true;
        }
        return false;
    }

    public virtual bool isClickShowHide(UnityEngine.Vector2 mousePos)
    {
        // Covers two buttons: the chat toggle and the view switch, both converted to bottom-origin
        // the same way as isClickEventBtn.
        if (btnShowHideChat.isVisible())
        {
            int localX = (int)(btnShowHideChat.rect.x * UnityEngine.Screen.width / 640.0f);
            int localY = (int)((960 - btnShowHideChat.rect.y - btnShowHideChat.rect.height) * UnityEngine.Screen.height / 960.0f);
            int width = (int)(btnShowHideChat.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(btnShowHideChat.rect.height * UnityEngine.Screen.height / 960.0f);

            if (mousePos.x > localX && mousePos.x <= localX + width && (mousePos.y > localY && mousePos.y <= localY + height)) return true;
        }

        if (btnSwitchView.isVisible())
        {
            int localX = (int)(btnSwitchView.rect.x * UnityEngine.Screen.width / 640.0f);
            int localY = (int)((960 - btnSwitchView.rect.y - btnSwitchView.rect.height) * UnityEngine.Screen.height / 960.0f);
            int width = (int)(btnSwitchView.rect.width * UnityEngine.Screen.height / 640.0f);
            int height = (int)(btnSwitchView.rect.height * UnityEngine.Screen.height / 960.0f);
            if (mousePos.x > localX && mousePos.x <= localX + width && (mousePos.y > localY && mousePos.y <= localY + height)) return true;
        }

        return false;
    }

    /// <summary>
    /// mousePos is screen position, origin is screen left bottom corner
    /// </summary>
    public virtual bool isClickAlert(UnityEngine.Vector2 mousePos)
    {
        // The band for btnBeginner, or btnBlueLight, runs from the scaled rect.y up by the scaled
        // height. The universal-offer band below is the same x range moved 90 pixels higher.
        int x = (int)(btnBeginner.rect.x * UnityEngine.Screen.width / 640.0f);
        int y = (int)(btnBeginner.rect.y * UnityEngine.Screen.height / 960.0f);
        int width = (int)(btnBeginner.rect.width * UnityEngine.Screen.height / 640.0f);
        int height = (int)(btnBeginner.rect.height * UnityEngine.Screen.height / 960.0f);
        if((btnBeginner.isVisible() || btnBlueLight.isVisible())
            && mousePos.x > x && mousePos.x <= x + width && (mousePos.y > y && mousePos.y <= y + height))
            return true;

        if (btnUniversalOffer.isVisible()
            && mousePos.x > x && mousePos.x <= x + width && (mousePos.y > y + 90 && mousePos.y <= y + height + 90))
            return true;

        // MonnBtn uses its own scaled rect with the same 90-pixel upward shift.
        int xMonnBtn = (int)(MonnBtn.rect.x * UnityEngine.Screen.width / 640.0f);
        int yMonnBtn = (int)(MonnBtn.rect.y * UnityEngine.Screen.height / 960.0f);
        int widthMonnBtn = (int)(MonnBtn.rect.width * UnityEngine.Screen.height / 640.0f);
        int heightMonnBtn = (int)(MonnBtn.rect.height * UnityEngine.Screen.height / 960.0f);
        if(MonnBtn.isVisible()
            && mousePos.x > xMonnBtn && mousePos.x <= xMonnBtn + widthMonnBtn && (mousePos.y > yMonnBtn + 90 && mousePos.y <= yMonnBtn + heightMonnBtn + 90))
            return true;

        // While the buff alert is shown, anything left of 100 layout units and above the buff
        // button's bottom edge counts as a hit.
        if(buffObj.isDisplayAlert)
        {
            float vec2x = 100 * (UnityEngine.Screen.width / 640.0f);
            float vec2y = (960 - (buffObj.simpleBtn.rect.y + buffObj.rect.y + buffObj.simpleBtn.rect.height)) * (UnityEngine.Screen.height / 960.0f);

            if (!(mousePos.x >= vec2x || mousePos.y <= vec2y))
            {
                return true;
            }
        }

        return false;
    }

    public override void UpdateData()
    {
        HashObject seed = GameMain.instance().getSeed();

        // Same xp bar refresh as in Init, with nextlvlxp plus one as the second value.
        var nextXP = Fortress.Global.INT32(seed["xp"]["nextlvlxp"]) + 1;
        xpBar.Init(Fortress.Global.INT32(seed["xp"]["xp"]), nextXP);
    }

    /// <summary>
    /// Handles the notifications.
    /// </summary>
    /// <param name='type'>
    /// the notification type
    /// </param>
    /// <param name='body'>
    /// the notification body
    /// </param>
    public override void handleNotification(string type, object body)
    {
        // AttackInfo mirrors the attack check in Init, level_up does nothing, and note_newcity
        // restores the city background tile.
        switch (type)
        {
        case "AttackInfo":
            {
                if (CityQueue.instance().NotifyAttack)
                    //there are attacks
                {
                    tweenLabelAlpha.Play();
                    redFrame.SetVisible(true);
                } else
                {
                    tweenLabelAlpha.Stop();
                    redFrame.SetVisible(false);
                }

                break;
            }
        case "level_up":
            {
                break;
            }
        case "note_newcity":
            {
                cityBack.TileName = "city_background";

                break;
            }
        }
    }

    public virtual void UpdateShopIcon()
    {
        // The second shop icon is used when any shop item has a discount. It is loaded through
        // Resources rather than TextureMgr.
        string imgName = !Shop.instance.HasAnyDiscountItem() ? "Textures/UI/button/button_icon_shop" : "Textures/UI/button/button_icon_shop2";
        chromBtnShop.lblIcon.mystyle.normal.background = UnityEngine.Resources.Load(imgName) as UnityEngine.Texture2D;
    }

    /// <summary>
    /// When a new alliance boss exists, the dot is shown even if PVE is locked. That call also
    /// checks stateNew for null.
    /// </summary>
    public virtual void UpdatePVEIcon()
    {
        var flagDotPVE = Fortress.Data.HasNewPVEChapter();
        HashObject seed = GameMain.instance().getSeed();
        // PVE counts as available only when the config has unlock_level, pve_enable is non-zero
        // and the player's level has reached unlock_level.
        bool showPVE = seed["campaign_config"] != null && seed["campaign_config"]["unlock_level"] != null &&
            Fortress.Global.INT32(seed["campaign_config"]["pve_enable"]) != 0 &&
            Fortress.Global.INT32(seed["campaign_config"]["unlock_level"]) <= GameMain.instance().getPlayerLevel();

        var flagDotBoss = Fortress.Data.NewAllianceBoss();
        // The PVE dot needs both a new chapter and PVE available. A new alliance boss then turns
        // it on regardless.
        if (chromBtnPVE.stateNew != null)
            chromBtnPVE.stateNew.SetVisible((flagDotPVE && showPVE));
        if (flagDotBoss > 0 && chromBtnPVE.stateNew != null)
            chromBtnPVE.stateNew.SetVisible(true);
    }

    public virtual void UpdateGearIcon()
    {
        var hasNewGear = Fortress.Data.NewGear() > 0;
        HashObject seed = GameMain.instance().getSeed();
        var bGearMain = false;

        if (seed["serverSetting"] != null && seed["serverSetting"]["gearMainControl"] != null)
            bGearMain = Fortress.Global.INT32(seed["serverSetting"]["gearMainControl"]) > 0;

        // The gear dot is hidden whenever the button has a stateNew label.
        if (chromBtnGear.stateNew != null)
            chromBtnGear.stateNew.SetVisible(false);
    }

    public virtual void UpdateQuestIcon()
    {
    }

    public virtual void opemPVEReportLater(PVELevel level)
    {
        // The level is stored and the report opens 0.5 s later. A second call within that time
        // replaces the stored level.
        pvelevel = level;
        this.Invoke("openPVEReport", 0.5f);
    }

    private void openPVEReport()
    {
        MenuMgr.instance.PushMenu("PVEMarchReport", pvelevel, "trans_pop");
    }

    /// can set container visible
    public virtual void  setVisibleOfRoundTowerIcon(bool isShow)
    {
        btnRoundTower.SetVisible(isShow);
    }

    private void handleEventIcon(HashObject param)
    {
        int curCityId = GameMain.instance().getCurCityId();
        // Needs a building of type 20 in the current city. Its info is passed to MuseumBuilding
        // with toolbar index 2.
        if (Building.instance().hasBuildingbyType(curCityId, 20))
        {
            int buildingPosition = Building.instance().getPositionForType(20);
            Building.BuildingInfo infor = Building.instance().buildingInfo(buildingPosition, 20);
            Boo.Lang.Hash p = new Boo.Lang.Hash
            {
                {"toolbarIndex", 2},
                {"infor", infor}
            };

            HashObject hashObj = new HashObject(p);

            MenuMgr.instance.PushMenu("MuseumBuilding", hashObj);
        } else
        {
            ErrorMgr.instance().PushError("", Fortress.Data.getArString("MessagesModal.BuildMuseum"));
        }
    }

    public virtual void HideMoonModel()
    {
        if (this.MoonFbxObjColone != null)
            this.MoonFbxObjColone.SetActive(false);
    }

    private void handleMoonRune()
    {
        // The moon model is hidden before any branch, including the error one.
        HideMoonModel();

        int curCityId = GameMain.instance().getCurCityId();
        // Needs a building of type 11 in the current city, otherwise the academy error is shown.
        if (Building.instance().hasBuildingbyType(curCityId, 11))
        {
            MoonRuneFTEMgr mrft = ServiceLocator.GetMoonRuneFteMgr() as MoonRuneFTEMgr;

            // The tutorial starts only when it is unfinished and the moon timer is not visible.
            if (!mrft.isFinished() && MoonTime.visible != true)
            {
                mrft.startFTE();
            } else
            {
                // Phase 2 claims the phase-one reward directly. Any other phase opens
                // AcademyBuilding with ShowMoonRune set.
                int nPhase = MoonDataPhase1.instance().InProc;
                if (2 == nPhase)    //special case
                    MoonRuneDataProvider.ClaimPhaseOneReward();
                else
                {
                    int buildingPosition = Building.instance().getPositionForType(11);
                    Building.BuildingInfo infor = Building.instance().buildingInfo(buildingPosition, 11);
                    Boo.Lang.Hash p = new Boo.Lang.Hash
                    {
                        {"ShowMoonRune", true},
                        {"infor", infor}
                    };

                    HashObject hashObj = new HashObject(p);
                    MenuMgr.instance.PushMenu("AcademyBuilding", hashObj);
                }
            }
        } else
        {
            ErrorMgr.instance().PushError("", Fortress.Data.getArString("MessagesModal.ACADEMY"));
        }
    }

    public virtual void HitSlot(int slotId)
    {
        GameMain.instance().GetBuildingController().HitSlot(slotId);
    }

    private void HandleAllianceWarSiegeReport(Fortress.Models.AllianceWar.AlliWarDataClass.SeigeReport report)
    {
        // The report popup is pushed only while the main chrome is the active menu.
        if (MenuMgr.instance.CheckOnMainchrom())
        {
            MenuMgr.instance.PushMenu("AllianceWarReportPopMenu", report, "trans_pop");
        }
    }

    public virtual void OnUpdateAlliWarDebug()
    {
    }

    public virtual void OnUpdateSeed()
    {
        HashObject seed = GameMain.instance().getSeed();

        // hide_smaug can only turn the PVE button on; a later seed never hides it again.
        if (!bShowSmaug && seed["hide_smaug"] != null && Fortress.Global.INT32(seed["hide_smaug"].Value) == 1)
        {
            bShowSmaug = true;
            btnPVE.SetVisible(bShowSmaug);
        }

        // The event button and its animation are hidden first and reappear below only if a texture
        // is chosen or a timed event is running.
        btnEventCenter.SetVisible(false);

        eventAnimation.SetVisible(false);

        int crossWorldPrizeStatus = GameMain.instance().GetCrossWorldPrizeStatus();
        int crossWorldTimeStatus = GameMain.instance().GetCrossWorldTimeStatus();

        int eventCenterPrizeStatus = GameMain.instance().GetEventCenterPrizeStatus();
        int eventCenterTimeStatus = GameMain.instance().GetEventCenterTimeStatus();

        //处理按钮贴图
        string tex = string.Empty;
        // The first matching status wins: cross-world award, event award, cross-world normal,
        // event normal, then the two status-0 fallbacks. For example, crossWorldPrizeStatus 2 with
        // eventCenterPrizeStatus 1 gives the event award icon.
        if (crossWorldPrizeStatus == 1)
            tex = "Textures/UI/decoration/Event_icon_cross_Award";
        else if (eventCenterPrizeStatus == 1)
            tex = "Textures/UI/decoration/Event_icon_Award";
        else if (crossWorldTimeStatus == 1 || crossWorldTimeStatus == 2 || crossWorldPrizeStatus == 2)
            tex = "Textures/UI/decoration/Event_icon_cross_normal";
        else if (eventCenterTimeStatus == 1 || eventCenterTimeStatus == 2 || eventCenterPrizeStatus == 2)
            tex = "Textures/UI/decoration/Event_icon_normal";
        else if (crossWorldPrizeStatus == 0)	//比赛刚结束，服务器也没有跨服数据，所以只能临时显示经典界面的贴图
            tex = "Textures/UI/decoration/Event_icon_cross_normal";
        else if (eventCenterPrizeStatus == 0)	//比赛刚结束，服务器也没有跨服数据，所以只能临时显示经典界面的贴图
            tex = "Textures/UI/decoration/Event_icon_normal";

        // The spinning animation starts only for time status 1, and only until reqEventCenter
        // clears eventAnimationFlag.
        if (crossWorldTimeStatus == 1 || eventCenterTimeStatus == 1)
        {
            if (eventAnimationFlag)
            {
                eventAnimation.Begin();
                eventAnimation.SetVisible(true);
            }
        }
        
        // When no status matches, tex stays empty and the button stays hidden.
        if (!tex.Equals(string.Empty))
        {
            btnEventCenter.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture(tex);
            btnEventCenter.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture(tex);
            btnEventCenter.SetVisible(true);
        }

        //处理世界boss
        if (seed["geEvent"] != null && seed["geEvent"]["worldboss"] != null)
        {
            // The worldboss id becomes the button's click parameter, which handleWorldBoss
            // receives.
            System.Int32 id = Fortress.Global.INT32(seed["geEvent"]["worldboss"]);
            btnWorldBoss.clickParam = id;
            btnWorldBoss.SetVisible(true);
        } else
            btnWorldBoss.SetVisible(false);
    }

    private void handleWorldBoss(object param)
    {
        // A positive id requests that boss's info, after checking whether it belongs to a
        // cross-world event. A zero or negative id requests the event list.
        int bossId = Fortress.Global.INT32(param);

        //如果盛典中的世界boss目前不可挑战，则进入盛典界面，如果可挑战，则直接打开挑战界面
        if (bossId > 0)
        {
            HashObject seed = GameMain.instance().getSeed();
            bool isCrossWorldEvent = GameMain.instance().CheckIsCrossWorldEvent(bossId);
            EventCenter.getInstance().reqGetWorldBossInfo(bossId, isCrossWorldEvent);
        } else
            EventCenter.getInstance().reqGetEventList(false);
    }
}
