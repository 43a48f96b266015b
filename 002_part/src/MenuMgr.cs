/*
 * Keeps the game's stack of menus, loads each menu by name from a prefab path on first use, and
 * runs animated push, pop and switch changes between them. Push, pop and switch requests start
 * coroutines that wait until `state` is `Show`, change `menuStack` and `curMenu`, then set `state`
 * to `FadeIn` or `FadeOut`. `FixedUpdate` advances `curTransition` until it finishes, returns
 * `state` to `Show`, fires the `OnPushOver` or `OnPopOver` delegates and unloads the popped menu.
 * `Update` and `OnGUI` send per-frame work and immediate-mode drawing to the top menu, the
 * floating messages and the tutorial managers, and `netBlock`, error and tutorial flags gate that
 * work. `InitMainMenu` must run before any push, because it builds the lookup tables and sets
 * `state` to `Show`. Notifications go out as Hashtables to every menu on the stack.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Boo.Lang;
using fortress;


using Array = UnityScript.Lang.Array;

/// <summary>
/// Singleton menu controller. `Awake` stores it in both `instance` and `MenuMgrCS.singleton`, and
/// it overrides the base class hooks `PushMenu`, `PopMenu`, `SwitchMenu`, `Top` and `GetMenu` with
/// coroutine-driven versions.
/// </summary>
[System.Serializable]
public class MenuMgr : MenuMgrCS
{
    /// <summary>
    /// Transition state machine. `Show` means idle, and every push, pop and switch coroutine spins
    /// until it returns to `Show`. The constructor leaves it at `Disappear`, so requests made
    /// before `InitMainMenu` just wait.
    /// </summary>
    protected MENUSTATE state;
    /// <summary>
    /// The transition `FixedUpdate` is currently advancing. A push takes it from the caller; a pop
    /// reads it back from the popped menu's `transition` field, which the push stored.
    /// </summary>
    protected Transition curTransition;
    
	/// <summary>
	/// Only read by `UpdateAndroidBackKey`, which ignores the back key while it is true; it is set
	/// through `setRunningAnimation`.
	/// </summary>
	private bool bRunningAnimation = false; //菜单跳转中，正在播放动画
	public bool bShowUpgradeDialog;	//显示升级对话框

    public int UIDepth;

    public MainChrom MainChrom;
    public ChatMenu Chat;
    public NoGemDialog NoGem;

    public ConfirmDialog confirmDialog;
    /// <summary>
    /// Cached copy made from the `confirmDialog` template by `getConfirmDialog`.
    /// `PushConfirmDialog` sets it back to null, so the next request gets a new dialog.
    /// </summary>
    public ConfirmDialog catch_confirmDialog;

    public EventDoneDialog EventDonePopup;

   

    /// <summary>
    /// Usually the same object as `Top()`. The pop and switch paths set it to the target menu
    /// before unwinding, and then use `Top() != curMenu` as the loop's stop test.
    /// </summary>
    [SerializeField]Menu curMenu;

    /// <summary>
    /// Menu on its way out. `OnGUI` keeps drawing it during fade-out, and `FixedUpdate` passes it
    /// to the `OnPopOver` delegates, unloads it and clears it when the transition ends.
    /// </summary>
    Menu popMenu;
    
    /// <summary>
    /// Assigned in `Awake` and cleared by `free()`. `Update` and `FixedUpdate` do nothing while it
    /// is null, and `OnGUI` then draws only `MainChrom`.
    /// </summary>
    [NonSerialized]
	public static MenuMgr instance = null;

    /// <summary>
    /// Field initializers run before this body, so `backTime` ends up at 0.2 and the first Escape
    /// press on Android passes the 0.2 s debounce at once. `menuArray` starts empty so lookups
    /// before `InitMainMenu` return null instead of throwing.
    /// </summary>
    public MenuMgr()
    {
        state = MENUSTATE.Disappear;
        menuArray = new Hashtable();
		backTime = 0.2f; 
    }

    public GUISkin mySkin;

    public Transition default_trans;

    /// <summary>
    /// When true, `OnGUI` returns before drawing anything, including tile popups and messages.
    /// </summary>
    public virtual bool IsHiding {
        get {
            return isHiding;
        }
        set {
            isHiding = value;
        }
    }

    public FloatMessage floatMessage;

    public FloatMessage scenceMessage;

    /** 飘字组件 */
    public NewFloatMessage newFloatMessage;
	
	//界面转换动画表
	Hashtable transitionTable;
	/// <summary>
	/// Maps a menu name to its loaded `Menu`; entries are added by `loadMenu` and removed by
	/// `unloadMenu`. `transitionTable`, just above, maps transition names to the shared
	/// `Transition` objects used by `GetTransition` and the dialog pushes.
	/// </summary>
	Hashtable menuArray;

    //menu预设表
    Hashtable prefabs;
    /// <summary>
    /// Names in `needInstantiate` get a fresh clone of their prefab, made with
    /// `Object.Instantiate`; other names use the asset returned by `LoadPrefab` directly. Only
    /// clones are destroyed on unload. `prefabs` maps each name to the path passed to
    /// `TextureMgr.LoadPrefab`.
    /// </summary>
    Hashtable needInstantiate;
	
	//飘字时间
	public float messageTime = 0.0f;
    //灰色面板
	public Label mask;
	//断线重连标记
	bool bNetBlock;
    //发生错误时，这个被置为真
	bool bError;
	
	public bool bAndroidQuit = false;
	/// <summary>
	/// Debounce timer for the Escape key. `OnGUI` adds the frame time to it and handles a press
	/// only once it reaches 0.2 s, then sets it back to zero.
	/// </summary>
	public float backTime = 0;

    /// <summary>
    /// Names listed here are scene-resident menus. `fromPrefab` reports false for them, so
    /// `loadMenu` and `unloadMenu` never load or discard them.
    /// </summary>
    public Hashtable menuTestArray;
    /// <summary>
    /// Filled by `InitImageNumberTexs`: one texture per character of its table, followed by ten
    /// digit textures.
    /// </summary>
    public Array imageNumberTexs;

	/// <summary>
	/// `instance` and the base singleton are set before anything registers. `InitMenuDelegates`
	/// must run before other components call the `RegisterMenuOn*` methods, because those index
	/// `menuActionDelegates` without a null check. The `floatMessage` start and finish callbacks
	/// are turned into notifications.
	/// </summary>
	public virtual void Awake() {
        showDebugLogs = false;

        // With GUILayout off, Unity skips the Layout event pass, so `OnGUI` and every menu it
        // draws must use explicit rects.
        this.useGUILayout = false;
        this.enabled = true;
        instance = this;
        MenuMgrCS.singleton = this;
        menuStack.Clear();
        floatMessage.OnStartShow = OnStartToast;
        floatMessage.OnFinishShow = OnFinishToast;
        InitMenuDelegates();
        RegisterButtonAction();
        RegisterMenuAction();

        RegisterToolbarListener();
    }

    /// <summary>
    /// Installs a static hook on `ToolBar`, so a tab change on any toolbar is forwarded to the new
    /// tutorial manager. That manager is fetched once here and kept by the closure.
    /// </summary>
    void RegisterToolbarListener()
    {
        var fteMgr = ServiceLocator.GetNewFteMgr();
        ToolBar.staticIndexChangedFunc = (toolbar, index) =>
        {
            fteMgr.OnTabChangedIndex(toolbar,index);
        };
    }



    /// <summary>
    /// Switches network-block mode. NGUI input is toggled only when the value actually changes. The
    /// current menu is disabled or re-enabled on every assignment, and while blocked `Update` and
    /// `OnGUI` service only `NetConnectMenu`.
    /// </summary>
    public virtual bool netBlock
    {
        get
        {
            return bNetBlock;
        }

        set
        {
            if (bNetBlock != value)
                NGUIMediator.EnableNGUIInput(!value);

            bNetBlock = value;
            Menu curmenu = null;
            //若处于阻塞状态则禁用交互
            if (bNetBlock && instance != null)
            {
                curmenu = instance.GetCurMenu();
                if (curmenu != null)
                    curmenu.SetDisabled(true);
            }
            //若退出阻塞状态则恢复
            if (!bNetBlock && instance != null)
            {
                curmenu = instance.GetCurMenu();
                if (curmenu != null)
                    curmenu.SetDisabled(false);
            }
        }
    }

    public static MenuMgr getInstance()
    {
        return instance;
    }

    public static void free()
    {
        instance = null;
    }
    public virtual int getStackNum()
    {
        return menuStack.Count;
    }
    public virtual void setRunningAnimation(bool bRunning)
    {
        bRunningAnimation = bRunning;
    }

    /// <summary>
    /// Looks up the loaded instance for the name and compares it by reference with every stack
    /// entry. It reports whether that instance is anywhere on the stack, not only on top, and a
    /// name not in `menuArray` has no instance to match.
    /// </summary>
    public virtual bool hasMenuByName(string _menuName)
    {
        IMenu target = (IMenu)menuArray[_menuName];
        IMenu stackMenu;
        foreach (object entry in menuStack)
        {
            stackMenu = (IMenu)entry;
            if (stackMenu == target) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false when the name is a key of `menuTestArray` and true otherwise, using a linear
    /// scan. `menuTestArray` is built in `InitMainMenu`, so this needs that call first.
    /// </summary>
    bool fromPrefab(string menuClassName)
    {
        System.Collections.DictionaryEntry entry=new System.Collections.DictionaryEntry();
        foreach (System.Collections.DictionaryEntry menuTestEntry in menuTestArray)
        {
            entry=menuTestEntry;
            if(object.Equals(menuClassName, entry.Key))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Loads the prefab asset and returns its `Menu` component without cloning it and without
    /// adding it to `menuArray`. `Init` runs on every call. A failed load is reported to the server
    /// and returns null.
    /// </summary>
    public virtual Menu LoadSingleMenu(string menuClassName)
    {
		GameObject go = null;
        go = TextureMgr.instance().LoadPrefab((string)prefabs[menuClassName]) as GameObject;

		if (go == null) {
			UnityNet.reportErrorToServer( "CLIENT_ERROR", null, null, "menu load failed" + menuClassName, false);
			
			return null;
		}

		Menu menu = go.GetComponent(typeof(Menu)) as Menu;
		
		menu.Init();
		menu.menuName = menuClassName;
		return menu;
    }

    /// <summary>
    /// Puts a menu into `menuArray`. Scene menus are skipped. A cached entry that is still alive is
    /// re-initialised rather than reloaded, so every push calls `Init` again; an entry whose object
    /// was destroyed compares null under Unity's rules, is removed and loaded afresh.
    /// </summary>
    void loadMenu(string menuClassName)
    {
        if (fromPrefab(menuClassName) == false)
            return;

        Menu menu;
        if (menuArray.ContainsKey(menuClassName))
        {
            menu = (Menu)menuArray[menuClassName];
            if (menu != null)
            {
				menu.Init();
                return;
            }

			menuArray.Remove(menuClassName);
        }

        GameObject mgo = null;

        if (needInstantiate.ContainsKey(menuClassName))
        {
            mgo = UnityEngine.Object.Instantiate(TextureMgr.instance().LoadPrefab((string)prefabs[menuClassName]) as UnityEngine.Object) as GameObject;
            mgo.name = menuClassName;
        }
        else
        {
            mgo = TextureMgr.instance().LoadPrefab((string)prefabs[menuClassName]) as GameObject;
        }
        
        // A failed load leaves the name out of `menuArray`, so `DoPushMenu` and `GetMenu` then see
        // null for it.
        if (mgo == null)
        {
			UnityNet.reportErrorToServer( "CLIENT_ERROR", null, null, "menu load failed" + menuClassName, false);
            return;
        }

        menu = mgo.GetComponent(typeof(Menu)) as Menu;		
		menu.Init();
		menu.menuName = menuClassName;
		
		// `Add` cannot hit a duplicate here, because any stale entry was removed above.
		menuArray.Add(menuClassName, menu);
	}

    /// <summary>
    /// Drops a prefab-based menu from the cache, so its next use reloads and re-initialises it.
    /// Only cloned menus are destroyed; shared prefab assets are just forgotten, and scene menus
    /// are kept.
    /// </summary>
    void unloadMenu(Menu menu)
    {
        if (menu == null)
            return;

        string menuname = menu.menuName;
        if (fromPrefab(menuname) == false)
            return;
        else
        {
            menuArray.Remove(menuname);

            if (needInstantiate.ContainsKey(menuname))
            {
                Destroy(menu.gameObject);
            }
        }
    }


    /// <summary>
    /// Plain lookup that never loads, so it returns null for a menu not pushed yet; `GetMenu` loads
    /// on demand instead.
    /// </summary>
    public virtual Menu getMenu(object menuClassName)
    {
        return (Menu)menuArray[menuClassName];
    }

    /// <summary>
    /// Resets the error and network flags and builds all lookup tables. `state` is set to `Show`
    /// last, which releases any push coroutines queued earlier. The Hashtable collection
    /// initializers call `Add`, so a repeated key in any table throws here.
    /// </summary>
    public virtual void InitMainMenu()
    {
        bNetBlock = false;
        bError = false;

        confirmDialog.Init();

        // Clearing the cache makes the next `getConfirmDialog` create a new dialog from the
        // template.
        catch_confirmDialog = null;

        EventDonePopup.Init();
		
		// Only the keys of `needInstantiate` matter; `loadMenu` and `unloadMenu` test them with
		// `ContainsKey`.
		needInstantiate = new Hashtable()
			{
				{"GearMenu", true},
				{"ArmMenu", true},
				{"BlackSmithMenu", true},
				{"ArmJumpPage", true},
                {"NGUIMenuPanesMenu", true},
				{"LeaderboardMenu", true},
				{"Cities",true},
			};

        // The key is the menu name used by push, pop and `GetMenu`, and it becomes each loaded
        // menu's `menuName`. The value is the path passed to `TextureMgr.LoadPrefab`.
        prefabs = new Hashtable()
		{	
		    {"LoginMenu", "menu/LoginMenu"},
			{"BarrackMenu", "menu/Barrack"},
            {"WatchTowerMenu", "menu/WatchTower/WatchTowerMenu"},
            {"AcademyBuilding", "menu/academy/AcademyBuilding"},
			{"EmbassyMenu", "menu/Embassy/EmbassyMenu"},
			{"MuseumBuilding", "menu/Museum/MuseumBuilding"},
			{"GearPreviewMenu", "menu/Museum/GearPreviewMenu"},
			{"GearSelectMenu", "menu/Museum/GearSelectMenu"},
			{"StandardBuilding", "menu/StandardBuilding"},
			{"GodBuff", "menu/GodBuff"},
			{"NewCastleMenu", "menu/Castle/NewCastleMenu"},
			{"WallMenu", "menu/Wall/WallMenu"},
			{"CreatBuilding", "menu/CreatBuilding"},
			{"StoryMenu", "menu/Story/StoryMenu"},		
			{"SpeedUpMenu",	"menu/SpeedUp/SpeedUpMenu"},
			{"RallyPointBuilding",	"menu/rally/RallyPointBuilding"},
            {"RallyTroopPopup",	"menu/rally/RallyTroopPopup"},
            {"GambleMenu",	"menu/NewGambleMenu/GambleMenu"},
            {"BeginnerOffer",	"menu/BeginnerOffer"},
            {"BlueLight",	"menu/BlueLight"},
            {"BlueLightPrize", "menu/BlueLightPrize"},
			{"UserSettingMenu",	"menu/UserSetting/UserSettingMenu"},
            {"ResourceMenu", "menu/ResourceMenu"},
            {"InventoryMenu", "menu/Inventory"},
            {"SellItemPopup", "menu/SellItemPopup"},
            {"CastarConfirmPopup", "menu/CastarConfirmPopup"},
            {"Mission", "menu/Mission"},
            {"PVENewRecord", "menu/PVENewRecord"},
            {"PVELSInfo", "menu/PVELSInfo"},
            {"PVEMarchReport", "menu/PVEMarchReport"},
            {"PVEMarchMenu", "menu/PVEMarchMenu"},
            {"PVEPeriodRules", "menu/PVE/PVEPeriodRules"},
            {"EmailMenu","menu/Email/EmailMenu"},
            {"SubEmailDetail","menu/SubEmailDetail"},
            {"ScoutMenu","menu/ScoutMenu"},
            {"BuffMenu", "menu/BuffMenu/BuffMenu"},
            {"BugsAndIssues", "menu/BugAndIssue"},
            {"GeneralMenu","menu/GeneralMenu"},
			{"PaymentMenu", "menu/Payment/PaymentMenu"},
            {"AssignGeneralMenu","menu/general/AssignGeneralMenu"},
            {"BookmarkMenu", "menu/BookmarkMenu"},
			{"TileTroopMenu","menu/TileTroopMenu"},
            {"GenExpBoostMenu", "menu/GenExpBoostMenu"},
			{"MarchMenu", "menu/march/MarchMenu"},
			{"SignupPop","menu/SignupPop"},
            {"DirectPurchaseItemDlg", "menu/DirectPurchaseItemDlg"},
            {"DirectPurchaseDlg", "menu/DirectPurchaseDlg"},

            {"PromoDlg", "menu/PromoDlg"},
			{"NewShareMenu","menu/NewShareMenu"},
			{"LeaderboardMenu", "menu/LeaderboardMenu"},
			{"MarchConfirmDialog","menu/MarchConfirmDialog"},
			{"PlayerInfo","menu/PlayerInfo/PlayerInfo"},
            {"PlayerProfile", "menu/PlayerProfile"},

			{"AllianceMenu","menu/alliance/AllianceMenu"},
			{"AllianceInfoPopup","menu/alliance/info/AllianceInfoPopup"},
			{"AllianceDesPopup","menu/alliance/info/AllianceDesPopup"},
            {"AllianceMatchMenuPopup","menu/AllianceMatchMenuPopup"},

			{"NoticePopup","menu/activity/NoticePopup"},
			
			{"AssignLeaderMenu", "menu/AssignLeaderMenu"},
			{"AllianceUserProfile","menu/AllianceUserProfile"},
            {"AllianceMail","menu/AllianceMail"},
            {"AllianceRequestPopup", "menu/AllianceRequestPopUp"},
            {"AllianceJoinerPop" , "menu/AllianceJoinerPop"},
            {"DonatePopup","menu/alliance/Ext/DonatePopup"},
            {"DonateItemPop","menu/alliance/Ext/DonateItemPop"},
            {"ClaimAlliancePointPop","menu/alliance/Ext/ClaimAlliancePointPop"},
            {"AllianceBuffDetailPop","menu/alliance/Ext/AllianceBuffDetailPop"},
            {"AllianceRename","menu/alliance/AllianceRename"},
            {"BoostResource", "menu/CityResource/BoostResource"},
            {"LevelupMenu", "menu/LevelUp/LevelupMenu"},
            {"TeleportProvince", "menu/TeleportProvince"},
            {"PlayerSetting", "menu/Setting/PlayerSetting"},
            {"ChestDetail", "menu/Chest/ChestDetail"},
            {"LevelRewards", "menu/LevelRewards"},
            {"PasswordChange", "menu/PasswordChange"},
            {"Download", "menu/Download"},
			{"InGameHelp", "menu/InGameHelp"},
			{"Cities","menu/Cities"},
			{"NewCities", "menu/NewCities"},
			{"CreatNewCity","menu/NewCity/CreatNewCity"},
			{"NetConnectMenu", "menu/NetConnectMenu"},
			{"TeleportLocation", "menu/TeleportLocation"},
			//EventCenter
            {"EventCenterMenu","menu/EventCenter/EventCenterMenu"},
			{"EventGoalMenu", "menu/EventCenter/EventGoalMenu"},
			{"EventRankAwardPreviewMenu","menu/EventCenter/EventRankAwardPreviewMenu"},
            {"EventGoalAwardPreviewMenu","menu/EventCenter/EventGoalAwardPreviewMenu"},
			{"EventRulesMenu", "menu/EventCenter/EventRules"},
            {"EventAwardMenu","menu/EventCenter/EventAwardMenu"},
            {"LeagueBoardDetail","menu/LeagueBoardDetail"},
            {"LeagueBoardMenu","menu/LeagueBoardMenu"},
            {"ArtifactPopup","menu/ArtifactPopup"},
            {"ItemDescDialog", "menu/ItemDescDialog"},
            {"PVEMapMenu", "menu/PVEMapMenu"},
            //prestige
            {"PrestigeConfirmMenu", "menu/Prestige/PrestigeConfirmMenu"},
            //pve
            {"PVEBuyKeyMenu","menu/PVE/PVEBuyKeyMenu"},
            {"PVEDroplistPop", "menu/PVE/PVEDroplistPop"},
            {"GearMenu", "menu/Gear/GearMenu"},
            {"StablesMenu", "menu/Mount/StablesMenu"},
            {"ArmMenu","menu/Gear/ArmMenu"},
            {"BlackSmithMenu", "menu/BlackSmithMenu"},
            {"GearReportPopMenu","menu/Gear/Report/GearReportPopMenu"},
            {"KnightInformationPopMenu","menu/Gear/KnightInformationPopMenu"},
            {"SkillInformationMenu","menu/Gear/SkillInformationMenu"},
            {"StrengthenMatMenu","menu/Gear/StrengthenMatMenu"},
            //campaign
            {"CampaignMenu","menu/CampaignMenu"},
            {"AllianceBossRewards","menu/PVE/AllianceBossRewards"},
            {"LoginAwardsDialog","menu/LoginAwardsDialog"},
            //Alliance war
            {"AllianceWinMenu","menu/march/AllianceWinMenu"},
            {"ArmSelectionConfirmPage","menu/Gear/ArmSelectionConfirmPage"},
            {"ArmJumpPage","menu/Gear/ArmJumpPage"},
            //NGUI
            {"NGUIMenuPanesMenu","menu/NGUIMenuPanesMenu"},
            //鱼机
            {"WheelGameMenu","menu/WheelGame/WheelGameMenu"},
            {"WheelGameAwardPopMenu","menu/WheelGame/WheelGameAwardPopMenu"},
            //AllianceWar
            {"AllianceWarMenu","menu/AllianceWar/AllianceWarMenu"},
            {"AllianceWarReportPopMenu","menu/AllianceWar/AllianceWarReportPopMenu"},
            {"AllianceWarReplayMenu","menu/AllianceWar/AllianceWarReplayMenu"},
            {"AllianceCityMapPopMenu","menu/AllianceWar/AllianceCityMapPopMenu"},
            {"BuyAlliAttackCntMenu","menu/AllianceWar/BuyAlliAttackCntMenu"},
            {"CheckboxDialog","menu/CheckboxDialog"},
            //World Merge
            {"WorldMergeMainMenu","menu/WorldMerge/WorldMergeMainMenu"},
            {"WorldMergeInfoMenu","menu/WorldMerge/WorldMergeInfoMenu"},
            {"GearPackAddMenu","menu/GearPackAddMenu"}
		};

        // Rebuilding `menuArray` discards every previously cached menu, leaving only the three
        // scene menus.
        menuArray = new Hashtable()
		{
			{"MainChrom", MainChrom},
			{"ChatMenu", Chat},
            { "NogemDialog", NoGem },
		};

        menuTestArray = new Hashtable()
        {
            {"MainChrom", MainChrom},
            {"ChatMenu", Chat},
            { "NogemDialog", NoGem },
        };

		// Scene menus get their names here, because they never pass through `loadMenu`. Checks
		// such as `CheckOnMainchrom` compare against these names.
		foreach (DictionaryEntry kv in menuArray) 
		{
			(kv.Value as Menu).menuName = (string) kv.Key;
		}
		
		// Every menu that uses a given transition name shares one object from `transitionTable`,
		// and `GetTransition` falls back to `default_trans` for names not listed.
		transitionTable = new Hashtable()
		{
			{"trans_pop", new Transition_ZoomPop()},
			{"trans_up", new Transition()},
			{"trans_horiz", new TransHorMove()},
			{"trans_immediate", new Transition_immediate()},
		};
		
		default_trans = transitionTable["trans_up"] as Transition;
		
		
		state = MENUSTATE.Show;
	}

    /// <summary>
    /// 第一次进入游戏的时候初始化
    /// </summary>
	public virtual void InitInGameMenu()
    {
        MainChrom.Init();
        Chat.Init();
        NoGem.Init();
        Shop.Init();
        textLogs.Init();
    }

    /// <summary>
    /// 第二次进入游戏(断线重练,重新进入游戏),处理特殊问题
    /// </summary>
    public virtual void InitInGameMenuAfterChangeCity()
    {
        MainChrom.InitAfterChangeCity();
        BuffAndAlert.instance().resetBuffAndAlert();
    }

    public virtual ChatMenu getChatMenu()
    {
		return Chat;
	}

    /// <summary>
    /// `GetMenu` loads the email menu on first request, so this can return a menu that is not on
    /// the stack.
    /// </summary>
    public virtual IMenu getEmailMenu()
    {
        return GetMenu("EmailMenu");
    }
	

    

    /// <summary>
    /// 请求打开某个界面
    /// </summary>
    /// <param name="menuName">Menu name.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="transition">Transition.</param>
    public override void PushMenu(string menuName, System.Object param, Transition transition)
    {
        // Returns at once. The push itself happens in the coroutine once `state` is `Show`, so
        // `Top()` read right after this call still gives the old menu.
        StartCoroutine(DoPushMenu(menuName, param, transition));
    }

    /// <summary>
    /// 非必须打开某个界面
    /// </summary>
    /// <param name="menuName">Menu name.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="transition">Transition.</param>
    /// <param name="popCallback">Pup callback.</param>
    public override void PushUnnecessaryMenu(string menuName, System.Object param, string transition, System.Action popCallback)
    {
        // During either tutorial the request is dropped completely and `popCallback` is not run.
        // Otherwise the callback runs before the push has even started.
        if (ServiceLocator.GetNewFteMgr().IsDoingFte || ServiceLocator.GetMoonRuneFteMgr().isRunning())
            return;
        if (popCallback != null)
            popCallback();
        PushMenu(menuName,param,transition);
    }


    /// <summary>
    /// The push sequence: wait for `Show`, load the menu, disable the old top, push, then record
    /// the transition on the menu so a later pop reuses it. `OnPushPrev` delegates run before the
    /// menu's `OnPush(param)` and `OnPush` delegates after it. Setting `FadeIn` hands the rest to
    /// `FixedUpdate`.
    /// </summary>
    IEnumerator DoPushMenu(string menuName, System.Object param, Transition transition)
    {
        GameMain.instance().hideTileInfoPopup();
        while(state != MENUSTATE.Show)
            yield return null;
        
        loadMenu(menuName);
        
        UnityEngine.Debug.Log("111111111111 "+ menuName);
        
        // Null when the load failed or the name is unknown, in which case the stack is left
        // untouched.
        if (menuArray[menuName] == null)
        {
            UnityEngine.Debug.Log("2222222222");
            yield break;
        }

        if (curMenu)
        {
            // Pushing the menu that is already current is ignored, and it is not disabled either.
            if (curMenu == (menuArray[menuName] as Menu)) 	//如果菜单同名则返回
                yield break;

            curMenu.SetDisabled(true);
        }

		Menu oldMenu = curMenu;
		
		curMenu = menuArray[menuName] as Menu;

		if (curMenu == null)
			yield break ;
			
        PushMenu(menuArray[menuName] as IMenu);
		
        curMenu.SetVisible(true);
        curMenu.SetDisabled(false);
		
		// The pop paths read `popMenu.transition`, so the same transition animates the menu both
		// in and out.
		curMenu.transition = transition;
		curTransition = transition;

        //敏感弹窗
        foreach (ICallable method in GetMenuActionDelegates("OnPushPrev"))
        {
            method.Call(new object[] { curMenu });
        }
        
        curMenu.OnPush(param);
        
        // From here other push, pop and switch coroutines wait until `FixedUpdate` sees the
        // transition finish.
        state = MENUSTATE.FadeIn;

        curTransition.StartTrans(oldMenu, curMenu);
        curMenu.enabled = true;

        oldMenu = null;
        popMenu = null;
        // One step runs at once so the new menu starts at its transition's first position on this
        // frame, not at its resting rect.
        curTransition.FadeinUpdate();
		
		if (InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;

        InputBox.OutInputBox_OnPop();

        foreach (ICallable method in GetMenuActionDelegates("OnPush"))
        {
            method.Call(new object[] { curMenu });
        }
        LogDebugStack("DoPush");
    }

    /// <summary>
    /// Waits for `Show`, pops every menu above the named one and then the named menu itself, and
    /// fades to the menu left below. For a stack MainChrom, A, B, C and the name "A", it pops C and
    /// B, then A, and fades from A to MainChrom. Menus unwound in the loop get no `OnPop` or
    /// `OnPopOver` calls here.
    /// </summary>
    public virtual IEnumerator PopMenuImmidiate(string menuName)
    {
        if (menuStack.Count < 1)
            yield break;

        while(state != MENUSTATE.Show)
            yield return null;

        // An empty name does nothing beyond the initial wait.
        if (menuName == string.Empty)
            yield break;

        if (_Global.IsValueInArray((Array)menuStack.ToArray(), menuArray[menuName]))
        {
            state = MENUSTATE.FadeOut;

            curMenu = (menuArray[menuName] as Menu);	//弹回到指定界面
            
            while (Top() != curMenu)
            {
                if (menuStack.Count <= 1)
                    yield break;

                popMenu = (Menu)PopMenu();
            }

            if (menuStack.Count <= 1)
                yield break;

            popMenu = (Menu)PopMenu();
            curMenu = (Menu)Top();
            
            curTransition = popMenu.transition;
            curTransition.StartTrans(popMenu, curMenu);
            
            curMenu.SetVisible(true);
            curTransition.FadeoutUpdate();
        }
		
		if (InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
        InputBox.OutInputBox_OnPop();
    }

    /// <summary>
    /// Maps an event name (`OnPushPrev`, `OnPush`, `OnPushOver`, `OnPopPrev`, `OnPop`, `OnPopOver`)
    /// to an Array of `ICallable` handlers, each called with the affected menu as its single
    /// argument.
    /// </summary>
    Hashtable menuActionDelegates;
    void InitMenuDelegates()
    {
        if (null==menuActionDelegates)
            menuActionDelegates = new Hashtable();
    }

    /// <summary>
    /// A missing event name gives an empty array, so the `foreach` loops over it run zero times.
    /// </summary>
    IEnumerable GetMenuActionDelegates(string actionName)
    {
        IEnumerable delegates = menuActionDelegates[actionName] as IEnumerable;
        return delegates != null ? delegates : new object[0];
    }

    /// <summary>
    /// External close requests pop back to the named menu, and external notifications must be
    /// Hashtables, since they are cast before going to the fan-out.
    /// </summary>
    void RegisterMenuAction()
    {
        MenuActionListener.GetInstance().RegisterCloseCallback((System.Action<string>)((string menuName) => {
            PopMenu(menuName);
        }));

        MenuActionListener.GetInstance().RegisterSendNotificationCallback((System.Action<object>)((object note)=> 
        {
            sendNotification((Hashtable)note);
        }));
    }

    /// <summary>
    /// Handles the `pushMenu` and `popMenu` button actions, where `actionParam` is the menu name.
    /// It returns false for any other action, so the listener can try other handlers.
    /// </summary>
    void RegisterButtonAction()
    {
        ButtonActionListener.GetInstance().RegisterCallback((System.Func<string, string, string, bool>)(
           (action, actionParam, transition) =>
           {
               switch (action)
               {
                   case "pushMenu":
                       {
                           PushMenu(actionParam, null, transition);
                           return (true);
                       }
                   case "popMenu":
                       {
                           PopMenu(actionParam, transition);
                           return (true);
                       }
               }

               return (false);
           }));
    }

    /// <summary>
    /// Handlers are appended with no duplicate check, so registering the same callable twice calls
    /// it twice. They fire in registration order just before the pushed menu's `OnPush`.
    /// </summary>
    public virtual void RegisterMenuOnPushPrev(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPushPrev"))
            handlers = menuActionDelegates["OnPushPrev"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPushPrev"] = handlers;
        }
        handlers.Push(del);
    }

    /// <summary>
    /// Fired at the end of `DoPushMenu`, after the menu's `OnPush(param)` and before the transition
    /// has finished.
    /// </summary>
    public virtual void RegisterMenuOnPush(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPush"))
            handlers = menuActionDelegates["OnPush"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPush"] = handlers;
        }
        handlers.Push(del);
    }

    /// <summary>
    /// Fired from `FixedUpdate` when the fade-in finishes, after `state` is back at `Show` and
    /// `PushDone` has run on the top menu.
    /// </summary>
    public virtual void RegisterMenuOnPushOver(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPushOver"))
            handlers = menuActionDelegates["OnPushOver"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPushOver"] = handlers;
        }
        handlers.Push(del);
    }
    
    public virtual void RegisterMenuOnPopPrev(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPopPrev"))
            handlers = menuActionDelegates["OnPopPrev"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPopPrev"] = handlers;
        }
        handlers.Push(del);
    }

    /// <summary>
    /// Fired at the end of `DoPopMenu` with the menu now current, which is null when the stack was
    /// emptied.
    /// </summary>
    public virtual void RegisterMenuOnPop(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPop"))
            handlers = menuActionDelegates["OnPop"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPop"] = handlers;
        }
        handlers.Push(del);
    }
    
    /// <summary>
    /// Fired from `FixedUpdate` with `popMenu` once the fade-out finishes, just before that menu is
    /// unloaded.
    /// </summary>
    public virtual void RegisterMenuOnPopOver(ICallable del)
    {
        Array handlers = null;
        if (menuActionDelegates.ContainsKey("OnPopOver"))
            handlers = menuActionDelegates["OnPopOver"] as Array;
        else
        {
            handlers = new Array();
            menuActionDelegates["OnPopOver"] = handlers;
        }
        handlers.Push(del);
    }

    /// <summary>
    /// 弹出到指定界面 如果没有指定
    /// 就清空菜单堆栈.
    /// </summary>
    /// <param name="menuName"> 菜单名称 </param>
    /// <param name="transition"> 转换方法 </param>
    public override void PopMenu(string menuName, Transition transition)
    {
        StartCoroutine(DoPopMenu(menuName, transition));
    }

    /// <summary>
    /// An empty name or "NGUIMenu" pops the top menu; any other name unwinds to and including that
    /// menu. A KOMNGUIMenu runs its own hide animation and only enters `FadeOut` from its hide-over
    /// callback, so `state` stays `Show` meanwhile. Other menus start the fade at once.
    /// </summary>
    IEnumerator DoPopMenu(string menuName, Transition  transition)
    {
        LogDebugStack("DoPop:");
        if (menuStack.Count < 1)	//菜单堆栈是空的，直接退出
            yield break;

        while(state != MENUSTATE.Show)
            yield return null;
		
        if ((menuName == string.Empty) || (menuName == "NGUIMenu"))			//栈顶出栈
        {
            //如果当前NGUIMenuPane，则要先弹出pane
            if ((Top().GetMenuName() == "NGUIMenuPanesMenu")&&(nguiMenuMgr.PopMenuPane()))
                yield break;

            popMenu = (Menu)PopMenu();
            
            // Popping the last menu leaves `curMenu` null, and the fade runs toward no menu.
            if (menuStack.Count >= 1)
            {
                curMenu = (Menu)Top();
                curMenu.SetVisible(true);
            }
            else
                curMenu = null;

            curTransition = popMenu.transition;

            if (popMenu is KOMNGUIMenu)
            {
                (popMenu as KOMNGUIMenu).RegistHideOverEvt(() =>
                {
                    state = MENUSTATE.FadeOut;
                    if (popMenu)
                    {
                        popMenu.SetVisible(false);
                        popMenu.OnPopOver();
                    }
     
                    if (curMenu)
                        curMenu.SetDisabled(false);
                });
                popMenu.OnPop();
                
            }
            else
            {
                state = MENUSTATE.FadeOut;
                curTransition = popMenu.transition;
            
                popMenu.OnPop();
                popMenu.SetDisabled(true);
            
                curTransition.StartTrans(popMenu, curMenu);
                curTransition.FadeoutUpdate();
            }
        }
        else if (_Global.IsValueInArray((Array)menuStack.ToArray(), menuArray[menuName]))
        {
            curMenu = (menuArray[menuName] as Menu);	//弹回到指定界面
            
            IMenu topMenu=Top();
            while (topMenu != curMenu)
            {
                if (menuStack.Count <= 1)
                    yield break;
                
                // The pane host is cleared through `nguiMenuMgr` rather than popped directly, and
                // the loop re-reads `Top()` after each step. The other intermediate menus get
                // `OnPopOver` at once, without a transition.
                if (topMenu.GetMenuName() == "NGUIMenuPanesMenu")
                {
                    nguiMenuMgr.ClearNGUIMenu();
                }
                else
                {
                    popMenu = (Menu)PopMenu();
                    popMenu.OnPopOver();
                }
                    
                topMenu = Top();
            }

            // As in `PopMenuImmidiate`, the named menu is popped too, so the menu below it becomes
            // current. For MainChrom, Castle, SpeedUp and the name "Castle", SpeedUp is popped in
            // the loop, Castle here, and MainChrom fades in.
            popMenu = (Menu)PopMenu();
            curMenu = (Menu)Top();

            curTransition = popMenu.transition;

            if (popMenu is KOMNGUIMenu)
            {
                (popMenu as KOMNGUIMenu).RegistHideOverEvt(() =>
                {
                    state = MENUSTATE.FadeOut;
                    if (popMenu)
                    {
                        popMenu.SetVisible(false);
                        popMenu.OnPopOver();
                    }

                    if (curMenu)
                        curMenu.SetDisabled(false);
                });
                popMenu.OnPop();
                curMenu.SetVisible(true);
            }
            else
            {
                state = MENUSTATE.FadeOut;

                popMenu.OnPop();
                popMenu.SetDisabled(true);

                curTransition = popMenu.transition;
                curTransition.StartTrans(popMenu, curMenu);
                if (curMenu != null)
                    curMenu.SetVisible(true);
                curTransition.FadeoutUpdate();
            }
        }
		
		if (InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
        InputBox.OutInputBox_OnPop();

        foreach (ICallable method in GetMenuActionDelegates("OnPop"))
        {
            method.Call(new object[] { curMenu });
        }
    }

    /// <summary>
    /// Wraps the old menu, the new menu and the tag in one Array body, so each stacked menu's
    /// `handleNotification` receives "top_menu_change" with that three-element body.
    /// </summary>
    protected override void OnChangeMenu(IMenu oldMenu, IMenu newMenu, string tag)
    {
        Array changeArgs = new Array();
        changeArgs.push(oldMenu as Menu);
        changeArgs.push(newMenu as Menu);
        changeArgs.push(tag);
        sendNotification("top_menu_change", changeArgs);
    }

    void OnStartToast()
    {
        sendNotification("toast_start",null);
    }

    void OnFinishToast()
    {
        // Listeners must match this type string exactly, including the space, which differs from
        // the start notification's underscore.
        sendNotification("toast finish",null);
    }

    /// <summary>
    /// 转移指定界面到栈顶
    /// </summary>
    /// <param name="menuName">界面名称</param>
    /// <param name="param">参数</param>
    /// <param name="transition">转移界面的方式</param>
    public override void SwitchMenu(string menuName, object param, Transition transition)
    {
        StartCoroutine(DoSwitchMenu(menuName, param, transition));
    }

    /// <summary>
    /// If the named menu is on the stack, every menu above it is removed and the named menu stays
    /// on top; otherwise this turns into a push. For MainChrom, A, B and the name "MainChrom", B is
    /// popped, then B gets `OnPopOver` and is unloaded when A is popped, and A fades out.
    /// `FixedUpdate` later fires the `OnPopOver` delegates for A and unloads it.
    /// </summary>
    IEnumerator DoSwitchMenu(string menuName, object param, Transition transition)
    {
        // Compared before any waiting, against the current `curMenu`.
        if (menuArray[menuName] == curMenu)
            yield break;

        if (menuStack.Contains(menuArray[menuName] as IMenu))
        {
            while(state != MENUSTATE.Show)
                yield return null;
                
            curMenu = (menuArray[menuName] as Menu);	//弹回到指定界面
            popMenu = null;
            while (Top() != curMenu)
            {
                if (popMenu != null)
                {
                    popMenu.OnPopOver();
                    unloadMenu(popMenu);
                }
                if (menuStack.Count == 0)
                {
                    break;
                }

                popMenu = (Menu)PopMenu();
            }
			// Runs after the menus unwound in the loop were unloaded, so their assets can be
			// released.
			TextureMgr.instance().unloadUnusedAssets();
            curTransition = popMenu.transition;
            curTransition.StartTrans(popMenu, curMenu);
            curMenu.SetVisible(true);
            state = MENUSTATE.FadeOut;
            curTransition.FadeoutUpdate();
        }
        else
		    PushMenu(menuName, param, transition);

    }

    /// <summary>
    /// Unwinds at once, with no wait for `Show`, no transition and no `state` change. Each removed
    /// menu gets `OnPopOver` but is not unloaded, and nothing happens if the named menu is not on
    /// the stack.
    /// </summary>
    public override void pop2Menu(string menuName)
    {
        if (menuStack.Contains(menuArray[menuName] as IMenu))
        {
            curMenu = (menuArray[menuName] as Menu);	//弹回到指定界面

            while (Top() != curMenu)
            {
                if (menuStack.Count == 0)
                {
                    break;
                }
                popMenu = (Menu)PopMenu();
                popMenu.OnPopOver();

                popMenu = null;
            }
            
            
            curMenu.SetVisible(true);
            curMenu.SetDisabled(false);
		
			if (InputText.getKeyBoard() != null)
				InputText.getKeyBoard().active = false;
        	InputBox.OutInputBox_OnPop();
        }
    }
	
	
	//确认对话框，覆盖当前界面文字提示，此界面自动屏蔽其他操作，需要确认/取消按钮操作方可继续
    public virtual ConfirmDialog getConfirmDialog()
    {
        if (catch_confirmDialog == null)
            catch_confirmDialog = confirmDialog.GetNewDialog();
        

        return catch_confirmDialog;
    }

    /// <summary>
    /// Each wrapper starts the coroutine overload below. Unity runs a coroutine up to its first
    /// yield inside the start call, so when `state` is already `Show` the dialog is on the stack
    /// before the wrapper returns.
    /// </summary>
    public virtual void PushConfirmDialog(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc)
    {
        StartCoroutine_Auto(PushConfirmDialog(strContent, titleContent, okFunc, cancelFunc,false,false,null));
    }

    public virtual void PushConfirmDialog(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc,bool autoClose)
    {
        StartCoroutine_Auto(PushConfirmDialog(strContent, titleContent, okFunc, cancelFunc, false, false,null));
    }
    public virtual void PushConfirmDialog(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc, bool autoClose,bool notHideMapTilePop)
    {
        StartCoroutine_Auto(PushConfirmDialog(strContent, titleContent, okFunc, cancelFunc, false, false,null));
    }

    public virtual void PushConfirmDialog(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc, ICallable closeFunc)
    {
        StartCoroutine_Auto(PushConfirmDialog(strContent, titleContent, okFunc, cancelFunc, false, false, closeFunc));
    }

    /// <summary>
    /// Takes the cached or a new dialog and clears the cache, so the next request builds a new one.
    /// It then pushes the dialog with the zoom-pop transition, storing that transition on the
    /// dialog so its pop zooms back, and enters `FadeIn`.
    /// </summary>
    public virtual IEnumerator PushConfirmDialog(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc, bool autoClose, bool notHideMapTilePop, ICallable closeFunc)
    {

        while (state != MENUSTATE.Show)
            yield return null;

        ConfirmDialog newConfirmDlg = getConfirmDialog();
        catch_confirmDialog = null;
        // The tile info popup is hidden unless the caller asks to keep it.
        if (!notHideMapTilePop)
            GameMain.instance().hideTileInfoPopup();
        newConfirmDlg.SetAction(strContent, titleContent, okFunc, cancelFunc,autoClose, closeFunc);

        Menu oldMenu = curMenu;

        //隐藏当前菜单
        if (curMenu) 
            curMenu.SetDisabled(true);

        curMenu = newConfirmDlg;
		
		
        //显示当前对话框
        PushMenu(curMenu);
        curMenu.SetVisible(true);
        curMenu.SetDisabled(false);
		
		curMenu.transition = transitionTable["trans_pop"] as Transition;
		
		
		curTransition = transitionTable["trans_pop"] as Transition;
		curTransition.StartTrans(oldMenu, curMenu);
        curMenu.OnPush(null);

        state = MENUSTATE.FadeIn;
        curTransition.FadeinUpdate();
    }

    /// <summary>
    /// `Init` runs on every request, before the single shared popup is returned.
    /// </summary>
    public virtual EventDoneDialog getEventDoneDialog()
    {
        EventDonePopup.Init();
        return EventDonePopup;
    }

    /// <summary>
    /// Pushes straight onto `menuStack` without waiting for `Show`, which is why `OpenInputPage`
    /// waits first. A second request while the popup is current is ignored. A `MarchMenu` below it
    /// stays enabled.
    /// </summary>
    public virtual void PushEventDoneDialog(System.Object param)
    {
       if (curMenu == EventDonePopup)
           return;

        GameMain.instance().hideTileInfoPopup();
        
        Menu oldMenu = curMenu;
        if (curMenu)
            if (curMenu.menuName != "MarchMenu")
            {
                curMenu.SetDisabled(true);
            
            }
        curMenu = EventDonePopup;
        menuStack.Push(EventDonePopup);

        curMenu.SetVisible(true);
        curMenu.SetDisabled(false);

        curMenu.transition = transitionTable["trans_pop"] as Transition;

        curTransition = transitionTable["trans_pop"] as Transition;
        curTransition.StartTrans(oldMenu, curMenu);
        curMenu.OnPush(param);

        state = MENUSTATE.FadeIn;
        curTransition.FadeinUpdate();
    }

    /// <summary>
    /// Reuses the `confirmDialog` template itself rather than a copy. If that dialog is current, it
    /// requests a pop first, and the wait for `Show` lets that pop finish before the dialog is
    /// pushed again.
    /// </summary>
    public virtual IEnumerator PushUpgrade(String strContent, String titleContent, ICallable okFunc, ICallable cancelFunc)
    {
		if (curMenu == confirmDialog)
            this.PopMenu(string.Empty);

        while(state != MENUSTATE.Show)
            yield return null;

        GameMain.instance().hideTileInfoPopup();
        confirmDialog.SetAction(strContent, titleContent, okFunc, cancelFunc,null);

        Menu oldMenu = curMenu;
		if (curMenu) curMenu.SetDisabled(true);
		
        curMenu = confirmDialog;

        PushMenu(confirmDialog);
        curMenu.SetVisible(true);
        curMenu.SetDisabled(false);

		curMenu.transition = transitionTable["trans_pop"] as Transition;

        curTransition = transitionTable["trans_pop"] as Transition;
        curTransition.StartTrans(oldMenu, curMenu);
        curMenu.OnPush(null);

        state = MENUSTATE.FadeIn;
        curTransition.FadeinUpdate();
    }
    

   
	public override void PushPaymentMenu()
	{
		// Without an argument, the payment menu opens with type 2.
		Payment.instance().PushPaymentMenu( 2 );
	}

    public override void PushPaymentMenu(int biType)
    {
        Payment.instance().PushPaymentMenu(biType);
    }

    public virtual Menu GetCurMenu()
    {
        return curMenu;
    }

    bool isHiding;
    public InputTextArea textLogs;
    /// <summary>
    /// Flipped in `Update` on every frame that has exactly four touches, so holding four fingers
    /// for an odd number of frames leaves it on. It is shown only in internal builds.
    /// </summary>
    bool showDebugLogs;

    /// <summary>
    /// Shared managers run every frame. After that the first matching gate wins: network block
    /// updates only `NetConnectMenu`; a tutorial lock updates only `MainChrom` or `SpeedUpMenu`
    /// plus the messages; an error dialog stops all menu work. Otherwise only the top menu is
    /// updated.
    /// </summary>
    public virtual void Update()
    {
        if (!instance)
            return;

        if(Input.touchCount == 4)
        {
            showDebugLogs = !showDebugLogs;
        }

        UIWinMgr.Instance().Update();
        GearNet.Instance().Update();
        GUIAnimationManager.Instance().Update();

        ServiceLocator.GetFteMgr().Update();       
        SingletonMonoBehaviour<PopupMgr>.Instance.update();

        NewFteMgr nfMgr = ServiceLocator.GetNewFteMgr();
        if (nfMgr != null)
        {
            if (!nfMgr.IsAllFteCompleted)
                nfMgr.Update();
        }

        ServiceLocator.GetTipFteMgr().Update();
        ServiceLocator.GetMoonRuneFteMgr().Update();

        if(bNetBlock)
        {
            this.GetMenu("NetConnectMenu").Update();
            return;
        }
        else if (ServiceLocator.GetFteMgr().isForbiddenMenuMgrEvent || 
            nfMgr.IsForbidMenuEvent || 
            ServiceLocator.GetMoonRuneFteMgr().isRunning())
        {
            if (curMenu == MainChrom || curMenu is SpeedUpMenu)
                curMenu.Update();
            floatMessage.Update();
            newFloatMessage.Update();
            if (scenceMessage)
                scenceMessage.Update();
            return;
        }

        if (ErrorMgr.instance().IsShowError())
            return;

        if (state == MENUSTATE.Show && menuStack.Count > 0)
        {


            // A top menu whose rect lies fully off screen or has zero size is popped instead of
            // updated. For example, x = -640 with width 640 gives a right edge at 0, which counts
            // as off screen.
            Rect menuRect = (Top() as Menu).GetRect();
            if (menuRect.x + menuRect.width <= 0 || menuRect.y + menuRect.height <= 0 ||
                menuRect.x >= Screen.width || menuRect.y >= Screen.height ||
                menuRect.width == 0 || menuRect.height == 0)
                this.PopMenu(string.Empty);
            else
                (Top() as Menu).Update();
        }

        floatMessage.Update();
        newFloatMessage.Update();
        scenceMessage.Update();
        ChatNotices.instance().Update(UnityEngine.Time.deltaTime);

        textLogs.Update();
    }

    /// <summary>
    /// Returns null on an empty stack rather than throwing as `Peek` would, and callers rely on
    /// this.
    /// </summary>
    public override IMenu Top()
    {
        if (menuStack.Count <= 0)
            return null;

        return menuStack.Peek();
    }

    /// <summary>
    /// Handles the Android back key only when idle, past the first tutorial, and with no animation,
    /// upgrade dialog or network block. The first match wins: an error dialog gets the key; with
    /// more than one menu the top menu may consume it through `OnBackButton`, else it is popped
    /// unless disabled; with only the base menu it closes a world tile popup or asks to quit.
    /// </summary>
    public virtual void UpdateAndroidBackKey()
    {
        if (instance == null) return;
        if (RuntimePlatform.Android != Application.platform)
            return;

        if (bNetBlock)
            return;
        //备注: 由于本地数据问题，当处于新手引导状态的时候 这里会报错,导致客户端闪退 只有新手引导完成之后再测试这个功能 
        if (!ServiceLocator.GetFteMgr().isCurrentCompleteFTE())
            return;

        if (ServiceLocator.GetNewFteMgr().IsDoingFte)
            return;
        if (state != MENUSTATE.Show)
            return;

        if (bRunningAnimation)
            return;
        if (bShowUpgradeDialog)
            return;

        Menu menu = (Menu)Top();

        if (ErrorMgr.instance().IsShow())
        {
            ErrorMgr.instance().OnBackButton();
        }
        else if ((menuStack.Count > 1) && (curMenu != null))     //顶层菜单
        {
            if (!menu.OnBackButton())
            {
                if (!menu.GetDisabled())
                    PopMenu(string.Empty);
            }
        }
        else if ((menuStack.Count > 0) && (curMenu != null))
        {
            TilePopUpManager tilePopMgr = (GameMain.instance().GetTilePopupManager() as TilePopUpManager);
            if (GameMain.instance().getScenceLevel() == GameMainCS.WORLD_SCENCE_LEVEL && tilePopMgr != null && tilePopMgr.IsPopUpVisiable())
                tilePopMgr.OnBackBtn();
            else
            {
                // The dialog fetched here is the same cached instance the push below consumes,
                // because the push coroutine runs synchronously while `state` is `Show`. The
                // layout calls that follow therefore apply to the dialog being shown.
                ConfirmDialog dialog = instance.getConfirmDialog();
                dialog.setDefaultButtonText();
                String quitPrompt = Data.getArString("MessagesModal.QuitVerify");
                instance.PushConfirmDialog(quitPrompt, string.Empty, new CallableAction(arg => Quit()), new CallableAction(arg => CloseQuitDialog()));
                dialog.setLayout(580, 340);
                dialog.setTitleY(60);
                dialog.SetCancelAble(true);
                dialog.setContentRect(70, 80, 0, 100);
            }

        }

    }

    /// <summary>
    /// On Android the dialog is hidden and the quit is delayed by one second through `Invoke`,
    /// which looks the method up by name, so `AndroidQuit` must keep its name. Elsewhere the save
    /// thread is stopped and the app quits at once.
    /// </summary>
    void Quit()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            ConfirmDialog dialog = instance.getConfirmDialog();
            dialog.SetVisible(false);

            Invoke("AndroidQuit", 1.0f);
        }
        else
        {
            SaveGdsToLocal.GetInstance().QuitThread();
            Application.Quit();
        }
    }
    public virtual void AndroidQuit()
    {
        SaveGdsToLocal.GetInstance().QuitThread();
        Application.Quit();
    }

    /// <summary>
    /// Draw order, from back to front: tile popups, gestures, scene messages, lower menus, the top
    /// menu, the outgoing `popMenu`, the network menu, floating messages, tutorials and logs.
    /// During transitions or network block only Repaint events get past the early return, so input
    /// events are dropped.
    /// </summary>
    public virtual void OnGUI()
    {
        if (isHiding) return;

        if (GameMain.instance() != null)
        {
            TilePopUpManager tilePopUpMgr = GameMain.instance().GetTilePopupManager() as TilePopUpManager;
            if (tilePopUpMgr != null)
            {
                tilePopUpMgr.Draw();
            }
        }

        GUI.depth = 1;
        backTime += Time.deltaTime;
        if (RuntimePlatform.Android == Application.platform)
        {     
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (backTime >= 0.2f)
                {
                    UpdateAndroidBackKey();
                    backTime = 0;
                }
            }
        }

        if (state == MENUSTATE.Show && !netBlock)
        {
            GestureManager.Instance().Draw();
        }



        Global.setGUIMatrix();
        if (instance == null)
        {
            if (Event.current.type == EventType.Repaint)
            {
                this.MainChrom.SetVisible(true);
                this.MainChrom.Draw();
            }

            return;
        }

        if ((state != MENUSTATE.Show) || bNetBlock)
        {
            if (Event.current.type != EventType.Repaint)
                return;
        }

        GUI.skin = mySkin;

        if (scenceMessage)
            scenceMessage.Draw();
        // `ToArray` on the stack lists the top first. Counting down from the last index to 1
        // therefore draws the lower menus from the bottom up and leaves the top menu, at index 0,
        // for the gated draw below.
        IMenu[] menuArray = menuStack.ToArray();
        for (int i = menuArray.Length - 1; i > 0; i--)	//后面层次很少，考虑自下而上
        {
            if (Event.current.type == EventType.Repaint)
                (menuArray[i] as IMenu).Draw();
        }

        NewFteMgr nfMgr = ServiceLocator.GetNewFteMgr();
        if (menuStack.Count > 0)			//顶层菜单
        {
            // `&&` binds tighter than `||`, so the top menu is drawn on every Repaint. It receives
            // input events only when no tutorial lock, error dialog or running tutorial is active.
            if (Event.current.type != EventType.Repaint && nfMgr.IsForbidMenuEvent)
            {
                //do nothing... will draw later on. on Event.Current==Event.Repaint
            }
            else if (!ServiceLocator.GetFteMgr().isForbiddenMenuMgrEvent && !ServiceLocator.GetMoonRuneFteMgr().isRunning() && !ErrorMgr.instance().IsShowError() && !nfMgr.IsDoingFte || Event.current.type == EventType.Repaint)
                (Top() as Menu).Draw();
        }

        if (popMenu)
            popMenu.Draw();

        if (bNetBlock)
            GetMenu("NetConnectMenu").Draw();

        floatMessage.Draw();
        newFloatMessage.Draw();

        if (instance)
            ServiceLocator.GetFteMgr().Draw();

        if (nfMgr != null)
        {
            if (!nfMgr.IsAllFteCompleted)
                nfMgr.Draw();
        }

        //这个fte的绘制放到最后一次绘制
        if (ServiceLocator.GetMoonRuneFteMgr().isRunning())
            ServiceLocator.GetMoonRuneFteMgr().Draw();

        DrawLogs();
        if (BuildSetting.DEBUG_MODE > 0)
            SingletonMonoBehaviour<GameStatusMonitor>.Instance.Draw();
    }

    /// <summary>
    /// Needs both the four-touch toggle and a nonzero `BuildSetting.INTERNAL_VERSION`.
    /// </summary>
    void DrawLogs()
    {
        if (showDebugLogs && BuildSetting.INTERNAL_VERSION != 0)
        {
            textLogs.SetTextContent(LogStack.Logstring);
            textLogs.Draw();
        }
    }

    /// <summary>
    /// Advances transitions at the fixed timestep. When a fade-in ends, `state` returns to `Show`
    /// and `PushDone` runs on the top menu before the `OnPushOver` delegates. When a fade-out ends,
    /// the `OnPopOver` delegates run while `state` is still `FadeOut`, then `state` is reset and
    /// `popMenu` is unloaded and cleared. While idle, only the top menu gets `FixedUpdate`.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (!instance)
            return;

        if (state == MENUSTATE.FadeIn)
        {
            curTransition.FadeinUpdate();
            
            if (curTransition.IsFin())
            {
				state = MENUSTATE.Show;

                Menu menu = Top() as Menu;
                menu.PushDone();

                //pushover the menu
                foreach (ICallable method in GetMenuActionDelegates("OnPushOver"))
                {
                    method.Call(new object[] { menu });
                }
            }
        }
        else if (state == MENUSTATE.FadeOut)
        {
            curTransition.FadeoutUpdate();
            
            if (curTransition.IsFin())
            {
                //popover the menu
                foreach (ICallable method in GetMenuActionDelegates("OnPopOver"))
                {
                    method.Call(new object[] { popMenu });
                }

				state = MENUSTATE.Show;

                unloadMenu(popMenu);
				TextureMgr.instance().unloadUnusedAssets();
                popMenu = null;
            }
        }
        else if (state == MENUSTATE.Show && menuStack.Count > 0)
        {

            (Top() as Menu).FixedUpdate();
        }

        floatMessage.FixedUpdate();
        newFloatMessage.FixedUpdate();

        if (scenceMessage)
            scenceMessage.FixedUpdate();

        ServiceLocator.GetFteMgr().FixedUpdate();
        ServiceLocator.GetMoonRuneFteMgr().FixedUpdate();
        ServiceLocator.GetTipFteMgr().FixedUpdate();
    }


    /// <summary>
    /// 检测顶层界面是否为主界面
    /// </summary>
    /// <returns>
    /// 是否为主界面，是 true;不是 false
    /// </returns>
    public virtual bool CheckOnMainchrom()
    {
        return menuStack.Count > 0 && (Top() as Menu).menuName == "MainChrom";
    }

    public virtual void OnStartBuild(QueueItem qItem)
    {
		MainChrom.AddBuildProgress(qItem);
    }

    public virtual void OnStartMarch(QueueItem qItem)
    {
		MainChrom.addMarchProgress(qItem);
    }


   

    public virtual void onResearch(QueueItem qItem)
    {
		MainChrom.addResearchProgress(qItem);
    }

    /// <summary>
    /// Reacts only when the barracks or wall menu is current: it switches that menu to its train
    /// list and broadcasts "Train". With any other current menu nothing happens.
    /// </summary>
    public virtual void OnTrain()
    {
        if (curMenu == menuArray["BarrackMenu"])
        {
            (menuArray["BarrackMenu"] as Menu).SendMenuMessage("SwitchToTrainList", null);
            sendNotification("Train", null);
        }
        else if (curMenu == menuArray["WallMenu"])
        {
            sendNotification("Train", null);
            (menuArray["WallMenu"] as Menu).SendMenuMessage("SwitchToTrainList", null);
        }

    }

    public virtual void UpdateTrainProgress()
    {
		MainChrom.AddTrainProgress();
    }

    public virtual void OnDismiss()
    {
        if (curMenu == menuArray["BarrackMenu"])
        {
            (menuArray["BarrackMenu"] as Menu).SendMenuMessage("OnDismissOk", null);
        }
    }

    public virtual int GetStackLength()
    {
        return menuStack.Count;
    }

    /// <summary>
    /// 判断地图能否触摸
    /// </summary>
    /// <returns>能否触摸</returns>
    public virtual bool CanTouchMap()
    {
        bool canTouch = true;
        canTouch &= this.state == MENUSTATE.Show;
        canTouch &= this.menuStack.Count <= 1;
        canTouch &= !this.bNetBlock;
        canTouch &= !ErrorMgr.instance().IsShowError();
        canTouch &= ServiceLocator.GetFteMgr().isAllowContentTouch;
        canTouch &= ServiceLocator.GetMoonRuneFteMgr().isAllowContentTouch();
        canTouch &= !ServiceLocator.GetNewFteMgr().IsDoingFte;
        return canTouch;
    }
    

    public virtual void UpdateData()
    {
        foreach (IMenu menu in menuStack)
        {
            menu.UpdateData();
        }
    }

    /// <summary>
    /// Delivers to the given menu only, not to the stack, with `resName` as the body.
    /// </summary>
    public virtual void sendNotification(string type, string resName, Menu parentMenu)
    {
        Hashtable note = new Hashtable();
        note["type"] = type;
        note["body"] = resName;
        parentMenu.handleNotification(note);
    }

    /// <summary>
    /// The body is handed straight to the menu as the note, so it must already be a Hashtable with
    /// its own type and body keys; any other body arrives as null.
    /// </summary>
    public virtual void sendNotification(string type, object body, Menu parentMenu)
    {
        parentMenu.handleNotification(body as Hashtable);
    }

    public virtual void sendNotification(string type)
    {
        sendNotification(type, null);
    }

    public virtual void sendNotification(string type, object body)
    {
        Hashtable note = new Hashtable();
        note["type"] = type;
        note["body"] = body;
        sendNotification(note);
    }

    /// <summary>
    /// Works on a snapshot of the stack, top first, so a handler that pushes or pops does not
    /// disturb the loop. Because the loop sits inside the try, an exception in one menu's handler
    /// is logged and the menus after it do not receive the note.
    /// </summary>
    private void sendNotification(Hashtable note)
    {
        try
        {
            IMenu[] menus = menuStack.ToArray();
            for (int i = 0, k = menus.Length; i < k; i++)
            {
                if (menus[i] != null)
                    menus[i].handleNotification(note);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("send notification exception\ttype="+note["type"]+e.ToString());
        }
    }

    /// <summary>
    /// 支付成功
    /// </summary>
    public virtual void PushPaymentOkMessage(string msg)
    {
        // Start rect 0,800 with size 640x160 and a two-second display; the last argument is passed
        // through to `StartShow` as is.
        Rect startPosition = new Rect(0, 800, 640, 160);
        floatMessage.StartShow(msg, startPosition, 2, "Purchase5");
    }

    /// <summary>
    /// 用指定坐标飘提示文字
    /// </summary>
    /// <param name="msg"> 飘文字内容 </param>
    /// <param name="position"> 座标 </param>
    public virtual void PushMessage(string msg, Rect position)
    {
        floatMessage.StartShow(msg, position, 2);
    }

    /// <summary>
    /// 飘提示文字
    /// </summary>
    /// <param name="msg">提示文字</param>
    public virtual void PushMessage(string msg)
    {
        Rect startPosition = new Rect(0, 800, 640, 160);
        floatMessage.StartShow(msg, startPosition, 2);
    }

    /// <summary>
    /// 使用新版提示飘字
    /// </summary>
    /// <param name="msg"></param>
    public virtual void PushMessageNew(string msg)
    {
        Rect startPosition = new Rect(0, 800, 640, 160);
        // The new-style float message uses the same start rect but stays for five seconds.
        newFloatMessage.StartShow(msg, startPosition, 5);
    }

    /// <summary>
    /// 飘提示文字
    /// </summary>
    /// <param name="msg"> 飘文字内容 </param>
    /// <param name="_time"> 飘时间</param>
    public virtual void PushMessage(string msg, float _time)
    {
        Rect startPosition = new Rect(0, 800, 640, 160);
        floatMessage.StartShow(msg, startPosition, _time);
    }

    /// <summary>
    /// 飘提示文字
    /// </summary>
    /// <param name="msg"> 飘文字内容 </param>
    /// <param name="showTime"> 显示时间</param>
    /// <param name="showImage"> 时候显示图片</param>
    public virtual void PushMessage(string msg, float showTime, bool showImage)
    {
        Rect startPosition = new Rect(0, 800, 640, 160);
        floatMessage.StartShow(msg, startPosition, showTime, showImage);
    }

    /// <summary>
    /// 飘提示文字
    /// </summary>
    /// <param name="msg"> 飘文字内容 </param>
    /// <param name="startPosition"> 出发位置</param>
    /// <param name="endPosition"> 结束位置</param>
    public virtual void PushMessage(string msg, Rect startPosition, Rect endPosition)
    {
        floatMessage.StartShow(msg, startPosition, endPosition, 2, false, true);
    }

    /// <summary>
    /// 飘提示文字
    /// </summary>
    /// <param name="msg"> 飘文字内容 </param>
    /// <param name="endPosition"> 飘到位置</param>
    public virtual void PushMessage(string msg, Rect endPosition, bool drop)
    {
        // `drop` stays set on the shared `floatMessage` after this call; the other `PushMessage`
        // overloads do not reset it.
        floatMessage.drop = drop;
        floatMessage.StartShow(msg, endPosition, 2, false);
    }

    /// <summary>
    /// 降场景提示文字
    /// </summary>
    /// <param name="msg"> 内容</param>
    /// <param name="startPosition"> 飘出位置</param>
    /// <param name="endPosition"> 飘入位置</param>
    public virtual void PushScenceMessage(string msg, Rect startPosition, Rect endPosition)
    {
        scenceMessage.StartShow(msg, startPosition, endPosition, 2, false, true);
    }


    void ReportPVE()
    {
        March.instance().showReport();
    }

    /// <summary>
    /// 调用指定方法
    /// </summary>
    /// <param name="invokeTypre"> 方法种类</param>
    public virtual void InvokeFunc(int invokeTypre)
    {
        int type = invokeTypre;
        switch (type)
        {
            case 1:
                this.Invoke("ReportPVE", 2);
                break;
        }
    }
	
	//取得界面转换状态
	public virtual MENUSTATE GetTranState()
	{
		return state;
	}


    /// <summary>
    /// 静态方法 显示错误信息
    /// </summary>
    /// <param name="msg">错误信息</param>
    /// <param name="errorCode">错误类型</param>
    /// <param name="retryFunc"> 重连方法</param>
    public static void retryDlg(string msg, string errorCode, ICallable retryFunc)
    {
        string error_msg;
        if (errorCode == SELSARENNet.NET_ERROR)
            error_msg = Data.getArString("Error.Network_error");
        else
            error_msg = (UnityNet.localError(errorCode, msg, null));

        if (error_msg != null)
            ErrorMgr.instance().PushError(string.Empty, error_msg, false, Data.getArString("FTE.Retry"), retryFunc);
    }

    /// <summary>
    /// 得到指定的菜单界面
    /// </summary>
    /// <param name="name">菜单名字</param>
    /// <returns>菜单界面</returns>
    public override IMenu GetMenu(string name)
    {
        if (!menuArray.ContainsKey(name))
        {
            loadMenu(name);
        }
        return menuArray[name] as IMenu;
    }

    public virtual void OnDestroy()
    {
        KChatBarMgr.closeChatBar();
    }


    /// <summary>
    /// 初始化图片数字贴图
    /// </summary>
    public virtual void InitImageNumberTexs()
    {
        string szTable = "abcdefghigklmnopqrstuvwxyz";
        if (imageNumberTexs == null || imageNumberTexs.length == 0)
        {
            imageNumberTexs = new Array();
            for (int i = 0; i < szTable.Length; i++)
            {
                Texture tex = Resources.Load("Textures/UI/Characters/" + szTable[i]) as Texture;
                imageNumberTexs.Add(tex);
            }     
            for (int i = 0; i < 10; i++)
            {
                Texture tex = Resources.Load("Textures/UI/Characters/p" + i) as Texture;
                imageNumberTexs.Add(tex);
            }
        }
    }

    /// <summary>
    /// 重新加载游戏
    /// </summary>
    public virtual void DisplayReloadGame()
    {
        pop2Menu("MainChrom");

        NetConnectMenu p_menu = (NetConnectMenu)GetMenu("NetConnectMenu");
        p_menu.SetLoadingDisplay();

        netBlock = true;
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public virtual void DisplayStartGame()
    {
        NetConnectMenu menu_instance = (NetConnectMenu)GetMenu("NetConnectMenu");
        menu_instance.Reset();

        SwitchMenu("MainChrom", null);
        netBlock = false;
    }

    /// <summary>
    /// Pops the top menu, which is the quit confirmation while it is showing.
    /// </summary>
    private void CloseQuitDialog()
    {
        this.PopMenu(string.Empty);
    }

	/// <summary>
	/// An empty name and "default_transition" both give `default_trans`, and so does any name not
	/// in `transitionTable`.
	/// </summary>
	protected override Transition GetTransition(string name)
	{
		if (name == string.Empty || name == "default_transition") {
			return default_trans;
		} else {
			Transition transition = transitionTable[name] as Transition;
			return (transition != null ? transition : default_trans);
		}
	}

    /// <summary>
    /// 强制输入验证码界面
    /// </summary>
    /// <param name="tipMsgKey">提示信息</param>
    /// <param name="ok">回调方法</param>
    public virtual void PushConfirmCodeDialog(string tipMsgKey, ICallable ok)
    {
        float btnYPos = 82.8f;
        float msgYPos = 158.1f;

        int repCode = UnityEngine.Random.Range(1000, 9999);
        EventDoneDialog dialog = MenuMgr.instance.getEventDoneDialog();
        Hashtable table = null;
        dialog.DisableLabels();
        dialog.extraLabe.txt = Data.getArString(tipMsgKey, new int[] { repCode });
        dialog.inputTextLabel.txt = string.Empty;
        ICallable okFUnc = new CallableAction((result) =>
        {
            string input = dialog.inputTextLabel.txt;
            if (input == repCode.ToString())
                ok.Call(new object[0]);
            else
                ErrorMgr.instance().PushError(string.Empty, Data.getArString("Gear.InputRetry"));
        });
        table = new Hashtable()
        {
            {"Msg", Data.getArString(tipMsgKey, new int[]{repCode})},
            {"isShowCloseButton", true},
			{"isShowInputText",true},
            { "btnHandler", okFUnc },
            {"btnTxt",Data.getArString ("Common.OK_Button")},
        };
        dialog.setLayout(560, 360);
        dialog.setMsgLayout((int)btnYPos, (int)msgYPos, 390, 300);
        dialog.setIconLayout(220, 213, 75, 127);
        dialog.btnConfirm.rect = new Rect(140, 251f, 280, 80);

        StartCoroutine(OpenInputPage(table));
    }

    /// <summary>
    /// Waits for `Show` because `PushEventDoneDialog` pushes straight away without waiting.
    /// </summary>
    IEnumerator OpenInputPage(Hashtable _table)
    {       
        
        while (MenuMgr.instance.GetTranState() != MENUSTATE.Show)
            yield return null;
        MenuMgr.instance.PushEventDoneDialog(_table);
    }

    /// <summary>
    /// Adapts an `Action&lt;object&gt;` to `ICallable`. `Call` passes only the first argument, or
    /// null for a null or empty array, and always returns null; `Call(new object[0])` runs the
    /// action with null.
    /// </summary>
    private class CallableAction : ICallable
    {
        private System.Action<object> action;

        public CallableAction(System.Action<object> action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action(args != null && args.Length > 0 ? args[0] : null);
            return null;
        }
    }
}
