/*
 * Drives the game's startup scene and defines three alliance UI panels. Prelude.Start initializes
 * locale, data, graphics and services, then either shows a list of debug servers (internal builds)
 * or picks the release server at once. Picking a server locks the buttons, sets up networking,
 * requests the server time and then checks the player's race. A registered race loads the next
 * level directly; otherwise the prelude story plays and a race chooser prefab is spawned. The
 * status field decides what OnGUI draws at each step. AllianceDetail fills labels from an
 * AllianceVO, AllianceJoinerPop offers create and join buttons, and AllianceMail sends a message
 * described by the Hashtable given to OnPush.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using fortress;
using ChooseRace = Assets.Script.fortress.Views.ChooseRace;

[Serializable]
public class Prelude : MonoBehaviour
{
	/// <summary>
	/// Spawned once by displayNewRaces after the prelude finishes; the instance is kept in
	/// chooseRaceGameObject so Release can destroy it.
	/// </summary>
	public GameObject chooseRacePrefab;

	private GameObject chooseRaceGameObject;

	/// <summary>
	/// Set once the chooser is spawned; it stops OnGUI spawning it again each frame and stops the
	/// full-screen background being drawn over it.
	/// </summary>
	private bool chooseRacePrefabExisted;

	public Camera guiCamera;

	private Texture wholeBg;

	private int wholeBgW;

	private int wholeBgH;

	private GUIStyle maskStyle;

	private Hashtable servers;

	private int ICON_MIN_H;

	private int ICON_MIN_W;

	private int ICON_MAX_H;

	private int ICON_MAX_W;

	/// <summary>
	/// Blocks repeat server selections while a server time request is pending; both server time
	/// callbacks clear it.
	/// </summary>
	private bool lockServersBtn;

	private int selectedRaceId;

	/// <summary>
	/// Counts network failures of the race check and is never reset, so only the first failure is
	/// retried silently.
	/// </summary>
	private int tryCount;

	public PreludeMgr preludeMgr;

	private UnityScript.Lang.Array loadingImgs;

	private int aniIdx;

	private float frameTimeCtrl;

	private int aniFramCnt;

	/// <summary>
	/// Selects what OnGUI draws: Servers, Waiting, Story or Races.
	/// </summary>
	private ViewStatus status;

	private bool clickConfirm;

	/// <summary>
	/// Mobile id used on platforms other than iPhone and Android; the debug SET MID button can
	/// replace it.
	/// </summary>
	public string mID;

	private string midStr;

	private string buid;

	private string bpwd;

	private string naid;

	public Prelude()
	{
		ICON_MIN_H = 284;
		ICON_MIN_W = 200;
		ICON_MAX_H = 416;
		ICON_MAX_W = 294;
		aniFramCnt = 8;
		status = ViewStatus.None;
		mID = "koc";
		midStr = "111";
		buid = string.Empty;
		bpwd = string.Empty;
		naid = string.Empty;
	}

	/// <summary>
	/// CurrentSenseLevel is set to 0 here because ok only acts while it is still 0.
	/// </summary>
	public virtual void Start()
	{
		PopupMgr.Instance.SetisLockScreen(false);
		ServiceLocator.EnableFteMgr(false);
		Data.CurrentSenseLevel = 0;
		Application.backgroundLoadingPriority = ThreadPriority.High;
		Global.Log(RuntimeServices.op_Addition("------ prelude ... Start......", Application.loadedLevelName));
		LocaleUtil.getInstance().Init();
		Datas obj = Datas.instance();
		((Data)obj).init();
		((Data)obj).loadPreStr();
		fortress.Map.GfxSwitch.Init();
		fortress.Map.DayNightSwitch.Init();
		FontMgr.Init();
		InitServiceLocator();
		wholeBg = TextureConfig.instance().LoadTextureByKey("fte_scene1", TextureType.BACKGROUND);
		wholeBgW = wholeBg.width;
		wholeBgH = wholeBg.height;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Application.runInBackground = true;
		selectedRaceId = 0;
		// Eight loading frames are loaded as load_1 to load_8; updateLoadingImgs and
		// displayWaiting index them by aniIdx.
		loadingImgs = new UnityScript.Lang.Array(aniFramCnt);
		for (int i = 0; i < aniFramCnt; i++)
		{
			loadingImgs[i] = TextureMgr.instance().LoadTexture(RuntimeServices.op_Addition("Textures/UI/animation/loading/load_", i + 1));
		}
		// Internal builds wait for a click in displayServer; release builds connect at once to the
		// fixed release server.
		if (BuildSetting.INTERNAL_VERSION != 0)
		{
			servers = UnityNet.DebugServers();
			status = ViewStatus.Servers;
		}
		else
		{
			handleServerClick(_Global.RELEASE_SERVER_ID);
			UnityNet.SendMATInstallNotify("http://www.installtracker.example/ajax/trackingInstall.php", "mac", "deviceIFA", "openUDID");
		}
		// Calls SetClickConfigFlag after 1 second and then every 2 seconds, resetting
		// clickConfirm.
		InvokeRepeating("SetClickConfigFlag", 1, 2f);
	}

	public virtual void InitServiceLocator()
	{
		Debug.Log("Prelude.InitServiceLocator");
		ServiceLocator.RegisterFteMgr(new FTEMgrImpl());
		ServiceLocator.RegisterMoonRuneFteMgr(new MoonRuneFTEMgrImpl());
		ServiceLocator.RegisterNewFteMgr(NewFteMgrImpl.Instance());
		ServiceLocator.RegisterGearSysController(new GearSysControllerImpl());
		ServiceLocator.RegisterMuseum(new MuseumImpl());
		ServiceLocator.RegisterGeneral(new GeneralImpl());
		ServiceLocator.RegisterTipFteMgr(new TipFTEMgrImpl());
	}

	public virtual void preludeDone()
	{
		status = ViewStatus.Races;
	}

	public virtual void preludeStart()
	{
		wholeBg = null;
		status = ViewStatus.Story;
	}

	/// <summary>
	/// Forwards updates to the prelude manager only between its start and its finish.
	/// </summary>
	public virtual void Update()
	{
		if (!preludeMgr.Finished() && preludeMgr.Started())
		{
			preludeMgr.Update();
		}
	}

	/// <summary>
	/// Counts down deltaTime and moves to the next frame every 0.1 s, wrapping after the last of
	/// the eight. Example: frameTimeCtrl 0.02 and deltaTime 0.05 give -0.03, so aniIdx advances and
	/// frameTimeCtrl becomes 0.07.
	/// </summary>
	public virtual void updateLoadingImgs()
	{
		if (status == ViewStatus.Waiting)
		{
			frameTimeCtrl -= Time.deltaTime;
			if (!(frameTimeCtrl >= 0.0f))
			{
				aniIdx++;
				if (aniIdx >= aniFramCnt)
				{
					aniIdx = 0;
				}
				frameTimeCtrl += 0.1f;
			}
		}
	}

	public virtual void OnGUI()
	{
		GUI.depth = 1;
		// The current GUI matrix is saved and restored at the end, so the scaling from
		// Global.setGUIMatrix does not leak into other OnGUI code.
		Matrix4x4 guiMatrix = GUI.matrix;
		Global.setGUIMatrix();
		if ((bool)wholeBg && !chooseRacePrefabExisted)
		{
			GUI.DrawTexture(new Rect(0, 0, wholeBgW, wholeBgH), wholeBg);
		}
		switch (status)
		{
		    case ViewStatus.Servers:
			    displayServer();
			    break;
			case ViewStatus.Waiting:
			    displayWaiting();
			    break;
			case ViewStatus.Story:
			    preludeMgr.Draw();
			    break;
			case ViewStatus.Races:
			    displayNewRaces();
			    break;
		}
		GUI.matrix = guiMatrix;
	}

	/// <summary>
	/// On iPhone and Android a MobileID already held by FTEMgr wins over the device id, and the
	/// chosen id is written back so later calls reuse it. Other platforms use mID.
	/// </summary>
	private void InitNet()
	{
		Data.DeviceInfo deviceInfo = Datas.instance().getDeviceInfo();
		string mobileId = null;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (!string.IsNullOrEmpty(FTEMgr.MobileID))
			{
				mobileId = FTEMgr.MobileID;
			}
			else
			{
				mobileId = deviceInfo.mobileId;
			}
			FTEMgr.MobileID = mobileId;
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			if (!string.IsNullOrEmpty(FTEMgr.MobileID))
			{
				mobileId = FTEMgr.MobileID;
			}
			else
			{
				mobileId = deviceInfo.mobileId;
			}
			FTEMgr.MobileID = mobileId;
		}
		else
		{
			mobileId = mID;
		}
		UnityNet.init(mobileId, TextureMgr.instance());
	}

	private void handleServerClick(string param)
	{
		if (!lockServersBtn)
		{
			lockServersBtn = true;
			if (param == SELSARENNet.URL_US_OFFICIAL)
			{
				// For the official US server, selectServer is skipped inside the Unity editor, but
				// networking is still initialized and the server time is still requested.
				if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
				{
					UnityNet.selectServer(param);
				}
			}
			else
			{
				UnityNet.selectServer(param);
			}
			InitNet();
			// The server's reply continues the startup in firstGetServerTimeOk; a failure goes to
			// firstGetServerTimeError.
			UnityNet.reqServerTime(new CompilerGenerated.HashObjectCallable(firstGetServerTimeOk), new CompilerGenerated.ErrorCallable(firstGetServerTimeError));
		}
	}

	private void checkRace()
	{
		// Switches to the loading animation until ok or no responds.
		status = ViewStatus.Waiting;
		UnityNet.CheckRaceStatus(new CompilerGenerated.HashObjectCallable(ok), new CompilerGenerated.ErrorCallable(no));
	}

	private void ok(HashObject result)
	{
		// Nothing happens unless the reply has ok set to true. In that case status stays Waiting.
		if (!RuntimeServices.EqualityOperator(result["ok"], null) && RuntimeServices.ToBool(result["ok"].Value) && Data.CurrentSenseLevel == 0)
		{
			// A registered race skips the story and loads the next level. Otherwise the prelude
			// starts with callbacks that move status to Story and then to Races.
			if (!RuntimeServices.EqualityOperator(result["isRegRace"], null) && RuntimeServices.EqualityOperator(result["isRegRace"].Value, true))
			{
				int raceId = Global.INT32(result["race"]);
				LoadNextLevel(raceId);
				preludeMgr.Skip();
			}
			else
			{
				preludeMgr.PreInit();
				preludeMgr.PreludeDone = new DelegateCallable(preludeDone);
				preludeMgr.PreludeStart = new DelegateCallable(preludeStart);
				preludeMgr.StartPrelude();
				Datas.instance().SetServerMobileId((string)RuntimeServices.Coerce(result["mobileid"].Value, typeof(string)));
			}
		}
	}

	/// <summary>
	/// A network error retries silently on the first failure (tryCount 1). From the second failure
	/// on, and for any other error code, a dialog is shown whose retry button calls checkRace.
	/// </summary>
	private void no(string errorMsg, string errorCode)
	{
		if (errorCode == SELSARENNet.NET_ERROR)
		{
			tryCount++;
			if (tryCount <= 1)
			{
				checkRace();
			}
			else
			{
				ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.Network_error"), false, Data.getArString("FTE.Retry"), new CompilerGenerated.VoidCallable(checkRace));
			}
		}
		else
		{
			ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.Network_error"), false, Data.getArString("FTE.Retry"), new CompilerGenerated.VoidCallable(checkRace));
		}
	}

	private void handleRaceClick(int param)
	{
		selectedRaceId = param;
	}

	/// <summary>
	/// selectedRaceId stays 0 until a Dwarf (1) or Wizard (2) choice, so nothing loads before then.
	/// Clearing ChooseRaceAction first keeps a later chooser event from starting a second load.
	/// </summary>
	private void handlerConfirm()
	{
		if (selectedRaceId > 0)
		{
			ChooseRace.ChooseRaceBehaviour.ChooseRaceAction = null;
			LoadNextLevel(selectedRaceId);
		}
	}

	private void LoadNextLevel(int raceId)
	{
		Datas.instance().setRaceId(raceId);
		// Build index 1 is loaded additively, so this scene stays loaded until Release frees its
		// assets.
		Application.LoadLevelAdditiveAsync(1);
	}

	private void displayServer()
	{
		// Debug controls appear only on internal builds and only before the prelude starts.
		if (BuildSetting.INTERNAL_VERSION != 0 && !preludeMgr.Started())
		{
			int i = 0;
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(servers);
			while (enumerator.MoveNext())
			{
				DictionaryEntry kv = (DictionaryEntry)(enumerator.Current);
				// The first eight servers go in a left column at y = 300 + i*70; later ones go in
				// a right column at x 350. Example: i = 9 gives y 370 in the right column.
				if (i < 8)
				{
					if (GUI.Button(new Rect(50, 300 + (i * 70), 200, 60), kv.Key as string))
					{
						handleServerClick(kv.Key as string);
						UnityRuntimeServices.Update(enumerator, kv);
					}
				}
				else if (GUI.Button(new Rect(350, 300 + ((i - 8) * 70), 200, 60), kv.Key as string))
				{
					handleServerClick(kv.Key as string);
					UnityRuntimeServices.Update(enumerator, kv);
				}
				i++;
			}
			midStr = GUI.TextField(new Rect(20, 10, 400, 50), midStr);
			if (GUI.Button(new Rect(450, 10, 150, 50), "SET MID"))
			{
				Datas.instance().clearClientUserData();
				FTEMgr.MobileID = midStr;
				Datas.instance().SetBecomeUserId(string.Empty);
				mID = midStr;
			}
			buid = GUI.TextField(new Rect(20, 75, 200, 50), buid);
			// The first character of "*" is the masking character for the password field.
			bpwd = GUI.PasswordField(new Rect(240, 75, 180, 50), bpwd, "*"[0]);
			if (GUI.Button(new Rect(450, 75, 150, 50), "Become User"))
			{
				Datas.instance().clearClientUserData();
				Datas.instance().SetBecomeUserId(buid);
				Datas.instance().SetBecomeUserPassword(bpwd);
			}
			naid = GUI.TextField(new Rect(20, 140, 400, 50), naid);
			if (GUI.Button(new Rect(450, 140, 150, 50), "SET NAID"))
			{
				Datas.instance().setNaid(naid);
			}
			if (GUI.Button(new Rect(50, 220, 200, 55), "Clear PlayerPrefs"))
			{
				Datas.instance().clearPrefs();
			}
			if (GUI.Button(new Rect(350, 220, 200, 55), "Clear All"))
			{
				Datas.instance().clear();
			}
		}
	}

	private void displayWaiting()
	{
		if (status == ViewStatus.Waiting)
		{
			GUI.Label(new Rect(256, 400, 128, 128), loadingImgs[aniIdx] as Texture2D);
		}
	}

	private void displayNewRaces()
	{
		// Runs on every OnGUI in Races status, but the flag limits spawning and callback setup to
		// once.
		if (preludeMgr.Finished() && !chooseRacePrefabExisted)
		{
			chooseRaceGameObject = Instantiate(chooseRacePrefab) as GameObject;
			chooseRacePrefabExisted = true;
			ChooseRace.ChooseRaceBehaviour.ChooseRaceAction = delegate(ChooseRace.ChooseRaceBehaviour.RaceType raceType)
			{
				ChooseRace.ChooseRaceBehaviour.RaceType raceType2 = raceType;
				if (raceType2 == ChooseRace.ChooseRaceBehaviour.RaceType.Dwarf)
				{
					handleRaceClick(1);
				}
				else if (raceType2 == ChooseRace.ChooseRaceBehaviour.RaceType.Wizard)
				{
					handleRaceClick(2);
				}
				else
				{
					Debug.LogError("Choose Race Error!!!");
				}
				handlerConfirm();
			};
		}
	}

	private void SetClickConfigFlag()
	{
		if (clickConfirm)
		{
			clickConfirm = false;
		}
	}

	private void firstGetServerTimeOk(HashObject result)
	{
		lockServersBtn = false;
		// The domains are reconfigured only when the reply holds both values.
		if (result["subDomain"] != null && result["mainDomain"] != null)
		{
			UnityNet.initByServerSetting((string)RuntimeServices.Coerce(result["subDomain"].Value, typeof(string)), (string)RuntimeServices.Coerce(result["mainDomain"].Value, typeof(string)));
		}
		Data.enablezip = Global.INT32(result["enable_gzip"]);
		Data.RaterUrl = (string)RuntimeServices.Coerce(result["irateurl"].Value, typeof(string));
		Data.GameTime = Global.parseTime(result["restime"]);
		// After server settings and game time are stored, the race check continues the startup.
		checkRace();
	}

	private void firstGetServerTimeError(string errorMsg, string errorCode)
	{
		// The retry dialog repeats the same server time request with the same handlers. The lock
		// is cleared at once, so debug server buttons work again while the dialog is open.
		MenuMgr.retryDlg(errorMsg, errorCode, new CompilerGenerated.VoidCallable(delegate()
		{
			UnityNet.reqServerTime(new CompilerGenerated.HashObjectCallable(firstGetServerTimeOk), new CompilerGenerated.ErrorCallable(firstGetServerTimeError));
		}));
		lockServersBtn = false;
	}

	public virtual void Release()
	{
		chooseRacePrefab = null;
		UnityEngine.Object.Destroy(chooseRaceGameObject);
		Resources.UnloadUnusedAssets();
		// wholeBg is already null if the story started, since preludeStart drops it.
		if ((bool)wholeBg)
		{
			Resources.UnloadAsset(wholeBg);
			wholeBg = null;
		}
		loadingImgs.Clear();
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class AllianceDetail : ComposedUIObj
{
	public BottomPaper l_bg1;

	public Label l_bg2;

	public Label ald_l_name;

	public Label ld_name;

	public Label ald_l_leader;

	public Label ld_leader;

	public Label ald_l_members;

	public Label ld_members;

	public Label ald_l_level;

	public Label ld_level;

	public Label ald_l_ranking;

	public Label ld_ranking;

	public Label glory_icons;

	public Label ald_l_might;

	public Label ld_might;

	public Label ald_l_desc;

	public Label ld_desc;

	public Label l_ToJoin;

	public Label l_ToJoin_Might;

	public Label l_ToJoin_Level;

	public AllianceDetail()
	{}

	public override void Init()
	{
		l_bg1.Init();
	}

	public override int Draw()
	{
		base.Draw();
		return 0;
	}

	/// <summary>
	/// The inner background is 10 shorter than the panel, and the description fills what is left
	/// below its top minus 60. Example: hgt 500 and a description y of 300 give a height of 140.
	/// </summary>
	public virtual void setRectHeight(int hgt)
	{
		rect.height = hgt;
		((UIObject)l_bg2).rect.height = hgt;
		l_bg1.rect.height = hgt - 10;
		l_bg1.rectReseted();
		((UIObject)ld_desc).rect.height = hgt - ((UIObject)ld_desc).rect.y - 60;
	}

	public virtual void setAllianceInfo(AllianceVO avo)
	{
		ald_l_name.txt = RuntimeServices.op_Addition(Data.getArString("Common.Name"), ":");
		ld_name.txt = avo.name;
		ald_l_leader.txt = RuntimeServices.op_Addition(Data.getArString("allianceTitle.title1"), ":");
		ld_leader.txt = avo.leaderName;
		ald_l_members.txt = RuntimeServices.op_Addition(Data.getArString("Alliance.Members"), ":");
		ld_members.txt = RuntimeServices.op_Addition(string.Empty, avo.membersCount);
		HashObject seed = GameMain.instance().getSeed();
		// When the seed's gloryFlag is set, the ranking row shows the glory title at x 227, with
		// an icon only if its tile exists. Otherwise it shows the numeric ranking at x 180 with no
		// icon.
		if (!RuntimeServices.EqualityOperator(seed["gloryFlag"], null) && RuntimeServices.ToBool(seed["gloryFlag"].Value))
		{
			ald_l_ranking.txt = RuntimeServices.op_Addition(Data.getArString("Glory.TabTitle"), ":");
			ld_ranking.txt = RuntimeServices.op_Addition(string.Empty, Data.getArString(avo.gloryTitle));
			((UIObject)ld_ranking).rect.x = 227;
			if (TextureMgr.instance().IsTileExist(avo.gloryIcon))
			{
				glory_icons.TileName = avo.gloryIcon;
				glory_icons.tile.spt = TextureMgr.instance().FetchSpriteByImageName(avo.gloryIcon);
				glory_icons.useTile = true;
				((UIObject)this.glory_icons).SetVisible(true);
			}
			else
			{
				glory_icons.useTile = false;
				((UIObject)this.glory_icons).SetVisible(false);
			}
		}
		else
		{
			glory_icons.useTile = false;
			((UIObject)this.glory_icons).SetVisible(false);
			((UIObject)ld_ranking).rect.x = 180;
			ald_l_ranking.txt = RuntimeServices.op_Addition(Data.getArString("Common.Ranking"), ":");
			ld_ranking.txt = RuntimeServices.op_Addition(string.Empty, avo.ranking);
		}
		ald_l_level.txt = RuntimeServices.op_Addition(Data.getArString("Common.Level"), ":");
		ld_level.txt = RuntimeServices.op_Addition(string.Empty, avo.level);
		ald_l_might.txt = RuntimeServices.op_Addition(Data.getArString("Common.Might"), ":");
		ld_might.txt = Global.NumFormat(avo.might);
		ald_l_desc.txt = RuntimeServices.op_Addition(Data.getArString("Common.Description"), ":");
		ld_desc.txt = avo.description;
		l_ToJoin.txt = Data.getArString("Alliance.InfoJoinReqs");
		// Each join requirement is shown in red when the current player falls short (Might below
		// matchMight, Title below matchLevel), and in brown otherwise.
		if (SELSARENPlayer.CurrentPlayer.Might < avo.matchMight)
		{
			l_ToJoin_Might.mystyle.normal.textColor = Global.RGB(255, 48, 48);
		}
		else
		{
			l_ToJoin_Might.mystyle.normal.textColor = Global.RGB(96, 59, 13);
		}
		if (SELSARENPlayer.CurrentPlayer.Title < avo.matchLevel)
		{
			l_ToJoin_Level.mystyle.normal.textColor = Global.RGB(255, 48, 48);
		}
		else
		{
			l_ToJoin_Level.mystyle.normal.textColor = Global.RGB(96, 59, 13);
		}
		l_ToJoin_Might.txt =
			Data.getArString("Common.Might") + " " 
			+ Data.getArString("Alliance.InfoRequired") + " "
				+ avo.matchMight;
		l_ToJoin_Level.txt =
			Data.getArString("Common.Level") + " " +
				Data.getArString("Alliance.InfoRequired") + " " +
				avo.matchLevel;	
	}
}

[Serializable]
public class AllianceJoinerPop : PopMenu
{
	public AllianceJoinObj allianceJoinObj;

	public Label lineLabel;
	public Label labelPic;
	
	public Label labelDescription;
	public Button createBtn;
	public Button joinBtn;

	public AllianceJoinerPop()
	{}

	public override void Init()
	{
		base.Init();
		allianceJoinObj.Init();
		title.txt = Data.getArString("AllianceJoiner.JoinAlliance");
		labelDescription.txt = Data.getArString("AllianceJoiner.IntroSentence");
		createBtn.txt = Data.getArString("AllianceJoiner.CreateAllianceBtn");
		joinBtn.txt = Data.getArString("AllianceJoiner.JoinAllianceBtn");
		// These parameters are passed on to openAlliance: 101 for create, 100 for join.
		createBtn.clickParam = "101";
		joinBtn.clickParam = "100";
		createBtn.OnClick = new CompilerGenerated.ObjectCallable(buttonHandler);
		joinBtn.OnClick = new CompilerGenerated.ObjectCallable(buttonHandler);
	}

	public override void DrawItem()
	{
		lineLabel.Draw();
		allianceJoinObj.Draw();
		labelPic.Draw();
		labelDescription.Draw();
		createBtn.Draw();
		joinBtn.Draw();
	}

	public virtual void OnPush()
	{}

	public override void OnPopOver()
	{
		allianceJoinObj.Clear();
	}

	public override void Update()
	{
		allianceJoinObj.Update();
	}

	/// <summary>
	/// Pops this menu with the trans_pop transition before opening the alliance screen.
	/// </summary>
	private void buttonHandler(object clickParam)
	{
		MenuMgr.instance.PopMenu(string.Empty, "trans_pop");
		MenuMgr.getInstance().MainChrom.openAlliance(clickParam);
	}
}

[Serializable]
public class AllianceMail : PopMenu
{
	public Label l_title;

	public Button btn_Cancel;

	public Button btn_Send;

	public Label l_message;

	public Label l_subject;

	public Label l_to1;

	public Label l_to2;

	public InputText it_subject;

	public InputText it_message;

	public Texture2D line_texture;

	protected Hashtable data;

	public AllianceMail()
	{}

	public override void Init()
	{
		base.Init();
		l_to1.txt = Data.getArString("Common.To");
		l_subject.txt = RuntimeServices.op_Addition(Data.getArString("Common.Subject"), ":");
		l_message.txt = RuntimeServices.op_Addition(Data.getArString("Common.Message"), ":");
		btn_Cancel.txt = Data.getArString("Common.Cancel");
		btn_Send.txt = Data.getArString("Common.Send_button");
		btn_Cancel.OnClick = new CompilerGenerated.ObjectCallable(buttonHandler);
		btn_Send.OnClick = new CompilerGenerated.ObjectCallable(buttonHandler);
		btn_Send.clickParam = "SEND";
		btnClose.OnClick = new CompilerGenerated.ObjectCallable(buttonHandler);
		// The recipient name label is placed 10 pixels after the width of the To label.
		l_to2.rect.x = l_to1.rect.x + l_to1.GetWidth() + 10;
	}

	public override void DrawItem()
	{
		this.drawTexture(line_texture, 20, 85, 550, 17);
		it_subject.Draw();
		it_message.Draw();
		l_title.Draw();
		l_to1.Draw();
		l_to2.Draw();
		l_subject.Draw();
		l_message.Draw();
		btnClose.Draw();
		btn_Send.Draw();
		btn_Cancel.Draw();
	}

	/// <summary>
	/// OnPush expects a Hashtable with title, toname, subject and message. The same table is kept
	/// in data for senderFunc, which reads toIds, tileId and type from it.
	/// </summary>
	public override void OnPush(object param)
	{
		base.OnPush(param);
		data = param as Hashtable;
		l_title.txt = (string)RuntimeServices.Coerce(data["title"], typeof(string));
		l_to2.txt = (string)RuntimeServices.Coerce(data["toname"], typeof(string));
		it_subject.txt = (string)RuntimeServices.Coerce(data["subject"], typeof(string));
		string message = (string)RuntimeServices.Coerce(data["message"], typeof(string));
		message = ((!string.IsNullOrEmpty(message)) ? message : string.Empty);
		it_message.txt = message;
	}

	protected virtual void senderFunc(string toStr, string subject, string message)
	{
		if (string.IsNullOrEmpty(subject))
		{
			subject = string.Empty;
		}
		if (string.IsNullOrEmpty(message))
		{
			message = string.Empty;
		}
		// The recipient id, tile id and mail type all come from the Hashtable stored by OnPush.
		// The popup closes only in sendOk, once the request succeeds.
		Alliance.getInstance().reqAllianceSendMessage(RuntimeServices.UnboxInt32(data["toIds"]), (string)RuntimeServices.Coerce(data["tileId"], typeof(string)), subject, message, (string)RuntimeServices.Coerce(data["type"], typeof(string)), new CompilerGenerated.VoidCallable(sendOk));
	}

	protected virtual void sendOk()
	{
		close();
		MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Alliance_MailSucess"));
	}

	/// <summary>
	/// Only the SEND parameter sends. Any other parameter, including those from the cancel and
	/// close buttons, closes the popup.
	/// </summary>
	protected virtual void buttonHandler(object clickParam)
	{
		object obj = clickParam;
		if (RuntimeServices.EqualityOperator(obj, "SEND"))
		{
			senderFunc(l_to2.txt, it_subject.txt, it_message.txt);
			return;
		}
		close();
	}
}
