/*
 * Runs the client's startup and top-level game loop as a Unity component, and keeps the player's
 * seed, a server-sent HashObject that many methods read. Start begins a chain of callbacks:
 * firstRequire and serverTimeOk lead to Signup, signupOk stores server switches and asks for the
 * seed, and getSeedOk parses the seed, picks the current city and opens sockets. OnFTEInited
 * starts the init coroutine, which waits for config files, initializes game systems and loads the
 * saved scene level; onLevelLoaded then removes the loading screen and starts the one-second tick.
 * The class also receives native callbacks for payments, input boxes, sharing and Game Center,
 * sends map taps to the current level controller, and switches cities and scene levels.
 * restartGame runs the registered restart callbacks newest first, frees shared managers and
 * reloads scene 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using OTA;
using fortress;
using Debug = UnityEngine.Debug;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

/// <summary>
/// The live instance is held in singleton and returned by instance(). Awake sets it and restartGame
/// clears it, so instance() returns null before Awake and after a restart.
/// </summary>
[Serializable]
public class GameMain : fortress.GameMainCS
{
	#region Public and private variables

	[NonSerialized]
	private static GameMain singleton;
	/// <summary>
	/// Screen size divided by a 640 by 960 reference layout; both values are set in Start.
	/// </summary>
	[NonSerialized]
	public static float horizRatio;
	[NonSerialized]
	public static float vertRatio;
	/// <summary>
	/// Camera positions read from PositionData in init. The FTE variants are used while the
	/// tutorial manager exists and has not finished.
	/// </summary>
	[NonSerialized]
	public static Vector3 cityCameraPos;
	[NonSerialized]
	public static Vector3 fieldCameraPos;
	[NonSerialized]
	public static Vector3 laketownCameraPos;

	/// <summary>
	/// Seed entry of the city being shown. Field 0 holds its id, field 1 its name, fields 2 and 3
	/// its map coordinates and field 6 its order, as the lookups in this class read them.
	/// </summary>
	private HashObject currentcityinfo;
	private System.Threading.Thread saveStrThread;

	/// <summary>
	/// Server snapshot set in getSeedOk. Most getters index into it without a null check, so they
	/// must not run before the seed arrives.
	/// </summary>
	private HashObject seed;

	/// <summary>
	/// Taken from the signup reply. When present, it is shown by openLoginAwards after the tutorial
	/// step, unless a new tutorial is running.
	/// </summary>
	private HashObject	loginAwards;
	
	//rate
	private String	raterUrl;												
	/// <summary>
	/// rateActive block from the signup reply, handed to CheckAndOpenRaterAlert in OnFTEComplete.
	/// </summary>
	private HashObject raterParams;
	
	/// <summary>
	/// Holds a realtimeSinceStartup mark, set when the seed arrives and on pause. In onLevelLoaded
	/// and on resume it is used to add the elapsed seconds to gameTime.
	/// </summary>
	private double deltaTime;
	/// <summary>
	/// True from Start until the first onLevelLoaded finishes its one-time work, such as pushing
	/// MainChrom, starting the tutorial and starting the tick.
	/// </summary>
	private bool	comeFromLoading;
	
	//Network
	[Serializable]
	public class SignInfo
	{
		public string userName;
		public int userID;
		public int worldID;
		public int allianceID;

		/// <summary>
		/// Ids start at -1 so an empty record is not mistaken for id 0. InitUserInfo fills the
		/// record from the seed before the sockets register the user.
		/// </summary>
		public SignInfo()
		{
			userID = -1;
			worldID = -1;
			allianceID = -1;
		}
	}
	/// <summary>
	/// Id of the shown city, kept in step with curCityOrder by getSeedOk and changeCity.
	/// </summary>
	private int curCityId;
	/// <summary>
	/// Last coordinate found by getCurCityCoor, which writes it as a side effect.
	/// </summary>
	private Vector2 curCityCoor;
	/// <summary>
	/// City camera scale, loaded from Datas in init. GetScaleFactor returns it for the city level,
	/// and saveData writes the live value back.
	/// </summary>
	private float cityScaleFactor;
	
	//level management
	private bool socketInitOK;
	/// <summary>
	/// Set by InitHttpChat. Update ticks ChatData only while the chat socket is off and this flag
	/// is true; restartGame clears it.
	/// </summary>
	private bool chatInitOK;
	/// <summary>
	/// Level the caller asked for before ToSceneLevel remapped it. loadLevel and onLevelLoaded
	/// compare it with the loaded level to decide when to move the camera to the field center.
	/// </summary>
	private int targetSceneLevel;
	public ErrorMgr errorMgr;
	
	public FTEMgr fteMgr;
	public CloudMgr cloudMgr;
	public RainMgr rainMgr;
	/// <summary>
	/// Set at the end of init. It gates saving on pause, building-start animations, warm-start
	/// checks and deep links.
	/// </summary>
	private bool initOver=false;
	
	/// <summary>
	/// Static, so it keeps its value across restartGame. It is reported with the session time and
	/// becomes false after the first resume or restart.
	/// </summary>
	[NonSerialized]
	private static bool coldStart = true;
    
	private bool downLoadStrFail;
	
	#region Loading
	/// <summary>
	/// LoadingCamera object. onLevelLoaded destroys it once loading is done, and
	/// CoProcessLoadingProgress brings the loading scene back for lake town bundle loads.
	/// </summary>
	private GameObject loadingCameraObj;
	private Loading loading;
	#endregion

	/// <summary>
	/// True while the loading screen is shown for a level switch rather than for startup. In this
	/// mode the bar follows the download progress.
	/// </summary>
	private bool isShowLoadingOnly;
	/// <summary>
	/// True when the player has a Privetor id, or after LoginSucess or AccountOk. AccountUpdate
	/// clears it.
	/// </summary>
	private bool bLogin;
	public bool showLogin = false;
	private SignInfo userInfo;
	
	/// <summary>
	/// Set once the native side reports a payment under verification. While it is set, OpenRedeem
	/// and OpenBeginnerOffer do nothing.
	/// </summary>
	private bool hasPaymentQueue;
	/// <summary>
	/// Session time is reported on pause only after signup has succeeded.
	/// </summary>
	private bool signupOver;
	private bool EnableChartboost;
	//analytics
	private long  backgroundTime = 0;
	/// <summary>
	/// Holds the start mark of a session and, after a pause, its length in seconds. The length is
	/// sent together with isFirstSession and coldStart.
	/// </summary>
	private long sessionTime;
	/// <summary>
	/// True when the tutorial had not been started at launch. It is cleared on the first resume.
	/// </summary>
	private bool isFirstSession;
	
	//map center
	private int mapInitCenterX = 0;
	/// <summary>
	/// World map center used when the world level loads. It starts at the current city's
	/// coordinates and is moved by moveCityTo, gotoMap and changeCity.
	/// </summary>
	private int mapInitCenterY = 0;
	
	//loading tips
	private string gametip = string.Empty;
	
	/// <summary>
	/// Starts true, so setScenceLevel does not start mine updates until OnFTEComplete records
	/// whether this session went through the tutorial.
	/// </summary>
	private bool 			fromFTE = true;
	
	//PrefStat
	public long 		loadingTime;
	/// <summary>
	/// Wall-clock mark in seconds that getPrefStatus measures from. Each measurement is appended to
	/// _PrefStatus, which ReportPrefStatus sends.
	/// </summary>
	private long 		startTime;
	private UnityScript.Lang.Array _PrefStatus;
	/// <summary>
	/// Set at the end of OnFTEComplete. DeepLinkPopup waits for it.
	/// </summary>
	private bool fteComplete;
	
	/// <summary>
	/// Arguments saved by SetGetMoreSlotParams for the delayed RepeatGetMoreSlot call. While
	/// g_blockName is null, nothing has been saved and MapAttackRefresh does nothing.
	/// </summary>
	private UnityScript.Lang.Array g_blockName;
	private ICallable g_okFunc;
	private ICallable g_errorFunc;
	private bool g_Istest;
	private int g_order;
	private bool g_forceConnectMenu;
	/// <summary>
	/// From the signup reply. For new users the castar switch in the seed is set to 0, and the
	/// sell-item data is requested after the tutorial step.
	/// </summary>
	private bool isNewUser = false;
	
	/// <summary>
	/// Offer payload built by checkBeginnerOffer or checkOfferToolThree. The offer pane opened a
	/// few seconds later reads whatever it holds at that moment.
	/// </summary>
	private System.Collections.Hashtable offer2 = new System.Collections.Hashtable();
	/// <summary>
	/// Set while a purchase started by buyAppProduct is pending. Every payment result handler
	/// clears it and lifts the network block that buyAppProduct put up.
	/// </summary>
	private bool isBuyAppProduct = false;
	
	/// <summary>
	/// Counts warm-start retries after errors. At most three retries are made; the count resets on
	/// success or after giving up.
	/// </summary>
	private int warmStartRetryCnt = 0;
	
	/// <summary>
	/// When set, the next saveData skips storing the scene level once and then clears the flag.
	/// </summary>
	public bool ignoreSaveLevel = false;
	
	private bool g_isDisplayBuff = false;
	/// <summary>
	/// Callbacks run by restartGame, newest first, and then cleared. Awake and init add to the
	/// list.
	/// </summary>
	private UnityScript.Lang.Array restartFuncs = new UnityScript.Lang.Array();
	
	#endregion Public and private variables

	#region constructor

	public virtual int curSceneLev()
	{
		return this.curSceneLevel;
	}

	// The march panel that shows the alliance's auto-assist march ("onAutoAssistProgress").
	public RallyMarchInfo marchGuildPanel;

	public virtual RallyMarchInfo getMarchGuildPanel()
	{
		return marchGuildPanel;
	}

	public virtual HashObject getSeed()
	{
		return this.seed;
	}

	/// <summary>
	/// Game clock in seconds, shared through GameMainCS.gameTime. It is set from the server and
	/// moved forward by secondUpdate, by onLevelLoaded and on resume.
	/// </summary>
	public static long unixtime()
	{
		return GameMainCS.gameTime;
	}

	public static void adjustUnixtime(long t)
	{
		GameMainCS.gameTime = t;
	}

	/// <summary>
	/// The time now, in step with the server's clock (unixtime).
	/// </summary>
	public virtual long getSyncTime()
	{
		return unixtime();
	}

	public virtual void InitForEditor()
	{
	}

	public static GameMain instance()
	{
		return singleton;
	}
	#endregion Constructor

	#region  get methods
	public virtual int getCurCityId()
	{
		return this.curCityId;
	}

	public virtual int getCurCityOrder()
	{
		return this.curCityOrder;
	}
	
	
	/// <summary>
	/// On scene level 5 the request arguments are stored and one call is scheduled 30 seconds out,
	/// after cancelling any pending call, so only one is ever queued. On other levels the pending
	/// call is just cancelled. RepeatGetMoreSlot does not reschedule itself, so later repeats come
	/// from callers such as MapAttackRefresh.
	/// </summary>
	public virtual void SetGetMoreSlotParams (UnityScript.Lang.Array blockNames, ICallable okCallback, ICallable errorCallback, bool isTest, int order, bool forceConnectMenu)
	{
		if (curSceneLev() == 5) {
			if (IsInvoking ("RepeatGetMoreSlot"))
				CancelInvoke ("RepeatGetMoreSlot");
			g_blockName = blockNames;
			g_okFunc = okCallback;
			g_errorFunc = errorCallback;
			g_Istest = isTest;
			g_order = order;
			g_forceConnectMenu = forceConnectMenu;
			Invoke ("RepeatGetMoreSlot", 30);
		} else {
			if (IsInvoking ("RepeatGetMoreSlot")) {
				CancelInvoke ("RepeatGetMoreSlot");	
			}	
		}
	}
	
	
	/// <summary>
	/// Replays the map-slot request with the arguments saved by SetGetMoreSlotParams.
	/// </summary>
	private void RepeatGetMoreSlot()
	{
		MapView.instance ().getMoreSlots (g_blockName, g_okFunc, g_errorFunc, g_Istest, g_order, g_forceConnectMenu);	
	}
	
	/// <summary>
	/// Runs the saved request now and schedules one more 30 seconds later. Does nothing until
	/// SetGetMoreSlotParams has stored block names.
	/// </summary>
	public virtual void MapAttackRefresh ()
	{
		if (IsInvoking ("RepeatGetMoreSlot")) {
			CancelInvoke ("RepeatGetMoreSlot");	
		}
		if (g_blockName != null) {
			RepeatGetMoreSlot ();
			if (IsInvoking ("RepeatGetMoreSlot")) {
				CancelInvoke ("RepeatGetMoreSlot");	
			}
			Invoke ("RepeatGetMoreSlot", 30);
		}
	}
	
	
	public virtual void CancelRepeatGetMoreSlot ()
	{
		if (IsInvoking ("RepeatGetMoreSlot")) {
			CancelInvoke ("RepeatGetMoreSlot");	
		}
	}

	/// <summary>
	/// Looks up seed cities by keys built from Global._c0 and the indices 0 to Count-1, skipping
	/// null entries. Returns field 6 (order) of the city whose field 0 equals cid, or curCityOrder
	/// when none matches. Example: cities {id 101, order 1} and {id 205, order 2}; cid 205 gives 2,
	/// and cid 999 gives curCityOrder.
	/// </summary>
	public virtual int getCityOrderWithCityId(int cid)
	{
		Hashtable cityHash = seed["cities"].Table;
		int index;
		HashObject cityTileInfo = null;
		for (index = 0; index < cityHash.Count; index++) {
			object cityTileInfoobj = cityHash[Global._c0 + index];
			if (!(cityTileInfoobj is HashObject))
				cityTileInfoobj = RuntimeServices.Coerce(cityTileInfoobj, typeof(HashObject));
			cityTileInfo = (HashObject)cityTileInfoobj;
			if (RuntimeServices.EqualityOperator(cityTileInfo, null)) {
				continue;
			}
			if (Global.INT32(cityTileInfo[Global._c0 + 0]) == cid) {
				return Global.INT32(cityTileInfo[Global._c0 + 6]);
			}
		}
		return curCityOrder;
	}

	/// <summary>
	/// Returns fields 2 and 3 of the matching city as x and y and caches them in curCityCoor. An
	/// unknown id returns Vector2.zero and leaves the cache as it was.
	/// </summary>
	public virtual Vector2 getCurCityCoor(int cityId)
	{
		int cityOrder = getCityOrderWithCityId(cityId);
		Hashtable cityHash = seed["cities"].Table;
		int index;
		HashObject cityTileInfo = null;
		for (index = 0; index < cityHash.Count; index++) {
			object cityTileInfoobj = cityHash[Global._c0 + index];
			if (!(cityTileInfoobj is HashObject))
				cityTileInfoobj = RuntimeServices.Coerce(cityTileInfoobj, typeof(HashObject));
			cityTileInfo = (HashObject)cityTileInfoobj;
			if (RuntimeServices.EqualityOperator(cityTileInfo, null)) {
				continue;
			}
			if (Global.INT32(cityTileInfo[Global._c0 + 0]) == cityId) {
				return (curCityCoor = new Vector2(Global.INT32(cityTileInfo[Global._c0 + 2]), Global.INT32(cityTileInfo[Global._c0 + 3])));
			}
		}
		return Vector2.zero;
	}

	public virtual int getCitiesNumber()
	{
		Hashtable cities = seed["cities"].Table;
		// A null cities table counts as zero cities.
		return ((!RuntimeServices.EqualityOperator(cities, null)) ? cities.Count : 0);
	}
	
	/// <summary>
	/// Enumerates every city value in table order and matches fields 2 and 3, so the result is true
	/// only when (cx, cy) is one of the player's city tiles.
	/// </summary>
	public virtual bool IsMyCity(int cx, int cy)
	{
		Hashtable cities = seed["cities"].Table;
		HashObject info = null;
		DictionaryEntry __item;
		__item = default(DictionaryEntry);
		IEnumerator __enumerator1 = UnityRuntimeServices.GetEnumerator(cities);
		while (__enumerator1.MoveNext()) {
			__item = (DictionaryEntry)__enumerator1.Current;
			object cityItem = __item.Value;
			if (!(cityItem is HashObject))
				cityItem = RuntimeServices.Coerce(cityItem, typeof(HashObject));
			info = (HashObject)cityItem;
			UnityRuntimeServices.Update(__enumerator1, (object)__item);
			if (Global.INT32(info[Global._c0 + 2]) == cx && Global.INT32(info[Global._c0 + 3]) == cy) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Starts with the localized no-name text and replaces it with field 1 of the first city at
	/// (cx, cy). An unknown tile therefore yields that text rather than null.
	/// </summary>
	public virtual string getCityNameByXY(int cx, int cy)
	{
		string cityName = Data.getArString("ModalMessagesViewReports.NoCityName");
		Hashtable cities = seed["cities"].Table;
		HashObject info = null;
		DictionaryEntry __item;
		__item = default(DictionaryEntry);
		IEnumerator __enumerator1 = UnityRuntimeServices.GetEnumerator(cities);
		while (__enumerator1.MoveNext()) {
			__item = (DictionaryEntry)__enumerator1.Current;
			object item = __item.Value;
			if (!(item is HashObject))
				item = RuntimeServices.Coerce(item, typeof(HashObject));
			info = (HashObject)item;
			UnityRuntimeServices.Update(__enumerator1, (object)__item);
			if (Global.INT32(info[Global._c0 + 2]) == cx && Global.INT32(info[Global._c0 + 3]) == cy) {
				object itemValue = info[Global._c0 + 1].Value;
				if (!(itemValue is string))
					itemValue = RuntimeServices.Coerce(itemValue, typeof(string));
				cityName = (string)itemValue;
				break;
			}
		}
		return cityName;
	}

	/// <summary>
	/// Same lookup as getCityNameByXY, but matched on field 0, the city id.
	/// </summary>
	public virtual string getCityNameById(int id)
	{
		string cityName = Data.getArString("ModalMessagesViewReports.NoCityName");
		Hashtable cities = seed["cities"].Table;
		HashObject info = null;
		DictionaryEntry __item;
		__item = default(DictionaryEntry);
		IEnumerator __enumerator1 = UnityRuntimeServices.GetEnumerator(cities);
		while (__enumerator1.MoveNext()) {
			__item = (DictionaryEntry)__enumerator1.Current;
			object item = __item.Value;
			if (!(item is HashObject))
				item = RuntimeServices.Coerce(item, typeof(HashObject));
			info = (HashObject)item;
			UnityRuntimeServices.Update(__enumerator1, (object)__item);
			if (Global.INT32(info[Global._c0 + 0]) == id) {
				object itemValue = info[Global._c0 + 1].Value;
				if (!(itemValue is string))
					itemValue = RuntimeServices.Coerce(itemValue, typeof(string));
				cityName = (string)itemValue;
				break;
			}
		}
		return cityName;
	}

	public virtual string getRaterUrl()
	{
		return raterUrl;
	}

	#endregion get methods

	#region Game

	/// <summary>
	/// Sets singleton and GameMainInstance before anything else, so Start and later native
	/// callbacks can reach this object. The Flags and General restart callbacks are added first, so
	/// they run last during restartGame. The tutorial manager is prepared only while the
	/// application is playing.
	/// </summary>
	public virtual void Awake()
	{
		singleton = this;
		hasPaymentQueue = false;
		GameMainInstance = this;
		downLoadStrFail = false;
		Flags.instance();
		instance().resgisterRestartFunc(ToCallable(Flags.RestartCallback));
		instance().resgisterRestartFunc(ToCallable(General.RestartCallback));
		if (Application.isPlaying) {
			ServiceLocator.EnableFteMgr(true);
			fteMgr = ServiceLocator.GetFteMgr();
			fteMgr.PreInit();
		}
	}
	
	/// <summary>
	/// Sets the game clock to 0 until server time arrives, hooks HandleLog, records the session
	/// start, and prepares clouds, rain and the loading screen. It then computes the screen ratios
	/// and starts the startup chain in firstRequire.
	/// </summary>
	public virtual void Start()
	{
		Global.Log("GameMain start");
		_PrefStatus = new UnityScript.Lang.Array();
		
		GameMainCS.gameTime = 0L;
		comeFromLoading = true; 
		Application.RegisterLogCallback(HandleLog);
		sessionTime = (long)Time.realtimeSinceStartup;
		cloudMgr.init();
		rainMgr.Init();
		InitLoading();
		// Example: a 1080 by 1920 screen gives horizRatio 1.6875 and vertRatio 2.0.
		horizRatio = (float)Screen.width / 640;
		vertRatio = (float)Screen.height / 960;
		UIConstants.Init();
		firstRequire();
		fortress.Payments.PaymentMenuCS.ResetPosition();
	}

	/// <summary>
	/// Expects a LoadingCamera object with a Loading component in the scene. With no such object,
	/// the GetComponent call fails on a null reference.
	/// </summary>
	private void InitLoading()
	{
		loadingCameraObj = GameObject.Find("LoadingCamera");
		loading = (Loading)loadingCameraObj.GetComponent("Loading");
		loading.IsShowLoadingOnly = true;
	}
	
	/// <summary>
	/// Log hook installed in Start and removed in restartGame. Errors, asserts and exceptions go to
	/// the server with a tag for each type; warnings and plain logs return early. The listed
	/// graphics-surface messages and the stale-touch message are still sent, but with tracking
	/// turned off.
	/// </summary>
	public virtual void HandleLog(string logString, string stackTrace, LogType type)
	{
		bool needTracking = true;
		if (logString == "eglMakeCurrent(s_EGLDisplay, EGL_NO_SURFACE, EGL_NO_SURFACE, EGL_NO_CONTEXT): EGL_BAD_DISPLAY: An EGLDisplay argument does not name a valid EGL display connection.") {
			needTracking = false;
		}
		if (logString == "[EGL] Failed to create surface") {
			needTracking = false;	
		}
		if (logString == "[EGL] Error:: EGL_BAD_ALLOC: EGL failed to allocate resources for the requested operation.") {
			needTracking = false;	
		}
		if (logString == "[EGL] Error:: EGL_BAD_NATIVE_WINDOW: A NativeWindowType argument does not refer to a valid native window.") {
			needTracking = false;	
		}
		if (logString == "Stale touch detected!") {
			needTracking = false;
		}
		switch (type)
		{
		    case LogType.Error:
			{
				UnityNet.reportErrorToServer("CLIENT_ERROR", null, null, logString + stackTrace, needTracking);
				break;
			}
		    case LogType.Assert:
			{
				UnityNet.reportErrorToServer("CLIENT_ASSERT", null, null, logString + stackTrace, needTracking);
				break;
			}
		    case LogType.Exception:
			{
				UnityNet.reportErrorToServer("CLIENT_EXCEPTION", null, null, logString + stackTrace, needTracking);
				break;
			}
		    default:
			{
				if(type == LogType.Warning || type == LogType.Log)
				{
					return;
				}
				UnityNet.reportErrorToServer("CLIENT_ASSERT", null, null, logString + stackTrace, needTracking);
				break;
			}
		}
	}

	/// <summary>
	/// Caps the frame rate at 20 and marks the session as first when the tutorial was not started
	/// for this user and world. It then builds the main menu, records how long that took and moves
	/// on to serverTimeOk.
	/// </summary>
	public virtual void firstRequire()
	{
		Application.targetFrameRate = 20;
		
		bool isStartFTE = FTEMgr.isUserStartFTE(Datas.instance().tvuid(), Datas.instance().worldid());
		
		isFirstSession = !isStartFTE;
		
		// Ticks since year 1, converted to whole seconds. Only the difference between two such
		// marks is ever used.
		startTime = (long)new System.TimeSpan(System.DateTime.Now.Ticks).TotalSeconds;
		MenuMgr.instance.InitMainMenu();
		
		getPrefStatus("InitMainMenu");
		
		startTime = (long)new System.TimeSpan(System.DateTime.Now.Ticks).TotalSeconds;
		// Each load milestone is sent once. The call runs only while the stored progress value is
		// below the milestone, and the value is then raised to it, so later launches skip it.
		if (Datas.instance ().getMobileLoadBI () < 10001001) {
			UnityNet.SendPreLoadBI (100, 0, 100, 10001001);
			Datas.instance ().setMobileLoadBI (10001001);
		}

		raterUrl = Data.RaterUrl;
		
		if (loading) {
			loading.SetMessage (Data.getArString ("Loading.Connect_Server"));
		}

		serverTimeOk ();
	}

	/// <summary>
	/// Takes the game clock from Data.GameTime, seeds UnityNet with it, sends the next load
	/// milestone and starts signup. The loading bar jumps to 70 percent here.
	/// </summary>
	private void serverTimeOk()
	{
		if (loading) {
			loading.setLoadPercent(70);
		}
		
		GameMainCS.gameTime = (long)Data.GameTime;
		UnityNet.initGameNumber(GameMainCS.gameTime);
		if (Datas.instance().getMobileLoadBI() < 10001002) {
			UnityNet.SendBI(100, 100, 10001002);
			Datas.instance().setMobileLoadBI(10001002);
		}

		Signup();
	}
	
	/// <summary>
	/// Signup passes -1 as its first argument. Success goes to signupOk; failure goes to
	/// signupError, whose retry dialog repeats the same call.
	/// </summary>
	public virtual void Signup()
	{
		UnityNet.signup(-1, ToCallable(new Action<HashObject>(this.signupOk)), ToCallable(new Action<string, string>(this.signupError)));
	}


	public virtual void setRainEffect(bool _enable)
	{
		rainMgr.SetDisable(!_enable);
	}
	
	/// <summary>
	/// Only the city level's scale is saved; calls for other levels are ignored.
	/// </summary>
	private void SetScaleFactor(int level, float value)
	{
        if (level == CITY_SCENCE_LEVEL) 
		{
			Datas.instance().setCityScale(value);
        }
	}

	/// <summary>
	/// The city level returns the loaded city scale; every other level uses a fixed 3.
	/// </summary>
	private float GetScaleFactor(int level)
	{
		return level == CITY_SCENCE_LEVEL ? getCityScaleFactor() : 3f;
	}

	/// <summary>
	/// main logic for level control
	/// </summary>
	protected virtual void OnLevelLoaded(int level, fortress.Map.ILevelController controller)
	{
		StartCoroutine(onLevelLoaded(level, controller));
	}
	
	/// <summary>
	/// Called for each loaded level. The world level recenters on mapInitCenter and, on the first
	/// load only, refreshes mines every 30 seconds after a 2-second delay; other levels get the
	/// scale of the saved level. While a LoadingCamera exists, it waits for the loading bar and the
	/// config files before removing the loading screen and the prelude. The first load then pushes
	/// the main chrome, starts the tutorial, sends login statistics and starts the one-second tick.
	/// </summary>
	public virtual System.Collections.IEnumerator onLevelLoaded(int level, fortress.Map.ILevelController levelController)
	{
		var controller = levelController.GetGameObject().GetComponent<fortress.Map.GestureController>();
		var savedLevel = Datas.instance().scencelevel();
		if (level == WORLD_SCENCE_LEVEL)
		{
			var worldController = levelController as fortress.Map.IWorldController;
			if (!ReferenceEquals(worldController, null))
			{
				worldController.Search(mapInitCenterX, mapInitCenterY);
				if (comeFromLoading)
					InvokeRepeating ("UpdateMineTiles", 2, 30);
			}
		}
		else
		{
			//To prevent direct scale_factor, use this wrapper method
			controller.SetCurScaleFactor(GetScaleFactor(savedLevel));
		}
		
		loadingCameraObj = GameObject.Find("LoadingCamera");
		if (loadingCameraObj != null)
		{
			Global.Log("loading 100");
			loading.setLoadPercent(100);
			// Checked once per frame, so the screen stays up until the bar has finished and every
			// config flag and the seed are in place.
			while (!(loading.finished() && configFilesReady()))
				yield return null;
			
			loading.Release();
			// The prelude (level 0, under this level loaded over it) with its race choice goes with the loading.
			Prelude prelude = FindObjectOfType(typeof(Prelude)) as Prelude;
			if (prelude != null)
			{
				prelude.Release();
				Destroy(prelude.gameObject);
			}
			Destroy(loadingCameraObj);
			loadingCameraObj = null;
			loading = null;
			GCMan.EnableGC(false);
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Global.Log("loading release");
		}
		if (comeFromLoading)
			NativeCaller.getInstance().ClearLocalNotification();
		
		if (!ReferenceEquals(levelController, null))
		{
			SingletonCS<fortress.Map.LevelControllerManager>.Instance.SwitchToLevel(level);
			// When the field level was requested but a different level loaded, the building
			// controller moves to the field center without animation, because ToSceneLevel loads
			// the level below the field level.
			if (level != targetSceneLevel && targetSceneLevel == FIELD_SCENCE_LEVEL)
			{
				var buildingController = levelController as fortress.Map.IBuildingController;
				if (!ReferenceEquals(buildingController, null))
					buildingController.MoveToFieldCenter(false);
			}
			targetSceneLevel = level;
		}
		
		setScenceLevel(level);
			
		Data.ShowLoading = false;
		if (isShowLoadingOnly)
			isShowLoadingOnly = false;
		if (MenuMgr.instance.IsHiding)
			MenuMgr.instance.IsHiding = false;
 		if (comeFromLoading)
		{
			// With a forced world-merge redirect, the merge menu opens and the rest of the
			// first-load work, including the tick and the timing report, is skipped.
			// comeFromLoading then stays true.
			if (fortress.WorldMerge.WorldMergeMan.GetInstance().ForceRedirect)
			{
				fortress.WorldMerge.WorldMergeMan.GetInstance().OpenWorldMergeMenu(true);
				yield break;			
			}
			
			MenuMgr.instance.PushMenu("MainChrom", null, "trans_immediate");
			fte_startFTE();
			LevelUp.instance().check();
			
			PlaySceneMusic(level);
			comeFromLoading = false;
			// deltaTime held the moment the seed arrived, so the seconds spent loading since then
			// are added to the server clock. Example: seed at 12.0 s and level ready at 20.5 s
			// adds 8 seconds.
			deltaTime = Time.realtimeSinceStartup - deltaTime;
			GameMainCS.gameTime += (long)deltaTime;
		 	// Seconds since launch minus the time spent in the background, sent as the login load
		 	// time.
		 	long loadTime = (long)(Time.realtimeSinceStartup - (float)backgroundTime);
			
			// Login report: login count, load seconds as text, 1 if the tutorial has not been
			// started, and 1 on local-network reachability, otherwise 0 for each flag.
			UnityScript.Lang.Array param = new UnityScript.Lang.Array();
			param.Add(Datas.instance().getLoginCnt());
			param.Add(loadTime + string.Empty);
			param.Add(FTEMgr.isUserStartFTE(Datas.instance().tvuid(), Datas.instance().worldid()) ? 0 : 1 );
			param.Add(Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork ? 0 : 1 );
			UnityNet.loginSuccess(param, null, null);
			Datas.instance().setLoginCnt(0);
			
			// The one-second tick starts here, so gameTime does not advance through secondUpdate
			// before the first level is ready.
			InvokeRepeating("secondUpdate", 1.0f, 1.0f);
			Invoke("reportSavedErrorToServer", (float)10);
			FreeRAM();
			rainMgr.SetDisable(true);
		} 
		// Timing of the whole load is recorded on each level load, and the collected entries are
		// sent 30 seconds later.
		getPrefStatus("AllLoadingTime");
		Invoke("ReportPrefStatus",30);
	}
	
	public virtual void logoutGameServices(string message)
	{
		// Refreshes the GameCenterId sub-menu only when the player settings menu exists and has it
		// on top.
		PlayerSetting setting = MenuMgr.getInstance().GetMenu("PlayerSetting") as PlayerSetting;
		if(setting)
		{
			GameCenterId gc = ((ComposedMenu)setting).GetTopSubMenu() as GameCenterId;
			if(gc)
			{
				gc.initUIViewAndTexts();					
			}			
		}
	}


	/// <summary>
	/// Gesture delegate: map gestures are allowed only when a menu manager exists and it says the
	/// map can be touched.
	/// </summary>
	private bool IsAllowGestureInput()
	{
		var isOk = false;
		if (MenuMgr.instance != null)
		{
			isOk = MenuMgr.instance.CanTouchMap();
		};
		
		return isOk;
	}
	
	/// <summary>
	/// Gesture callback that resets the tip tutorial to step 0 on a map touch and returns false.
	/// </summary>
	private bool TouchGestureCB()
	{
		ServiceLocator.GetTipFteMgr().SetStep(0);
		return false;
	}
	
	/// <summary>
	/// Rejects a gesture that starts over the chrome: x beyond and y below the progress area's
	/// top-left point, or the show/hide button, or, off the world level, the alert, buff, offer or
	/// mini-game buttons. The counter matters only as zero or nonzero.
	/// </summary>
	private bool IsInvalidGestureInput(Vector2 position)
	{
		var topLeft = new Vector2();
		if(MenuMgr.instance.MainChrom != null)	
			topLeft = MenuMgr.instance.MainChrom.getProgressAreaTopLeft();
		var b = (curSceneLev() != GameMainCS.WORLD_SCENCE_LEVEL);
		var cnt = 0;
		if (position.x > topLeft.x && position.y < topLeft.y)
			cnt++;
		if(MenuMgr.instance.MainChrom.isClickShowHide(position))
			cnt++;
		if(b) 
		{
			if (MenuMgr.instance.MainChrom.isClickAlert(position))
				cnt++;
			if(MenuMgr.instance.MainChrom.isClickBuff(position))
				cnt++;
			if(MenuMgr.instance.MainChrom.isClickOffer(position))	
				cnt++;
			if (MenuMgr.instance.MainChrom.isClickMiniGames(position))
				cnt++;
		}
	
		if (cnt > 0)
		{
			Debug.Log("value of Invalid is " + cnt);
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Repeating mine refresh. It does nothing when no world controller is registered.
	/// </summary>
	private void UpdateMineTiles()
	{
		var wc = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(wc, null))
			wc.UpdateMines();
	}
	
	/// <summary>
	/// Success callback of the payment-list request made in recoverBuyObserver. Amazon builds
	/// recover through the Amazon payment helper; other builds ask the native side to check
	/// packages and fetch purchases.
	/// </summary>
	private void recoverPaymentObserver(HashObject result)
	{
		if (Data.GetPlatform() == Data.AppStore.Amazon)
		{
			AmazonPayment.getInstance().recoverPayment();			
		}
		else if (BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
		{
			AmazonPayment.getInstance().recoverPayment();
		}
		else
		{
			NativeCaller.getInstance().ItunesCheckPackages();
			NativeCaller.getInstance().GetPurchase();
		}
		
	}
	
	/// <summary>
	/// Sends the error log stored by Datas 10 seconds after the first load, with tracking off. An
	/// empty log sends nothing.
	/// </summary>
	private void reportSavedErrorToServer()
	{
		string errorMessage = Datas.instance().getErrorLog();
		if(string.IsNullOrEmpty(errorMessage) || errorMessage.Length <= 0)
			return;
		UnityNet.reportErrorToServer("CLIENT_SAVED_ERROR_LOG", null,null, errorMessage, false);	
	}
	
	public virtual string GetTips()
	{
		return this.gametip;
	}
	
	/// <summary>
	/// Reads the signup reply: stores the world, user, race and server data in Datas, sets the
	/// loading tip, socket hosts and switches, 3D map mode and log switch, then requests the seed,
	/// which continues in getSeedOk. Several entries are read with .Value or casts and no null
	/// check, so the reply must carry tvuid, worldid, race, nanigid, loadingTips,
	/// clientData.mobileid and, on Android, androidHeight.
	/// </summary>
	public virtual void signupOk(HashObject result)
	{
		string platformString = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
			platformString = "Google";
		else if(RuntimePlatform.IPhonePlayer == Application.platform)
			platformString = "appstore";
		
		NativeCaller.getInstance().WeltevelLogin(Global.GetString(result["tvuid"]), platformString);

		HashObject world = result["worldid"];
		loginAwards = result["loginAwards"];
		
		int worldid	= Global.INT32(world[Global._c0 + 0]);
		int tvuid = Global.INT32(result["tvuid"]);
		int race  = Global.INT32(result["race"]);
		raterParams = result["rateActive"];
		string nanigid = result["nanigid"].Value as string;
		
		if (!ReferenceEquals(result["chartboost"], null))
			EnableChartboost = (bool)result["chartboost"].Value;
		
		isNewUser = Global.ToBool(result["newuser"]);
		Datas datas = Datas.instance();
		gametip = (string)result["loadingTips"].Value;
		
		// The tip shows only when the loading screen still exists and the server sent a non-empty
		// tip.
		if(loading != null && gametip != string.Empty)
		{
			loading.bTipFromServer = true;
			loading.SetMessage2(gametip);				
		}

		Global.Log("SetMessage2");

		UnityNet.setWorldId(worldid);
		datas.SaveServerDataForClient (result);
		Global.Log("setWorldId");

		if(Application.platform == RuntimePlatform.Android)
			AndroidChat.SetBackendHeight(Global.INT32(result["androidHeight"]));
		string tvuidStr = tvuid.ToString();
		datas.setTvuid(tvuid);
		Global.Log("setTvuid");
		datas.setWorldid(worldid);
		Global.Log("setWorldid");
		datas.setRaceId(race);
		datas.InitPositionConfig();
		Global.Log("setRaceId");
		string mobileId = (string)result["clientData"]["mobileid"].Value;
		SELSARENNet.changeMobileId(mobileId);
		CheckGds.GetInstance().startCheckGds(result);

		Data.bChatSocket = false;
		// The chat socket is on only when its switch is the string "1". Host and port are stored
		// whenever the chat block exists, even while the switch is off.
		if(result["socket"] != null && result["socket"]["chat"] != null)
		{
			if(RuntimeServices.EqualityOperator("1", result["socket"]["chat"]["switch"].Value))
				Data.bChatSocket = true;
				
			Data.chatServerIP = (string)result["socket"]["chat"]["host"].Value;
			Data.chatServerPort = Global.INT32(result["socket"]["chat"]["port"].Value);
		}
			
		Data.bSpinnerSocket = false;
		// The spinner socket needs its own switch and also the chat socket to be on.
		if(result["socket"] != null && result["socket"]["spinner"] != null && Data.bChatSocket && RuntimeServices.EqualityOperator("1", result["socket"]["spinner"]["switch"].Value))
			Data.bSpinnerSocket = true;

		Data.bSysSocket = false;
		if(result["socket"] != null && result["socket"]["system"] != null)
		{
			if(RuntimeServices.EqualityOperator("1", result["socket"]["system"]["switch"].Value))
				Data.bSysSocket = true;
				
			Data.sysServerIP = (string)result["socket"]["system"]["host"].Value;
			Data.sysServerPort = Global.INT32(result["socket"]["system"]["port"].Value);
		}

		// Server map mode: 0 means 2D, 1 means 3D without map effects, 2 means 3D with effects.
		// Other values leave Data.b3D as it was.
		int map3DSetting = 0;
		if (!ReferenceEquals(result["3dmap"], null))
		{
			map3DSetting = Global.INT32(result["3dmap"].Value);
			if (map3DSetting == 0)
				Data.b3D = false;
			else if (map3DSetting == 1)
			{
				Data.b3D = true;
				Data.bShowMapEffect = false;
			}
			else if (map3DSetting == 2)
			{
				Data.b3D = true;
				Data.bShowMapEffect = true;
			}
		}

		if (!ReferenceEquals(result["gfxEnabled"], null))
		{
			var gfx = result["gfxEnabled"].Value;
			fortress.Map.GfxSwitch.UpdateByServer((bool)gfx);
			fortress.Map.DayNightSwitch.UpdateByServer((bool)gfx);
		}

		// When the client map setting is open, the player's choice (1 means 3D) overrides the
		// server. Otherwise the server mode is saved as the client choice, capped at 1, so mode 2
		// is saved as 1 and mode 0 as 0.
		if (Data.GetOpenClientMapSetting() == 1)
			Data.b3D = Data.GetClientMapSetting() == 1 ? true : false;
		else
			Data.SetClientMapSetting(map3DSetting < 1 ? map3DSetting : 1);
		
		MessageDAO.SetMessageReady();
		
		// Normal error reporting defaults to on when the reply has no logSwitcher entry.
		UnityNet.setReportNormalErrorToServer( (bool)( (ReferenceEquals(result["logSwitcher"],null) ) ? true : result["logSwitcher"].Value ));
		
		signupOver = true;
		
		// A player who has become a user gets the reply's top-level mobileid as well, applied
		// after the clientData one.
		if (Datas.instance().IsBecomeUser() && !ReferenceEquals(result["mobileid"], null))
		{
			string id = (string)result["mobileid"].Value;
			SELSARENNet.changeMobileId(id);
		}
		if (Datas.instance().getUserLoadBI() < 10001003) {
			UnityNet.SendBI(100, 100, 10001003);
			Datas.instance().setUserLoadBI(10001003);
		}
		
		// Popups are allowed from here on; restartGame turns them off again.
		PopupMgr.Instance.SetCanPopWindow(true);
		UnityNet.getSeed(tvuid, new Action<HashObject>(this.getSeedOk), new Action<string, string>(this.getSeedError));

		// Optional block: when present it sets up the other levels in LocaleUtil, and its pid, if
		// any, is passed to the native tracking call.
		HashObject otherLevelsInfo = result["otherLevels"];
		if (!ReferenceEquals(otherLevelsInfo, null))
		{
			LocaleUtil.getInstance().initOtherLevels(otherLevelsInfo);
			if (!ReferenceEquals(otherLevelsInfo["pid"],null))
				NativeCaller.getInstance().DoLinkOtherLevelsTrackingId(otherLevelsInfo["pid"].Value as string);
		}
		SignUpCalendar.Init(null);
	}

	public virtual bool checkWorldMap()
	{
		return MapData.getInstance().m_Loaded;
	}
	
	public virtual void fte_checkDataStatus()
	{

	}

	public virtual void OnFTEInited()
	{
		// Starts the init coroutine, which waits for the config files and the seed before building
		// the game systems.
		StartCoroutine(init());
	}

	/// <summary>
	/// Runs after the tutorial. Players who did the tutorial and have no Privetor id get the player
	/// settings screen; everyone else gets the gamble, offer and sign-in prompts.
	/// </summary>
	public virtual void OnFTEComplete(bool didFTE)
	{
		ServiceLocator.GetTipFteMgr().Init();
		// A missing string file falls back to the race's default strings and warns the player.
		if (!Datas.instance().IsStrGDSFileExist())
		{
			Datas.instance().LoadCurrentRaceDefaultString();
			ErrorMgr.instance().PushError("", Data.getArString("Common.DownloadStrFail"));
		}
		// Recenters the map on the current city, so currentcityinfo must already have been set by
		// getSeedOk or changeCity.
		mapInitCenterX = Global.INT32(currentcityinfo[Global._c0 + 2]);
		mapInitCenterY = Global.INT32(currentcityinfo[Global._c0 + 3]);	
		
		if (EnableChartboost == true)
			NativeCaller.getInstance().ChartboostShowInterstitial(LocaleUtil.ChartboostHash);
		// Schedules the first seed refresh 30 seconds out, replacing any pending one.
		invokeUpdateSeedInTime(30);
		// A new tutorial that blocks menu events also counts as having done the tutorial.
		didFTE = didFTE || ServiceLocator.GetNewFteMgr().IsForbidMenuEvent;
		fromFTE = didFTE;
		if (didFTE) {
			NativeCaller.getInstance().TrackAction("FTEOver");
			NativeCaller.getInstance().TrackFTEComplete();
		}
		else//OnNormalLogin
		{
			Invoke("OpenShareMenu", 4.0f);
			NativeCaller.getInstance().RoleLogin(Datas.instance().tvuid().ToString(),Datas.instance().worldid().ToString(),SELSARENPlayer.CurrentPlayer.Title);
		}
		
		// A Privetor id of 0 means none has been set.
		if (didFTE && (int)Datas.instance().getPrivetorId() == 0) {
			OpenPlayerSetting();
			PrivetorId.BIPosition = 1;
			Invoke("FreeRAM",3.0f);
			PlaySceneMusic(curSceneLevel);
			Datas.instance().setFteEndTime(DateTime.Now.Ticks);
		}
		else
		{
			Invoke("OpenGamble", 2.0f);
			// The beginner offer wins over the Privetor id prompt. Its pop time is saved so that
			// checkBeginnerOffer holds it back for the next day.
			if (checkBeginnerOffer()) {
				long tmpun = unixtime();
				Datas.instance().setBeginnerOfferPopTime(tmpun);
				Payment.setCurNoticeType(3);
				Invoke("OpenRewardOffer", 3.0f);
			} else if (needPopupPrivetorId()) {
				OpenPlayerSetting();
				PrivetorId.BIPosition = 2;
			} else {
				// With no offer and no prompt, iOS authenticates with Game Center, while Android
				// only enables it.
				if (RuntimePlatform.IPhonePlayer == Application.platform) {
					GameCenterHelper.Authenticate();
				} else if (RuntimePlatform.Android == Application.platform) {
					GameCenterHelper.SetEnable (true);
				}
			}
			checkOfferToolThree();
		}
		if (loginAwards != null && !ServiceLocator.GetNewFteMgr().IsDoingFte)
			Invoke("openLoginAwards", 2.0f);
		// When the seed's popDennys flag is true, the redeem dialog opens after 4 seconds, unless
		// a payment is under verification.
		if (seed["popDennys"] != null && RuntimeServices.ToBool(seed["popDennys"].Value)) {
			Invoke("OpenRedeem", 4.0f);
		}
		CheckAndOpenRaterAlert(raterParams);

		var isCastarSwitchOn = false;
		// The sell-item data is requested for new users, or when the seed's castar switch is on.
		if (seed != null && seed["castar"] != null && seed["castar"]["castarSwitch"] != null)
			isCastarSwitchOn = Global.ToBool(seed["castar"]["castarSwitch"]);
		if (isNewUser || isCastarSwitchOn)
			UnityNet.ReqSellItemGds(getSellItemGdsOk, null);

		Shop.instance.getShopData(ToCallable(successGetShopData), true);
		ImageNumberHelper.InitImageNumberTexs();
		PVEManager.instance().CheckPVEEnable();
		PVEManager.instance().updateChromeState();
		if (MenuMgr.getInstance().MainChrom != null)
			MenuMgr.getInstance().MainChrom.UpdatePVEIcon();
		sendRemotePushToken();
		sendPushBI(null);
		// From here DeepLinkPopup may act.
		fteComplete = true;
	}

	private void successGetShopData()
	{
		MenuMgr.getInstance().MainChrom.UpdateShopIcon();
	}

	private void OpenRedeem()
	{
		if(!hasPaymentQueue)
			MenuMgr.instance.PushMenu("PromoDlg", null, "trans_pop");
	}
	
	/// <summary>
	/// Decides whether to invite the player to share. Thresholds come from Datas or the built-in
	/// lv1 to lv4 table. Below 10 sessions only lv1 applies, and the invite pops on multiples of
	/// its session count (3, 6, 9 with the default table). From 10 sessions on, levels are checked
	/// from the highest down. Accounts younger than 7 days never get the invite.
	/// </summary>
	private void OpenShareMenu()
	{
		if ((loading != null && !loading.finished()) || ServiceLocator.GetNewFteMgr().IsDoingFte)
			return;
			
		HashObject setting = new HashObject(new Hash(){
				{"lv1", new Hash()
				   	{
						{"sessionCount", 3}, 
						{"shareCount", 9999999}
					}},
				{"lv2", new Hash()
				   	{
						{"sessionCount", 10}, 
						{"shareCount", 3}
					}},
				{"lv3", new Hash()
				   	{
						{"sessionCount", 25}, 
						{"shareCount", 3}
					}},
				{"lv4", new Hash()
				   	{
						{"sessionCount", 50}, 
						{"shareCount", 3}
					}},
			});
		if(Datas.instance().sharePopSetting()!= null)
			setting = Datas.instance().sharePopSetting();
		
		int shareCount = Datas.instance().getShareCnt();
		int sessionCount = Datas.instance().getSessionCnt();
		int last3ShareSession = Datas.instance().getLast3ShareSessions();
		int lastPopupShareSession = Datas.instance().getLastPopupShareSession();
		int intervalSession =  Datas.instance().getPopupShareMenuInterval();
		
		bool isPopup = false;
		// Levels are read as lv1 to lvN, where N is the key count, so the settings must use
		// consecutive names.
		int lvLen = _Global.GetObjectKeys(setting).length;
		if (lvLen > 0)
		{
			if (sessionCount < 10)//check on lv1
			{
				int requireShareCount = Global.INT32(setting[("lv" + 1)]["shareCount"]);
				int requireSessionCount = Global.INT32(setting[("lv" + 1)]["sessionCount"]);
				if (sessionCount >= requireSessionCount && sessionCount % requireSessionCount == 0)
					isPopup = true;
			}
			else//more than lv1
			{
				// Example with the default table: 30 sessions, last three-share session 3,
				// interval 10. For lv4, 27 is less than 50; for lv3, 27 reaches 25, and 25 is
				// above 10, so the interval becomes 25, the session is saved and the invite pops.
				for (int lv = lvLen; lv >= 1; lv--) {
					int requireShareCount = Global.INT32(setting[("lv" + lv)]["shareCount"]);
					int requireSessionCount = Global.INT32(setting[("lv" + lv)]["sessionCount"]);
					
					if ((sessionCount - last3ShareSession) >= requireSessionCount) {
						if (requireSessionCount > intervalSession) {
							intervalSession = requireSessionCount;
							Datas.instance().setLastPopupShareSession(sessionCount);
							Datas.instance().setPopupShareMenuInterval(intervalSession);
							isPopup = true;
							break;
						}
						else if ((sessionCount - lastPopupShareSession) >= intervalSession) {
							Datas.instance().setLastPopupShareSession(sessionCount);
							isPopup = true;
							break;
						}
					}
				}
				
			}
			
			//check must be play 7 day passed
			var lastestTime = getJoinTime();
			// Join time and now are turned into TimeSpans from seconds (10,000,000 ticks each) so
			// they can be compared in days.
			TimeSpan ts = new TimeSpan(lastestTime * 10000000L);
			// Example: an account that joined 5 days ago gives 5.0, which is below 7, so the
			// invite is cancelled even when the session rules chose it.
			if ((new TimeSpan(unixtime() * 10000000L).TotalDays - ts.TotalDays) < 7.0f)
				isPopup = false;
				
			if (isPopup) {
				var cdialog = MenuMgr.getInstance().getConfirmDialog();
				cdialog.setLayout(600, 380);
				cdialog.setTitleY(60);
				cdialog.setContentRect(70, 140, 0, 100);
				MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Share.InvitePopup"), string.Empty, ToCallable(shareOkClick), null);
				cdialog.setDefaultButtonText();
			}
			
		}
	}
	
	/// <summary>
	/// Returns the seed's datejoinUnixTime cut to int, or 0 when any level of the path is missing.
	/// A value of 0 lets the age check in OpenShareMenu pass.
	/// </summary>
	public virtual int getJoinTime()
	{
		if (this.seed != null && this.seed["player"] != null && this.seed["player"]["datejoinUnixTime"] != null)
			return (int)Global.INT64(this.seed["player"]["datejoinUnixTime"]);
		return 0;
	}
	
	/// <summary>
	/// Closes the confirm dialog, returns to the main chrome and opens its share view.
	/// </summary>
	private void shareOkClick()
	{
		MenuMgr.instance.PopMenu(string.Empty);
		MenuMgr.instance.SwitchMenu("MainChrom", null, "trans_pop");
		MenuMgr.getInstance().MainChrom.OpenShare();
	}
	
	/// <summary>
	/// True only when the t3 activity is running, the paying status is 1, the offer has no set id
	/// (missing or -1), and the last beginner-offer popup is more than a day old. offer2 is filled
	/// as a type 1 offer before the age check, so it changes even when the method then returns
	/// false.
	/// </summary>
	private bool checkBeginnerOffer()
	{
		string tag = "t3";
		if (seed["activity"] != null &&
			seed["activity"][tag] != null && 
			RuntimeServices.EqualityOperator(seed["activity"][tag]["isRunning"].Value, 1) &&
			Global.INT32(seed["activity"]["payingStatus"]) == 1)
		{
			HashObject offer = seed["activity"][tag]["offer"];
			if (offer != null && offer["offerId"] != null && Global.INT32(offer["offerId"].Value) != -1)
				return false;
			//get beginner offer popup time
			long tmplon = Datas.instance().getBeginnerOfferPopTime();
			TimeSpan t2 = new TimeSpan(tmplon * 10000000L);
	 		offer2 = new Hash()
			{
				{"offer",offer},
				{"offerType","1"},
				{"endTime",seed["activity"][tag]["endTime"].Value},
				{"offerId",(offer != null && offer["offerId"] != null) ? offer["offerId"].Value : null},
			};
        	// Example: last popup 1.5 days ago gives 1.5, above 1, so the method returns true; 20
        	// hours ago gives about 0.83 and it returns false.
        	if ((new TimeSpan(unixtime() * 10000000L).TotalDays - t2.TotalDays) <= 1.0)
	            return false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Builds offer2 from the t3 activity whenever it has an offerType. When isPop is set, it opens
	/// the pane for that type 3 seconds later: 1 reward chest, 2 mystery, 3 freebie; other types
	/// open nothing. It runs after checkBeginnerOffer, so a reward pane scheduled by that check can
	/// show this payload instead.
	/// </summary>
	private void checkOfferToolThree()
	{
		if (seed["activity"] != null && 
			seed["activity"]["t3"] != null && 
			seed["activity"]["t3"]["offerType"] != null)
		{
			HashObject offer = seed["activity"]["t3"]["offer"];
			offer2 = new Hash()
			{
				{"offer",offer},
				{"offerType",seed["activity"]["t3"]["offerType"].Value},
				{"endTime",seed["activity"]["t3"]["endTime"].Value},
				{"offerId",(offer != null && offer["offerId"] != null) ? offer["offerId"].Value : null},
			};
			if (Global.ToBool(seed["activity"]["t3"]["isPop"]))
			{
				int offerType = Global.INT32(offer2["offerType"]);
				if (offerType == 1)
					Invoke("OpenRewardOffer", 3.0f);
				else if (offerType == 2)
					Invoke("OpenMysteryOffer", 3.0f);
				else if (offerType == 3)
					Invoke("OpenFreebieOffer", 3.0f);
			}
		}
	}
	
	private void OpenRewardOffer()
	{
		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.RewardChestOffer, offer2);
	}
	
	private void OpenMysteryOffer()
	{
		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MysteryOffer, offer2);
	}
	
	private void OpenFreebieOffer()
	{
		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.FreebieOffer, offer2);
	}
	
	public virtual void FreeRAM()
	{
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Opens the gamble menu over the main chrome only when the seed's hasFreePlay is the string
	/// "true" and neither tutorial manager blocks menu events.
	/// </summary>
	public virtual void OpenGamble()
	{
		if (seed["hasFreePlay"] != null && 
			RuntimeServices.EqualityOperator(seed["hasFreePlay"].Value, "true") && 
			!ServiceLocator.GetFteMgr().isForbiddenMenuMgrEvent && 
			!ServiceLocator.GetNewFteMgr().IsForbidMenuEvent)
		{
			MenuMgr.instance.SwitchMenu("MainChrom", null, "trans_pop");
			MenuMgr.instance.SwitchMenu("GambleMenu", null);
		}
	}
	
	public virtual void openLoginAwards()
	{
		MenuMgr.instance.PushMenu("LoginAwardsDialog", loginAwards, "trans_pop");
	}

	public virtual void OpenBeginnerOffer()
	{
		if (!hasPaymentQueue) MenuMgr.instance.PushMenu("BeginnerOffer", null, "trans_pop");
	}
	
	/// <summary>
	/// Shows player settings on the Privetor id view; closing it starts Game Center authentication.
	/// The saved time makes needPopupPrivetorId wait until the calendar day changes before asking
	/// again.
	/// </summary>
	public virtual void OpenPlayerSetting()
	{
		MenuMgr.instance.SwitchMenu("PlayerSetting", null, "trans_pop");
		PlayerSetting settingMenu = MenuMgr.instance.GetMenu("PlayerSetting") as PlayerSetting;
		Action func = delegate() { GameCenterHelper.Authenticate(); };
		settingMenu.CloseCallback = ToCallable(func);
		settingMenu.SwitchToPrivetorID();
		Datas.instance().setLastPrivetorIdTime(DateTime.Now.Ticks);
	}

	public virtual void fte_checkFTE()
	{
		fteMgr.Init();
	}
	
	public virtual void fte_startFTE()
	{
		fteMgr.startFTE();
	}
	
	public virtual void fte_preInitSeed()
	{
	}

	/// <summary>
	/// Native input box callback: guid 1 is the chat box and guid 2 the alliance wall; other values
	/// are ignored.
	/// </summary>
	public virtual void InputBoxReturn(string guid)
	{
		int index = Global.INT32(guid);
		if (index == 1)
		{
			chatInputReturn();
		}
		else if (index == 2)
		{
			allianceWallInputReturn();
		}
		else
		{
			return;
		}
	}
	
	/// <summary>
	/// Turns Game Center off and clears the cached player id and alias.
	/// </summary>
	public virtual void GameCenter_AuthERROR(string error)
	{
		GameCenterHelper.SetEnable(false);
		Datas.instance().SetGameCenterPlayerId ("");
		Datas.instance().SetGameCenterAlias ("");
	}
	
	/// <summary>
	/// Ignored while the new tutorial blocks menus or loading is still running. The JSON carries
	/// PlayerId and a URL-escaped Alias. If the id matches the bound id, it is stored and synced.
	/// Otherwise sync is turned off, a changed id resets the notice counters, and the binding
	/// prompt shows at most once per calendar day and three times in total for each id.
	/// </summary>
	public virtual void GameCenter_AuthSuccess(string success)
	{
		if (ServiceLocator.GetNewFteMgr().IsForbidMenuEvent)
			return;
		if (loading && !loading.finished())
			return;
		
		string playerIdBinded = Datas.instance().GetGameCenterPlayerId_Binded();
		string playerIdCache = Datas.instance().GetGameCenterPlayerId();
		
		HashObject data = new JSONParse().Parse(success);
		string playerIdAuth = (string)data["PlayerId"].Value;
		string aliasAuth = WWW.UnEscapeURL((string)data["Alias"].Value);
		
		// The yyyyMMdd date is also a PlayerPrefs key that marks that today's prompt has been
		// shown.
		string dateString = DateTime.Now.ToString("yyyyMMdd");
		
		if(playerIdAuth == playerIdBinded)
		{
			Datas.instance().SetGameCenterPlayerId(playerIdAuth);
			Datas.instance().SetGameCenterAlias(aliasAuth);
			GameCenterHelper.SyncGameCenter();
		}
		else
		{
			GameCenterHelper.SetEnable(false);
			
			if(playerIdAuth != playerIdCache)
			{   //绑定的账号有变化，清除本地缓存,账户切换后游戏重新计数发放奖励
				PlayerPrefs.SetInt("gamecenter_bind_notice_count",0);
				PlayerPrefs.SetInt(dateString,0);
				
				Datas.instance().SetGameCenterPlayerId(playerIdAuth);
				Datas.instance().SetGameCenterAlias(aliasAuth);
			}
			
			int noticeCount = PlayerPrefs.GetInt("gamecenter_bind_notice_count",0);
			
			if(noticeCount >= 3)
				return;
			if(PlayerPrefs.GetInt(dateString,0) == 1)
				return;
			
			PlayerPrefs.SetInt(dateString,1);
			PlayerPrefs.SetInt("gamecenter_bind_notice_count",noticeCount + 1);
			
			CheckGameCenterIdForBind(null,playerIdAuth,aliasAuth);
		}
	}
	
	/// <summary>
	/// Asks the server whether playerIdAuth is linked. If it is unlinked and nothing is bound, the
	/// dialog offers to bind it; if something else is bound, it offers to switch to the guest
	/// account. If it is linked to this user, the binding is recorded and synced with no dialog; if
	/// it is linked to another user, the dialog offers to switch to that account.
	/// </summary>
	public virtual void CheckGameCenterIdForBind(ICallable callback,string playerIdAuth,string aliasAuth)
	{
		ICallable cb = ToCallable(delegate (HashObject result) {
			
			string warningText = Data.getArString("GameCenter.LinkAccountWarning");
			
			int tvuid = Global.INT32(result["tvuid"]);
			bool hasPrivetor = false;
			
			string playerIdBinded = Datas.instance().GetGameCenterPlayerId_Binded();
			
			ICallable onOk = null;
			
			if(RuntimeServices.EqualityOperator(result["exists"].Value, false))
			{
				if(string.IsNullOrEmpty(playerIdBinded) == true)
				{
					warningText = Data.getArString("GameCenter.LinkAccountWarning");
					
					onOk = ToCallable(delegate () {
						GameCenterHelper.bindGameCenterId(playerIdAuth,aliasAuth,callback);
					});
				}
				else
				{
					if(result["guestexists"] != null && RuntimeServices.EqualityOperator(result["guestexists"].Value, true))
						warningText = Data.getArString("GameCenter.SwitchToGuestAccount");
					else	
						warningText = Data.getArString("GameCenter.IDHasChanged");
					
					onOk = ToCallable(delegate () {
						GameCenterHelper.switchGuestAccount(callback);
					});
				}
				
			}
			else {
				
				if(Datas.instance().tvuid() == tvuid)
				{
					Datas.instance().SetGameCenterPlayerId_Binded(playerIdAuth);
					Datas.instance().SetGameCenterAlias_Binded(aliasAuth);
					GameCenterHelper.SyncGameCenter();
					return;
				}
				
				warningText = string.Format(Data.getArString("GameCenter.IdAlreadyLinked"),aliasAuth);
				
				onOk = ToCallable(delegate () {
					GameCenterHelper.switchGameCenterAccount(playerIdAuth,aliasAuth,callback);
				});
			}
			
			// The confirm handler closes the dialog before running the chosen action; a null
			// action just closes it.
			ICallable onOk0 = ToCallable(delegate () {
				MenuMgr.instance.PopMenu("");
				
				if(onOk != null)
					onOk.Call(new object[0]);
			});
			MenuMgr.getInstance().getConfirmDialog().setLayout(600,380);
			MenuMgr.getInstance().getConfirmDialog().setTitleY(60);
			MenuMgr.getInstance().getConfirmDialog().setContentRect(70,140,0,100);
			MenuMgr.getInstance().PushConfirmDialog(warningText,string.Empty,onOk0,null);
			MenuMgr.getInstance().getConfirmDialog().setDefaultButtonText();
		});
	    UnityNet.CheckGameCenerIdStatus(playerIdAuth, cb);
	}
	
	/// <summary>
	/// The keyboard is deactivated in every branch; after that, guid 1 hides the chat input and
	/// guid 2 the alliance wall input.
	/// </summary>
	public virtual void InputBoxHidden(string guid)
	{
		int index = Global.INT32(guid);
		if (index == 1)
		{
			nomalInputHidden();
			chatInputHide();
		}
		else if (index == 2)
		{
			nomalInputHidden();
			allianceWallInputHide();
		}
		else
		{
			nomalInputHidden();
		}
	}
	
	private void nomalInputHidden()
	{
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
	}
	
	private void chatInputReturn()
	{
		ChatMenu chatMenu = MenuMgr.instance.getChatMenu();
		chatMenu.Return();
	}

	private void chatInputHide()
	{
		ChatMenu chatMenu = MenuMgr.instance.getChatMenu();
		chatMenu.Hide();
	}

	private void allianceWallInputReturn()
	{
		Menu m = MenuMgr.instance.GetMenu("AllianceMenu") as Menu;
		m.SendMenuMessage("AllianceWallReturn", null);
	}

	private void allianceWallInputHide()
	{
		Menu m = MenuMgr.instance.GetMenu("AllianceMenu") as Menu;
		m.SendMenuMessage("AllianceWallHide", null);
	}

	/// <summary>
	/// Native string such as "320.5,1": the height comes before the comma and the target guid after
	/// it. It must hold both parts; 1 moves the chat menu and 2 the alliance wall.
	/// </summary>
	public virtual void SetKeyboardHeight(string heightAndGuid)
	{
		UnityScript.Lang.Array sArr = (UnityScript.Lang.Array)heightAndGuid.Split(new char[1] { ',' });
		float height = Global.FLOAT(sArr[0]);
		int guid = Global.INT32(sArr[1]);

		if (guid == 1)
		{
			(MenuMgr.instance.getChatMenu() as ChatMenu).setMoveSpeed(height);
		}
		else if (guid == 2)
		{
			MenuMgr.instance.GetMenu("AllianceMenu").SendMenuMessage("SetWallMoveSpeed", height);
		}
	}
	
	/// <summary>
	/// Starts a store purchase through the Amazon helper on Amazon builds, or natively elsewhere,
	/// passing the hashed user id only on iOS. The UI stays blocked until paymentOk, paymentCancel,
	/// paymentError or paymentErrorWithDlg clears the block.
	/// </summary>
	public virtual void buyAppProduct(String productId)
	{
        if (Data.GetPlatform() == Data.AppStore.Amazon)
		{
			AmazonPayment.getInstance().BuyAppProduct(productId);			
		}
		else if (BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
		{
			AmazonPayment.getInstance().BuyAppProduct(productId);
		}
		else
		{
			var userId = string.Empty;
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
				userId = Datas.instance().getHashedNaid();
			NativeCaller.getInstance().BuyAppProduct(productId, userId);	
		}
		MenuMgr.instance.netBlock = true;
		isBuyAppProduct = true;
	}

	public virtual void paymentOk(String msg)
	{
        // The purchase block is lifted first, so it clears even for an empty message; a non-empty
        // message is then handed to Payment.
        if (isBuyAppProduct) {
            MenuMgr.instance.netBlock = false;
            isBuyAppProduct = false;
        }
		
		if(string.IsNullOrEmpty(msg)) return;
		Payment.instance().responseToObjectC(msg);
	}
	
	/// <summary>
	/// Parses a JSON purchase record and passes its transaction fields to the native
	/// RechangeFinished call. Every field is read without a null check, so the record must contain
	/// them all.
	/// </summary>
	public virtual void paymentOkForGATA(String msg)
	{
		if(string.IsNullOrEmpty(msg)) return;
		HashObject result = new JSONParse().Parse(msg);
		paymentOkForGATAHash(result);
		
	}

	public virtual void paymentOkForGATAHash(HashObject @params)
	{
		string transactionId = (string)@params["transactionId"].Value;	
		int currencyAmount = Global.INT32(@params["currencyAmount"]);
		string currencyType = (string)@params["currencyType"].Value;
		string payChannel = (string)@params["payChannel"].Value;
		string goodId = (string)@params["goodId"].Value;
		int status = Global.INT32(@params["status"]);
		NativeCaller.getInstance().RechangeFinished(transactionId, currencyAmount, currencyType,  payChannel, goodId, status);
	}

	public virtual void CheckAndOpenRaterAlert(HashObject @params)
	{
		// Skipped on Android Amazon builds and when params is null. Otherwise the subject,
		// description and three option texts go to the native rating alert, together with the
		// client version and the rater URL.
		if (Application.platform == RuntimePlatform.Android && BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
		{
			return;
		}
		if (@params != null)
		{
			string subject = (string)@params["subject"].Value;
			string content = (string)@params["description"].Value;
			string yesText = (string)@params["option1"].Value;
			string noText = (string)@params["option2"].Value;
			string laterText = (string)@params["option3"].Value;
			NativeCaller.getInstance().OpenRaterAlert(subject, content, yesText, noText, laterText, 
				BuildSetting.CLIENT_VERSION, instance().getRaterUrl());
		}
	}

	public virtual void NotifyLocalizationDownFail()
	{
		downLoadStrFail = true;
	}
		
	/// <summary>
	/// Shows a success message with the gem count when ok is true; otherwise shows the localized
	/// text for "Error.err_" plus the code, so code 7 looks up Error.err_7.
	/// </summary>
	private void NotifyIapResult(HashObject @params)
	{
		if (@params != null)
		{
			if (@params["ok"] != null && RuntimeServices.EqualityOperator(@params["ok"].Value, true))
			{
				int gems = Global.INT32(@params["gems"]);
				string strMsg = string.Format(Data.getArString("Common.IAP_Coupon_Success"), gems);
				ErrorMgr.instance().PushError("", strMsg);
			}
			else
			{
				var customMsg = string.Empty;
				int errCode = Global.INT32(@params["error_code"]);
				customMsg = Data.getArString("Error.err_" + errCode);
				ErrorMgr.instance().PushError("", customMsg);
			}
		}
	}
	
	
	public virtual void paymentStatusByVerify( String msg)
	{
		// Only sets the flag that holds back the redeem and beginner-offer dialogs.
		hasPaymentQueue = true;
	}
	
	public virtual void paymentRewardByVerify(String result)
	{
		HashObject @params = new JSONParse().Parse(result);
		paymentRewardByVerify(@params);
	}
	
	/// <summary>
	/// Adds receiptData.gems to hard currency when it is positive, and sets the player's gem total
	/// to those gems plus the seed's worldGems. Example: 500 gems with 120 world gems sets Gems to
	/// 620.
	/// </summary>
	void CheckAndUpdateGems (HashObject hash)
	{
		if (!ReferenceEquals(hash["receiptData"], null) ) {
			if(!ReferenceEquals(hash["receiptData"]["gems"], null)){
				if(Global.INT32(hash["receiptData"]["gems"]) > 0){
					Resource.instance().updateHardCurrency(Global.INT32(hash["receiptData"]["gems"]));
					int gems = Global.INT32(hash["receiptData"]["gems"]);
					int worldGems = Global.INT32(seed["player"]["worldGems"]);
					SELSARENPlayer.CurrentPlayer.Gems = gems + worldGems;
				}
			}
        }
	}

	/// <summary>
	/// The reward chest pane's callback is preferred and called with null. Otherwise the payment
	/// list is refreshed and its response goes to the payment menu's callback.
	/// </summary>
	void PaymentSuccessCallBack (HashObject result)
	{
		var rewardMenu = MenuMgrCS.getInstance().GetNGUIMenu("RewardChestOffer");
		if (rewardMenu != null && rewardMenu.buyMithrilCallBack != null)
			rewardMenu.buyMithrilCallBack(null);
		else
		{
			var paymentMenu = MenuMgrCS.getInstance().GetNGUIMenu("PaymentMenuCS");
			if (paymentMenu != null && paymentMenu.buyMithrilCallBack != null)
			{
				ICallable cb = ToCallable(delegate (HashObject response) {
					paymentMenu.buyMithrilCallBack(response);
				});
				Payment.instance().reqPaymentList(cb, null, true, true);
			}
		}
	}

	/// <summary>
	/// Handles a verified payment: updates gems, refreshes the open purchase pane and fires any
	/// one-shot buy callback. For a plain purchase or a successful coupon, it then adds the
	/// beginner-offer reward and alliance points and level, and builds a suffix for the toast; a
	/// failed coupon only shows its error. The payment toast appears only when there is no iap
	/// block.
	/// </summary>
	public virtual void paymentRewardByVerify(HashObject result)
	{
		CheckAndUpdateGems(result);
		PaymentSuccessCallBack(result);
		if (!ReferenceEquals(PaymentMenu.getBuyItemOkCallback(), null))
		{
			PaymentMenu.BuyItemOkCallback();
			PaymentMenu.resetBuyItemOkCallback();
		}
		// Stays null when the coupon failed, so the toast text gets no suffix in that case.
		string strExt = null;
		if(result != null)
		{
			if (result["iap"] == null || (result["iap"]["ok"] != null && RuntimeServices.EqualityOperator(result["iap"]["ok"].Value, true)))
			{
			    Payment.instance().addBeginnerOfferReward(result);
				CheckAndOpenRaterAlert(result["rateActive"]);
				NotifyIapResult(result["iap"]);
				strExt = string.Empty;
				if (AllianceExtInfo.instance() != null){
					AllianceExtInfo.instance().ExpendPoint += Global.INT32(result["a_pap"]);
					AllianceExtInfo.instance().MyExpendPoint += Global.INT32(result["own_pap"]);
					AllianceExtInfo.instance().Level = Global.INT32(result["cLevel"]);
				}
				
				// The alliance-points suffix needs both alliance and own points above zero; e.g.
				// own 10 and alliance 50 fill the message with 10, 50 and mb_pap.
				if (Global.INT32(result["a_pap"]) > 0 &&
					Global.INT32(result["own_pap"]) > 0)
		            strExt = string.Format(Data.getArString("Mithril.BuyMithrilGetAP"), 
		            						Global.INT32(result["own_pap"]), 
		            						Global.INT32(result["a_pap"]), 
		            						Global.INT32(result["mb_pap"]));
				
		        // The alliance level-up announcement goes through the chat socket when it is on
		        // and initialized, and through HTTP chat otherwise.
		        if (!ReferenceEquals(result["isLvUp"], null) && Global.ToBool(result["isLvUp"]) == true)
		        {
		            string strMsg = string.Format(Data.getArString("Alliance.AllianceUpgradeMessage"), Global.INT32(result["cLevel"]));
		            if (Data.bChatSocket && !ReferenceEquals(SocketConnect.getInstance(), null) && SocketConnect.getInstance().m_bInitOK == true)
		            {
		                SocketConnect.getInstance().sendAllianceMessage(strMsg);
		            }
		            else
		            {
		                ChatData.getInstance().sendAllianceMessage(strMsg);
		            }
		        }
			}
			else{
				NotifyIapResult(result["iap"]);
			}
		}
		if (ReferenceEquals(result["iap"], null))
			MenuMgr.instance.PushPaymentOkMessage(Data.getArString("ToastMsg.Payment_OK") + strExt);
	}
	
	public virtual void raterDialogReturn(string action)
	{
		UnityNet.SendRaterBI(action);
	}
	
	public virtual void paymentCancel()
	{
		Global.Log("paymentCancel isBuyAppProduct=" + isBuyAppProduct);
        if (isBuyAppProduct) {
            MenuMgr.instance.netBlock = false;
            isBuyAppProduct = false;
        }
	}

	public virtual void paymentError(string errorInfo)
	{
        if (isBuyAppProduct) {
            MenuMgr.instance.netBlock = false;
            isBuyAppProduct = false;
        }
	}
	
	/// <summary>
	/// The string starts with a three-digit status followed by a JSON body. Statuses 12 and 99 get
	/// fixed messages and are not reported; every other status is reported with the body and, on
	/// iOS or Google Android, gets a store-specific message. Status 2 shows no dialog, so
	/// "002{...}" is reported silently.
	/// </summary>
	public virtual void paymentErrorWithDlg(string result)
	{
		Global.Log(result + "-------------------------------------------------------payment");
		if (isBuyAppProduct) {
			MenuMgr.instance.netBlock = false;
			isBuyAppProduct = false;
		}
		if (result == null)
			return;
		
		string errorMessage = null;
		int status = Global.INT32(result.Substring(0, 3));
		string jsonResponse = result.Substring(3);
        PaymentMenu.resetBuyItemOkCallback();
		if (status == 12)
		{
			errorMessage = Data.getArString("Error.Payment_verify_error");
		}
		else if (status == 99)
		{
			errorMessage = Data.getArString("Error.Google_play_purchase");
		}
		else if (Data.GetPlatform() == Data.AppStore.IOS)
		{
			errorMessage = Data.getArString("Error.Payment_itunes_connect_error");
		}
		else if (Data.GetPlatform() == Data.AppStore.GoogleAndroid)
		{
			errorMessage = Data.getArString("Error.Payment_googleplay_connect_error");
		}
		switch (status)
		{
		
		case 12:
			break;
		case 99:
			break;
		default:
			UnityNet.reportPaymentErrorToServer(status, jsonResponse);
			break;
		}
		// Cancel Report
		if (status != 2)
			ErrorMgr.instance().PushError("", errorMessage);
	}
	
	/// <summary>
	/// The literal "v2" clears the valid product list; any other text is parsed as JSON.
	/// </summary>
	public virtual void valideProducts(String msg)
	{	
		if (msg == "v2")
			Payment.instance().setValideProducts(null);
		else
			Payment.instance().setValideProducts(new JSONParse().Parse(msg));
	}

	/// <summary>
	/// The list is requested only when no payment items are loaded; recoverPaymentObserver then
	/// recovers pending purchases, and errors are ignored.
	/// </summary>
	public virtual void recoverBuyObserver()
	{
		List<Models.Payments.PaymentElement> items = Payment.instance().getPaymentItems();
		if (items.Count <= 0)
		{
			ICallable errorFunc = ToCallable(delegate(string errorMsg, string errorCode) {
			});
			Payment.instance().reqPaymentList(ToCallable(recoverPaymentObserver), errorFunc, false, false);
		}	
	}
	
	public virtual void CancelUpdateSeed()
	{
		if (IsInvoking ("seedUpdate"))
			CancelInvoke ("seedUpdate");
	}

	public virtual void cancelrecoverBuyObserver()
	{
		if (IsInvoking ("recoverBuyObserver"))
			CancelInvoke ("recoverBuyObserver");
	}

	//share Function Call Back
	public virtual void shareErrorDialog(string strKey)
	{
		// Shows the localized text for strKey with an OK button when the error manager exists.
		if (ErrorMgr.instance() != null)
			ErrorMgr.instance().PushError("", Data.getArString(strKey), true, Data.getArString("Common.OK"), null);
	}

	public virtual void shareLogoutOk(string str)
	{
		NewShareMenu newShareMenu = (NewShareMenu)MenuMgr.getInstance().GetMenu("NewShareMenu");
		newShareMenu.shareLogoutOk(str);
	}
	
	/// <summary>
	/// Forwarded only once a seed exists.
	/// </summary>
	public virtual void shareLoginOk(string str)
	{
		if (this.seed != null)
		{
			NewShareMenu nshareMenu = (NewShareMenu)MenuMgr.getInstance().GetMenu("NewShareMenu");
			nshareMenu.shareLoginOk(str);
		}
	}
	
	public virtual void shareLoginFailed(string str)
	{
		NewShareMenu newShareMenu = (NewShareMenu)MenuMgr.getInstance().GetMenu("NewShareMenu");
		newShareMenu.shareLoginFailed(str);
	}
	
	public virtual void shareSendOk(string str)
	{
		NewShareMenu newShareMenu = (NewShareMenu)MenuMgr.getInstance().GetMenu("NewShareMenu");
		newShareMenu.shareSendOk(str);
	}
	
	//special function for Facebook Invite friend.
	public virtual void FBInviteSended(string str)
	{
		NewShareMenu newShareMenu = (NewShareMenu)MenuMgr.getInstance().GetMenu("NewShareMenu");
		newShareMenu.shareSendInvite(str);
	}
	
	/// <summary>
	/// Android only. The two known purchase flags each show a message and unlock the screen; any
	/// other flag is reported as a client error with an empty message.
	/// </summary>
	public virtual void ShowMessage(string flag)
	{
		Global.Log("show message begin. flag = " + flag);
		if (Application.platform != RuntimePlatform.Android)
			return;
		
		switch (flag) {
		case "not supported":
			ErrorMgr.instance().ForcePushError("", Data.getArString("Error.Google_play_purchase"));
			instance().LockScreen("false");
			break;
		case "already purchased":
			ErrorMgr.instance().ForcePushError("", Data.getArString("MessagesModal.GoogleRestartPurchase"));
			instance().LockScreen("false");
			break;
		default:
			UnityNet.reportErrorToServer("CLIENT_ERROR", null ,null, string.Empty, false);
			break;
		}
	}

	public virtual void VerifyPayment(string information)
	{
		GooglePlayPayment.VerifyPayment(information);		
	}

	public virtual void AmazonVerifyPayment(string userId, AmazonReceipt receipt)
	{
		// Verifies only on Amazon builds; other builds ignore the call.
		if (Data.GetPlatform() == Data.AppStore.Amazon || BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
			AmazonPayment.getInstance().VerifyPayment(userId, receipt);
	}

	public virtual void LockScreen(string isLock)
	{
		// Case and surrounding spaces are ignored; values other than true or false change nothing.
		if (isLock.Trim().ToLower() == "true")
			MenuMgr.instance.netBlock = true;
		else if (isLock.Trim().ToLower() == "false")
			MenuMgr.instance.netBlock = false;
	}

	public virtual void ControlMusic(string isPause)
	{
		// Same matching rules as LockScreen, for pause and resume.
		if (isPause.Trim().ToLower() == "pause")
			SoundMgr.instance().pause();
		else if (isPause.Trim().ToLower() == "resume")
			SoundMgr.instance().resume();
	}
	
	public virtual void OnBackButtonClicked(String message)
	{
		Global.Log("menu OnBackButtonClicked.");
		MenuMgr.instance.UpdateAndroidBackKey();
	}

	/// <summary>
	/// The retry dialog repeats the same signup call with the same success and failure handlers.
	/// </summary>
	public virtual void signupError(string errorMsg, string errorCode)
	{
		MenuMgr.retryDlg(errorMsg, errorCode, ToCallable(delegate() { UnityNet.signup(-1, ToCallable(new Action<HashObject>(this.signupOk)), ToCallable(new Action<string, string>(this.signupError))); }));
	}

	/// <summary>
	/// Builds the identity the sockets register with. It needs the seed's player.allianceId and the
	/// current player's name, so getSeedOk calls it after SyncPlayerData.
	/// </summary>
	public virtual void InitUserInfo()
	{
		userInfo = new SignInfo();
		int worldID = Datas.instance().worldid();
        int tvuid = Datas.instance().tvuid();
		int allianceId = (int)Global.INT32( seed["player"]["allianceId"].Value);
		string userName = SELSARENPlayer.CurrentPlayer.Name;
		userInfo.userName = userName;
		userInfo.userID = tvuid;
		userInfo.allianceID = allianceId;
		userInfo.worldID = worldID;	
		
	}
		
	/// <summary>
	/// Sets the game clock from restime, stores the seed and finds the saved city. The loop walks
	/// keys 0, 1, 2 until an entry matches the saved id; on reaching a missing key it falls back to
	/// entry 0 and saves that id. Example: saved id 205 with cities [101, 205] stops at index 1;
	/// saved id 999 reaches the missing index 2 and picks 101. The seed is then passed to the
	/// managers, and the player and sockets are set up.
	/// </summary>
	public virtual void getSeedOk(HashObject result)
	{
		Datas datas = Datas.instance();
		
		if (datas.getUserLoadBI() < 10001004) {
			UnityNet.SendBI(100, 100, 10001004);
			datas.setUserLoadBI(10001004);
		}
	
		GameMainCS.gameTime = (long)Global.parseTime(result["restime"]);
		datas.setLoginTime(DateTime.Now.Ticks);

		// Marks when the seed arrived; onLevelLoaded adds the seconds from here to the first level
		// to gameTime.
		deltaTime = Time.realtimeSinceStartup;
		seed = result["seed"];
		// New users start with the castar switch set to 0 in their copy of the seed.
		if (isNewUser && seed["castar"] != null && seed["castar"]["castarSwitch"] != null)
			seed["castar"]["castarSwitch"].Value = 0;
		Data.BeginnerProtectDays = Global.INT32(seed["serverSetting"]["beginner_protection_days"]);
		Data.FreeTeleportLimitLv = Global.INT32(seed["freeTeleportLv"]);
		fix_hackSeed(seed);
		GearManager.Instance().GearKnights.Clear();
		//parse knight data and store
		((IParser)GearManager.Instance().GearKnights).Parse(seed);
		HashObject cityIdentify = null;
		int c = datas.getCityId();
		HashObject cityHash = seed["cities"];
		int i = 0;
		while (true) {
			cityIdentify = cityHash[Global._c0 + i];
			if (RuntimeServices.EqualityOperator(cityIdentify, null)) {
				currentcityinfo = cityHash[Global._c0 + 0];
				datas.saveCityId(Global.INT32(currentcityinfo[Global._c0 + 0]));
				curCityOrder = Global.INT32(currentcityinfo[Global._c0 + 6]);
				break;
			}
			if (Global.INT32(cityIdentify[Global._c0 + 0]) == c) {
				currentcityinfo = cityIdentify;
				curCityOrder = Global.INT32(cityIdentify[Global._c0 + 6]);
				break;
			}
			i++;
		}
		datas.saveCityOrder(curCityOrder);
		curCityId = Global.INT32(currentcityinfo[Global._c0 + 0]);
		mapInitCenterX = Global.INT32(currentcityinfo[Global._c0 + 2]);
		mapInitCenterY = Global.INT32(currentcityinfo[Global._c0 + 3]);
		
		ServiceLocator.GetGearSysController().UpdateFromSettingSeed(seed["serverSetting"]);
		MineMgr.Instance().SyncSettings(seed["serverSetting"]["mineOption"]);
		GearManager.Instance().UpdateBySeed(seed);
		WheelGameDataProvider.GetInstance().UpdateBySeed(seed["wheelgame"]);
		GodBuffData.getInstance().init(seed["cityBuff"]);
		fortress.WorldMerge.WorldMergeMan.GetInstance().UpdateSeed(seed["servermerge"]);
		MenuMgr.instance.MainChrom.UpdateWorldMerge();
		fte_checkFTE();
		SyncPlayerData();
		MyCitiesController.Init(seed);
		ServiceLocator.GetMuseum().init(seed);

		InitUserInfo();											
		// HTTP chat runs only when the chat socket is off. InitSocket still runs and opens
		// whichever sockets are switched on.
		if (!Data.bChatSocket)
		{	//false is close which is original way
            InitHttpChat();
		}
		InitSocket();

		// Alliance boss data is applied only after PVEManager reports that it has initialized.
		if (seed["activeApLevel"] != null && PVEManager.instance().g_initOK)
			PVEManager.instance().UpdateAllianceBoss(seed["activeApLevel"], 0);
		if (seed["activeApEliteLevel"] != null && PVEManager.instance().g_initOK)
			PVEManager.instance().UpdateAllianceBoss(seed["activeApEliteLevel"], 1);
		
		if (seed["allianceBuff"] != null)
			AllianceExtInfo.InitAllianceBuffs(seed["allianceBuff"]["bonus"]);
		else
			AllianceExtInfo.Clear();
		
		Data.SetNewAllianceBoss(1);
		
		if (seed["knightMaxLevel"] != null)
		    Datas.instance().MaxKnightLevel = Global.INT32(seed["knightMaxLevel"]);
		if (seed["updateMining"] != null)
			MineMgr.Instance().UpdateMining(seed["updateMining"]);
		if (seed["knightSkillInfo"] != null && seed["knightSkillInfo"]["config"] != null && seed["knightSkillInfo"]["config"]["switch"] != null)
			GeneralSkillManager.SysOpen = (Global.INT32(seed["knightSkillInfo"]["config"]["switch"].Value) == 1);
		fortress.GloryBuff.UpdateData (seed["gloryBuffs"]);
		if (seed["geEvent"] != null)
			SingletonMonoBehaviour<fortress.Map.KingdomGateLogic>.Instance.UpdateEventSeed(seed["geEvent"]["crossWorldEvents"]);
		SingletonMonoBehaviour<fortress.Map.GuardianStatueLogic>.Instance.UpdateEventSeed(null);
		SingletonMonoBehaviour<fortress.Controllers.Mount.MountManager>.Instance.UpdateSeed(seed);
		getPrefStatus("getSeedOk");
	}

	/// <summary>
	/// Copies both sell-item tables into the seed and refreshes the castar values of owned items.
	/// </summary>
	private void getSellItemGdsOk(HashObject result)
	{
		seed["items_gold_sell"] = result["items_gold_sell"];
		seed["items_castar_sell"] = result["items_castar_sell"];
		MyItems.instance().UpdateItemCastarValue();
	}
	
	public virtual void InitHttpChat()
	{
		ChatData.getInstance().Init();
		chatInitOK = true;
	}
	
	public virtual void getSeedError(string errorMsg, string errorCode)
	{
		// The retry reads the tvuid saved by signupOk and sends the same request again.
		MenuMgr.retryDlg(errorMsg, errorCode, ToCallable(delegate() {
				int tvuid = Datas.instance().tvuid();
				UnityNet.getSeed(tvuid, new Action<HashObject>(this.getSeedOk), new Action<string, string>(this.getSeedError));
			})
		);
	}

	/// <summary>
	/// While the tutorial manager exists and has not finished, the string file counts as ready;
	/// otherwise the download flag decides.
	/// </summary>
	public virtual bool IsStringFileIsReady()
	{
		if (ReferenceEquals(ServiceLocator.GetFteMgr(), null) || ServiceLocator.GetFteMgr().isFinished)
			return SaveGdsToLocal.loadCompleteStr;
		return true;
	}

	/// <summary>
	/// True only when all seven GDS download flags are set, the string file is ready and the seed
	/// has arrived. init and onLevelLoaded check it once per frame.
	/// </summary>
	public virtual bool configFilesReady()
	{
		bool readyForInit = false;
		SaveGdsToLocal gdsInfoFetcher = SaveGdsToLocal.GetInstance();
		if (SaveGdsToLocal.loadCompleteGds &&
			SaveGdsToLocal.loadCompletePve &&
			SaveGdsToLocal.loadCompleteMystry &&
			SaveGdsToLocal.loadCompleteBuilding &&
			SaveGdsToLocal.loadCompleteTroop &&
			SaveGdsToLocal.loadCompleteGear &&
			SaveGdsToLocal.loadCompleteGearSkill &&
			IsStringFileIsReady() &&
			!ReferenceEquals(seed, null))
		{
			readyForInit = true;
		}
		return readyForInit;
	}
	
	/// <summary>
	/// Asks the server for bundle versions, points the OTA manager at the returned CDN URL, records
	/// each bundle's latest version and starts its update check. doneAction runs only from this
	/// success callback.
	/// </summary>
	private void CheckOTAResources(System.Action doneAction)
	{
		ICallable callback = ToCallable(delegate(HashObject result) {
					
				OTAManager otaMgr = OTAManager.Instance();
				otaMgr.Init((string)result["cdnUrl"].Value);
				UnityScript.Lang.Array bundles = _Global.GetObjectKeys(result["otas"]);
				for (int i = 0; i < bundles.length; ++i)
				{
					string item = Global.GetString(bundles[i]);
					otaMgr.SetBundleLatestVersion((string)result["otas"][item]["name"].Value, Global.INT32(result["otas"][item]["ver"].Value));
					otaMgr.CheckAndUpdateBundle((string)result["otas"][item]["name"].Value, Global.INT32(result["otas"][item]["ver"].Value));
				}
				if (doneAction != null)
					doneAction();
			});
		UnityNet.checkAssetBundles(callback, null);
	}

	private void ProcessLoadingProgress(double progress, fortress.Map.LevelConfig config)
	{
		var that = this;
		this.StartCoroutine(that.CoProcessLoadingProgress(progress, config));
	}

	/// <summary>
	/// For the lake town bundle with no loading screen up, it loads scene 1 additively, waits one
	/// frame so its objects exist, then binds the loading screen. Progress 0.425 is shown as 42.5
	/// percent with invariant formatting, and the bar moves to 42 only in loading-only mode.
	/// </summary>
	private System.Collections.IEnumerator CoProcessLoadingProgress(double progress, fortress.Map.LevelConfig config)
	{
		#region  add for: need to show loading when switch to laketown.

		if (config.resourceOtaBundleName == LakeTownConstant.AB_NAME && loadingCameraObj == null)
		{
			isShowLoadingOnly = true;
			Application.LoadLevelAdditive(1);
			if (MenuMgr.instance)
				MenuMgr.instance.IsHiding = true;
			

			yield return null;
			
			InitLoading();
		}
		#endregion

		var percentStr = "0.0%";
		percentStr = progress.ToString("P1", CultureInfo.InvariantCulture);
		if(loading)
		{
			if (isShowLoadingOnly)
				loading.setLoadPercent((int)(progress * 100));
			loading.SetMessage(Data.getArString("Loading.LakeTown_Resource") + " " + percentStr + " ");
		}
	}
	
	/// <summary>
	/// Waits for config data and the seed, then keeps data files cached, initializes level
	/// controllers, components and the tutorial, and builds menus over several frames while the bar
	/// reaches 80 and 90 percent. After the menu stack empties, it wires the level and gesture
	/// delegates; the saved scene level loads only after the OTA check returns. It ends by counting
	/// a session and requesting gear, mount and jewel lists.
	/// </summary>
	public virtual System.Collections.IEnumerator init()
	{
		var flags = Flags.instance();
		while(!configFilesReady())
			yield return null;
	
		PermanentCacheFiles(flags.GM_STR_LOADED, flags.GM_DATA_LOADED);
		
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.Init();
		
		cityScaleFactor = Datas.instance().getCityScale();
		CityQueue.instance().init(seed);
		initComponents();
        ServiceLocator.GetNewFteMgr().InitDatas();
		GearManager.Instance().GearWeaponry.Clear();
		fteMgr.firstInitStep();
		Global.Log("loading 80");
		loading.setLoadPercent(80);

		yield return null;
		
		// Quest data is initialized on a separate thread while the menus are built on the main
		// thread.
		new System.Threading.Thread(((Quests)Quests.instance()).initQuestData).Start();
		MenuMgr.instance.InitInGameMenu();
		
		loading.setLoadPercent(90);
		
		yield return null;
		
		// Waits for every menu pushed so far to close before wiring the level delegates.
		while (MenuMgr.instance.getStackNum() > 0)
			yield return null;
		
		RegisterLevelControllerManagerDelegates();
		RegisterBuildingControllerDelegates();
		
		// Registered after the delegates, so restartGame removes them before the scene reloads.
		resgisterRestartFunc(ToCallable(UnregisterBuildingControllerDelegates));

		CheckOTAResources(() => loadLevel(Datas.instance().scencelevel()));
	
		// A player with a Privetor id counts as logged in.
		bLogin = Datas.instance().getPrivetorId() != 0;
		
		UserSetting.getInstance().initIgnoredUsers(seed);
		
		ChatNotices.instance().InitChatNotices();
		saleNotices.instance().InitsaleNotices();
		PVEManager.instance().syncEnergySeed();
		MineMgr.Instance().syncEnergySeed();
		int oldSessionCount = Datas.instance().getSessionCnt();
		// The session count read by OpenShareMenu grows by one per launch here, and again on each
		// resume.
		Datas.instance().setSessionCnt(oldSessionCount + 1);

		// !!! must after InitMessage !!!
		if (ServiceLocator.GetFteMgr() == null || ServiceLocator.GetFteMgr().isFinished) {
			Message.getInstance().DownLoadReports(ToCallable(delegate () { Global.Log("download message success......."); }));
			
			cityCameraPos = PositionData.CityPositionDict["pcityCra"];
		    fieldCameraPos = PositionData.CityPositionDict["pfieldCra"];
		} else {
			cityCameraPos = PositionData.CityPositionDict["pcityCraFTE"];
			fieldCameraPos = PositionData.CityPositionDict["pfieldCraFTE"];
		}
	
		Global.Log("before get purchase");
		Global.Log("after get purchase.");
		
		initOver = true;
		
		GearNet.Instance().knightGearList();
		SingletonMonoBehaviour<fortress.Controllers.Mount.MountManager>.Instance.ReqMountListInit();
		recoverBuyObserver();
		GearNet.Instance().requestJewelOnGearList();
	}
	
	/// <summary>
	/// Level manager callbacks: OTA progress, level loaded, and a music change on level switch.
	/// </summary>
	private void RegisterLevelControllerManagerDelegates()
	{
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onOTALoading += ProcessLoadingProgress;
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onLevelLoaded += OnLevelLoaded;
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onLevelSwitched += PlaySceneMusic;
	}

	private void RegisterBuildingControllerDelegates()
	{
		fortress.Map.GestureController.isAllowGestureInput += IsAllowGestureInput;
		fortress.Map.GestureController.isInvalidGestureInput += IsInvalidGestureInput;
		fortress.Map.GestureController.touchGestureCB += TouchGestureCB;
	}
		
	/// <summary>
	/// Removes the handlers added by both registration methods. restartGame runs it through the
	/// restart list, so a reloaded game keeps no handlers that point at this instance.
	/// </summary>
	private void UnregisterBuildingControllerDelegates()
	{
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onOTALoading -= ProcessLoadingProgress;
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onLevelLoaded -= OnLevelLoaded;
		SingletonCS<fortress.Map.LevelControllerManager>.Instance.onLevelSwitched -= PlaySceneMusic;
		fortress.Map.GestureController.isAllowGestureInput -= IsAllowGestureInput;
		fortress.Map.GestureController.isInvalidGestureInput -= IsInvalidGestureInput;
		fortress.Map.GestureController.touchGestureCB -= TouchGestureCB;
	}
	public virtual UnityScript.Lang.Array GetPostCoors()
	{
		var worldC = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		return ReferenceEquals(worldC, null) ? null : worldC.currentPostArray as UnityScript.Lang.Array;
	}
	
	public virtual void SetPostCoors(UnityScript.Lang.Array param)
	{
		var worldC = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(worldC, null))
			worldC.currentPostArray = param as object;
	}
	
	/// <summary>
	/// Passes the seed to each game system in a fixed order, with gear data set up between General
	/// and SpeedUp.
	/// </summary>
	private void initComponents()
	{
		Utility.instance().init(seed);
		General.instance().init(seed);
		ServiceLocator.GetGearSysController().InitGearData();
		SpeedUp.instance().init(seed);
		LevelUp.instance().init(seed);
		((Quests)Quests.instance()).init(seed);
		Research.instance().init(seed);	
		Resource.instance().init(seed);
		Barracks.instance().init(seed);
		Building.instance().init(seed);
		BuildingQueueMgr.instance().init(seed);
		UpdateSeed.instance().init(seed);
		MyItems.instance().init(seed);
		Prop.getInstance().init(seed);
		RallyPoint.instance().init(seed);
		Walls.instance().init(seed);
		Embassy.instance().init(seed);
		Bookmark.instance().init(seed);
		Attack.instance().init(seed);
		Scout.instance().init(seed);
		CityCastle.instance().init(seed);
		Player.getInstance().init(seed);
		March.instance().init(seed);
		Watchtower.instance().init(seed);
		Alliance.getInstance().init(seed);
	}
		
	public static bool IsWorldLevel(int level)
	{
		return level == GameMainCS.WORLD_SCENCE_LEVEL;
	}
	
	/// <summary>
	/// Returns false at once for the shown city, and for an id not found before the first missing
	/// key. Otherwise it saves the id and order, recenters on the new city, reinitializes
	/// city-bound systems and menus, loads the city level and repaints the world map.
	/// </summary>
	public virtual bool changeCity(int cityId)
	{
		GameMain self_ = this;
		ServiceLocator.GetTipFteMgr().SetStep(0);
		bool result = false;
		if (cityId == curCityId) {
			return false;
		}else{
			int curCityOrder = this.curCityOrder;
			HashObject tempCurrentcityinfo = null;
			HashObject cities = seed["cities"];
			for (int i = 0;; i++) {
				tempCurrentcityinfo = cities[Global._c0 + i];
				if (RuntimeServices.EqualityOperator(tempCurrentcityinfo, null)) {
					return false;
				}
				if (Global.INT32(tempCurrentcityinfo[Global._c0 + 0]) == cityId) 
				{
					this.curCityOrder = Global.INT32(tempCurrentcityinfo[Global._c0 + 6]);
					break;
				}
			}
			Datas.instance().saveCityId(cityId);
			Datas.instance().saveCityOrder(this.curCityOrder);
			this.currentcityinfo = tempCurrentcityinfo;
			this.curCityId = cityId;
			mapInitCenterX = Global.INT32(currentcityinfo[Global._c0 + 2]);
			mapInitCenterY = Global.INT32(currentcityinfo[Global._c0 + 3]);
		    self_.initComponentsAfterChangeCity();
            //outter menu is about this city, and should repush
 			MenuMgr.instance.InitInGameMenuAfterChangeCity();
			loadLevel(CITY_SCENCE_LEVEL);
			var curLevelController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController;
			var worldController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
			if (!ReferenceEquals(worldController, null))
				worldController.Repaint(true);
		}
		return result;
	}
	
	/// <summary>
	/// Resets only the systems whose state depends on the selected city.
	/// </summary>
	private void initComponentsAfterChangeCity()
	{
		Research.instance().resetAfterChangeCity();
		Resource.instance().InitAfterChangeCity();
		Barracks.instance().InitAfterChangeCity();
		Walls.instance().InitAfterChangeCity();
		Scout.instance().init(seed);
		March.instance().init(seed);				
		Watchtower.instance().init(seed);
	}

	/// <summary>
	/// One-second tick started in onLevelLoaded: moves gameTime forward by one, updates queues and
	/// per-second systems, then passes the new time to time listeners.
	/// </summary>
	private void secondUpdate()
	{
		++GameMainCS.gameTime;
		update_queue();
		Barracks.instance().Update();
		Walls.instance().Update();
		Watchtower.instance().Update();
		Resource.instance().Update();
		SingletonMonoBehaviour<GameTimeUpdateController>.Instance.OnUpdateGameTime(GameMainCS.gameTime);
		SingletonMonoBehaviour<fortress.Controllers.Mount.MountManager>.Instance.OnUpdateGameTime(GameMainCS.gameTime);
	}
	
	/// <summary>
	/// Keeps at most one pending refresh: any scheduled seedUpdate is cancelled and replaced.
	/// </summary>
	public virtual void invokeUpdateSeedInTime(int seconds)
	{
		if (IsInvoking("seedUpdate"))
			CancelInvoke("seedUpdate");
		Invoke("seedUpdate", seconds);
	}
	
	public virtual void invokeMarchForceUpdateSeedInTime(int seconds)
	{
		if (IsInvoking("marchForceSeedUpdate"))
			CancelInvoke("marchForceSeedUpdate");
		Invoke("marchForceSeedUpdate", seconds);
	}

	public virtual void ProcessAfterCommitFTE ()
	{
		recoverBuyObserver();
		seedUpdate(true);
	}
	
	private void seedUpdate()
	{
		seedUpdate(false);
	}

	private void marchForceSeedUpdate()
	{
		seedUpdate(true);
	}

	/// <summary>
	/// Requests a seed update. Afterwards, if a city building controller exists, slot 99's star
	/// effect is turned on when any god buff of the current city is active, and off otherwise.
	/// </summary>
	public virtual void seedUpdate(bool marchForceUpdateFlag)
	{
		ICallable callback = ToCallable(delegate() {
			bool isBuffer = false;
			var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(CITY_SCENCE_LEVEL);
			var buildController = controller as fortress.Map.IBuildingController;
			if (ReferenceEquals(buildController, null))
				return;
			int uCurCityId = instance().getCurCityId();
			UnityScript.Lang.Array goLs = GodBuffData.getInstance().getBufferList(uCurCityId);
			//Check if have god buffer
			for (int goIdx = 0; goIdx < goLs.length; goIdx++) {
				CityBufferStr bf = goLs[goIdx] as CityBufferStr;
				if (bf.bBufferd == true) {
					isBuffer = true;
					break;
				}
			}
			buildController.SetStarEffect(99, isBuffer);
		});
		
		UpdateSeed.instance().update_seed_ajax(marchForceUpdateFlag, callback);
	}

	/// <summary>
	/// Does nothing while SocketAdapter is ready; otherwise it refreshes the seed at once.
	/// </summary>
	public virtual void seedUpdateAfterQueue(bool marchForceUpdateFlag)
	{
		if (!SocketAdapter.Ready())
		{
			Global.Log("Update start by Local");
			seedUpdate(marchForceUpdateFlag);
		}
	}

	/// <summary>
	/// The seconds argument is replaced by 3, or by the seed's callUSeedDelaySeconds when present,
	/// and the delayed refresh is scheduled only while SocketAdapter is not ready.
	/// </summary>
	public virtual void seedUpdateAfterQueueInTime(bool marchForceUpdateFlag, int seconds)
	{
		seconds = 3;
		if (seed["callUSeedDelaySeconds"] != null)
			seconds = Global.INT32(seed["callUSeedDelaySeconds"]);
		if(!SocketAdapter.Ready())
		{
			Global.Log("Update start by Local");
			if (marchForceUpdateFlag)
				invokeMarchForceUpdateSeedInTime(seconds);
			else
				invokeUpdateSeedInTime(seconds);
		}
	}

	public virtual void seedUpdateSocket(bool marchForceUpdateFlag)
	{
		Global.Log("Update start by Socket server");
		seedUpdate(marchForceUpdateFlag);
	}
	
	private void AccountOk(System.Object result)
	{
		bLogin = true;
	}

	/// <summary>
	/// Opens the password change menu, logs the player out and stops seed refreshes.
	/// </summary>
	private void AccountUpdate(System.Object result)
	{
		MenuMgr.instance.PushMenu("PasswordChange", null, "trans_pop");
		bLogin = false;
		CancelInvoke("seedUpdate");
	}

	public virtual bool IsLogin()
	{
		return bLogin;
	}

	/// <summary>
	/// Marks the player as logged in and schedules a seed refresh in 30 seconds.
	/// </summary>
	public virtual void LoginSucess()
	{
		bLogin = true;
		invokeUpdateSeedInTime(30);
	}

	public virtual void update_queue()
	{
		BuildingQueueMgr.instance().update();
		Research.instance().updateQueue();
		March.instance().updateQueue();
		Scout.instance().updateQueue();
		Payment.instance().updateQueue();
		PVEManager.instance().Update();
	}
	
	/// <summary>
	/// Pause: marks the time, saves push notices and data once init is done, closes the sockets and
	/// reports the session length after signup. Resume: counts a session and adds the background
	/// seconds to gameTime; if needRestart says the day rolled over, the game restarts; otherwise
	/// it checks the time with the server and may offer sharing. Then the sockets sign in again.
	/// </summary>
	public virtual void OnApplicationPause(bool pause)
	{
		GameMain self_ = this;
		
		if (pause) {
			cloudMgr.reset();
			deltaTime = Time.realtimeSinceStartup;
			if (initOver) {
				string pushString = PushNotification.getInstance().noticesStr;
				NativeCaller.getInstance().ActivatePushNotification(pushString);
				
				self_.saveData();
			}
			CloseSocket();
			// Example: resumed at 100 s and paused at 460 s gives a 360-second session.
			sessionTime = (long)(Time.realtimeSinceStartup - sessionTime);
		
		    if(signupOver)
			{
				UnityScript.Lang.Array param = new UnityScript.Lang.Array();
				param.Add(sessionTime + string.Empty);
				param.Add(isFirstSession ? 1 : 0);
				param.Add(coldStart ? 1 : 0);
				UnityNet.sessionTime(param, null, null);
			}
		} else {
			coldStart = false;
			isFirstSession = false;
			sessionTime = (long)Time.realtimeSinceStartup;
			backgroundTime = (long)(backgroundTime + (Time.realtimeSinceStartup - deltaTime));
			int sessions = Datas.instance().getSessionCnt();
			Datas.instance().setSessionCnt(sessions + 1);
			if (initOver) {
				// Example: paused at 500 s and resumed at 800 s moves gameTime forward 300
				// seconds.
				GameMainCS.gameTime = (long)(GameMainCS.gameTime + (Time.realtimeSinceStartup - deltaTime));
				deltaTime = Time.realtimeSinceStartup;
				if (self_.needRestart() == true) {
					restartGame();
				} else {
					self_.trackWarmStart();
					if (!FTEMgr.isFTERuning()) {
						Global.Log("Warm restart**************");
						Invoke("OpenShareMenu", 1.0f);
					}
				}
				
			}

			ReSign();
			MenuMgr.getInstance().sendNotification("app_become_active", null);
			sendPushSettings();
		}
	}

	/// <summary>
	/// Warm-start reply: takes server time and resets the retry count, then restarts if the day
	/// boundary has passed.
	/// </summary>
	private void reqWarmStartOk(HashObject result)
	{
		GameMain self_ = this;
		GameMainCS.gameTime = (long)Global.parseTime(result["restime"]);
		warmStartRetryCnt = 0;
		if (self_.needRestart() == true) {
						restartGame();
		}
	}
	
	/// <summary>
	/// Retries up to three times, then gives up and resets the counter.
	/// </summary>
	private void reqWarmStartError(string errorMsg, string errorCode)
	{
		GameMain self_ = this;
		if (warmStartRetryCnt < 3) {
			self_.trackWarmStart();
			warmStartRetryCnt++;
		} else {
			warmStartRetryCnt = 0;						
		}
	}
	
	private void trackWarmStart()
	{
		UnityNet.reqWarmStart(new Action<HashObject>(reqWarmStartOk), new Action<string, string>(reqWarmStartError));
	}
	
	/// <summary>
	/// Compares the login time with now around a 4 AM boundary. True when the day of month differs
	/// and it is now 4 or later; when it is the same day, the login was before 4 and it is now 4 or
	/// later; or when the month or year differs. Example: login at 23:00, now 03:00 the next day
	/// gives false; at 05:00 it gives true.
	/// </summary>
	private bool needRestart()
	{
		long tmplon = Datas.instance().getLoginTime();
		DateTime beginTime = new DateTime(tmplon);
		DateTime nowTime = DateTime.Now;
		bool restart;
		restart = beginTime.Day != nowTime.Day;
		if (restart) {
			restart = nowTime.Hour >= 4;
		}
		if (!restart) {
			restart = beginTime.Day == nowTime.Day;
			if (restart) {
				restart = beginTime.Hour < 4;
			}
			if (restart) {
				restart = nowTime.Hour >= 4;
			}
		}
		if (!restart) {
			restart = beginTime.Month != nowTime.Month;
		}
		if (!restart) {
			restart = beginTime.Year != nowTime.Year;
		}
		return restart;
	}

	/// <summary>
	/// True when the day, month or year differs, so crossing midnight counts even a minute later.
	/// </summary>
	private bool passOneDay(long beginTime)
	{
		DateTime t1 = new DateTime(beginTime);
		DateTime t2 = DateTime.Now;
		bool pass;
		pass = t1.Day != t2.Day;
		if (!pass) {
			pass = t1.Month != t2.Month;
		}
		if (!pass) {
			pass = t1.Year != t2.Year;
		}
		return pass;
	}

	/// <summary>
	/// Prompts only players without a Privetor id, whose tutorial finished within the last 604800
	/// seconds (7 days), and who were not prompted earlier today.
	/// </summary>
	private bool needPopupPrivetorId()
	{
		GameMain c = this;
		long lastke = Datas.instance().getLastPrivetorIdTime();
		int needPopup;
		if ((int)Datas.instance().getPrivetorId() != 0) {
			needPopup = 0;
		} else {
			// Example: tutorial finished 259200 seconds (3 days) ago and last prompt yesterday
			// gives a prompt; 700000 seconds gives none.
			long tmplon = (long)(unixtime() - Global.parseTime(seed["players"]["u" + Datas.instance().tvuid()]["fteFinishTime"]));
			if (tmplon > 604800L || !c.passOneDay(lastke)) {
				needPopup = 0;
			} else {
				needPopup = 1;
			}
		}
		return needPopup != 0;
	}

	/// <summary>
	/// Closes the sockets, then saves the scene level and city scale.
	/// </summary>
	public virtual void OnApplicationQuit()
	{
		GameMain self_ = this;
		CloseSocket();
		self_.saveData();
	}

	/// <summary>
	/// Stores the scene level only for levels at or above the city level, unless ignoreSaveLevel
	/// asks to skip once. It also stores the city camera scale when a city building controller
	/// exists.
	/// </summary>
	private void saveData()
	{
		GameMain self_ = this;
		if (curSceneLevel >= GameMainCS.CITY_SCENCE_LEVEL)
		{
			if (!ignoreSaveLevel)
			Datas.instance().setScenceLevel(curSceneLevel);
			else
				ignoreSaveLevel = false;
		}
		//save current scale factor
		var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(CITY_SCENCE_LEVEL) as fortress.Map.IBuildingController;
		if (!ReferenceEquals(controller, null))
			self_.SetScaleFactor(CITY_SCENCE_LEVEL, controller.getCurScaleFactor());
	}

	public virtual void RefreshMap()
	{
		if (Data.b3D)
		{
			var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
			if (!ReferenceEquals(controller, null))
				controller.RefreshMap();
		}
	}

	/// <summary>
	/// Clouds show outside the world level and rain follows the level. When the session did not go
	/// through the tutorial, mine tiles refresh every 30 seconds after a 2-second delay. The view
	/// message is pushed, and the moon camera comes back 0.1 seconds later.
	/// </summary>
	public virtual void setScenceLevel(int lv)
	{
		GameMain self_ = this;
		cloudMgr.setEnable(!IsWorldLevel(lv));
		rainMgr.setPosition(lv);
		
		if(!fromFTE)
			InvokeRepeating ("UpdateMineTiles", 2, 30);
		
		addScenceMsg();
		MenuMgr.getInstance().MainChrom.SetView(lv);
		Invoke("OpenExtraCamera", 0.1f);
	}
	
	/// <summary>
	/// For players of level 4 or lower, pushes a short message naming the city, field or world
	/// view. It uses two rectangles 100 pixels apart, placed against the resource button, or
	/// against the coordinate bar on the world level.
	/// </summary>
	private void addScenceMsg()
	{
		if (getPlayerLevel() <= 4)
		{
			float scenceMsgWorldY;
			scenceMsgWorldY = default(float);
			string scenceMsgStr = string.Empty;
			int msgLevel = curSceneLevel;
			if (msgLevel == GameMainCS.CITY_SCENCE_LEVEL)
			{
				scenceMsgWorldY = ((UIObject)MenuMgr.instance.MainChrom.btnRes).rect.yMax;
				scenceMsgStr = Data.getArString("ToastMsg.Scence_City");
			}
			else if (msgLevel == GameMainCS.FIELD_SCENCE_LEVEL)
			{
				scenceMsgWorldY = ((UIObject)MenuMgr.instance.MainChrom.btnRes).rect.yMax;
				scenceMsgStr = Data.getArString("ToastMsg.Scence_Field");
			}
			else if (msgLevel == GameMainCS.WORLD_SCENCE_LEVEL)
			{
				scenceMsgWorldY = MenuMgr.instance.MainChrom.coordinateBar.rect.yMax;
				scenceMsgStr = Data.getArString("ToastMsg.Scence_World");
			}
			if (!string.IsNullOrEmpty(scenceMsgStr) && scenceMsgStr.Length > 0)
				MenuMgr.instance.PushScenceMessage(scenceMsgStr, new Rect(0, scenceMsgWorldY - 100 - 10, 640, 140), new Rect(0, scenceMsgWorldY - 10, 640, 140));
		}
	}

    public virtual int getScenceLevel()
    {
        return curSceneLevel;
    }
	

	public virtual float getCityScaleFactor()
	{
		return cityScaleFactor;
	}

	/// <summary>
	/// Sets the view state, should ONLY use in fte and debug mode
	/// </summary>
	public virtual void SetViewState(ViewState viewState)
	{
		if (this.viewState != viewState)
		{
			this.viewState = viewState;
			MenuMgr.getInstance().MainChrom.SetView(curSceneLevel);
		}
	}

	/// <summary>
	/// for now only can use for in 3D mode:   
	/// can chose local city -> field -> world
	/// </summary>
	public virtual void NextViewState()
	{
		var targetLevel = 0;
		var curController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController;
		if (ReferenceEquals(curController, null))
			return;
		var curBuildController = curController as fortress.Map.IBuildingController;
		// On a building level, the city view steps to the field by moving the camera in the same
		// scene, and the field view steps to the world level. On other levels it goes back to the
		// city.
		if (!ReferenceEquals(curBuildController, null))
		{
			// The pending map-slot request is dropped when the current level is not 5.
			if ((curSceneLev() != 5) && IsInvoking ("RepeatGetMoreSlot")) {
				CancelInvoke ("RepeatGetMoreSlot");	
			}
			if (GetViewState() == ViewState.City)
			{
				SetViewState(ViewState.Field);
				curBuildController.MoveToFieldCenter(true);
				return;
			}
			else
			{
				SetViewState(ViewState.World);
				targetLevel = GameMainCS.WORLD_SCENCE_LEVEL;
			}
		}
		else
		{
			
			if (IsInvoking ("RepeatGetMoreSlot")) {
				CancelInvoke ("RepeatGetMoreSlot");	
			}
			SetViewState(ViewState.City);
			targetLevel = GameMainCS.CITY_SCENCE_LEVEL;
			
		}
		loadLevel(targetLevel);
	}

	/// <summary>
	/// Stops mine refreshes before any level change; setScenceLevel or onLevelLoaded starts them
	/// again.
	/// </summary>
	private void PreCheckLevel(int level)
	{
		if (IsInvoking ("UpdateMineTiles"))
			CancelInvoke ("UpdateMineTiles");
	}

	public virtual void loadLevel(int level)
	{
		loadLevel(level, curCityOrder);
	}

	/// <summary>
	/// Example: a request for FIELD_SCENCE_LEVEL loads the level one below it; other levels load as
	/// given.
	/// </summary>
	private int ToSceneLevel(int level)
	{
		//HACK laketown hack for field level
		if (level == FIELD_SCENCE_LEVEL)
			--level;
		return level;
	}

	/// <summary>
	/// Stops mine updates, hides the moon, maps the level and asks the level manager to load it. A
	/// level with no config falls back to the city level, which is also saved. When the manager
	/// returns false, the view is set up here, including the field-center camera move; when it
	/// returns true, nothing more happens here.
	/// </summary>
	public virtual void loadLevel(int level, int cityId)
	{
		GameMain self_ = this;
		self_.PreCheckLevel(level);
		CloseExtraCamera();

		var tmpLevel = self_.ToSceneLevel(level);
		//targetSceneLevel is for load custom 3D sceng logic
		if (tmpLevel != level)
			targetSceneLevel = level;
		bool bOTALoading = false;
		try
		{
			
			bOTALoading =  SingletonCS<fortress.Map.LevelControllerManager>.Instance.LoadLevel(tmpLevel, curCityOrder);
		}
		catch (fortress.Map.LevelControllerManager.MissingConfigException ex)
		{
			Debug.LogWarning(ex.Message);
			tmpLevel = level = GameMainCS.CITY_SCENCE_LEVEL;
			Data.Instance().setScenceLevel(level);
			bOTALoading =  SingletonCS<fortress.Map.LevelControllerManager>.Instance.LoadLevel(tmpLevel, curCityOrder);
		}
		//if in 3D mode, loadlevel return false means the 3d scene existing
		if (!bOTALoading)
		{
			//load local 3D scene, do customized operations
			if (tmpLevel != targetSceneLevel)
			{
				if (targetSceneLevel == FIELD_SCENCE_LEVEL)
				{
					var curController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController;
					var curBuildController = curController as fortress.Map.IBuildingController;
					if(!ReferenceEquals(curBuildController, null))
						curBuildController.MoveToFieldCenter(false);
				}
			}
			targetSceneLevel = tmpLevel;
			setScenceLevel(tmpLevel);
		}
	}

	/// <summary>
	/// Slot 99 records that the guardian statue was tapped and opens the god buff menu, and slot 98
	/// opens the kingdom gate. Other slots open the building at that position in the current city,
	/// or the build menu when the slot is empty.
	/// </summary>
	public virtual void onHitSlot(int slotId)
	{
		GameMain self_ = this;
		if (slotId == 99) {
			self_.RecordClickedGuardianStatue();
			reqBuffFinished();
		} else if (slotId == 98) {
			self_.openGateOfKingdom();
		} else {
			HashObject builddingobj = seed["buildings"]["city" + curCityId]["pos" + slotId];
			if (RuntimeServices.EqualityOperator(builddingobj, null) || builddingobj.Table.Count == 0) {
				Building.instance().openCreatBuilding(slotId);
				return;
			}
			int buildTypeId = Global.INT32(builddingobj[Global._c0 + 0]);
			Building.instance().openStandardBuilding(buildTypeId, slotId);
		}
	}

	private void RecordClickedGuardianStatue()
	{
		PlayerPrefs.SetInt("ShowGrardianStatueTip", 1);
	}

	public virtual void reqBuffFinished()
	{
		MenuMgr.instance.PushMenu("GodBuff", null);
	}

	private void openGateOfKingdom()
	{
		SingletonMonoBehaviour<fortress.Map.KingdomGateLogic>.Instance.OpenKingdomGateMenu();
	}

	public virtual void onBuildingStart(int slotId, int buildingTypeId, int newLevel)
	{
		onBuildingStart(slotId, buildingTypeId, newLevel, null);
	}

	public virtual void onBuildingStart(int slotId, int buildingTypeId, int newLevel, QueueItem qItem)
	{
		// Ignored until init has finished.
		if (!initOver)
			return;
		Global.Log("---------------------------------------on Building Start in main");
		var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController as fortress.Map.IBuildingController;
		if (!ReferenceEquals(controller, null))
			controller.SetBuildingAnimation(slotId, buildingTypeId);
		MenuMgr.instance.OnStartBuild(qItem);
	}

	/// <summary>
	/// Slots below 100 are city slots and the rest are field slots; e.g. slot 105 maps to the field
	/// level.
	/// </summary>
	public virtual int CheckSenceLevel(int slotId)
	{
		if (slotId < 100)
		{
			return GameMainCS.CITY_SCENCE_LEVEL;
		}
		else
		{
			return GameMainCS.FIELD_SCENCE_LEVEL;
		}
	}
	
	/// <summary>
	/// Refreshes the seed when no socket is ready and updates building quests. Then, with a current
	/// building controller, level 0 removes the building; any other level sets it, and when the old
	/// level is a prestige level and the new one is higher, the prestige effect also plays.
	/// </summary>
	public virtual void onBuildingFinish(int slotId, int buildingTypeId, int newLevel, int lastLevel)
	{
		seedUpdateAfterQueue(true);
		UpdateSeed.instance().followCheckQuestForBuiding(2);//2:building id
		Global.Log("---------------------------------------on Building Finish in main");
		var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController as fortress.Map.IBuildingController;
		if (ReferenceEquals(controller, null))
			return;
		controller.OnBuildingLevelChanged(buildingTypeId, newLevel);
		if (newLevel != 0)
		{
			if(GDS_Building.instance().isPrestigeLevel(buildingTypeId, lastLevel)
				&& newLevel > lastLevel)
			{
				controller.SetBuilding(slotId, buildingTypeId, newLevel);
				controller.PlayPrestigeEffect(slotId);
			}
			else
			{
				controller.SetBuilding(slotId, buildingTypeId, newLevel);
			}
		}
		else
		{
			controller.RemoveBuilding(slotId);
		}
	}

	public virtual void onReqWorldMap(UnityScript.Lang.Array blockNames, ICallable okFunc, ICallable errorFunc)
	{
		// Requests the map slots for the given blocks without the delayed repeat that
		// SetGetMoreSlotParams sets up.
		MapView.instance().getMoreSlots(blockNames, okFunc, errorFunc);
	}
	
	public virtual void searchWorldMap(int x, int y)
	{
		var controller = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(controller, null))
			controller.Search(x, y);
	}

	public virtual TilePopUpManager GetTilePopupManager()
	{
		var worldController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		// Null when no world controller is registered.
		return ReferenceEquals(worldController, null) ? null : worldController.GetTilePopupManagerGameobject().GetComponent<TilePopUpManager>();
	}
	
	public virtual void hideTileInfoPopup()
	{
		var worldController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(worldController, null))
			worldController.GetTilePopupManagerGameobject().GetComponent<TilePopUpManager>().DismissPopUp();
	}
	
	public virtual int getPlayerLevel()
	{
		// The seed's player title is used as the player level.
		return Global.INT32(seed["player"]["title"]);
	}

	/// <summary>
	/// The first city is the one with order 1; the lake town city is the one with order 99.
	/// </summary>
	public virtual int GetFirstCityId()
	{
		return GetCityIdByOrder(1);
	}
	
	public virtual int GetLaketownCityId()
	{
		return GetCityIdByOrder(99);
	}
	
	/// <summary>
	/// Returns -1 when no city has that order, and skips null entries.
	/// </summary>
	public virtual int GetCityIdByOrder(int cityOrder)
	{
		Hashtable cities = seed["cities"].Table;
		HashObject city = null;
		int cityId = -1;
		for (int i = 0; i < cities.Count; i++) {
			object cityItem = cities[Global._c0 + i];
			if (!(cityItem is HashObject))
				cityItem = RuntimeServices.Coerce(cityItem, typeof(HashObject));
			city = (HashObject)cityItem;
			if (RuntimeServices.EqualityOperator(city, null)) {
				continue;
			}
			if (cityOrder == Global.INT32(city[Global._c0 + 6])) {
				cityId = Global.INT32(city[Global._c0 + 0]);
				break;
			}
		}
		return cityId;
	}

	/// <summary>
	/// Falls back to the first city entry when no id matches, so the result is not null while the
	/// seed holds a city.
	/// </summary>
	public virtual HashObject GetCityInfo(int cityId)
	{
		HashObject r = seed["cities"][Global._c0 + 0];
		Hashtable cities = seed["cities"].Table;
		DictionaryEntry __item;
		IEnumerator __enumerator1 = UnityRuntimeServices.GetEnumerator(cities);
		while (__enumerator1.MoveNext()) {
			__item = (DictionaryEntry)__enumerator1.Current;
			if (Global.INT32(((HashObject)__item.Value)[Global._c0 + 0]) == cityId) {
				object itemValue = __item.Value;
				if (!(itemValue is HashObject))
					itemValue = RuntimeServices.Coerce(itemValue, typeof(HashObject));
				r = (HashObject)itemValue;
				UnityRuntimeServices.Update(__enumerator1, (object)__item);
				
				return r;
			}
		}
		return r;
	}

	/// <summary>
	/// Closes both sockets and reopens them. The chat socket reopens when it is switched on and its
	/// Init succeeds, and a failed Init records a network error; the system socket reopens when it
	/// is switched on. Registration uses userInfo, so getSeedOk must have built it first.
	/// </summary>
	public virtual void ReSign()
	{
		bool berror = true;
		CloseSocket();
		if (!ReferenceEquals(Datas.instance(), null)
			&& Data.bChatSocket == berror
			&& !ReferenceEquals(SocketConnect.getInstance(), null)) {
			berror = SocketConnect.getInstance().Init();
			if (berror == true) {
				if (!ReferenceEquals(SocketConnect.getInstance(), null) &&
					!ReferenceEquals(userInfo, null) &&
					SocketConnect.getInstance().m_bInitOK == true) {
					SocketConnect.getInstance().RegistUser(userInfo.worldID, userInfo.userID, userInfo.userName, userInfo.allianceID);
					SocketConnect.getInstance().Run();
					socketInitOK = true;
				}
			} else
				SocketConnect.getInstance().AddNetError();
		}
		if (!ReferenceEquals(Datas.instance(), null)
			&& Data.bSysSocket == true) {
			SysNetMgr.Instance().Init();
			SysNetMgr.Instance().RegistUser(userInfo.worldID, userInfo.userID, userInfo.userName, userInfo.allianceID);
			SysNetMgr.Instance().Run();
		}
	}
	
	/// <summary>
	/// The chat socket is closed only while it is switched on and initialized; the system socket is
	/// closed whenever it is switched on.
	/// </summary>
	public virtual void CloseSocket()
	{
		bool useSocket = true;
		if (!ReferenceEquals(Datas.instance(), null)
			&& Data.bChatSocket == useSocket
			&& !ReferenceEquals(SocketConnect.getInstance(), null)
			&& SocketConnect.getInstance().m_bInitOK == useSocket) {
			SocketConnect.getInstance().Close();
			socketInitOK = false;
		}
		if (!ReferenceEquals(Datas.instance(), null)
			&& Data.bSysSocket == useSocket
			&& !ReferenceEquals(SysNetMgr.Instance(), null)) {
			SysNetMgr.Instance().Close();
		}
	}
	
	/// <summary>
	/// Same opening as in ReSign, without closing first; called once from getSeedOk after userInfo
	/// is set.
	/// </summary>
	private void InitSocket()
	{
		bool error = true;
		if (Data.bChatSocket == true) {
			error = SocketConnect.getInstance().Init();
			if (error == true) {
				SocketConnect.getInstance().RegistUser(userInfo.worldID, userInfo.userID, userInfo.userName, userInfo.allianceID);
				SocketConnect.getInstance().Run();
				socketInitOK = true;
			} else
				SocketConnect.getInstance().AddNetError();
		}
		if (Data.bSysSocket == true) {
			SysNetMgr.Instance().Init();
			SysNetMgr.Instance().RegistUser(userInfo.worldID, userInfo.userID, userInfo.userName, userInfo.allianceID);
			SysNetMgr.Instance().Run();
		}
	}

	/// <summary>
	/// Every frame it pumps the chat socket, HTTP chat while sockets are off, the system socket,
	/// deep links and queued UI-thread callbacks. On other platforms it also handles mouse input
	/// for the map: the right button sends OnMouseMove on the 3D world map, and a left click
	/// outside the chrome goes to hitMouse.
	/// </summary>
	public virtual void Update()
	{
		bool useSocket = true;
		GameMain self_ = this;
		SocketConnect.getInstance().Update();
		if (Data.bChatSocket == false && chatInitOK == useSocket) {
			if (!ReferenceEquals(ChatData.getInstance(), null))
				ChatData.getInstance().Update();
		}
		SysNetMgr.Instance().Update();
		self_.DeepLinkPopup();
		
		CallBackUiThread.GetInstance().ExecMethodForQueue();
		
		// iOS and Android stop here; the mouse handling below runs on the other platforms.
		if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) return;
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
			return;
		
		// Menus that block map touches also block mouse handling.
		if (MenuMgr.instance && ! MenuMgr.instance.CanTouchMap())
			return ;
		
		if (fortress.WorldMerge.WorldMergeMan.GetInstance().ForceRedirect)
		{
			return;
		}
		var curController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController;
		if (Input.GetMouseButton(1) && curSceneLevel == GameMainCS.WORLD_SCENCE_LEVEL 
			&& Data.b3D
			&& !ReferenceEquals(curController, null))
		{
			curController.GetGameObject().SendMessage("OnMouseMove");
		}
		if (Input.GetMouseButtonDown(0))
		{
			// No map clicks while the loading screen exists or while there is no main camera.
			GameObject loadingCameraGameObj = GameObject.Find("LoadingCamera");
			if (loadingCameraGameObj != null || (Camera.main == null)) return;
			
			var touchedPoint = new Vector2();
			var windowRect = Camera.main.pixelRect;
			if (!ReferenceEquals(curController, null))
				windowRect = ((fortress.Map.IGestureController)curController).viewRect;
			g_isDisplayBuff = !IsWorldLevel(curSceneLevel) ? true : false;
			if ((MenuMgr.instance != null) && (MenuMgr.instance.MainChrom != null))
				touchedPoint = MenuMgr.instance.MainChrom.getProgressAreaTopLeft();
			// Clicks outside the map's view rectangle, in the progress area or on a chrome button
			// are left to the UI; the alert and buff buttons count only outside the world level.
			if ((!windowRect.Contains(Input.mousePosition)) ||
				((Input.mousePosition.x > touchedPoint.x) && 
				(Input.mousePosition.y < touchedPoint.y)) ||
				(g_isDisplayBuff && 
				(MenuMgr.instance.MainChrom.isClickAlert(Input.mousePosition) || 
				MenuMgr.instance.MainChrom.isClickBuff(Input.mousePosition))) ||
				MenuMgr.instance.MainChrom.isClickOffer(Input.mousePosition) ||
				MenuMgr.instance.MainChrom.isClickUrgentNotice(Input.mousePosition) ||
				MenuMgr.instance.MainChrom.isClickBtnSignup(Input.mousePosition) ||
 				MenuMgr.instance.MainChrom.isClickShowHide(Input.mousePosition)||
				MenuMgr.instance.MainChrom.isClickWorldMerge(Input.mousePosition)||
				MenuMgr.instance.MainChrom.isClickMiniGames(Input.mousePosition) ||
				MenuMgr.instance.MainChrom.isClickEventCenter(Input.mousePosition)||
				MenuMgr.instance.MainChrom.CheckIsClickedUIObjects(Input.mousePosition))
			{
				return;
			}
			
			self_.hitMouse(Input.mousePosition);
		}
	}

	/// <summary>
	/// Runs every frame but acts only after init and the tutorial are done and a DEEP_LINK_URL is
	/// stored. The link looks like "menu=InventoryMenu&amp;selectedTab=2": the menu key picks the
	/// target, other pairs become parameters, and pairs without exactly one '=' are skipped. The
	/// stored link is deleted whether or not a menu opened.
	/// </summary>
	private void DeepLinkPopup()
	{
		if (initOver && fteComplete
            && !ServiceLocator.GetNewFteMgr().IsDoingFte && PlayerPrefs.HasKey("DEEP_LINK_URL"))
		{
			string link = PlayerPrefs.GetString("DEEP_LINK_URL", null);
			if (!string.IsNullOrEmpty(link))
			{
				var menuName = (String)null;
				var paramDic = new Dictionary<string, string>();
				UnityScript.Lang.Array pairs = (UnityScript.Lang.Array)link.Split(new char[] { '&' });
				foreach (string item in pairs)
				{
					UnityScript.Lang.Array pair = (UnityScript.Lang.Array)item.Split(new char[] { '=' });
					if (pair.length == 2)
					{
						var k = pair[0] as string;
						var v = pair[1] as string;
								
						if (k == "menu")
							menuName = v;
						else
							paramDic[k] = v;
					}
				}

				Hash param = null;
				// Only menus accepted by Constant.IsDeepLinkMenu are opened, always over the main
				// chrome.
				if (menuName != null && Constant.IsDeepLinkMenu(menuName))
				{
					MenuMgr.instance.SwitchMenu ("MainChrom", null);

					if (menuName == "AllianceMenu") {
						MenuMgr.instance.MainChrom.openAlliance(null);
					} else {
						// Both inventory selections default to "0"; for the example link,
						// selectedTab becomes "2" and selectedList stays "0".
						if (menuName == "InventoryMenu") {
							
							var selectedTab = "0";
							var selectedList = "0";
							
							if (paramDic.ContainsKey("selectedTab")) {
								selectedTab = paramDic ["selectedTab"];
							}

							if (paramDic.ContainsKey("selectedList")) {
								selectedList = paramDic ["selectedList"];
							}
							param = new Hash () {
								{
									"selectedTab",
									selectedTab
								},
								{
									"selectedList",
									selectedList
								}
							};
						}
						try {
							var deepLinkTargetMenu = MenuMgr.instance.LoadSingleMenu (menuName);
							// Pop menus open with the pop transition and other menus with the
							// default one.
							if (deepLinkTargetMenu is PopMenu) {
								MenuMgr.instance.PushMenu (menuName, param, "trans_pop");
							} else {
								MenuMgr.getInstance ().PushMenu (menuName, param);
							}
						} catch (Exception) {
							// if PushMenu failed means the deep link param is invalid format
							// which can lead to exception, so let ignore it.
						}
					}
				}
			}
			PlayerPrefs.DeleteKey("DEEP_LINK_URL");
		}
	}
	
	/// <summary>
	/// On the 2D world map, the click is also sent as a touch start before the hit test runs on the
	/// gesture controller.
	/// </summary>
	private void hitMouse(Vector3 position)
	{
		var curController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.currentLevelController;
		if (ReferenceEquals(curController, null))
			return;
		var curBuildController = curController as fortress.Map.IBuildingController;
		var gestureController = curController.GetGameObject().GetComponent<fortress.Map.GestureController>();
		if (!Data.b3D && curSceneLevel == GameMainCS.WORLD_SCENCE_LEVEL)
			(gestureController as MapController_2D).onTouchBegin(new Vector2(position.x, position.y));
		gestureController.HitByScreenCoord(position);
	}
	
	/// <summary>
	/// Moves the city through Bookmark, stores the point as the map center, moves it on the world
	/// controller if one exists, loads the world level and shows the point in the coordinate bar.
	/// </summary>
	public virtual void moveCityTo(int x, int y)
	{
		Bookmark.instance().moveCityTo(x, y);
		mapInitCenterX = x;
		mapInitCenterY = y;
		var worldController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(worldController, null))
			worldController.MoveCityTo(x, y);
		//load level or anything related to scene View change
		loadLevel(WORLD_SCENCE_LEVEL);
		
		var cBar = MenuMgr.instance.MainChrom.coordinateBar;
		cBar.setXFieldContent(x + string.Empty);
		cBar.setYFieldContent(y + string.Empty);
	}

	/// <summary>
	/// With a world controller, the map searches (x, y) at once; without one, the point is stored
	/// so that onLevelLoaded searches it when the world level loads.
	/// </summary>
	public virtual void gotoMap(int x, int y)
	{
		hideTileInfoPopup();
		// worldView search action
		var worldController = SingletonCS<fortress.Map.LevelControllerManager>.Instance.GetLevelController(WORLD_SCENCE_LEVEL) as fortress.Map.IWorldController;
		if (!ReferenceEquals(worldController, null))
			worldController.Search(x, y);
		else
		{
			mapInitCenterX = x;
			mapInitCenterY = y;
		}
		loadLevel(WORLD_SCENCE_LEVEL);
	}

	public virtual void resgisterRestartFunc(ICallable f)
	{
		restartFuncs.Add(f);
	}

	public override void CallJsRestartGame()
	{
		restartGame();
	}

	/// <summary>
	/// Ends the session before reloading scene 0: stops all invokes, saves, frees the menus and the
	/// tutorial manager, runs the restart callbacks newest first, clears player, PVE, data and
	/// network state, closes the sockets and unhooks logging. singleton is cleared, so instance()
	/// returns null until the next Awake.
	/// </summary>
	public virtual void restartGame()
	{
		GameMain self_ = this;
		PopupMgr.Instance.SetCanPopWindow(false);
		fortress.Payments.PaymentMenuCS.ResetPosition();
			CancelInvoke();
			self_.saveData();
			MenuMgr.free();
			self_.FreeNewFteMgr();
			GameCenterHelper.SetEnable(false);
			GearManager.Instance().GearWeaponry.Clear();
			ICallable lastcb = null;
			// Runs in reverse order, so the Flags and General callbacks added in Awake run last.
			for (int i = restartFuncs.length - 1; i >= 0; i--) {
				lastcb = (ICallable)restartFuncs[i];
				lastcb.Call(new object[0]);
			}
			restartFuncs.Clear();
			RestartEventTrigger.OnRestart();
			SELSARENPlayer.Clear();
			fortress.pve.PVEManager.Clear();
			if (!ReferenceEquals(Datas.instance(), null)
				&& Data.bChatSocket == false) {
				chatInitOK = false;
			}
			CloseSocket();
			Data.free();
			UnityNet.free();
			CheckGds.Free();
			NativeCaller.getInstance().HideInputBox();
			coldStart = false;
			FTEMgr.restartSetFTE();
			FTEMgr.MobileID = null;
			singleton = null;
			Application.RegisterLogCallback(null);
			GC.Collect();
			Application.LoadLevel(0);
	}
	
	private void FreeNewFteMgr()
	{
		var fteMgr = ServiceLocator.GetNewFteMgr();
		if (!ReferenceEquals(fteMgr, null))
			fteMgr.Free();
	}
	
	/// <summary>
	/// Makes sure the seed has a push table, then records push type 5 and sends the token.
	/// </summary>
	public virtual void sendRemotePushToken()
	{
		if (!ReferenceEquals(seed, null) && ReferenceEquals(seed["push"], null))
			seed["push"] = new HashObject();
		PlayerPrefs.SetInt("PUSH_TYPE", 5);
		UnityNet.SendPushToKen(null, null);
	}

	/// <summary>
	/// Sends the city, march and mail push settings from the seed when a push table exists.
	/// </summary>
	public virtual void sendPushSettings()
	{
		if (seed != null && seed["push"] != null)
			UnityNet.UpdateContentPushSetting((int)Global.INT32(seed["push"]["city_set"]), (int)Global.INT32(seed["push"]["march_set"]),
			                                  (int)Global.INT32(seed["push"]["mail_set"]), null, null);
	}

	/// <summary>
	/// With no message, it takes and deletes the one saved under presendBI. The message is JSON
	/// with type and bi; type 4 is sent as 3, and an empty bi sends nothing.
	/// </summary>
	public virtual void sendPushBI(string msg)
	{
		if (msg == null && PlayerPrefs.HasKey("presendBI"))
		{
			msg = PlayerPrefs.GetString("presendBI", null);
			PlayerPrefs.DeleteKey("presendBI");
		}
		if(msg == null) return;
		
		HashObject response = new JSONParse().Parse(msg);
		int pushType = Global.INT32(response["type"]);
		string bi = response["bi"].Value as string;
		if(pushType == 4) pushType = 3;//-----3 : 4 for server , 3 for backend BI
		Global.Log("SEND PUSH BI : " + msg);
		if(bi != null && bi.Length > 0)
			UnityNet.SendPushBI(bi , pushType);
	}
	
	/// <summary>
	/// Returns 1 as soon as an event has prize 1, otherwise the last event's prize, and -1 when the
	/// block is missing or empty. Example: prizes [0, 2] give 2; [2, 1, 0] give 1.
	/// </summary>
	public virtual int GetEventCenterPrizeStatus()
	{
		var prize = -1;
		if (seed["geEvent"] != null && seed["geEvent"]["events"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["events"]);
			HashObject geEvent = null;
			if (evs.length > 0) {
				for (var i = 0; i < evs.length; i++) {
					geEvent = evs [i] as HashObject;
					var p = Global.INT32 (geEvent ["prize"]);
					if (p == 1) {
						prize = p;
						break;
					}
					else
						prize = p;
				}
			}
		}
		else
			prize = -1;
		return prize;
	}
	
	/// <summary>
	/// 1 when an event is running now (strictly between start and end), else 2 when one starts
	/// later, else 0.
	/// </summary>
	public virtual int GetEventCenterTimeStatus()
	{
		var time = 0; //0 no event, 1 running, 2 soon
		if (seed["geEvent"] != null && seed["geEvent"]["events"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["events"]);
			HashObject geEvent = null;
			if (evs.length > 0) {
				for (var i = 0; i < evs.length; i++) {
					geEvent = evs [i] as HashObject;
					var sTime = Global.INT64 (geEvent ["startTime"]);
					var eTime = Global.INT64 (geEvent ["endTime"]);
					var now = unixtime();
					if (now > sTime && now < eTime) {
						time = 1;
						break;
					}//soon
					else if (now < sTime)	
						time = 2;
				}
			}
		}
		return time;
	}
	
	/// <summary>
	/// True when a cross-world event has this id.
	/// </summary>
	public virtual bool CheckIsCrossWorldEvent(int eventId)
	{
		bool	r = false;
		if (seed["geEvent"] != null && seed["geEvent"]["crossWorldEvents"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["crossWorldEvents"]);
			HashObject geEvent = null;
			if (evs.length > 0) {
				for (var i = 0; i < evs.length; i++) {
					geEvent = evs [i] as HashObject;
					if (eventId == Global.INT32(geEvent["eventId"])){
						r = true;
						break;
					}	
				}
			}
		}
		return r;
	}
	
	/// <summary>
	/// Same rules as GetEventCenterTimeStatus, applied to the cross-world events.
	/// </summary>
	public virtual int GetCrossWorldTimeStatus()
	{
		var time = 0; //0 no event, 1 running, 2 soon
		if (seed["geEvent"] != null && seed["geEvent"]["crossWorldEvents"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["crossWorldEvents"]);
			HashObject geEvent = null;
			if (evs.length > 0) {
				for (var i = 0; i < evs.length; i++) {
					geEvent = evs [i] as HashObject;
					var sTime = Global.INT64 (geEvent ["startTime"]);
					var eTime = Global.INT64 (geEvent ["endTime"]);
					var now = unixtime();
					if (now > sTime && now < eTime) {
						time = 1;
						break;
					}//soon
					else if (now < sTime)	
						time = 2;
				}
			}
		}
		return time;
	}

	/// <summary>
	/// 1 when a cross-world event has prize 1, else 2 when one has prize 2, else 0; -1 when the
	/// block is missing. Other prize values do not overwrite an earlier 2.
	/// </summary>
	public virtual int GetCrossWorldPrizeStatus()
	{
		var prize = 0; //0 no reward 1 quest  2 ce prize
		if (seed["geEvent"] != null && seed["geEvent"]["crossWorldEvents"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["crossWorldEvents"]);
			HashObject geEvent = null;
			if (evs.length > 0) {
				for (var i = 0; i < evs.length; i++) {
					geEvent = evs [i] as HashObject;
					var p = Global.INT32 (geEvent ["prize"]);
					if (p == 1) {
						prize = p;
						break;
					}
					else if (p == 2)	
						prize = p;
				}
			}
		}
		else
			prize = -1;
		return prize;
	}

	/// <summary>
	/// Asks the native side to keep the string, data, building and troop files in permanent cache.
	/// </summary>
	private void PermanentCacheFiles(bool txt, bool data)
	{
		NativeCaller.getInstance().PermanentCacheFiles(Datas.instance().getFullStrFilePath());
		NativeCaller.getInstance().PermanentCacheFiles(Datas.instance().getFullDataFilePath());
		NativeCaller.getInstance().PermanentCacheFiles(GDS_Building.instance().getFullFilePath());
		NativeCaller.getInstance().PermanentCacheFiles(GDS_Troop.instance().getFullFilePath());
	}

	private void fix_hackSeed(object seed)
	{
		Payment.instance().blueLightData.init(seed as HashObject);
	}
	
    /// <summary>
    /// Copies name, might, id, gems, level and time stamps from the seed to the current player. The
    /// native role level is updated only when the player's known level is above 1 and differs from
    /// the seed's.
    /// </summary>
    public virtual void SyncPlayerData()
    {
        SELSARENPlayer m_player = SELSARENPlayer.CurrentPlayer;
        m_player.Name = (string)seed["players"]["u" + Datas.instance().tvuid()]["n"].Value;
        SELSARENPlayer.CurrentPlayer.Might = Global.INT64(seed["player"]["might"]);
        SELSARENPlayer.CurrentPlayer.Tvuid = (long)Datas.instance().tvuid();
        SELSARENPlayer.CurrentPlayer.Gems = Global.INT32(seed["player"]["totalGems"]);
        if (SELSARENPlayer.CurrentPlayer.Title != null && SELSARENPlayer.CurrentPlayer.Title > 1 && SELSARENPlayer.CurrentPlayer.Title != Global.INT32(seed["player"]["title"]))
			NativeCaller.getInstance().SetRoleLevel(Global.INT32(seed["player"]["title"]), Datas.instance().tvuid().ToString());
        SELSARENPlayer.CurrentPlayer.Title = Global.INT32(seed["player"]["title"]);
        SELSARENPlayer.CurrentPlayer.InTestWorld = (bool)seed["player"]["inTestWorld"].Value;
        SELSARENPlayer.CurrentPlayer.DatejoinUnixTime = Global.INT64(seed["player"]["datejoinUnixTime"]);
        SELSARENPlayer.CurrentPlayer.TruceExpireUnixTime = Global.INT64(seed["player"]["truceExpireUnixTime"]);
        SELSARENPlayer.CurrentPlayer.BeginnerProtectionExpireUnixTime = Global.INT32(seed["player"]["beginnerProtectionExpireUnixTime"]);
    }

    /// <summary>
    /// Coordinates of the first boss tile of the event with this id, or (0, 0) when no such tile is
    /// found.
    /// </summary>
    public virtual Vector2 getBossCoord(string eventId)
    {
        Vector2 retCoord;
        retCoord = default(Vector2);
        if (seed["geEvent"] != null && seed["geEvent"]["events"] != null) {
			var evs = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(seed["geEvent"]["events"]);
			    HashObject geEvent = null;
			    if (evs.length > 0) {
			        for (int i = 0; i < evs.length; i++) {
			            geEvent = evs [i] as HashObject;
				        if (Global.GetString(geEvent["eventId"]) == eventId && geEvent["bossInfo"] != null && geEvent["bossInfo"]["tiles"] != null) {
			                var ts = (UnityScript.Lang.Array)(System.Array)(object[])Global.GetObjectValues(geEvent["bossInfo"]["tiles"]);
			                HashObject tile = null;
			                if (ts.length > 0) {
			                    tile = ts [0] as HashObject;
			                    retCoord.x = Global.INT32(tile["x"]);
			                    retCoord.y = Global.INT32(tile["y"]);
			                    break;
			                }
			            }
			        }
			  }
        }
        return retCoord;
    }
    
	/// <summary>
	/// Wraps the text in double quotes unless its runtime type reads as "number"; quotes inside the
	/// text are not escaped.
	/// </summary>
	private string ReplaceStringByJson(object tmpstr)
	{
		string tmp;
		if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetTypeOf(tmpstr), "number")) {
			object temp = tmpstr;
			if (!(tmpstr is string))
				temp = RuntimeServices.Coerce(temp, typeof(string));
			tmp = (string) temp;
		} else {
			tmp = "\"" + tmpstr + "\"";
		}
		return tmp;
	}
	
	/// <summary>
	/// Builds the JSON array by hand, one object per timing entry. Each entry has three keys, so
	/// commas follow the first two, and key order follows the hash table.
	/// </summary>
	public virtual void ReportPrefStatus()
	{
		GameMain self_ = this;
		UnityScript.Lang.Array paramArr = new UnityScript.Lang.Array();
		string jsonStr = "[";
		int sss;
		for (sss = 0; sss < _PrefStatus.length; sss++) {
			Hashtable valueStatus = _PrefStatus[sss] as Hashtable;
			
			jsonStr = jsonStr + "{";
			int ttt = 0;
			DictionaryEntry __item;
			IEnumerator __enumerator2 = UnityRuntimeServices.GetEnumerator(valueStatus);
			while (__enumerator2.MoveNext()) {
				__item = (DictionaryEntry)__enumerator2.Current;
                ttt ++;
				jsonStr = jsonStr +self_.ReplaceStringByJson(Global.GetString(__item.Key));
				UnityRuntimeServices.Update(__enumerator2, (object)__item);
				
				jsonStr = jsonStr +":";
				jsonStr = jsonStr
				+ self_.ReplaceStringByJson(Global.GetString(__item.Value));
				UnityRuntimeServices.Update(__enumerator2, (object)__item);
				
				if (ttt < 3)
					jsonStr = jsonStr + ",";
			}
			jsonStr = jsonStr + "}";
			if (sss < _PrefStatus.length - 1)
				jsonStr = jsonStr + ",";
		}
		jsonStr = jsonStr + "]";
		
		paramArr.Add(jsonStr);
		
		UnityNet.reqReportPrefStatus(paramArr);
				
	}		
	
	// profile the launching time of game
	public virtual void getPrefStatus(string callFunc)
	{
		long now_startTime = (long)(new System.TimeSpan(System.DateTime.Now.Ticks)).TotalSeconds;
		loadingTime = now_startTime - startTime;
		long mem = 0;
		if(RuntimePlatform.IPhonePlayer == UnityEngine.Application.platform)
			mem = NativeCaller.getInstance().GetAppMemeory();
		Debug.Log ("prefstatus" + callFunc + "time: " + loadingTime + "mem: " + mem);
		Hashtable prefEntry = new Hash() {
				{"call", callFunc},
				{"tm", loadingTime},
				{"mem", mem}
			};
		_PrefStatus.push(prefEntry);
	}
	
	public virtual void CloseExtraCamera()
	{
		// The moon object and its updates are turned off before a level change and back on through
		// OpenExtraCamera.
		GameObject tempMoonObject = MenuMgr.getInstance().MainChrom.MoonFbxObjColone;
		if (tempMoonObject != null) {
			MenuMgr.getInstance().MainChrom.enableUpdateMoon = false;
			tempMoonObject.SetActive(false);
		}
	}
	
	public virtual void OpenExtraCamera()
	{
		GameObject tempMoonObject = MenuMgr.getInstance().MainChrom.MoonFbxObjColone;
		if (tempMoonObject != null) {
			MenuMgr.getInstance().MainChrom.enableUpdateMoon = true;
			tempMoonObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// 0 unless the server setting prestige_enable is present.
	/// </summary>
	public virtual int getPrestigeOnOff()
	{
		int prestigeSwitch = 0;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["serverSetting"]["prestige_enable"], null)) {
			prestigeSwitch = Global.INT32(seed["serverSetting"]["prestige_enable"]);
		}
		return prestigeSwitch;
	}
	
	/// <summary>
	/// Reads "n:d" from the seed's trianRefundTroopRate; "3:4" gives 3. Missing or malformed values
	/// give 1, and the denominator method gives 2 in the same cases, so the default rate is 1/2.
	/// </summary>
	public virtual int getTrainRefundTroopRate_Numerator()
	{
		int trainRefundTroopRateNum = 1;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["trianRefundTroopRate"], null)) {
			string trTroopRate = (string)seed["trianRefundTroopRate"].Value;
			if (trTroopRate.Contains(":")) {
				UnityScript.Lang.Array temp = (UnityScript.Lang.Array) trTroopRate.Split(new char[] {':'});
				if (temp.length == 2) {
					trainRefundTroopRateNum = Global.INT32(temp[0]);
				}
			}
		}
		return trainRefundTroopRateNum;
	}
	
	/// <summary>
	/// "u" maps to the unit group and "f" to the fort group, and the entry key is the type plus the
	/// id, e.g. "u5". A missing level anywhere in the path gives null.
	/// </summary>
	public virtual HashObject getTroopSaleDataFromSeed(string troopType, int troopId)
	{
		string troopGroup = null;
		if ("u" == troopType) {
			troopGroup = "unit";
		} else if ("f" == troopType) {
			troopGroup = "fort";
		} 
		return (RuntimeServices.EqualityOperator(seed["gdsAdjustment"], null) || 
			RuntimeServices.EqualityOperator(seed["gdsAdjustment"]["troop"], null) ||
			RuntimeServices.EqualityOperator(seed["gdsAdjustment"]["troop"][troopGroup], null) ||
			RuntimeServices.EqualityOperator(seed["gdsAdjustment"]["troop"][troopGroup][troopType + troopId], null))
			? null : seed["gdsAdjustment"]["troop"][troopGroup][troopType + troopId];
	}
	
	/// <summary>
	/// Rate for resource cost a plus resourceId, as Numerator over 100; e.g. a value of 80 gives
	/// 80/100. Null when absent.
	/// </summary>
	public virtual HashObject getResSaleForTrainTroop(string troopType, int troopId, int resourceId)
	{
		HashObject troopSale = getTroopSaleDataFromSeed(troopType, troopId);
		return (!RuntimeServices.EqualityOperator(troopSale, null) && 
			!RuntimeServices.EqualityOperator(troopSale["c"], null) && 
			!RuntimeServices.EqualityOperator(troopSale["c"]["a" + resourceId], null))
			? new HashObject(new Hash() {
						{"Numerator", Global.INT32(troopSale["c"]["a" + resourceId]) },
						{"Denominator", 100}
					}) 
			: null;
	}
	
	/// <summary>
	/// Same shape as getResSaleForTrainTroop, using the troop's "u" entry.
	/// </summary>
	public virtual HashObject getTroopSaleForTrainTroop(string troopType, int troopId)
	{
		HashObject troopSale = getTroopSaleDataFromSeed(troopType, troopId);
		return (!RuntimeServices.EqualityOperator(troopSale, null) && 
			!RuntimeServices.EqualityOperator(troopSale["u"], null))
			? new HashObject(new Hash() {
						{"Numerator", Global.INT32(troopSale["u"])},
						{"Denominator", 100}
					}) 
			: null;
	}
	
	/// <summary>
	/// Example: "3:4" gives 4, while "3:4:5" has three parts and keeps the default 2.
	/// </summary>
	public virtual int getTrainRefundTroopRate_Denominator()
	{
		int trainRefundTroopRateDen = 2;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["trianRefundTroopRate"], null)) {
			string trTroopRate = (string)seed["trianRefundTroopRate"].Value;
			if (trTroopRate.Contains(":")) {
				UnityScript.Lang.Array temp = (UnityScript.Lang.Array) trTroopRate.Split(new char[] {':'});
				if (temp.length == 2) {
					trainRefundTroopRateDen = Global.INT32(temp[1]);
				}
			}
		}
		return trainRefundTroopRateDen;
	}

	#endregion Game

	#region callable helpers

	/// <summary>
	/// These overloads wrap delegates so that code expecting ICallable can run them.
	/// </summary>
	private static ICallable ToCallable(Action action)
	{
		return new DelegateCallable(action);
	}

	private static ICallable ToCallable(Action<HashObject> action)
	{
		return new DelegateCallable(action);
	}

	private static ICallable ToCallable(Action<string, string> action)
	{
		return new DelegateCallable(action);
	}

	/// <summary>
	/// Call passes its argument array to DynamicInvoke, so the count and types must match the
	/// wrapped delegate: restart callbacks get an empty array, and Action&lt;HashObject&gt;
	/// callbacks one HashObject.
	/// </summary>
	private sealed class DelegateCallable : ICallable
	{
		private readonly Delegate target;

		public DelegateCallable(Delegate target)
		{
			this.target = target;
		}

		public object Call(object[] args)
		{
			return target.DynamicInvoke(args);
		}
	}

	#endregion callable helpers
}
