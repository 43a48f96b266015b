/*
 * Boots the game in a debug mode without its normal front end and brings up a test pane. Awake
 * creates helper objects and installs this instance as the static singleton of a type looked up by
 * name. Start sets up locale data, then Init registers services, loads data and sets the clock.
 * With needConnectServ set, a callback chain runs Signup, signupOk, reqSeed and getSeedOk before
 * the pane is shown; otherwise a local seed is built and the pane is shown at once. Update then
 * adds one to GameMainCS.gameTime for each second of frame time.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using Boo.Lang;

[System.Serializable]
public class GameMain_Debug : GameMain
{
	/// <summary>
	/// Only the member name is used: Init passes loginServer.ToString(), for example "qa3", to
	/// UnityNet.selectServer.
	/// </summary>
	[System.Serializable]
	public enum Server
	{
		server1,
		server2,
		server3,
		server4,
		server5,
		qa2,
		qa3,
	}

	/// <summary>
	/// When false, Init makes no network calls and SetDebugSeed builds the seed locally.
	/// </summary>
	[UnityEngine.SerializeField]
	protected bool needConnectServ;

	[UnityEngine.SerializeField]
	protected  GameMain_Debug.Server loginServer = GameMain_Debug.Server.qa3;

	[UnityEngine.SerializeField]
	protected  string loginMid = "ft001";

	[NonSerialized]
	public static string INIT_FINISH_MSG = "GameMain_Debug_JS Inited!";

	[UnityEngine.SerializeField]
	protected  Camera drawCamera;

	[UnityEngine.SerializeField]
	public fortress.Views.Common.NGUIPaneBase nGUIPaneBase;

	protected Menu fakeMainChrome;

	private HashObject seed;

	/// <summary>
	/// Seconds accumulated since the last tick; Update sets it back to zero each time it reaches
	/// one.
	/// </summary>
	public float updateTime;

	/// <summary>
	/// Left empty, so pausing the application runs nothing here.
	/// </summary>
	public override void  OnApplicationPause( bool pause  )
	{
	}

	/// <summary>
	/// The "singleton" field is static, so SetValue is given a null target; helper objects such as
	/// fakeMainChrome exist before this instance is published.
	/// </summary>
	public override void  Awake()
	{
		InitGameObjects();
		System.Type type = fortress.Global.GetType("Assembly-UnityScript.GameMain");
		FieldInfo field = type.GetField("singleton", BindingFlags.Static | BindingFlags.Public);
		object obj = null;
		field.SetValue((obj), this);
	}

	/// <summary>
	/// For example, frames of 0.4 s give 0.4, then 0.8, then 1.2, which ticks UpdateSecond once and
	/// resets the counter to zero.
	/// </summary>
	public override void  Update()
	{
		updateTime += UnityEngine.Time.deltaTime;

		if (updateTime >= 1.0f)
		{
			updateTime = 0;
			UpdateSecond();
		}
	}

	public virtual  void  InitServiceLocator()
	{
		ServiceLocator.RegisterFteMgr(new FTEMgrImpl());
		ServiceLocator.EnableFteMgr(true);
		ServiceLocator.RegisterMoonRuneFteMgr(new MoonRuneFTEMgrImpl());
		ServiceLocator.RegisterNewFteMgr(NewFteMgrImpl.Instance());
		ServiceLocator.RegisterGearSysController(new GearSysControllerImpl());
		ServiceLocator.RegisterMuseum(new MuseumImpl());
        ServiceLocator.RegisterGeneral(new GeneralImpl());
	}
	
	private  void  InitGameObjects()
	{
		GameObject game = new GameObject();
		game.name = "CoHelper";
		game.AddComponent("CoHelper");
		
		GameObject textureGo = new GameObject();
		textureGo.name = "TextureMgr";
		textureGo.AddComponent("TextureMgr");
		textureGo.AddComponent("Monitor");
		
		GameObject fakeMainGo = new GameObject();
		fakeMainGo.name = "fakeMainChrome";
		fakeMainChrome = (Menu)fakeMainGo.AddComponent("Menu");
	}
	
	
	/// <summary>
	/// Server selection comes before UnityNet.init. The clock is read before either branch because
	/// Signup passes gameTime to initGameNumber and SetDebugSeed adds to it.
	/// </summary>
	protected virtual void  Init()
	{
		if(needConnectServ)
		{
			UnityNet.selectServer( loginServer.ToString() );
			UnityNet.init(loginMid, TextureMgr.instance());
		}

		InitServiceLocator();

		Datas.instance().init();
		Datas.instance().loadPreStr();

		Data.GameTime = fortress.GameMainCS.unixTimeFromSystem();
        GameMainCS.gameTime = (long)Data.GameTime;

		if(needConnectServ)
			Signup();
		else
		{
			SetDebugSeed();
			StartShowPane();
		}
	}
	
	/// <summary>
	/// After a successful sign-up, and only while the running GameMain is this debug type, it signs
	/// up again with reqSeed as the callback; that result supplies the tvuid used to request the
	/// seed.
	/// </summary>
	public override void  signupOk(HashObject result)
	{
        CheckGds.GetInstance().startCheckGds(result);
		if(GameMain.instance() is GameMain_Debug)
			UnityNet.signup(-1, new CompilerGenerated.HashObjectCallable(this.reqSeed), null);
	}
	
	public override void  Signup()
	{
		UnityNet.initGameNumber(fortress.GameMainCS.gameTime);
		UnityNet.signup(-1, new CompilerGenerated.HashObjectCallable(this.signupOk), null);
	}
	
	public override HashObject getSeed()
	{
		return seed;
	}
	
	/// <summary>
	/// Last step of the online chain: keeps the "seed" entry of the reply and then shows the pane.
	/// </summary>
	public override void  getSeedOk(HashObject result)
	{
		seed = result["seed"];
		StartShowPane();
	}
	
	public virtual void  reqSeed(HashObject result)
	{
		UnityNet.getSeed(fortress.Global.INT32(result["tvuid"]), new CompilerGenerated.HashObjectCallable(this.getSeedOk), null);
	}
	
	/// <summary>
	/// The end time is five minutes past the current game time; for example, a gameTime of 1000
	/// gives CardFlipGameEndTime 1300.
	/// </summary>
	void  SetDebugSeed()
	{
		seed = new HashObject();
		seed["CardFlipGameEndTime"] = new HashObject(fortress.GameMainCS.gameTime + 300);
	}

	/// <summary>
	/// Finds LocaleUtil by name, calls its static getInstance, then calls Init on the returned
	/// object; Start runs this before Init.
	/// </summary>
	public virtual void  InitLocalUtil()
	{
		Type t = fortress.Global.GetType("Assembly-UnityScript.LocaleUtil");
		MethodInfo methodInfo = t.GetMethod("getInstance", BindingFlags.Static | BindingFlags.Public);
		System.Object obj_pub = methodInfo.Invoke(null, null);

		MethodInfo inis = t.GetMethod("Init");
		inis.Invoke(obj_pub, null);
	}
	
	public override void  Start()
	{
		InitLocalUtil();
		Init();
	}
	
	/// <summary>
	/// Replaces MenuMgr's private menuStack with a new stack whose only entry is fakeMainChrome,
	/// which Awake created, before InitMainMenu runs.
	/// </summary>
	void  InitMenuMgr()
	{
		Type t = typeof( MenuMgrCS );
		FieldInfo fInfo = t.GetField("menuStack", BindingFlags.NonPublic | BindingFlags.Instance);
		Stack<IMenu> tmp = new Stack<IMenu>();
		tmp.Push(fakeMainChrome);
		fInfo.SetValue(MenuMgr.instance, tmp);
		MenuMgr.instance.InitMainMenu();
	}
	
	void  StartShowPane()
	{
		StartCoroutine(DelayShow());
	}
	
	/// <summary>
	/// Loads "FakeGame" additively and waits one second before touching MenuMgr, then logs
	/// INIT_FINISH_MSG and shows nGUIPaneBase if one is assigned.
	/// </summary>
	private  IEnumerator  DelayShow()
	{
		Application.LoadLevelAdditive("FakeGame");
		yield return new WaitForSeconds(1f);
		InitMenuMgr();
		UnityEngine.Debug.Log(INIT_FINISH_MSG);
		if(nGUIPaneBase != null)  nGUIPaneBase.Show();
	}
	
	/// <summary>
	/// Called once per accumulated second from Update; passes the new time on to
	/// GameTimeUpdateController.
	/// </summary>
	public virtual void  UpdateSecond()
	{
		GameMainCS.gameTime ++;
		GameTimeUpdateController.Instance.OnUpdateGameTime(GameMainCS.gameTime);
	}
	
	/// <summary>
	/// Renders drawCamera by hand on every OnGUI call when one is assigned.
	/// </summary>
	public virtual void  OnGUI()
	{
		if(drawCamera != null)  drawCamera.Render() ;
	}
}
