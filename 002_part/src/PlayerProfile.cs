/*
 * A popup that shows another player's profile from the UserDetailInfo passed to OnPush. When
 * opened from chat or the leaderboard, it shows placeholder labels and a loading spinner and asks
 * the server for the player's details with UnityNet.GetUserInfo. The success handler fills the
 * labels only if the response matches the static waitingUserId. From any other source, the labels
 * are filled straight from the passed info. Button handlers close this menu and open email,
 * alliance or march menus, or send ignore and invite requests. OnPop clears waitingUserId so a
 * late response is dropped.
 */
using System.Collections;
using System;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class PlayerProfile : PopMenu{
	public Label playerName;
	public Label level;
	public Label power;
	public Label allianceName;
	public Label allianceDiplomacy;
	public Button btnMail;
	public Button btnBlock;
	public Label lblRaceIcon;
	public Label gloryBadge;
	public Label gloryBadge2;
	public Label lblRace;
	public SimpleLabel line1;
	public SimpleLabel line2;
	public SimpleButton btnMarch;
	public SimpleButton btnWhisper;
	public SimpleButton btnEmail;
	public SimpleButton btnAlliance;
	public SimpleButton btnIgnore;
	public SimpleButton btnReport;
	public SimpleButton btnInvite;
	
	public new LoadingLabel waitingLabel;
	
	[NonSerialized]
	public static int waitingUserId;
	/// <summary>
	/// True when an EmailMenu was already on the menu stack at push time; DrawItem then skips
	/// btnMail. It is forced false on the detail-fetch path.
	/// </summary>
	private bool g_hasEmailMenu;
	/// <summary>
	/// True whenever the profile was opened from chat or the leaderboard, the path that fetches
	/// details from the server. It stays true after the response arrives and makes DrawItem draw
	/// the action buttons and the spinner.
	/// </summary>
	private bool g_waitingDetail;	
	private UserDetailInfo _UserInfo;
	
	public override void Init()
	{
		base.Init();
		waitingLabel.layout = new Rect((float)240,(float)200,(float)128,(float)128);
		waitingLabel.Init();
		
		// Default two-column grid: x 38 and 330, width 225, rows at y 640 and 755. OnPush may move
		// these buttons again with SetVisibleXYWidth.
		btnAlliance.rect.x = 38f;
		btnAlliance.rect.y = 640f;
		btnAlliance.rect.width = 225f;
		
		btnEmail.rect.x = 330f;
		btnEmail.rect.y = 640f;
		btnEmail.rect.width = 225f;		

		btnIgnore.rect.x = 38f;
		btnIgnore.rect.y = 755f;
		btnIgnore.rect.width = 225f;		
		
		btnReport.rect.x = 330f;
		btnReport.rect.y = 755f;
		btnReport.rect.width = 225f;				
	}
	
	public override void DrawItem()
	{
		playerName.Draw();
		level.Draw();
		power.Draw();
		allianceName.Draw();
		allianceDiplomacy.Draw();
		lblRaceIcon.Draw();
		gloryBadge2.Draw();
		gloryBadge.Draw();
		lblRace.Draw();
		line1.Draw();
		line2.Draw();
		
		// The action buttons and spinner are drawn only on the detail-fetch path. btnInvite is
		// always drawn, and btnMail is drawn unless an email menu was already open.
		if(g_waitingDetail == true)
		{
			btnMarch.Draw();
			btnWhisper.Draw();
			btnEmail.Draw();
			btnAlliance.Draw();
			btnIgnore.Draw();
			btnReport.Draw();
			waitingLabel.Draw();
		}
		
		btnInvite.Draw();
		if(!g_hasEmailMenu)
			btnMail.Draw();
	}
	
	public override void OnPush(object param)
	{
		// param must be a UserDetailInfo. Otherwise the as-cast yields null and reading viewFrom
		// on the next line throws.
		_UserInfo = param as UserDetailInfo;
					
		bool isChat = _UserInfo.viewFrom == UserDetailInfo.ViewFromChat; 
		bool isLeaderBoard = _UserInfo.viewFrom == UserDetailInfo.ViewFromLeaderBoard; 
		
		// Mail, tile-popup or zero viewFrom values take the direct path, which uses only the
		// passed fields.
		this.g_waitingDetail = (isChat || isLeaderBoard)?true:false;
		
		HashObject seed = GameMain.instance().getSeed();
		
		//if seed has gloryFlag and it's true, then it's glory
		if(seed["gloryFlag"] != null 
			&& Convert.ToBoolean(seed["gloryFlag"].Value))
		{
			lblRace.txt = fortress.Data.getArString("Glory.TabTitle") + ": " + ((_UserInfo.glory.Trim()) != "-1" ? _UserInfo.glory : "-");
		}
		else
		{
			lblRace.txt = fortress.Data.getArString("Common.Faction")+": ";
			lblRaceIcon.useTile = false;
			lblRaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40",_UserInfo.race);
		}

		// Despite the name, this holds whether the user can be invited. It sets invite visibility
		// and enablement only on the direct path.
		bool hasInvited = Alliance.getInstance().CanInviteUser(_UserInfo);
		
		btnInvite.OnClick = OnBtnInvite;
		btnInvite.txt = fortress.Data.getArString("Common.Invite_button");

		if(g_waitingDetail == false)
		{
			this.playerName.txt = this._UserInfo.userName;
			this.power.txt = fortress.Data.getArString("MainChrome.MightInfo_Title") + ": " + this._UserInfo.might;
			this.level.txt = fortress.Data.getArString("MainChrome.LevelInfo_Title") + ": " + this._UserInfo.userLevel;
			this.allianceName.txt = fortress.Data.getArString("ShowCreateAlliance.AllianceName") + ": " + this._UserInfo.allianceName;
			this.allianceDiplomacy.txt = fortress.Data.getArString("AllianceInfo.AllianceDiplomacy") + ": " + this._UserInfo.allianceDip;
			this.title.txt =fortress.Data.getArString("Common.PlayerProfile_Tilte");
			this.lblRaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40",_UserInfo.race);
			// Chains the icons left to right from the race label's measured text. For example,
			// lblRace.x 20 with text width 100 puts the icon at 125, and an icon 40 wide puts
			// gloryBadge at 173.
			lblRaceIcon.rect.x = lblRace.rect.x + (lblRace.GetWidth()) + 5;
			gloryBadge.rect.x = lblRaceIcon.rect.x + lblRaceIcon.rect.width + 8;
			gloryBadge2.rect.x = gloryBadge.rect.x + gloryBadge.rect.width + 8;

			btnBlock.txt = fortress.Data.getArString("Common.Block");
				
			this.btnClose.OnClick = delegate(object i)
			{
				MenuMgr.instance.PopMenu(string.Empty);
			};
			// Sampled once per push; it is not rechecked while the popup is open.
			g_hasEmailMenu = MenuMgr.instance.hasMenuByName("EmailMenu");
			btnMail.OnClick = OnBtnEmail;
			// The block handler receives _UserInfo as its argument. It uses the chat socket when
			// socket chat is enabled and the socket is initialised, otherwise ChatData. Both
			// report completion to resultFunc.
			btnBlock.clickParam = _UserInfo ;
			btnBlock.OnClick = delegate(object l){
				if(l != null)
				{
					if(fortress.Data.bChatSocket && SocketConnect.getInstance() != null && SocketConnect.getInstance().m_bInitOK == true)
						SocketConnect.getInstance().ignoreUser((l as UserDetailInfo).userId, (l as UserDetailInfo).userName, new DelegateCallable(resultFunc));
					else
						ChatData.getInstance().ignoreUser((l as UserDetailInfo).userId,(l as UserDetailInfo).userName,new DelegateCallable(resultFunc));
				}
			};

			this.btnMail.visible = true;
			// Centred invite button, shown only when the user can be invited.
			btnInvite.SetVisibleXYWidth(144, 525, 305, hasInvited);
			btnInvite.EnableBlueButton(hasInvited);
		}
		else
		{
			btnInvite.EnableBlueButton(false);
			int myallianceid = Alliance.getInstance().MyAllianceId;
			// Three layouts. Chat users in the same alliance get march, whisper, alliance, email,
			// ignore and report, with no invite; the nonzero check keeps two players without an
			// alliance from matching. Other chat users get invite in march's slot. Leaderboard
			// views get one centred column of email, alliance and invite at y 525, 640 and 755.
			if (_UserInfo.allianceId == myallianceid && myallianceid != 0 && _UserInfo.viewFrom == UserDetailInfo.ViewFromChat)
			{
				btnMarch.SetVisibleXYWidth(38, 525, 225);
				btnWhisper.SetVisibleXYWidth(330, 525, 225);
				btnAlliance.SetVisibleXYWidth(38, 640, 225);
				btnEmail.SetVisibleXYWidth(330, 640, 225);
			
				this.btnMarch.SetVisible(true);
				btnInvite.SetVisible(false);
				this.btnIgnore.SetVisible(true);
				this.btnReport.SetVisible(true);
				this.btnMail.SetVisible(false);
			}
			else if (_UserInfo.viewFrom == UserDetailInfo.ViewFromChat)
			{
				btnInvite.SetVisibleXYWidth(38, 525, 225);
				btnWhisper.SetVisibleXYWidth(330, 525, 225);
				btnEmail.SetVisibleXYWidth(330, 640, 225);
				btnAlliance.SetVisibleXYWidth(38, 640, 225);
			
				this.btnMarch.SetVisible(false);
				this.btnIgnore.SetVisible(true);
				this.btnReport.SetVisible(true);
				this.btnMail.SetVisible(false);				
			}
			else
			{
				btnEmail.SetVisibleXYWidth(144,525,305);
				btnAlliance.SetVisibleXYWidth(144, 640, 305);
				btnInvite.SetVisibleXYWidth(144, 755, 305);

				btnMarch.SetVisible(false);
				btnWhisper.SetVisible(false);
				btnIgnore.SetVisible(false);
				btnReport.SetVisible(false);
				btnMail.SetVisible(false);				
			}
			
			// Recorded before the request is sent, so the response handler can tell whether the
			// response is still wanted.
			waitingUserId = _UserInfo.userId;
			
			this.title.txt = _UserInfo.userName;
			this.g_hasEmailMenu = false;
			
			this.btnMarch.txt = fortress.Data.getArString("Common.March");
			this.btnWhisper.txt = fortress.Data.getArString("Common.Whisper");
			this.btnEmail.txt = fortress.Data.getArString("Common.SendMessage");
			this.btnAlliance.txt = fortress.Data.getArString("Embassy.ViewAlliance");      
			this.btnIgnore.txt = fortress.Data.getArString("Common.Ignore");
			this.btnReport.txt = fortress.Data.getArString("Common.ReportAbusive");
			
			this.btnMarch.OnClick = handleMarchClick;
			// param is the same object as _UserInfo, so handlers see later write-backs from the
			// response.
			this.btnEmail.clickParam = param;
			this.btnEmail.OnClick = OnBtnEmail;
			// Email is disabled when the viewed id is the local user's id; the response handler
			// later re-decides this by comparing names.
			btnEmail.EnableBlueButton((Datas.instance().tvuid() != _UserInfo.userId));
			this.btnIgnore.clickParam = param;
			this.btnIgnore.OnClick = delegate(object args)
			{
				int iUserId = (args as UserDetailInfo).userId;
				if(fortress.Data.bChatSocket && SocketConnect.getInstance() != null && SocketConnect.getInstance().m_bInitOK == true)
					SocketConnect.getInstance().ignoreUser(iUserId, (args as UserDetailInfo).userName, new DelegateCallable(resultFunc));
				else
					ChatData.getInstance().ignoreUser(iUserId,(args as UserDetailInfo).userName,new DelegateCallable(resultFunc));
				
			};
			this.btnReport.clickParam = param;
			this.btnReport.OnClick = delegate(object args)
			{
				int userId = (args as UserDetailInfo).userId;
				(MenuMgr.instance.getChatMenu() as ChatMenu).reportUser(userId, 0, 0);
			};
			this.btnAlliance.OnClick = OnBtnAlliance;
			// No alliance (id 0) disables View Alliance. The response handler recomputes this from
			// the fetched alliance id.
			this.btnAlliance.EnableBlueButton(!(_UserInfo.allianceId == 0));
			this.btnWhisper.clickParam = param;
			this.btnWhisper.OnClick = delegate(object args)
			{
				string iUserName = (args as UserDetailInfo).userName;
				// Closes this profile before opening the chat keyboard addressed to the player's
				// name.
				MenuMgr.instance.PopMenu(string.Empty);
				(MenuMgr.instance.getChatMenu() as ChatMenu).activeKeyboard(iUserName);
			};	
			waitingLabel.SetVisible(true);
			
			// Captions only, with no values, until the server response fills them.
			this.level.txt = fortress.Data.getArString("MainChrome.LevelInfo_Title") + ": ";
			this.power.txt = fortress.Data.getArString("MainChrome.MightInfo_Title") + ": ";
			this.allianceName.txt = fortress.Data.getArString("ShowCreateAlliance.AllianceName") + ": ";
			this.allianceDiplomacy.txt = fortress.Data.getArString("AllianceInfo.AllianceDiplomacy") + ": ";
			this.playerName.txt = fortress.Data.getArString("Common.Name") + ": ";
			Action<HashObject> successHandler = delegate(HashObject result)
			{
				// Every field is read from the first entry under userInfo, keyed by
				// fortress.Global.ap + "0". Values that may arrive as non-strings go through
				// Convert.ToString before the string cast.
				if(Convert.ToBoolean(result["ok"].Value))
				{
					var responseUserIdString = result["userInfo"][fortress.Global.ap + "0"]["userId"].Value;
					if(!(responseUserIdString is string))
						responseUserIdString = Convert.ToString(responseUserIdString);
					string responseUserId = (string) responseUserIdString;
					var responseUserNameObject = result["userInfo"][fortress.Global.ap + "0"]["name"].Value;
					if(!(responseUserNameObject is string))
						responseUserNameObject = Convert.ToString(responseUserNameObject);
					string responseUserName = (string) responseUserNameObject;
					var responseRace = result["userInfo"][fortress.Global.ap + "0"]["race"].Value;
					if (!(responseRace is string))
						responseRace = Convert.ToString(responseRace);
					string respRace = (string) responseRace;
					//1.Check response match request
					if(waitingUserId == 0 ||
						waitingUserId != fortress.Global.INT32(responseUserId) ||
						_UserInfo == null || 
						_UserInfo.userId!=waitingUserId)
						return;

					// Clearing marks the request as answered, so a duplicate response fails the
					// check above.
					waitingUserId = 0;

					//2.Update view
					int allianceId = fortress.Global.INT32(result["userInfo"][fortress.Global.ap + "0"]["allianceId"]);
					// Alliance name and diplomacy stay empty when the alliance id is 0.
					string responseAllianceName = string.Empty;
					string diplomacy = string.Empty;
					if(allianceId!=0)
					{
						var allianceNameObject = result["userInfo"][fortress.Global.ap + "0"]["allianceName"].Value;
						if(!(allianceNameObject is string))
							allianceNameObject = Convert.ToString(allianceNameObject);
						responseAllianceName = (string) allianceNameObject;
						diplomacy = AllianceVO.getAllianceDiplomacy(0,allianceId);

					}
					long userMight = fortress.Global.INT64(result["userInfo"][fortress.Global.ap + "0"]["might"]);
					int userTitle =  fortress.Global.INT32(result["userInfo"][fortress.Global.ap + "0"]["title"]);
					playerName.txt = fortress.Data.getArString("Common.Name") + ": " + responseUserName;
					allianceName.txt = fortress.Data.getArString("ShowCreateAlliance.AllianceName") + ": " + responseAllianceName;
					power.txt = fortress.Data.getArString("MainChrome.MightInfo_Title") + ": " + userMight;
					// The level label shows the server's title field, not a level field.
					level.txt = fortress.Data.getArString("MainChrome.LevelInfo_Title") + ": " + userTitle;
					title.txt = responseUserName;
					// Written back so OnBtnEmail, OnBtnAlliance and CanInviteUser use the fetched
					// values.
					_UserInfo.userName = responseUserName;
					_UserInfo.allianceId = allianceId;
					lblRaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40",fortress.Global.INT32(respRace));
					lblRaceIcon.rect.x = lblRace.rect.x + (lblRace.GetWidth()) + 5;
					gloryBadge.rect.x = lblRaceIcon.rect.x + lblRaceIcon.rect.width + 8;
					gloryBadge2.rect.x = gloryBadge.rect.x + gloryBadge.rect.width + 8;
					allianceDiplomacy.txt = fortress.Data.getArString("AllianceInfo.AllianceDiplomacy") + ": " + diplomacy;
					waitingLabel.SetVisible(false);
					btnAlliance.EnableBlueButton(!(_UserInfo.allianceId == 0));
					btnInvite.EnableBlueButton( Alliance.getInstance().CanInviteUser(_UserInfo));

					// Email stays enabled unless the local player's name, read from the seed's
					// players["u" + id]["n"], equals the fetched name.
					var myUserIdObject = Datas.instance().tvuid();
					HashObject myseed = GameMain.instance().getSeed();
					var myNameObject = myseed["players"]["u" + myUserIdObject]["n"].Value;
					if (!(myNameObject is string))
					myNameObject = Convert.ToString(myNameObject);
					string myname = (string) myNameObject;
					btnEmail.EnableBlueButton(myname != responseUserName);

					// Only when the response carries glory does it replace the race label text
					// (with -1 shown as "-") and switch the icon to tiled drawing.
					if (result["userInfo"][fortress.Global.ap + "0"]["glory"]!=null){
						string glory = fortress.Global.ToString(result["userInfo"][fortress.Global.ap + "0"]["glory"]);
						lblRace.txt = fortress.Data.getArString("Glory.TabTitle") + ": " + (!glory.Trim().Equals("-1") ? glory: "-");
						this.lblRaceIcon.useTile = true;
						
					}
				}
			};
			
			// Failures are ignored, so the spinner keeps showing and waitingUserId stays set until
			// OnPop.
			Action<string, string> failureHandler = delegate(string msg,string errorCode)
			{
			};
			UnityNet.GetUserInfo(_UserInfo.userId,successHandler,failureHandler, true);
			
		}

	}
	
	/// <summary>
	/// Opens MarchMenu with fixed coordinates 0,0, march types 1 and 2, and default type 1, but
	/// only if checkMarch passes.
	/// </summary>
	private void handleMarchClick()
	{		
			if(this.checkMarch())
			{
				MenuMgr.instance.PushMenu("MarchMenu",new Hash {{"x",0},{"y",0},{"types",new int[]{1,2}},{"defaultSelectType",1}},"trans_pop");
			}		
	}
	
	/// <summary>
	/// Returns true when Attack allows another march. Otherwise it shows one of two errors, picked
	/// by whether building type 12 in the current city has reached level 10, and returns false.
	/// </summary>
	private bool checkMarch()
	{
		if(!Attack.instance().checkOverMarch())
		{
			if(Building.instance().getMaxLevelForType(12, GameMain.instance().getCurCityId()) == 10)
			{
				ErrorMgr.instance().PushError("", fortress.Data.getArString("ModalAttack.MaxMarchLimit"));
			}
			else
			{
				ErrorMgr.instance().PushError("", fortress.Data.getArString("ModalAttack.OverMarch"));	
			}
			return false;
		}
		else
			return true;
	}
	
	/// <summary>
	/// Completion callback for ignore and block. The result is not inspected; it closes this popup
	/// and shows a generic success message.
	/// </summary>
	private void resultFunc(HashObject result)
	{
		MenuMgr.instance.PopMenu("");
		MenuMgr.instance.PushMessage(fortress.Data.getArString("Common.actionSucess"));
	}

	/// <summary>
	/// Updates only the loading label, so the spinner animates while the request is pending.
	/// </summary>
	public override void Update()
	{
		this.waitingLabel.Update();
	}
	
	/// <summary>
	/// Drops any pending request so its response cannot update a closed popup.
	/// </summary>
	public override void OnPop ()
	{
		waitingUserId = 0;
	}
	
	/// <summary>
	/// The click argument is unused; the compose menu is addressed with _UserInfo.userName, which
	/// may have been refreshed by the server response.
	/// </summary>
	private void OnBtnEmail(object param)
	{
        MenuMgr.instance.PopMenu("", "trans_immediate");
		object userAttr = new Hash {
			{ "subMenu", "compose" },
			{ "name", _UserInfo.userName }
		};
		MenuMgr.instance.PushMenu("EmailMenu",userAttr);
	}
	
	/// <summary>
	/// Closes the profile, then opens the alliance popup for _UserInfo.allianceId, which the
	/// button's enable state keeps nonzero when reached from this menu.
	/// </summary>
	private void OnBtnAlliance(object param)
	{
        MenuMgr.instance.PopMenu("PlayerProfile");

		Hashtable misc = new Hash {
			{"allianceId", _UserInfo.allianceId}
		};        
        MenuMgr.instance.PushMenu("AllianceInfoPopup", misc, "trans_pop");
	}
	
	/// <summary>
	/// Closes first, then sends the invite, and reports the click with the view source for
	/// analytics.
	/// </summary>
	private void OnBtnInvite(object param)
	{		
        MenuMgr.instance.PopMenu("", "trans_immediate");
		Alliance.getInstance().DoInviteUser(this._UserInfo);
		UnityNet.SendAllianceInvitationClickBI(this._UserInfo.viewFrom);
    }

}
