/*
 * Runs a chat screen with three tabs: global, alliance (with member and officer sub-tabs for
 * officers) and private conversations. Each frame, Update reads new messages from SocketConnect or
 * ChatData, chosen by chatinType. getChatFromData appends them to capped local arrays and raises
 * per-channel "needs update" and "flash" flags. addComponentForScrollView then rebuilds only the
 * visible channel's scroll view and lets UpdateToolBar highlight tabs that have news. Sending goes
 * through onSendChat, which works out channel, whisper target and text from the input box or an
 * Android-supplied string. Init must run before OnPush, because it creates the local arrays, the
 * header clone and the AndroidChat bridge that later calls use.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class ChatMenu : Menu
{
	/// <summary>
	/// Used only in the Unity editor: when non-empty, getChatMessage sends this text in place of
	/// the input box contents. OnPush clears it.
	/// </summary>
	public string chatMessageEditor;
	public object IgnoredUsers;
	/// <summary>
	/// Per-menu instance cloned from clone_menuHead in Init, so the prefab template is never
	/// changed directly.
	/// </summary>
	public MenuHead g_headMenu;
	public MenuHead clone_menuHead;
	public Button g_buttonSend;
	public Button g_buttonRequest;
	public InputBox g_messageTxt;
	public ToolBar g_toolBar;
	public ListItem tempItem;
	public ListItem tempPrivateItem;
	public Label allianceAlert;
	public Button allianceBtn;
	public Label alliancePic;
	public AllianceJoinObj alliancejoinerObj;
	public Button userSettingBtn;
	public ScrollView globalScrollView;
	public ScrollView allianceScrollView;
	public ScrollView officerScrollView;
	public PrivateView privateScrollView;
	public Label g_bgMiddleBodyTop;
	public Label g_bgBottom;
	public Label inputImply;
	public Label noticeIcon;
	public Label noticeRow;
	public Label noticeTitle;
	public Button noticeButton;
	/// <summary>
	/// Group holding the input box and send buttons. Its rect.y is lowered and raised by the
	/// keyboard slide animation, and RealInputRect measures the native input box from it.
	/// </summary>
	public ComposedUIObj componentMove;
	private int moveToYPosition;
	/// <summary>
	/// Pixels moved per animation step. Android sets it in Init; setMoveSpeed resets it to keyboard
	/// height divided by maxStep.
	/// </summary>
	private float moveSpeed;
	/// <summary>
	/// Number of frames the input bar takes to slide fully up or down.
	/// </summary>
	private int maxStep;
	/// <summary>
	/// True only after an upward slide has finished. setMoveSpeed and
	/// AdjustInputLayout_AfterInputModeChanged read it to tell a first keyboard show from a resize.
	/// </summary>
	private bool componentMoveIsTop;
	/// <summary>
	/// Resting y of componentMove, set in Init. resetBottomOriginalPos snaps back to it.
	/// </summary>
	private int OriginalYPosition;
	private int framePerMove;
	/// <summary>
	/// While true, Update advances moveBottomUpAndDown one step per frame (not on Android) and the
	/// send button stays disabled.
	/// </summary>
	private bool isMoveComponent;
	private bool isMoveUp;
	/// <summary>
	/// Current slide step. It counts up to maxStep going up and back down to 0 going down.
	/// </summary>
	private int moveStep;
	private int count;
	private int chatType;
	private int chatTypeId;
	private int timestamp;
	private int chatCounter;
	private Hashtable g_recipients;
	/// <summary>
	/// Caps on the global, alliance and officer arrays (30), on raw private messages (50) and on
	/// the number of private conversations (20).
	/// </summary>
	private int g_MessageMaxNum;
	private int g_PrivateMessageMaxNum;
	private int g_PrivateListNum;
	/// <summary>
	/// Local message buffers, one per channel. Each is trimmed with shift() so the oldest entry
	/// drops first once its cap is reached.
	/// </summary>
	private Array g_localItemGloble;
	private Array g_localItemsAlliance;
	private Array g_localItemOfficer;
	private Array g_localItemPrivate;
	/// <summary>
	/// One PrivateDetail per conversation partner, built by GeneratePrivateList. Each holds that
	/// partner's message list and unread flag.
	/// </summary>
	private Array g_privateDetailList;
	/// <summary>
	/// Dirty flags set when new messages arrive. addComponentForScrollView clears a flag only after
	/// rebuilding that channel's view, so hidden channels stay dirty until shown.
	/// </summary>
	private bool g_needUpdatePrivate;
	private bool g_needUpdateGlobal;
	private bool g_needUpdateAlliance;
	private bool g_needUpdateOfficer;
	private bool g_updatePrivateOnly;
	/// <summary>
	/// Static, so every ChatMenu instance shares it. displayNoticeSetting switches it between 592
	/// (notice row shown) and 660 (no notice), and resizes the scroll views by the 68-pixel
	/// difference.
	/// </summary>
	[NonSerialized]
	private static int VIEW_HEIGHT = 592;
	[NonSerialized]
	private static int VIEW_HEIGHT_ALLIANCE = 592;
	public ToolBar tbOfficer;
	/// <summary>
	/// Set by IsOfficer(). It decides whether the officer sub-tab, its scroll view and the officer
	/// message buffer are used.
	/// </summary>
	private bool isOfficer;
	public Button btnEdit;
	public PrivateChatDetail privateDetail;
	public NavigatorController nc;
	public Label lblPrivateListNum;
	public Label lblNew;
	public Label privateAlert;
	/// <summary>
	/// True while the private tab is selected. androidChat reads it through IsPrivateDetail.
	/// </summary>
	private bool g_isPrivateDetail;
	/// <summary>
	/// Edit mode of the private conversation list. HandleEditPrivate toggles it and, with it, the
	/// send button between Delete and Empty.
	/// </summary>
	private bool g_privateEditModel;
	/// <summary>
	/// True while a single conversation is open instead of the conversation list.
	/// </summary>
	private bool g_showPrivateDetail;
	/// <summary>
	/// Unread conversation count shown by lblNew. It rises when rows are built with bNew and falls
	/// when conversations are opened or deleted.
	/// </summary>
	private int g_NewPrivate;
	/// <summary>
	/// Makes InitPrivateNewMessage count unread conversations at most once per OnPush.
	/// </summary>
	private bool init_NewPrivate;
	private bool g_isGlobal;
	private bool g_checkiPhoneKeyboard;
	private int offset;
	private int userTitle;
	/// <summary>
	/// Values for getChatStatus.
	/// </summary>
	[NonSerialized]
	public static int GETTED_CHAT = 1;
	/// <summary>
	/// Channel ids matching getChatTypeIndex/getChatTypeString: 1 global, 2 alliance, 3 whisper, 5
	/// officer. Ids 4 and 6 map back to "globle".
	/// </summary>
	[NonSerialized]
	public static int ChatTypeGlobal = 1;
	[NonSerialized]
	public static int ChatTypeAlliance = 2;
	[NonSerialized]
	public static int ChatTypePrivate = 3;
	[NonSerialized]
	public static int ChatTypeAllianceHelp = 4;
	[NonSerialized]
	public static int ChatTypeAllianceOfficer = 5;
	[NonSerialized]
	public static int ChatTypeAllianceBoss = 6;
	[NonSerialized]
	public static int GETTING_CHAT = 0;
	private int getChatStatus;
	/// <summary>
	/// Indexes of the g_toolBar tabs, in the order OnPush fills toolbarStrings.
	/// </summary>
	[NonSerialized]
	private static int tabSelGlobal = 0;
	[NonSerialized]
	private static int tabSelAlliance = 1;
	[NonSerialized]
	private static int tabSelPrivate = 2;
	public Notice currentNotice;
	public int g_selTab;
	public Hashtable curPrivateChat;
	/// <summary>
	/// Values for chatinType, choosing whether messages come from SocketConnect or ChatData.
	/// </summary>
	[NonSerialized]
	private static int CHATINSOCKET = 1;
	[NonSerialized]
	private static int CHATINHTTP = 2;
	public int chatinType;
	/// <summary>
	/// Keyboard height from the last setMoveSpeed call. AdjustInputLayout_AfterInputModeChanged
	/// uses it to compute how much the height changed.
	/// </summary>
	private float keyboardViewHeight;
	/// <summary>
	/// Bridge to a native Android input bar. Init gives it delegates into this menu so it can send
	/// chat and query layout.
	/// </summary>
	private AndroidChat androidChat;
	/// <summary>
	/// Set by getChatFromData when a channel gets a message not marked as a whisper (or, for
	/// private, one sent by someone else). UpdateToolBar reads and clears them on its next call.
	/// </summary>
	public bool g_flashPrivate;
	public bool g_flashAlliance;
	public bool g_flashGlobal;
	/// <summary>
	/// Whether DrawItem draws the in-menu input bar. On Android it is turned off whenever the
	/// native bar should be used instead.
	/// </summary>
	private bool showInput;
	private float timerToAddComp;
	private bool oldTouched;
	private bool curTouched;
	private float timerForTouchInterval;
	private bool getChatWhenTouched;
	private int FAST_INTERVAL;
	private int SLOW_INTERVAL;
	private int GET_CHAT_DURATION;
	private int defaultInterval;
	private bool isInGetCharDuration;
	private long lastGetChatTime;
	private long lastSendChatTime;
	private long curTime;
	private int timesGetChat;
	/// <summary>
	/// Whether the player is in an alliance. OnPush sets it from the seed, and
	/// SetAllianceChannelsState can overwrite it from Alliance.MyAllianceId.
	/// </summary>
	private bool g_isJoinAlliance;
	private int g_defaultCharacterNo;
	private int g_messageNoForMainChrom;
	/// <summary>
	/// Pixel width limit used by calculateLength when shortening a "name:message" line.
	/// </summary>
	private int wordsLength;
	/// <summary>
	/// Makes OnPush insert the one-time "rule" item into the global buffer.
	/// </summary>
	private bool g_isFirstLoginChat;
	private string helperNames;
	private string helpItemName;
	private string helpItemIevel;
	private bool hasGetInfor;
	private HashObject helpItem;
	private int exceptionNum;
	private int exceptionNumLimit;
	private int maxNumForChatSaved;
	private Color colorRed;
	private Color colorWhite;

	/// <summary>
	/// Sets the numeric defaults. The colours are for the conversation counter label: red at the
	/// cap, white below it.
	/// </summary>
	public ChatMenu()
		: base()
	{
		this.maxStep = 5;
		this.framePerMove = 2;
		this.isMoveUp = true;
		this.chatType = 1;
		this.chatTypeId = 1;
		this.g_MessageMaxNum = 30;
		this.g_PrivateMessageMaxNum = 50;
		this.g_PrivateListNum = 20;
		this.g_isPrivateDetail = true;
		this.g_isGlobal = true;
		this.offset = 10;
		this.getChatStatus = ChatMenu.GETTED_CHAT;
		this.chatinType = ChatMenu.CHATINSOCKET;
		this.showInput = true;
		this.getChatWhenTouched = true;
		this.FAST_INTERVAL = 5;
		this.SLOW_INTERVAL = 20;
		this.GET_CHAT_DURATION = 30;
		this.defaultInterval = 10;
		this.g_defaultCharacterNo = 21;
		this.g_messageNoForMainChrom = 2;
		this.wordsLength = 410;
		this.exceptionNumLimit = 3;
		this.colorRed = new Color((float)0.92156863f, (float)0.11372549f, (float)0.14901961f, (float)1);
		this.colorWhite = new Color((float)1, (float)1, (float)1, (float)1);
		this.g_recipients = new Hashtable();
	}

	/// <summary>
	/// Wires every child control and callback. Init must run before OnPush or Update, because those
	/// dereference the arrays, g_headMenu and androidChat created here.
	/// </summary>
	public override void Init()
	{
		this.isOfficer = false;
		this.chatinType = ChatMenu.CHATINSOCKET;
		this.currentNotice = ChatNotices.instance().GetCurrentNotice();
		this.userTitle = 6;
		this.inputImply.Init();
		this.inputImply.txt = Data.getArString("Common.MaxCharacters");
		this.allianceScrollView.Init();
		this.globalScrollView.Init();
		this.officerScrollView.Init();
		this.privateScrollView.Init();
		this.g_localItemGloble = new Array();
		this.g_localItemsAlliance = new Array();
		this.g_localItemOfficer = new Array();
		this.g_localItemPrivate = new Array();
		this.g_privateDetailList = new Array();
		// InputBox.OnOutInputBox is static, so this assignment replaces whatever handler another
		// menu set before.
		this.g_buttonSend.OnClick = new System.Action(this.handleBtnSend);
		this.g_messageTxt.ActiveClick = new System.Action(this.handleClickText);
		this.g_messageTxt.Guid = 1;
		InputBox.OnOutInputBox = new System.Action(this.InputBoxKeyboard_OnOut);
		// Input is limited to 140 characters; inputImply shows the localized "max characters" hint
		// over the empty box.
		this.g_messageTxt.SetInputBoxMaxChars(140);
		this.g_messageTxt.Init();
		this.g_messageTxt.SetText(string.Empty);
		this.g_bgMiddleBodyTop.Init();
		this.g_bgBottom.Init();
		this.g_headMenu = UnityEngine.Object.Instantiate(this.clone_menuHead) as MenuHead;
		this.g_headMenu.Init();
		this.g_toolBar.Init();
		this.userSettingBtn.Init();
		this.userSettingBtn.OnClick = new System.Action(this.handleUserSetting);
		this.getChatStatus = ChatMenu.GETTED_CHAT;
		this.allianceAlert.Init();
		this.allianceBtn.Init();
		this.alliancePic.Init();
		this.g_toolBar.indexChangedFunc = new System.Action<int>(this.indexChangedFunc);
		this.g_isFirstLoginChat = true;
		this.g_toolBar.setColorChangedValue(new Color((float)0.078431375, (float)0.078431375, (float)0, (float)0), 5, 2, new Color((float)0.60784316, (float)0.43137255, (float)0.23529412, (float)1));
		// Rests the input bar at the bottom of a 960-high screen, 5 pixels lower than flush. For
		// example, a 100-high bar rests at y 865.
		this.OriginalYPosition = (int)(960 - this.componentMove.rect.height + 5);
		this.g_bgMiddleBodyTop.useTile = true;
		this.g_bgMiddleBodyTop.tile.spt = TextureMgr.instance().BackgroundSpt();
		this.g_bgMiddleBodyTop.tile.name = "frame_metal_top";
		Texture2D tex = (Texture2D)(TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom"));
		this.bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(tex, null);
		this.bgMiddleBodyPic.name = "ui_paper_bottom";
		this.bgMiddleBodyPic.rect = this.bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		// Number of tiles needed to cover the menu height. For example, height 960 and tile 100
		// gives (959/100)+1 = 10.59, which truncates to 10.
		this.repeatTimes = (int)((this.rect.height - 1) / (this.bgMiddleBodyPic.rect.height) + 1);
		this.g_bgBottom.useTile = true;
		this.g_bgBottom.tile.spt = TextureMgr.instance().BackgroundSpt();
		this.g_bgBottom.tile.name = "small_bar_bottom";
		this.g_bgBottom.drawTileByGraphics = true;
		this.displayNoticeSetting();
		this.g_buttonRequest.OnClick = new System.Action(this.allianceRequestPop);
		// On other platforms moveSpeed stays 0 until setMoveSpeed receives a keyboard height.
		if (Application.platform == RuntimePlatform.Android)
		{
			this.moveSpeed = Global.CalculateKeyboardSpeed(this.maxStep);
		}
		this.androidChat = new AndroidChat();
		// Each delegate lets the Android bar call back into this menu, for sending text, resizing
		// history views or reading tab and layout state.
		this.androidChat.allianceRequestPop = new DelegateCallable(new System.Action(this.allianceRequestPop));
		this.androidChat.sendChat = new DelegateCallable(new System.Action<string>(this.onSendChat));
		this.androidChat.SetChatHistoryHeight = new DelegateCallable(new System.Action<int>(this.SetChatHistoryHeight));
		this.androidChat.IsGlobal = new DelegateCallable(new System.Func<bool>(this.IsGlobal));
		this.androidChat.IsJoinAlliance = new DelegateCallable(new System.Func<bool>(this.IsJoinAlliance));
		this.androidChat.IsPrivateDetail = new DelegateCallable(new System.Func<bool>(this.IsPrivateDetail));
		this.androidChat.GetViewY = new DelegateCallable(new System.Func<int>(this.GetViewY));
		this.androidChat.GetViewHeight = new DelegateCallable(new System.Func<int>(this.GetViewHeight));
		this.androidChat.TargetMenu = this;
		this.androidChat.CanShowBar = new DelegateCallable(new System.Func<Menu, bool>(this.CanShowBar));
		this.androidChat.OnInit();
		this.tbOfficer.Init();
		this.tbOfficer.toolbarStrings = new string[]{Data.getArString("Alliance.ChatSubTabMember"), Data.getArString("Alliance.ChatSubTabOfficer")};
		this.tbOfficer.indexChangedFunc = new System.Action<int>(this.changeOfficerTabb);
		this.tbOfficer.setColorChangedValue(new Color((float)0.078431375, (float)0.078431375, (float)0, (float)0), 5, 2, new Color((float)0.27450982, (float)0.11764706, (float)0.11764706, (float)1));
		// Resets every tab's highlight colour so no tab starts flashing.
		int i = 0;
		while (i < ((System.Array)this.g_toolBar.toolbarStrings).Length)
		{
			this.g_toolBar.resetColorByIndex(i);
			i++;
		}
		i = 0;
		while (i < ((System.Array)this.tbOfficer.toolbarStrings).Length)
		{
			this.tbOfficer.resetColorByIndex(i);
			i++;
		}
		this.g_selTab = ChatMenu.tabSelGlobal;
		this.g_isGlobal = true;
		this.btnEdit.txt = Data.getArString("Common.Edit");
		this.btnEdit.SetVisible(false);
		this.btnEdit.SetDisabled(true);
		this.btnEdit.changeToBlue();
		this.btnEdit.OnClick = new System.Action(this.HandleEditPrivate);
		this.privateDetail.Init(this);
		this.nc = new NavigatorController();
		this.privateAlert.Init();
		this.globalScrollView.SetVisible(true);
		// Starts on the global tab with its view at the current static height, scrolled to the
		// newest message.
		this.globalScrollView.rect.height = ChatMenu.VIEW_HEIGHT;
		this.globalScrollView.AutoLayout();
		this.globalScrollView.MoveToBottom();
		// In the editor there is no real keyboard, so a fixed height is passed on to drive the
		// slide animation.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			GameMain.instance().SetKeyboardHeight("200,1");
		}
		// Android hides the in-menu input bar; CanShowBar then lets the native bar appear.
		if (Application.platform == RuntimePlatform.Android)
		{
			this.showInput = false;
		}
	}

	/// <summary>
	/// The native Android bar may show only when this menu is on top and the in-menu bar is hidden.
	/// </summary>
	private bool CanShowBar(Menu top)
	{
		bool canShow = object.ReferenceEquals(top, this);
		if (canShow)
		{
			canShow = !this.showInput;
		}
		return canShow;
	}

	public virtual bool IsGlobal()
	{
		return this.g_isGlobal;
	}

	public virtual bool IsPrivateDetail()
	{
		return this.g_isPrivateDetail;
	}

	public virtual bool IsJoinAlliance()
	{
		return this.g_isJoinAlliance;
	}

	/// <summary>
	/// Returns the shared static height, not the current height of any single view.
	/// </summary>
	public virtual int GetViewHeight()
	{
		return ChatMenu.VIEW_HEIGHT;
	}

	/// <summary>
	/// Reports the top of the scroll view for the selected tab; any other tab value gives 0.
	/// </summary>
	public virtual int GetViewY()
	{
		if (this.g_selTab == ChatMenu.tabSelGlobal)
		{
			return (int)this.globalScrollView.rect.y;
		}
		if (this.g_selTab == ChatMenu.tabSelAlliance)
		{
			return (int)this.allianceScrollView.rect.y;
		}
		if (this.g_selTab == ChatMenu.tabSelPrivate)
		{
			return (int)this.privateScrollView.rect.y;
		}
		return 0;
	}

	/// <summary>
	/// Called from the Android bar with the space left above it. All three views get the same
	/// height, so switching tabs needs no further resize.
	/// </summary>
	public virtual void SetChatHistoryHeight(int height)
	{
		this.SetGlobalHeight(height);
		this.SetAllianceHeight(height);
		this.SetPrivateHeight(height);
	}

	/// <summary>
	/// The open-conversation view also holds a send button. For example, height 500 with a 60-high
	/// button gives a 440-high view.
	/// </summary>
	private  void SetPrivateHeight(int height)
	{
		this.privateDetail.chatView.rect.height = height - this.g_buttonSend.rect.height;
		this.privateDetail.chatView.AutoLayout();
		this.privateDetail.chatView.MoveToBottom();
	}

	private  void SetAllianceHeight(int height)
	{
		this.allianceScrollView.rect.height = height;
		this.allianceScrollView.AutoLayout();
		this.allianceScrollView.MoveToBottom();
		this.officerScrollView.rect.height = height;
		this.officerScrollView.AutoLayout();
		this.officerScrollView.MoveToBottom();
	}

	private  void SetGlobalHeight(int height)
	{
		this.globalScrollView.rect.height = height;
		this.globalScrollView.AutoLayout();
		this.globalScrollView.MoveToBottom();
	}

	/// <summary>
	/// Opens user settings on the second bar (index 1).
	/// </summary>
	private void handleUserSetting()
	{
		Hashtable param = new Hashtable();
		param.Add("barIndex", 1);
		Hashtable temp = param;
		MenuMgr.getInstance().PushMenu("UserSettingMenu", temp);
	}

	/// <summary>
	/// On Android the input bar is slid down first, so it is not left raised under the popup.
	/// </summary>
	public virtual void allianceRequestPop()
	{
		if (this.g_messageTxt != null && Application.platform == RuntimePlatform.Android)
		{
			this.Hide();
		}
		MenuMgr.instance.PushMenu("AllianceRequestPopup", null, "trans_pop");
	}

	/// <summary>
	/// Called from Update every frame on most tabs. The VIEW_HEIGHT comparisons make the ±68 height
	/// change happen only once per switch between "notice present" and "no notice", while the y
	/// positions are reapplied every time.
	/// </summary>
	private void displayNoticeSetting()
	{
		if (!RuntimeServices.EqualityOperator(this.currentNotice, null))
		{
			if (ChatMenu.VIEW_HEIGHT != 592)
			{
				ChatMenu.VIEW_HEIGHT = 592;
				this.globalScrollView.rect.height = this.globalScrollView.rect.height - 68;
				this.allianceScrollView.rect.height = this.allianceScrollView.rect.height - 68;
				// The officer view height comes from the alliance view height minus the sub-tab
				// bar. An officer's alliance view then shrinks to match, so both sub-tabs share
				// one rect.
				this.officerScrollView.rect.height = this.allianceScrollView.rect.height - this.tbOfficer.rect.height;
				if (this.isOfficer)
				{
					this.allianceScrollView.rect.height = this.officerScrollView.rect.height;
				}
				this.globalScrollView.AutoLayout();
				this.allianceScrollView.AutoLayout();
				this.officerScrollView.AutoLayout();
			}
			this.globalScrollView.rect.y = 268;
			this.allianceScrollView.rect.y = 268;
			this.privateScrollView.rect.y = 268;
			this.tbOfficer.rect.y = 258;
			this.officerScrollView.rect.y = this.tbOfficer.rect.y + this.tbOfficer.rect.height + 10;
			if (this.isOfficer)
			{
				this.allianceScrollView.rect.y = this.officerScrollView.rect.y;
			}
			this.allianceAlert.rect.y = 270;
			this.allianceBtn.rect.y = 242;
			this.alliancePic.rect.y = 310;
			this.alliancejoinerObj.rect.y = 483;
			this.privateAlert.rect.y = 285;
			this.noticeTitle.txt = this.currentNotice.Title;
			this.noticeIcon.useTile = true;
			this.noticeIcon.tile.spt = TextureMgr.instance().DefaultSpt();
			this.noticeIcon.tile.name = this.currentNotice.Image;
			this.noticeIcon.visible = true;
			this.noticeTitle.visible = true;
			this.noticeRow.visible = true;
			this.noticeButton.visible = true;
			// Reassigned on each call. A click logs the tap and opens the notice popup only if the
			// notice list is non-null and has at least one entry.
			this.noticeButton.OnClick = new System.Action(delegate()
			{
				UnityNet.SendNoticeBI(1);
				Array notices = ChatNotices.instance().GetNoticesList();
				if (!RuntimeServices.EqualityOperator(notices, null) && notices.length > 0)
				{
					MenuMgr.instance.PushMenu("NoticePopup", null, "trans_pop");
				}
			});
		}
		else
		{
			if (ChatMenu.VIEW_HEIGHT != 660)
			{
				ChatMenu.VIEW_HEIGHT = 660;
				this.globalScrollView.rect.height = this.globalScrollView.rect.height + 68;
				this.allianceScrollView.rect.height = this.allianceScrollView.rect.height + 68;
				this.officerScrollView.rect.height = this.allianceScrollView.rect.height - this.tbOfficer.rect.height;
				if (this.isOfficer)
				{
					this.allianceScrollView.rect.height = this.officerScrollView.rect.height;
				}
				this.globalScrollView.AutoLayout();
				this.allianceScrollView.AutoLayout();
				this.officerScrollView.AutoLayout();
			}
			this.globalScrollView.rect.y = 200;
			this.allianceScrollView.rect.y = 200;
			this.privateScrollView.rect.y = 200;
			this.allianceAlert.rect.y = 205;
			this.allianceBtn.rect.y = 180;
			this.alliancePic.rect.y = 255;
			this.alliancejoinerObj.rect.y = 445;
			this.privateAlert.rect.y = 205;
			this.tbOfficer.rect.y = 190;
			this.officerScrollView.rect.y = this.tbOfficer.rect.y + this.tbOfficer.rect.height + 10;
			if (this.isOfficer)
			{
				this.allianceScrollView.rect.y = this.officerScrollView.rect.y;
			}
			this.noticeIcon.visible = false;
			this.noticeTitle.visible = false;
			this.noticeRow.visible = false;
			this.noticeButton.visible = false;
		}
	}

	/// <summary>
	/// On Android, tapping the text box starts an upward slide. On desktop, setMoveSpeed starts it
	/// when the keyboard height arrives.
	/// </summary>
	private void handleClickText()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			this.isMoveUp = true;
			this.isMoveComponent = true;
		}
	}

	/// <summary>
	/// 0 selects the member view and 1 the officer view; both use the narrow send button with the
	/// request button beside it.
	/// </summary>
	private void changeOfficerTabb(int _value)
	{
		this.tbOfficer.resetColorByIndex(_value);
		this.allianceScrollView.SetVisible(_value == 0);
		this.officerScrollView.SetVisible(_value == 1);
		ScrollView target = null;
		if (_value == 0)
		{
			target = this.allianceScrollView;
			this.g_buttonSend.rect.width = 100;
			this.g_buttonRequest.SetVisible(true);
			this.androidChat.OnIndexChanged(false, true);
		}
		else
		{
			if (_value == 1)
			{
				target = this.officerScrollView;
				this.g_buttonSend.rect.width = 100;
				this.g_buttonRequest.SetVisible(true);
				this.androidChat.OnIndexChanged(false, true);
			}
		}
		// Height worked out like this: if the box has focus, the raised keyboard space is
		// subtracted, and for officers the sub-tab bar is also subtracted. For example, 592 - 40*5
		// - 50 = 342.
		float viewHeight = ChatMenu.VIEW_HEIGHT;
		if (this.g_messageTxt.OnFocus)
		{
			viewHeight = ChatMenu.VIEW_HEIGHT - this.moveSpeed * this.maxStep;
		}
		if (this.isOfficer)
		{
			viewHeight -= this.tbOfficer.rect.height;
		}
		if (target)
		{
			target.rect.height = viewHeight;
			target.AutoLayout();
			target.MoveToBottom();
		}
	}

	/// <summary>
	/// Tab switch handler for the main toolbar (0 global, 1 alliance, 2 private). It clears the
	/// draft, updates the send-bar layout and resizes the newly shown view.
	/// </summary>
	private  void indexChangedFunc(int _value)
	{
		bool joinAlliance = true;
		this.g_selTab = _value;
		this.g_isPrivateDetail = false;
		ScrollView nextView = null;
		this.inputImply.SetVisible(true);
		this.isMoveComponent = false;
		if (_value == 0)
		{
			this.g_messageTxt.SetText(string.Empty);
			this.androidChat.SetText(string.Empty);
			this.g_isGlobal = true;
			nextView = this.globalScrollView;
			this.g_showPrivateDetail = false;
			this.g_buttonSend.rect.width = 170;
			this.g_buttonRequest.SetVisible(false);
			this.androidChat.OnIndexChanged(true, false);
			if (Application.platform == RuntimePlatform.Android)
			{
				this.showInput = false;
			}
		}
		else
		{
			if (_value == 1)
			{
				this.g_messageTxt.SetText(string.Empty);
				this.androidChat.SetText(string.Empty);
				nextView = this.allianceScrollView;
				this.g_isGlobal = false;
				this.g_showPrivateDetail = false;
				// joinAlliance is always true here, so this branch runs exactly when the player is
				// in an alliance. If the player is not, nextView stays the plain alliance view and
				// the join prompt is drawn instead.
				if (this.g_isJoinAlliance == joinAlliance)
				{
					this.SetAllianceChannelsState();
					if (this.isOfficer && this.tbOfficer.selectedIndex == 1)
					{
						nextView = this.officerScrollView;
					}
					this.g_buttonSend.rect.width = 100;
					this.g_buttonRequest.SetVisible(true);
				}
				this.androidChat.OnIndexChanged(false, this.g_isJoinAlliance);
				if (Application.platform == RuntimePlatform.Android)
				{
					this.showInput = false;
				}
			}
			else
			{
				if (_value == 2)
				{
					this.g_isGlobal = false;
					this.g_isPrivateDetail = true;
					// The private tab swaps the navigator from any open conversation back to the
					// list, and hides the input box, since the bottom bar becomes Edit/Empty.
					nextView = this.privateScrollView;
					this.InitPrivateNewMessage();
					this.globalScrollView.SetVisible(false);
					this.allianceScrollView.SetVisible(false);
					this.officerScrollView.SetVisible(false);
					this.g_buttonSend.rect.width = 170;
					this.nc.pop(this.privateDetail);
					this.nc.push(this.privateScrollView);
					this.g_messageTxt.Done();
					this.inputImply.SetVisible(false);
					if (Application.platform == RuntimePlatform.Android)
					{
						this.showInput = true;
					}
				}
			}
		}
		// Switches the bottom bar between send mode (tabs 0 and 1) and private-list mode (tab 2)
		// before the view is resized.
		this.SetComponentMoveStat(_value);
		this.g_toolBar.resetColorByIndex(_value);
		float viewHeight = ChatMenu.VIEW_HEIGHT;
		if (this.g_messageTxt.OnFocus)
		{
			viewHeight = ChatMenu.VIEW_HEIGHT - this.moveSpeed * this.maxStep;
		}
		// Only the alliance tab shrinks for the officer sub-tab bar, which is drawn above its
		// views.
		if (_value == 1 && this.isOfficer)
		{
			viewHeight -= this.tbOfficer.rect.height;
		}
		if (nextView)
		{
			nextView.SetVisible(true);
			nextView.rect.height = viewHeight;
			nextView.AutoLayout();
			nextView.MoveToBottom();
		}
	}

	/// <summary>
	/// Per-frame driver. The view rebuild runs before new data is read, so messages read this frame
	/// show on the next frame, and the flash flags they set survive until the next UpdateToolBar
	/// call.
	/// </summary>
	public override void Update()
	{
		this.g_headMenu.Update();
		// True if the user is dragging any chat list. It is stored as curTouched.
		bool val = this.globalScrollView.IsMoved();
		if (!val)
		{
			val = this.allianceScrollView.IsMoved();
		}
		if (!val)
		{
			val = this.officerScrollView.IsMoved();
		}
		this.curTouched = val;
		this.addComponentForScrollView();
		// In socket mode the update flag is reset right after reading; in HTTP mode only the flag
		// is read here.
		if (this.chatinType == ChatMenu.CHATINSOCKET)
		{
			if (SocketConnect.getInstance().isNeedUpdateMes)
			{
				this.getChatFromData();
				SocketConnect.getInstance().SetUpdate(false);
			}
		}
		else
		{
			if (ChatData.getInstance().isNeedUpdateMes)
			{
				this.getChatFromData();
			}
		}
		this.g_toolBar.Update();
		if (this.g_isGlobal)
		{
			this.globalScrollView.Update();
			this.currentNotice = ChatNotices.instance().GetCurrentNotice();
			this.displayNoticeSetting();
		}
		else
		{
			if (this.g_selTab == ChatMenu.tabSelAlliance)
			{
				if (this.g_isJoinAlliance)
				{
					if (this.isOfficer)
					{
						this.tbOfficer.Update();
						if (this.tbOfficer.selectedIndex == 0)
						{
							this.allianceScrollView.Update();
						}
						else
						{
							this.officerScrollView.Update();
						}
					}
					else
					{
						this.allianceScrollView.Update();
					}
					this.currentNotice = ChatNotices.instance().GetCurrentNotice();
					this.displayNoticeSetting();
				}
				else
				{
					this.alliancejoinerObj.Update();
				}
			}
			else
			{
				this.nc.u_Update();
				this.currentNotice = ChatNotices.instance().GetCurrentNotice();
				this.displayNoticeSetting();
				this.UpdatePrivateListNum();
			}
		}
		// Desktop and iOS animate the input bar here; on Android the native bar handles its own
		// movement.
		if (this.isMoveComponent && Application.platform != RuntimePlatform.Android)
		{
			this.moveBottomUpAndDown();
		}
		this.g_buttonSend.SetDisabled(this.isMoveComponent);
		// The placeholder hint hides when the box has focus, has text, or when the private list
		// (rather than an open conversation) is shown.
		if (this.g_messageTxt.OnFocus || string.Equals(this.g_messageTxt.GetText(), string.Empty) != true || (this.g_selTab == 2 && !this.g_showPrivateDetail))
		{
			this.inputImply.visible = false;
		}
		else
		{
			this.inputImply.visible = true;
		}
	}

	/// <summary>
	/// Snaps the input bar to its resting y and restores every view to its full height. Officers
	/// get the alliance view shortened by the sub-tab bar, to match the officer view.
	/// </summary>
	private void resetBottomOriginalPos()
	{
		this.isMoveComponent = false;
		this.isMoveUp = true;
		this.moveStep = 0;
		this.count = 0;
		this.componentMoveIsTop = false;
		this.componentMove.rect.y = this.OriginalYPosition;
		this.globalScrollView.rect.height = ChatMenu.VIEW_HEIGHT;
		this.allianceScrollView.rect.height = ChatMenu.VIEW_HEIGHT;
		this.officerScrollView.rect.height = ChatMenu.VIEW_HEIGHT - this.tbOfficer.rect.height;
		this.privateDetail.chatView.rect.height = PrivateChatDetail.CHAT_VIEW_HEIGHT;
		if (this.isOfficer)
		{
			this.allianceScrollView.rect.height = this.officerScrollView.rect.height;
		}
		this.globalScrollView.AutoLayout();
		this.globalScrollView.MoveToBottom();
		this.allianceScrollView.AutoLayout();
		this.allianceScrollView.MoveToBottom();
		this.officerScrollView.AutoLayout();
		this.officerScrollView.MoveToBottom();
		this.privateDetail.chatView.AutoLayout();
		this.privateDetail.chatView.MoveToBottom();
	}

	/// <summary>
	/// One animation step per call. Going up, steps 1..maxStep each shrink the visible view and
	/// raise the bar by moveSpeed; on the next call the native input box is moved to the bar. For
	/// example, maxStep 5 with moveSpeed 40 raises the bar 200 pixels over 5 frames and finishes on
	/// the 6th.
	/// </summary>
	private  void moveBottomUpAndDown()
	{
		if (this.isMoveUp)
		{
			this.moveStep++;
			if (this.moveStep > this.maxStep)
			{
				this.isMoveComponent = false;
				this.isMoveUp = false;
				this.componentMoveIsTop = true;
				Rect InputRect = this.RealInputRect();
				this.g_messageTxt.ChangeInputBoxAt(InputRect.x, InputRect.y, InputRect.width, InputRect.height);
			}
			else
			{
				if (this.g_isGlobal)
				{
					this.globalScrollView.rect.height = this.globalScrollView.rect.height - this.moveSpeed;
					this.globalScrollView.AutoLayout();
					this.globalScrollView.MoveToBottom();
				}
				else
				{
					if (this.g_selTab == ChatMenu.tabSelAlliance)
					{
						if (this.tbOfficer.selectedIndex == 0)
						{
							this.allianceScrollView.rect.height = this.allianceScrollView.rect.height - this.moveSpeed;
							this.allianceScrollView.AutoLayout();
							this.allianceScrollView.MoveToBottom();
						}
						else
						{
							this.officerScrollView.rect.height = this.officerScrollView.rect.height - this.moveSpeed;
							this.officerScrollView.AutoLayout();
							this.officerScrollView.MoveToBottom();
						}
					}
					else
					{
						if (this.g_selTab == ChatMenu.tabSelPrivate && this.g_showPrivateDetail)
						{
							this.privateDetail.chatView.rect.height = this.privateDetail.chatView.rect.height - this.moveSpeed;
							this.privateDetail.chatView.AutoLayout();
							this.privateDetail.chatView.MoveToBottom();
						}
					}
				}
				this.componentMoveIsTop = false;
				this.componentMove.rect.y = this.componentMove.rect.y - this.moveSpeed;
			}
		}
		else
		{
			// Going down reverses the steps. When moveStep reaches 0, resetBottomOriginalPos
			// restores exact heights, so rounding drift cannot build up.
			this.moveStep--;
			this.componentMoveIsTop = false;
			if (this.moveStep <= 0)
			{
				this.isMoveComponent = false;
				this.isMoveUp = true;
				this.resetBottomOriginalPos();
			}
			else
			{
				if (this.g_isGlobal)
				{
					this.globalScrollView.rect.height = this.globalScrollView.rect.height + this.moveSpeed;
					this.globalScrollView.AutoLayout();
					this.globalScrollView.MoveToBottom();
				}
				else
				{
					// Unlike the upward branch, both alliance and officer views grow here,
					// whatever sub-tab is selected.
					if (this.g_selTab == ChatMenu.tabSelAlliance)
					{
						this.allianceScrollView.rect.height = this.allianceScrollView.rect.height + this.moveSpeed;
						this.allianceScrollView.AutoLayout();
						this.allianceScrollView.MoveToBottom();
						this.officerScrollView.rect.height = this.officerScrollView.rect.height + this.moveSpeed;
						this.officerScrollView.AutoLayout();
						this.officerScrollView.MoveToBottom();
					}
					else
					{
						if (this.g_showPrivateDetail)
						{
							this.privateDetail.chatView.rect.height = this.privateDetail.chatView.rect.height + this.moveSpeed;
							this.privateDetail.chatView.AutoLayout();
							this.privateDetail.chatView.MoveToBottom();
						}
					}
				}
				this.componentMove.rect.y = this.componentMove.rect.y + this.moveSpeed;
			}
		}
	}

	/// <summary>
	/// Screen-space rect for the native input box, inset 10 pixels on each side of g_messageTxt and
	/// shifted by the bar's current position. Global.UnitySizeToReal converts it from layout units.
	/// </summary>
	private  Rect RealInputRect()
	{
		float x = this.componentMove.rect.x + this.g_messageTxt.rect.x + 10;
		float y = this.componentMove.rect.y + this.g_messageTxt.rect.y;
		float width = this.g_messageTxt.rect.width - 20;
		float height = this.g_messageTxt.rect.height;
		return Global.UnitySizeToReal(new Rect(x, y, width, height));
	}

	/// <summary>
	/// Sending is skipped while the bar is sliding, but the Android keyboard is always hidden.
	/// </summary>
	private void handleBtnSend()
	{
		if (!this.isMoveComponent)
		{
			this.onSendChat(null);
		}
		this.androidChat.ShowKeyboard(false);
	}

	/// <summary>
	/// Asks for confirmation. On OK it closes the dialog, empties the list view, each
	/// conversation's message list and the conversation list, and resets the unread count to 0.
	/// </summary>
	private void handleEmptyPrivate()
	{
		System.Action okCB = delegate()
		{
			MenuMgr.instance.PopMenu(string.Empty);
			this.privateScrollView.Clear();
			for (int i = 0; i < this.g_privateDetailList.length; i++)
			{
				PrivateDetail pd = this.g_privateDetailList[i] as PrivateDetail;
				pd.detailList.clear();
			}
			this.g_privateDetailList.clear();
			this.g_NewPrivate = 0;
		};
		ConfirmDialog cfm = MenuMgr.getInstance().getConfirmDialog();
		cfm.setButtonText(Data.getArString("Common.OK_Button"), Data.getArString("Common.Cancel"));
		cfm.setLayout(600, 360);
		cfm.setTitleY(60);
		cfm.setContentRect(70, 140, 0, 260);
		MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Chat.DeleteAllConversation"), string.Empty, new CallableAction(okCB), null);
	}

	/// <summary>
	/// Removes selected rows, re-lays the list, then toggles edit mode back off through
	/// HandleEditPrivate.
	/// </summary>
	private  void handleDeletePrivate()
	{
		this.DeletePrivate();
		this.privateScrollView.AutoLayout();
		this.privateScrollView.MoveToBottom();
		this.HandleEditPrivate();
	}

	/// <summary>
	/// Removes at most one selected row per pass and calls itself again until a pass finds none.
	/// For example, with 3 rows and rows 0 and 2 selected: pass 1 removes row 0, pass 2 removes the
	/// former row 2 (now index 1), and pass 3 finds nothing, so i equals len and it stops.
	/// </summary>
	private  void DeletePrivate()
	{
		int len = this.privateScrollView.numUIObject;
		int i;
		for (i = 0; i < this.privateScrollView.numUIObject; i++)
		{
			PrivateItem pItem = this.privateScrollView.getUIObjectAt(i) as PrivateItem;
			if (pItem.bSelect)
			{
				int bb;
				// An unread row being deleted lowers the unread count so lblNew stays accurate.
				if (pItem.bNewest)
				{
					pItem.SetNew(false);
					this.g_NewPrivate--;
				}
				for (bb = 0; bb < this.g_privateDetailList.length; bb++)
				{
					PrivateDetail detail = this.g_privateDetailList[bb] as PrivateDetail;
					if (pItem.chatUserName == detail.userName)
					{
						this.g_privateDetailList.RemoveAt(bb);
						break;
					}
				}
				this.privateScrollView.DestroyUIObjectAt(i);
				break;
			}
		}
		if (i != len)
		{
			this.DeletePrivate();
		}
	}

	/// <summary>
	/// Toggles edit mode. cancel is always true, so the first branch means "now editing": Edit
	/// becomes Cancel and the send button becomes Delete. Otherwise the labels go back to Edit and
	/// Empty.
	/// </summary>
	private  void HandleEditPrivate()
	{
		bool cancel = true;
		if (!this.g_privateEditModel)
		{
			this.g_privateEditModel = true;
		}
		else
		{
			this.g_privateEditModel = false;
		}
		if (this.g_privateEditModel == cancel)
		{
			this.btnEdit.txt = Data.getArString("Common.Cancel");
			this.g_buttonSend.txt = Data.getArString("Common.Delete");
			this.g_buttonSend.OnClick = new System.Action(this.handleDeletePrivate);
		}
		else
		{
			this.btnEdit.txt = Data.getArString("Common.Edit");
			this.g_buttonSend.txt = Data.getArString("Common.Empty");
			this.g_buttonSend.OnClick = new System.Action(this.handleEmptyPrivate);
		}
		// Row edit mode is applied only when rows exist.
		if (this.privateScrollView.numUIObject > 0)
		{
			this.privateScrollView.SetEditMode(this.g_privateEditModel);
		}
	}

	/// <summary>
	/// Clears touch state, ends text input and stops any tab colour animation when the menu is
	/// popped.
	/// </summary>
	public override void OnPop()
	{
		base.OnPop();
		this.oldTouched = false;
		this.curTouched = false;
		this.g_messageTxt.Done();
		this.g_toolBar.clearColorOperation();
	}

	/// <summary>
	/// Shortens "name:message" to fit wordsLength pixels with a binary search on prefix length. It
	/// accepts a prefix whose width falls between wordsLength-40 and wordsLength, or stops when the
	/// search range collapses.
	/// </summary>
	private string calculateLength(string name, string message)
	{
		string fullText = name + ":" + message;
		string rest = fullText;
		float min;
		float max;
		int index;
		int start = 0;
		int end = fullText.Length;
		this.g_messageTxt.mystyle.CalcMinMaxWidth(new GUIContent(fullText), out min, out max);
		if (max > this.wordsLength)
		{
			// Example with 60 characters: index 30 measures 300 (under 370), so start becomes 30.
			// Index 45 measures 450 (over 410), so end becomes 45. Index 37 measures 390, which is
			// accepted, and the result is the 37-character prefix plus "...".
			while (true)
			{
				index = (start + end) / 2;
				rest = fullText.Substring(0, index);
				if (index == start)
				{
					break;
				}
				this.g_messageTxt.mystyle.CalcMinMaxWidth(new GUIContent(rest), out min, out max);
				if (max > this.wordsLength)
				{
					end = index;
				}
				else
				{
					if (max < (this.wordsLength - 40))
					{
						start = index;
					}
					else
					{
						break;
					}
				}
			}
			return rest + "...";
		}
		else
		{
			return rest;
		}
	}

	/// <summary>
	/// Reads officerType from the seed, defaulting to 6 if missing. Types 1 to 5 count as officer.
	/// The result is also stored in isOfficer.
	/// </summary>
	private bool IsOfficer()
	{
		HashObject seed = GameMain.instance().getSeed();
		int officerType = 6;
		if (seed != null && seed["player"] != null && seed["player"]["officerType"] != null)
		{
			officerType = Global.INT32(seed["player"]["officerType"]);
		}
		switch(officerType)
		{
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			this.isOfficer = true;
			break;
		default:
			this.isOfficer = false;
			break;
		}
		return this.isOfficer;
	}

	/// <summary>
	/// Returns the pending messages for "globle", "alliance", "officer" or "whisper" from the
	/// active source; any other key returns null.
	/// </summary>
	public virtual Array getItemData(string type)
	{
		Array result = null;
		if (this.chatinType == ChatMenu.CHATINSOCKET)
		{
			if (type == "globle")
			{
				result = SocketConnect.getInstance().getGlobleItem();
			}
			else if (type == "alliance")
			{
				result = SocketConnect.getInstance().getAllianceItem();
			}
			else if (type == "officer")
			{
				result = SocketConnect.getInstance().getAllianceOfficerItem();
			}
			else if (type == "whisper")
			{
				result = SocketConnect.getInstance().getPrivateItem();
			}
		}
		else
		{
			if (type == "globle")
			{
				result = ChatData.getInstance().getGlobleItem();
			}
			else if (type == "alliance")
			{
				result = ChatData.getInstance().getAllianceItem();
			}
			else if (type == "officer")
			{
				result = ChatData.getInstance().getAllianceOfficerItem();
			}
			else if (type == "whisper")
			{
				result = ChatData.getInstance().getPrivateItem();
			}
		}
		return result;
	}

	/// <summary>
	/// Moves every pending message into its local buffer, shifting out the oldest once a buffer is
	/// at its cap. With 30 global messages stored, each new one drops the first. Entries are
	/// coerced to Hashtable first.
	/// </summary>
	private  void getChatFromData()
	{
		int i = 0;
		Hashtable messageItem = null;
		Array datas = this.getItemData("globle");
		for (i = 0; i < datas.length; i++)
		{
			if (this.g_localItemGloble.length >= this.g_MessageMaxNum)
			{
				this.g_localItemGloble.shift();
			}
			object entry = datas[i];
			if (!(entry is Hashtable))
			{
				entry = RuntimeServices.Coerce(entry, typeof(Hashtable));
			}
			messageItem = (Hashtable)entry;
			this.g_localItemGloble.push(messageItem);
			this.g_needUpdateGlobal = true;
			if (RuntimeServices.EqualityOperator(messageItem["type"], "whisper") != true)
			{
				this.g_flashGlobal = true;
			}
		}
		datas = this.getItemData("alliance");
		for (i = 0; i < datas.length; i++)
		{
			if (this.g_localItemsAlliance.length >= this.g_MessageMaxNum)
			{
				this.g_localItemsAlliance.shift();
			}
			object entry = datas[i];
			if (!(entry is Hashtable))
			{
				entry = RuntimeServices.Coerce(entry, typeof(Hashtable));
			}
			messageItem = (Hashtable)entry;
			this.g_localItemsAlliance.push(messageItem);
			this.g_needUpdateAlliance = true;
			if (RuntimeServices.EqualityOperator(messageItem["type"], "whisper") != true)
			{
				this.g_flashAlliance = true;
			}
		}
		// Officer data is always fetched, but only non-officers skip adding it to the local
		// buffer.
		datas = this.getItemData("officer");
		if (this.isOfficer)
		{
			for (i = 0; i < datas.length; i++)
			{
				if (this.g_localItemOfficer.length >= this.g_MessageMaxNum)
				{
					this.g_localItemOfficer.shift();
				}
				object entry = datas[i];
				if (!(entry is Hashtable))
				{
					entry = RuntimeServices.Coerce(entry, typeof(Hashtable));
				}
				messageItem = (Hashtable)entry;
				this.g_localItemOfficer.push(messageItem);
				this.g_needUpdateOfficer = true;
				if (RuntimeServices.EqualityOperator(messageItem["type"], "whisper") != true)
				{
					this.g_flashAlliance = true;
				}
			}
		}
		// Whispers also pass through GeneratePrivateList, which groups them into per-partner
		// conversations.
		datas = this.getItemData("whisper");
		for (i = 0; i < datas.length; i++)
		{
			if (this.g_localItemPrivate.length >= this.g_PrivateMessageMaxNum)
			{
				this.g_localItemPrivate.shift();
			}
			object entry = datas[i];
			if (!(entry is Hashtable))
			{
				entry = RuntimeServices.Coerce(entry, typeof(Hashtable));
			}
			messageItem = (Hashtable)entry;
			this.g_localItemPrivate.push(messageItem);
			this.g_needUpdatePrivate = true;
			this.GeneratePrivateList(messageItem);
			// Only whispers from other users flash the private tab; the player's own sent whispers
			// do not.
			if (RuntimeServices.EqualityOperator(messageItem["userid"], Global.INT32(((Data)Datas.instance()).tvuid())) != true)
			{
				this.g_flashPrivate = true;
			}
		}
	}

	public virtual void ChangeChatType(bool bSocket)
	{
		if (bSocket)
		{
			this.chatinType = ChatMenu.CHATINSOCKET;
		}
		else
		{
			this.chatinType = ChatMenu.CHATINHTTP;
		}
	}

	/// <summary>
	/// Runs on every open. It picks the data source, recomputes officer and alliance status,
	/// restores the last tab's send-bar layout and refills the global and alliance views from the
	/// local buffers.
	/// </summary>
	public override void OnPush(object param)
	{
		this.init_NewPrivate = false;
		this.lastGetChatTime = GameMain.unixtime();
		this.androidChat.SetText(string.Empty);
		this.g_messageTxt.SetText(string.Empty);
		if (Data.bChatSocket)
		{
			this.chatinType = ChatMenu.CHATINSOCKET;
		}
		else
		{
			this.chatinType = ChatMenu.CHATINHTTP;
		}
		this.IsOfficer();
		this.getChatWhenTouched = true;
		this.oldTouched = false;
		this.curTouched = false;
		// Alliance membership here comes from whether the seed has a truthy "allianceDiplomacies"
		// entry. SetAllianceChannelsState may later correct it from MyAllianceId.
		object influenceIdObj = GameMain.instance().getSeed()["allianceDiplomacies"];
		if (RuntimeServices.ToBool(influenceIdObj))
		{
			this.g_isJoinAlliance = true;
		}
		else
		{
			this.g_isJoinAlliance = false;
		}
		if (this.g_isGlobal)
		{
			this.g_toolBar.selectedIndex = 0;
			this.g_buttonSend.rect.width = 170;
			this.g_buttonRequest.SetVisible(false);
			this.androidChat.OnIndexChanged(true, false);
		}
		else if (this.g_selTab == ChatMenu.tabSelAlliance)
		{
			this.g_toolBar.selectedIndex = 1;
			if (this.g_isJoinAlliance)
			{
				this.g_buttonSend.rect.width = 100;
				this.g_buttonRequest.SetVisible(true);
				this.SetAllianceChannelsState();
			}
			else
			{
				this.g_buttonSend.rect.width = 170;
				this.g_buttonRequest.SetVisible(false);
			}
			this.androidChat.OnIndexChanged(false, this.g_isJoinAlliance);
		}
		// Any raised input bar left from a previous visit goes back to rest.
		this.resetBottomOriginalPos();
		this.userTitle = Alliance.getInstance().MyOfficerType;
		this.alliancejoinerObj.Init();
		object messageItem;
		// The "rule" item goes into the global buffer once per menu instance, on the first open.
		if (this.g_isFirstLoginChat)
		{
			Hashtable param0 = new Hashtable();
			param0.Add("type", "rule");
			messageItem = param0;
			this.g_localItemGloble.push(messageItem);
			this.g_isFirstLoginChat = false;
		}
		this.allianceAlert.txt = Data.getArString("Common.NoAlliance");
		this.allianceBtn.txt = Data.getArString("Common.JoinAlliance");
		this.allianceBtn.OnClick = new System.Action(this.handleAlliance);
		// Places the join button 50 pixels to the right of the "no alliance" text, whatever that
		// text's localized width.
		this.allianceBtn.rect.x = this.allianceAlert.rect.x + this.allianceAlert.GetWidth() + 50;
		this.privateAlert.txt = Data.getArString("Chat.BlankConversationList");
		this.g_headMenu.setTitle(Data.getArString("ModalTitle.Chat"));
		this.g_buttonSend.txt = Data.getArString("Common.Send_button");
		this.g_toolBar.toolbarStrings = new string[]{(Data.getArString("Common.Global") as string), (Data.getArString("Common.Alliance") as string), (Data.getArString("Chat.PrivateTab") as string)};
		this.lastSendChatTime = GameMain.unixtime();
		int i = 0;
		// Each message becomes a fresh ListItem cloned from tempItem; the view is re-laid and
		// scrolled after every item.
		for (i = 0; i < this.g_localItemGloble.length; i++)
		{
			messageItem = this.g_localItemGloble[i];
			ListItem listItem0 = UnityEngine.Object.Instantiate(this.tempItem) as ListItem;
			listItem0.SetRowData(messageItem);
			this.globalScrollView.addUIObject(listItem0);
			this.globalScrollView.AutoLayout();
			this.globalScrollView.MoveToBottom();
		}
		for (i = 0; i < this.g_localItemsAlliance.length; i++)
		{
			messageItem = this.g_localItemsAlliance[i];
			ListItem listItem1 = UnityEngine.Object.Instantiate(this.tempItem) as ListItem;
			listItem1.SetRowData(messageItem);
			this.allianceScrollView.addUIObject(listItem1);
			this.allianceScrollView.AutoLayout();
			this.allianceScrollView.MoveToBottom();
		}
		this.SetComponentMoveStat(this.g_selTab);
		// The private navigator always starts at the conversation list with no open detail.
		this.nc.pop2Root();
		this.nc.push(this.privateScrollView);
		this.g_showPrivateDetail = false;
		// The unread count starts from 0 and is recounted only on the private tab. init_NewPrivate
		// was reset above, so this recount can run.
		this.g_NewPrivate = 0;
		if (this.g_selTab == ChatMenu.tabSelPrivate)
		{
			this.InitPrivateNewMessage();
		}
		this.chatMessageEditor = string.Empty;
	}

	private void handleAlliance()
	{
		MenuMgr.getInstance().MainChrom.openAlliance();
	}

	public override void FixedUpdate()
	{
		this.nc.u_FixedUpdate();
	}

	/// <summary>
	/// Called every frame. It rebuilds only the visible channel, and only if it has data and is
	/// marked dirty. Each rebuild clears the view and clones one row per buffered message, so the
	/// view always mirrors the buffer exactly.
	/// </summary>
	public virtual void addComponentForScrollView()
	{
		int i = 0;
		object messageItem = null;
		ListItem item = null;
		this.UpdateToolBar();
		if (this.g_isGlobal)
		{
			if (this.g_localItemGloble.length > 0 && this.g_needUpdateGlobal)
			{
				UnityEngine.Debug.Log("add scroll item");
				if (this.globalScrollView.numUIObject > 0)
				{
					this.globalScrollView.clearUIObject();
				}
				for (i = 0; i < this.g_localItemGloble.length; i++)
				{
					item = UnityEngine.Object.Instantiate(this.tempItem) as ListItem;
					item.SetRowData(this.g_localItemGloble[i]);
					this.globalScrollView.addUIObject(item);
				}
				this.globalScrollView.AutoLayout();
				this.globalScrollView.MoveToBottom();
				this.g_needUpdateGlobal = false;
			}
		}
		else if (this.g_selTab == ChatMenu.tabSelAlliance && this.g_isJoinAlliance)
		{
			// The member view is used when the officer sub-tab bar is hidden (non-officers) or the
			// member sub-tab is selected.
			if (this.tbOfficer.isVisible() == false || this.tbOfficer.selectedIndex == 0)
			{
				if (this.g_localItemsAlliance.length > 0 && this.g_needUpdateAlliance)
				{
					if (this.allianceScrollView.numUIObject > 0)
					{
						this.allianceScrollView.clearUIObject();
					}
					for (i = 0; i < this.g_localItemsAlliance.length; i++)
					{
						item = UnityEngine.Object.Instantiate(this.tempItem) as ListItem;
						item.SetRowData(this.g_localItemsAlliance[i]);
						this.allianceScrollView.addUIObject(item);
					}
					this.allianceScrollView.AutoLayout();
					this.allianceScrollView.MoveToBottom();
					this.g_needUpdateAlliance = false;
				}
			}
			else
			{
				if (this.g_localItemOfficer.length > 0 && this.g_needUpdateOfficer)
				{
					if (this.officerScrollView.numUIObject > 0)
					{
						this.officerScrollView.clearUIObject();
					}
					for (i = 0; i < this.g_localItemOfficer.length; i++)
					{
						item = UnityEngine.Object.Instantiate(this.tempItem) as ListItem;
						item.SetRowData(this.g_localItemOfficer[i]);
						this.officerScrollView.addUIObject(item);
					}
					this.officerScrollView.AutoLayout();
					this.officerScrollView.MoveToBottom();
					this.g_needUpdateOfficer = false;
				}
			}
		}
		else
		{
			// The private list gets one row per conversation, built from that conversation's
			// newest message with the partner's name, id and alliance. Unread rows are counted
			// again from detail.bNew, which is why the count is reset when old rows are cleared.
			if (this.g_privateDetailList.length > 0 && this.g_needUpdatePrivate)
			{
				if (this.privateScrollView.numUIObject > 0)
				{
					this.privateScrollView.clearUIObject();
					this.g_NewPrivate = 0;
				}
				PrivateDetail detail;
				for (i = 0; i < this.g_privateDetailList.length; i++)
				{
					detail = this.g_privateDetailList[i] as PrivateDetail;
					int index = detail.detailList.length;
					messageItem = detail.detailList[index - 1];
					Hashtable lastMessage = messageItem as Hashtable;
					Hashtable rowData = new Hashtable
					{
						{
							"chatId",
							lastMessage["chatId"]
						},
						{
							"username",
							detail.userName
						},
						{
							"userid",
							detail.userID
						},
						{
							"race",
							lastMessage["race"]
						},
						{
							"time",
							lastMessage["time"]
						},
						{
							"message",
							lastMessage["message"]
						},
						{
							"type",
							"whisper"
						},
						{
							"to",
							lastMessage["to"]
						},
						{
							"allianceName",
							detail.allianceName
						},
						{
							"allianceID",
							lastMessage["allianceID"]
						}
					};
					PrivateItem privateItem = UnityEngine.Object.Instantiate(this.tempPrivateItem) as PrivateItem;
					if (!privateItem.bNewest && detail.bNew)
					{
						privateItem.SetNew(detail.bNew);
						this.g_NewPrivate++;
					}
					privateItem.SetRowData(rowData);
					this.privateScrollView.addUIObject(privateItem);
				}
				this.privateScrollView.AutoLayout();
				this.privateScrollView.MoveToBottom();
				if (this.g_selTab == ChatMenu.tabSelPrivate && this.g_showPrivateDetail == false)
				{
					this.UpdatePrivateListNum();
				}
				this.g_needUpdatePrivate = false;
			}
		}
	}

	/// <summary>
	/// Counts unread conversations once per OnPush. It is skipped when a private rebuild is
	/// pending, because that rebuild recounts itself.
	/// </summary>
	private  void InitPrivateNewMessage()
	{
		if (!RuntimeServices.EqualityOperator(this.g_privateDetailList, null) && this.g_privateDetailList.length > 0 && this.init_NewPrivate != true && this.g_needUpdatePrivate != true)
		{
			this.init_NewPrivate = true;
			PrivateDetail detail;
			for (int i = 0; i < this.g_privateDetailList.length; i++)
			{
				detail = this.g_privateDetailList[i] as PrivateDetail;
				if (detail.bNew)
				{
					this.g_NewPrivate += 1;
				}
			}
		}
	}

	/// <summary>
	/// Empties both alliance views and both alliance buffers, so nothing from the previous alliance
	/// can be rebuilt.
	/// </summary>
	public virtual void clearAllianceChat()
	{
		if (this.allianceScrollView.numUIObject > 0)
		{
			this.allianceScrollView.clearUIObject();
		}
		if (this.officerScrollView.numUIObject > 0)
		{
			this.officerScrollView.clearUIObject();
		}
		this.g_localItemOfficer.clear();
		this.g_localItemsAlliance.clear();
	}

	/// <summary>
	/// After confirmation, sends the user id, channel type and chat id as strings. On an "ok" reply
	/// it closes the dialog and shows a success toast.
	/// </summary>
	public virtual void reportUser(object userID, object ctype, object chatID)
	{
		System.Action okCB = delegate()
		{
			Array param = new Array();
			param.Add(string.Empty + userID);
			param.Add(string.Empty + ctype);
			param.Add(string.Empty + chatID);
			System.Action<HashObject> handle = delegate(HashObject result)
			{
				if (RuntimeServices.ToBool(result["ok"].Value) == true)
				{
					MenuMgr.instance.PopMenu(string.Empty);
					MenuMgr.instance.PushMessage(Data.getArString("Common.actionSucess"));
				}
			};
			UnityNet.reqReportUser(param, handle, null);
		};
		ConfirmDialog cfm = MenuMgr.getInstance().getConfirmDialog();
		cfm.setLayout(600, 380);
		cfm.setTitleY(60);
		cfm.setContentRect(70, 140, 0, 100);
		MenuMgr.instance.PushConfirmDialog(Data.getArString("Common.reportUserConfirm"), Data.getArString("Common.reportUserConfirmTitle"), new CallableAction(okCB), null);
	}

	/// <summary>
	/// Prefills the box with "/name " so the next send is parsed as a whisper. For example, "abc"
	/// becomes "/abc ". Empty or null names do nothing.
	/// </summary>
	public virtual void activeKeyboard(string whisperUserName)
	{
		if (string.Equals(whisperUserName, string.Empty) || string.Equals(whisperUserName, null))
		{
			return;
		}
		string name = "/" + whisperUserName + " ";
		this.g_messageTxt.SetText(name);
		this.androidChat.SetText(name);
		this.g_messageTxt.SetFocus();
		if (this.g_selTab == 1)
		{
			this.androidChat.OnIndexChanged(false, true);
		}
		else
		{
			this.androidChat.OnIndexChanged(false, false);
		}
		this.androidChat.ShowKeyboard(true);
		this.inputImply.SetVisible(true);
	}

	/// <summary>
	/// Highlights at most one main tab per call, with priority private, then global, then alliance.
	/// The officer sub-tabs are highlighted as well, then every flash flag is cleared, so a tab
	/// only starts flashing on the frame after new data arrives.
	/// </summary>
	private void UpdateToolBar()
	{
		if (this.g_needUpdatePrivate && this.g_selTab != 2 && this.g_flashPrivate)
		{
			this.g_toolBar.changeColorByIndex(2);
		}
		else
		{
			if (this.g_selTab != 0 && this.g_needUpdateGlobal && this.g_flashGlobal)
			{
				this.g_toolBar.changeColorByIndex(0);
			}
			else
			{
				if (this.g_needUpdateAlliance || this.g_needUpdateOfficer)
				{
					if (this.g_flashAlliance)
					{
						if (this.g_selTab != 1)
						{
							this.g_toolBar.changeColorByIndex(1);
						}
						if (this.isOfficer)
						{
							if (this.g_needUpdateAlliance && this.tbOfficer.selectedIndex != 0)
							{
								this.tbOfficer.changeColorByIndex(0);
							}
							if (this.g_needUpdateOfficer && this.tbOfficer.selectedIndex != 1)
							{
								this.tbOfficer.changeColorByIndex(1);
							}
						}
					}
				}
			}
		}
		this.g_flashPrivate = false;
		this.g_flashGlobal = false;
		this.g_flashAlliance = false;
	}

	/// <summary>
	/// Returns the officer title for uid from officerData, or 6 when the data, the uid or its entry
	/// is missing.
	/// </summary>
	private int getTitleOfOfficer(string uid, HashObject officerData)
	{
		if (!(RuntimeServices.EqualityOperator(officerData, null) || uid == null || RuntimeServices.EqualityOperator(officerData[uid], null)))
		{
			return Global.INT32(officerData[uid]);
		}
		else
		{
			return 6;
		}
	}

	public virtual void giveHelpSuccess(object data)
	{
		MenuMgr.getInstance().PushMessage((data as Hashtable)["inviterName"] + ": " + Data.getArString("AllianceHelp.YouHaveHelped"));
	}

	/// <summary>
	/// data maps inviter ids to entries keyed by pid; each pid holds one or more help records. Name
	/// and level are looked up once per pid, as a research when pid lacks "b_" or as a building of
	/// the city from the outer key otherwise, and only the first record's helper name is kept.
	/// </summary>
	public virtual void helpInforOfOthers(HashObject data)
	{
		Array inviteIds = _Global.GetObjectKeys(data);
		HashObject inviterData = null;
		Array invitees = null;
		string pid = null;
		HashObject invitee = null;
		bool isResearch;
		Array helpIds = null;
		HashObject item = null;
		string helpProgress = null;
		for (int i = 0; i < inviteIds.length; i++)
		{
			inviterData = data[inviteIds[i] + string.Empty];
			invitees = _Global.GetObjectKeys(inviterData);
			for (int n = 0; n < invitees.length; n++)
			{
				object rawKey = invitees[n];
				if (!(rawKey is string))
				{
					rawKey = RuntimeServices.Coerce(rawKey, typeof(string));
				}
				pid = (string)rawKey;
				invitee = inviterData[pid];
				this.helperNames = string.Empty;
				helpIds = _Global.GetObjectKeys(invitee);
				isResearch = pid.Contains("b_") != true;
				this.hasGetInfor = false;
				for (int j = 0; j < helpIds.length; j++)
				{
					item = invitee[Global.ap + j] as HashObject;
					if (!this.hasGetInfor)
					{
						if (isResearch)
						{
							this.helpItemName = Research.instance().getResearchNameById(Global.INT32(item["tid"]));
							this.helpItemIevel = Research.instance().getReseachLvlById(Global.INT32(item["tid"]));
						}
						else
						{
							object rawCityId = inviteIds[i];
							if (!(rawCityId is string))
							{
								rawCityId = RuntimeServices.Coerce(rawCityId, typeof(string));
							}
							this.helpItem = Building.instance().getBuildingObjById((string)rawCityId, Global.INT32(item["bid"]));
							this.helpItemName = Data.getArString("buildingName.b" + this.helpItem[Global.ap + "0"].Value);
							object rawLevel = this.helpItem[Global.ap + "1"].Value;
							if (!(rawLevel is string))
							{
								rawLevel = RuntimeServices.Coerce(rawLevel, typeof(string));
							}
							this.helpItemIevel = (string)rawLevel;
						}
						this.hasGetInfor = true;
					}
					helpProgress = "( " + item["help_cur"].Value + "/" + item["help_max"].Value + " )";
					if (j == 0)
					{
						this.helperNames = this.helperNames + item["helperName"].Value;
					}
				}
				// The stored level is raised by one before display.
				this.helpItemIevel = Global.INT32(this.helpItemIevel) + 1 + string.Empty;
				// One helper shows the single-help toast. More than one passes the count of other
				// helpers. For example, 3 records show the first name "and 2 others".
				if (helpIds.length == 1)
				{
					MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Received_Alliance_Help_OK", new string[]{this.helperNames, this.helpItemIevel, this.helpItemName, helpProgress}));
				}
				else
				{
					if (helpIds.length > 1)
					{
						MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Received_Multiple_Alliance_Help_OK", new object[]{this.helperNames, helpIds.length - 1, this.helpItemIevel, this.helpItemName, helpProgress}));
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends to a capped list, 40 entries normally or 80 when isForMainCrom is true, dropping the
	/// oldest first.
	/// </summary>
	private  void addItem(Array _array, Hashtable messageItem, bool isForMainCrom)
	{
		this.maxNumForChatSaved = (isForMainCrom != true) ? 40 : 80;
		if (_array.length >= this.maxNumForChatSaved)
		{
			_array.shift();
		}
		_array.push(messageItem);
	}

	/// <summary>
	/// Turns the rain effect on or off when message matches, case-insensitively, the trimmed
	/// localized "RainOn" or "RainOff" string.
	/// </summary>
	private  void snowSwitch(string message)
	{
		if (!string.IsNullOrEmpty(message))
		{
			if (Data.IsExistString("Common.RainOn") && Data.getArString("Common.RainOn").Trim().ToLower() == message.ToLower())
			{
				GameMain.instance().setRainEffect(true);
			}
			else
			{
				if (Data.IsExistString("Common.RainOff") && Data.getArString("Common.RainOff").Trim().ToLower() == message.ToLower())
				{
					GameMain.instance().setRainEffect(false);
				}
			}
		}
	}

	/// <summary>
	/// Maps a channel string to its id; anything unrecognized, including "globle", gives 1.
	/// getChatTypeString is its inverse for 1, 2, 3 and 5.
	/// </summary>
	public static int getChatTypeIndex(string typeString)
	{
		int result = 1;
		if (typeString == "whisper")
		{
			result = 3;
		}
		else if (typeString == "alliance")
		{
			result = 2;
		}
		else if (typeString == "officer")
		{
			result = 5;
		}
		return result;
	}

	public static string getChatTypeString(int typeIndex)
	{
		string result = "globle";
		switch(typeIndex)
		{
		case 3:
			result = "whisper";
			break;
		case 2:
			result = "alliance";
			break;
		case 5:
			result = "officer";
			break;
		}
		return result;
	}

	/// <summary>
	/// Builds a local copy of a message the player just sent, in the same Hashtable shape the views
	/// render. chatId is 0 because no server id exists yet.
	/// </summary>
	public static Hashtable buildChatItem(int typeID, string sendMessage, string whisperTo)
	{
		Hashtable newChatItem = null;
		string time = Global.timeFormatExceptDate(GameMain.unixtime());
		HashObject seed = GameMain.instance().getSeed();
		object rawName = seed["players"]["u" + ((Data)Datas.instance()).tvuid()]["n"].Value;
		if (!(rawName is string))
		{
			rawName = RuntimeServices.Coerce(rawName, typeof(string));
		}
		string userName = (string)rawName;
		string privateData = whisperTo;
		Hashtable param0 = new Hashtable();
		param0.Add("chatId", 0);
		param0.Add("username", userName);
		param0.Add("userid", ((Data)Datas.instance()).tvuid());
		param0.Add("time", time);
		param0.Add("message", sendMessage);
		param0.Add("title", Alliance.getInstance().MyOfficerType);
		param0.Add("type", ChatMenu.getChatTypeString(typeID));
		newChatItem = param0;
		int toUserID;
		// For whispers the recipient id is looked up by name only in socket mode; HTTP mode stores
		// 1.
		if (typeID == 3)
		{
			toUserID = 1;
			if (Data.bChatSocket)
			{
				toUserID = SocketConnect.getInstance().GetUserIDbyName(privateData);
			}
			newChatItem["to"] = privateData;
			newChatItem["toUserID"] = toUserID;
			newChatItem["privateuserName"] = privateData;
		}
		HashObject badges = GameMain.instance().getSeed();
		string bg = string.Empty;
		string bg2 = string.Empty;
		string bg3 = string.Empty;
		// Badge values fill the slots in reverse. With 3 values v0, v1, v2, gloryBadge3 = v0,
		// gloryBadge2 = v1 and gloryBadge = v2. With 2 values, gloryBadge2 = v0 and gloryBadge =
		// v1. With more than 3, the leading extras are ignored.
		if (badges["gloryIcons"] != null)
		{
			Array badgeTypeObjects = (Array)Global.GetObjectValues(badges["gloryIcons"]);
			int index = badgeTypeObjects.length;
			for (int j = 0; j < badgeTypeObjects.length; j++)
			{
				switch(index)
				{
				case 1:
					bg = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				case 2:
					bg2 = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				case 3:
					bg3 = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				}
				index--;
			}
		}
		newChatItem["gloryBadge"] = bg;
		newChatItem["gloryBadge2"] = bg2;
		newChatItem["gloryBadge3"] = bg3;
		return newChatItem;
	}

	/// <summary>
	/// A message is a whisper if it names a target or a conversation is open. Otherwise the tab
	/// decides; the result is "" when neither global nor an alliance sub-tab applies.
	/// </summary>
	private  string getChatTypeByMessageAndUI(string message)
	{
		string channelType;
		if (!string.IsNullOrEmpty(this.parseWhisperTarget(message)))
		{
			channelType = "whisper";
		}
		else
		{
			string chatTypeString = string.Empty;
			if (this.g_isGlobal)
			{
				chatTypeString = "globle";
			}
			else
			{
				if (this.g_isJoinAlliance)
				{
					if (this.tbOfficer.selectedIndex == 0)
					{
						chatTypeString = "alliance";
					}
					else if (this.tbOfficer.selectedIndex == 1)
					{
						chatTypeString = "officer";
					}
				}
			}
			channelType = chatTypeString;
		}
		return channelType;
	}

	/// <summary>
	/// A null or empty argument means "use the input box": its text is taken and both input boxes
	/// are cleared. In the editor the text is replaced by chatMessageEditor or a timestamped test
	/// line. The result is trimmed.
	/// </summary>
	private  string getChatMessage(string message)
	{
		string retMessage = string.Empty;
		if (string.IsNullOrEmpty(message))
		{
			retMessage = this.g_messageTxt.GetText();
			this.g_messageTxt.SetText(string.Empty);
			this.androidChat.SetText(string.Empty);
		}
		else
		{
			retMessage = message;
		}
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (string.IsNullOrEmpty(this.chatMessageEditor))
			{
				retMessage = "Test chat message " + Global.DateTime(GameMain.unixtime());
			}
			else
			{
				retMessage = this.chatMessageEditor;
			}
		}
		return retMessage.Trim();
	}

	private  string parseChatContent(string message)
	{
		string retMessage;
		if (message.StartsWith("@") || message.StartsWith("/"))
		{
			int firstBlankIdx = message.IndexOf(" ");
			retMessage = firstBlankIdx <= 0 ? string.Empty : message.Substring(firstBlankIdx).Trim();
		}
		else
		{
			retMessage = message.Trim();
		}
		return retMessage;
	}

	/// <summary>
	/// "/abc hi" and the prefilled "/abc " both give "abc", because splitting on a space yields at
	/// least two parts. A bare "/abc" gives null. Plain text sent with a conversation open goes to
	/// that conversation's partner.
	/// </summary>
	private  string parseWhisperTarget(string sendMessage)
	{
		string target = null;
		if (sendMessage != null)
		{
			if (sendMessage.StartsWith("@") || sendMessage.StartsWith("/"))
			{
				Array parts = (Array)sendMessage.Split(new char[]{" "[0]});
				if (parts.length >= 2)
				{
					target = (parts[0] as string).Substring(1);
				}
			}
			else
			{
				if (sendMessage.Length > 0 && this.g_showPrivateDetail)
				{
					target = this.privateDetail.chatUserName;
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Send path shared by the send button, the keyboard Return and the Android bar. The message is
	/// resolved, its channel, target and content are parsed, it is sent through the active source,
	/// and whispers are echoed locally.
	/// </summary>
	private  void onSendChat(string message)
	{
		string sendMessage = this.getChatMessage(message);
		if (string.IsNullOrEmpty(sendMessage))
		{
			return;
		}
		this.lastSendChatTime = GameMain.unixtime();
		string chatType = this.getChatTypeByMessageAndUI(sendMessage);
		string chatTarget = string.IsNullOrEmpty("whisper") ? string.Empty : this.parseWhisperTarget(sendMessage);
		int uiChatType = (ChatMenu.getChatTypeIndex(chatType));
		string chatContent = this.parseChatContent(sendMessage);
		// In internal builds, text starting with a backslash goes to ChatCheatHandler; a non-null
		// result is shown as a local item on channel 1 and nothing is sent.
		if (BuildSetting.INTERNAL_VERSION != 0 && sendMessage.StartsWith("\\"))
		{
			string rst = SingletonCS<fortress.Cheat.ChatCheatHandler>.Instance.HandleCheatCode(sendMessage);
			if (rst != null)
			{
				Hashtable newItem = ChatMenu.buildChatItem(uiChatType, rst, chatTarget);
				if (this.chatinType == ChatMenu.CHATINSOCKET)
				{
					SocketConnect.getInstance().AddOwnItem(newItem, 1);
				}
				else
				{
					ChatData.getInstance().AddOwnItem(newItem, 1);
				}
				return;
			}
		}
		if (this.chatinType == ChatMenu.CHATINSOCKET)
		{
			SocketConnect.getInstance().sendChat(chatType, chatContent, chatTarget);
		}
		else
		{
			ChatData.getInstance().sendChat(chatType, chatContent, chatTarget);
		}
		// After a whisper the "/name " prefix stays in the box for the next message, unless a
		// conversation is open. The sent text is added to the player's own items for channel 1,
		// and channel 2 as well if in an alliance.
		if (chatType == "whisper")
		{
			chatTarget = this.parseWhisperTarget(sendMessage);
			if (string.IsNullOrEmpty(chatTarget))
			{
				return;
			}
			if (!this.g_showPrivateDetail)
			{
				this.g_messageTxt.SetText("/" + chatTarget + " ");
				this.androidChat.SetText("/" + chatTarget + " ");
			}
			if (chatContent.Length > 0)
			{
				Hashtable newItem0 = ChatMenu.buildChatItem(uiChatType, chatContent, chatTarget);
				if (this.chatinType == ChatMenu.CHATINSOCKET)
				{
					SocketConnect.getInstance().AddOwnItem(newItem0, 1);
					if (this.g_isJoinAlliance)
					{
						SocketConnect.getInstance().AddOwnItem(newItem0, 2);
					}
				}
				else
				{
					ChatData.getInstance().AddOwnItem(newItem0, 1);
					if (this.g_isJoinAlliance)
					{
						ChatData.getInstance().AddOwnItem(newItem0, 2);
					}
				}
			}
		}
	}

	public virtual void sendChat(bool isGlobal, string message, string add)
	{
	}

	/// <summary>
	/// Returns the toolbar index (0 global, 1 alliance, 2 private), not one of the ChatType
	/// constants.
	/// </summary>
	public virtual int getChatType()
	{
		return this.g_toolBar.selectedIndex;
	}

	/// <summary>
	/// Draws only the controls for the current tab. The input bar and its hint are drawn only when
	/// showInput is true, so Android's native bar can take their place.
	/// </summary>
	public override void DrawItem()
	{
		this.g_toolBar.Draw();
		this.userSettingBtn.rect.x = 400;
		this.userSettingBtn.Draw();
		if (this.g_isGlobal)
		{
			this.globalScrollView.Draw();
			this.noticeTitle.Draw();
			this.noticeIcon.Draw();
			this.noticeButton.Draw();
		}
		else
		{
			if (this.g_selTab == ChatMenu.tabSelAlliance)
			{
				if (this.g_isJoinAlliance)
				{
					if (this.isOfficer)
					{
						this.tbOfficer.Draw();
						this.officerScrollView.Draw();
					}
					this.allianceScrollView.Draw();
				}
				else
				{
					this.allianceAlert.Draw();
					this.allianceBtn.Draw();
					this.alliancePic.Draw();
					this.alliancejoinerObj.Draw();
				}
				this.noticeTitle.Draw();
				this.noticeIcon.Draw();
				this.noticeButton.Draw();
			}
			else
			{
				this.btnEdit.Draw();
				this.nc.DrawItems();
				this.noticeTitle.Draw();
				this.noticeIcon.Draw();
				this.noticeButton.Draw();
				// The "no conversations" message shows only when the list is empty.
				if (this.privateScrollView.numUIObject <= 0)
				{
					this.privateAlert.Draw();
				}
			}
		}
		if (this.showInput)
		{
			this.componentMove.Draw();
			this.inputImply.Draw();
		}
	}

	/// <summary>
	/// Draws backgrounds only on Repaint events, skipping layout and input passes.
	/// </summary>
	public override void DrawBackground()
	{
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		this.DrawMiddleBg();
		this.noticeRow.Draw();
		this.g_bgMiddleBodyTop.Draw();
	}

	public override void DrawTitle()
	{
		this.g_headMenu.Draw();
	}

	/// <summary>
	/// The Android bar sees every notification first; chat-screen side effects follow for the
	/// listed types.
	/// </summary>
	public override void handleNotification(string type, object body)
	{
		this.androidChat.handleNotification(type, body);
		string messageKey;
		switch(type)
		{
		case "onAllianceReceiveRequestPlayerJoin":
		case "onAllianceReceiveRequestCreate":
		case "onAllianceReceiveRequestDonate":
		case "onAllianceReceiveRequestTrade":
			// The notification body holds a localized string key; it is shown only if
			// Alliance.CheckIsR4 accepts it.
			messageKey = (body as HashObject).Value + string.Empty;
			if (Alliance.CheckIsR4(messageKey))
			{
				MenuMgr.getInstance().PushMessage(Data.getArString(messageKey));
			}
			break;
		case "onFortChanged":
		case "onQueueChanged":
			break;
		case "onAutoAssistProgress":
			GameMain.instance().getMarchGuildPanel().SetData(body as MarchVO);
			break;
		case "onSituationReport":
			UnityEngine.Debug.Log("SitRepoet");
			break;
		case "onSellTimeOut":
			break;
		case "onBrushAllianceResourceHospitalData":
			if (((Data)Datas.instance()) == null)
			{
				break;
			}
			((Data)Datas.instance()).updateAllianceHospital(body as HashObject);
			break;
		case "onBrushAllianceBuildingAssistanceList":
			AllianceBuilding.instance().refreshBuilAssistListHandler(body as Hashtable);
			break;
		case "onAllianceHelpMessage":
			if (body != null)
			{
				RuntimeServices.SetProperty(GameMain.instance(), "allianceHelpData", body);
			}
			if (RuntimeServices.EqualityOperator(this.androidChat, null))
			{
				break;
			}
			this.androidChat.UpdateForAllianceHelpMessage();
			break;
		// A push from the server pulls new messages right away instead of waiting for the next
		// frame.
		case "onBrushPushData":
			this.getChatFromData();
			break;
		case "onAllianceUnreadApplyList":
			if (body == null || Alliance.getInstance().IsViolence() == true)
			{
				break;
			}
			// Each pending application id is shifted off the list and requested. The loop bound is
			// saved before shifting, because shift shortens the list.
			Array result = (body as Hashtable)["applyList"] as Array;
			if (result.length > 0)
			{
				int size = result.length;
				for (int i = 0; i < size; i++)
				{
					SocketManager.instance.Send(Global.AllianceApplyInfo(Global.INT32((result.shift() as HashObject).Value), 0));
				}
			}
			break;
		}
	}

	/// <summary>
	/// An alliance id of 0 or less means "not joined". Otherwise officer status is read again. The
	/// officer sub-tab bar is shown only for officers, and the alliance view's rect is synced only
	/// while the alliance tab is selected.
	/// </summary>
	private  void SetAllianceChannelsState()
	{
		if (Alliance.getInstance().MyAllianceId <= 0)
		{
			this.g_isJoinAlliance = false;
		}
		else
		{
			this.g_isJoinAlliance = true;
			this.isOfficer = this.IsOfficer();
		}
		this.tbOfficer.SetVisible(this.isOfficer);
		if (this.g_toolBar.selectedIndex == 1)
		{
			this.SyncAllianceScrollViewRect();
		}
	}

	/// <summary>
	/// Changes a whisper the player sent into the form the private views show: the sender reads as
	/// the localized "You", race and alliance are empty, and the recipient is copied into
	/// privateuserName. Badges are filled the same way as in buildChatItem.
	/// </summary>
	private  Hashtable BuildPrivateSendMsgForUI(Hashtable newItem)
	{
		Hashtable newChatItem = null;
		Hashtable param0 = new Hashtable();
		param0.Add("chatId", newItem["chatId"]);
		param0.Add("username", Data.getArString("Common.You"));
		param0.Add("userid", newItem["userid"]);
		param0.Add("race", null);
		param0.Add("time", newItem["time"]);
		param0.Add("message", newItem["message"]);
		param0.Add("type", "whisper");
		param0.Add("to", newItem["to"]);
		param0.Add("privateuserName", newItem["to"]);
		param0.Add("allianceName", null);
		param0.Add("allianceID", null);
		newChatItem = param0;
		HashObject badges = GameMain.instance().getSeed();
		string bg = string.Empty;
		string bg2 = string.Empty;
		string bg3 = string.Empty;
		if (badges["gloryIcons"] != null)
		{
			Array badgeTypeObjects = (Array)Global.GetObjectValues(badges["gloryIcons"]);
			int index = badgeTypeObjects.length;
			for (int j = 0; j < badgeTypeObjects.length; j++)
			{
				switch(index)
				{
				case 1:
					bg = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				case 2:
					bg2 = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				case 3:
					bg3 = (badgeTypeObjects[j] as HashObject).Value + string.Empty;
					break;
				}
				index--;
			}
		}
		newChatItem["gloryBadge"] = bg;
		newChatItem["gloryBadge2"] = bg2;
		newChatItem["gloryBadge3"] = bg3;
		return newChatItem;
	}

	/// <summary>
	/// A whisper counts as sent by the player if its userid equals the player's id or is null.
	/// </summary>
	private  bool IsPrivateSendMsg(Hashtable privateItem)
	{
		bool send = RuntimeServices.EqualityOperator(privateItem["userid"], Global.INT32(((Data)Datas.instance()).tvuid()));
		if (send != true)
		{
			send = RuntimeServices.EqualityOperator(privateItem["userid"], null);
		}
		return send;
	}

	/// <summary>
	/// Files a whisper under its partner's conversation. A conversation matches on the sender's id,
	/// or on its stored partner name equal to the message's "to", which is how the player's own
	/// sent messages find it.
	/// </summary>
	private  void GeneratePrivateList(Hashtable privateItem)
	{
		if (RuntimeServices.EqualityOperator(privateItem, null))
		{
			return;
		}
		if (RuntimeServices.EqualityOperator(privateItem["userid"], Global.INT32(((Data)Datas.instance()).tvuid())))
		{
			privateItem = this.BuildPrivateSendMsgForUI(privateItem);
		}
		PrivateDetail tempDetail = null;
		int i;
		for (i = 0; i < this.g_privateDetailList.length; i++)
		{
			object entry = this.g_privateDetailList[i];
			if (!(entry is PrivateDetail))
			{
				entry = RuntimeServices.Coerce(entry, typeof(PrivateDetail));
			}
			PrivateDetail detail = (PrivateDetail)entry;
			if (detail.userID == Global.INT32(privateItem["userid"]) || RuntimeServices.EqualityOperator(detail.userName, privateItem["to"]))
			{
				tempDetail = detail;
				break;
			}
		}
		// A sent message with no existing conversation starts none. The private dirty flag is
		// dropped unless some conversation is still unread.
		if (RuntimeServices.EqualityOperator(tempDetail, null))
		{
			if (this.IsPrivateSendMsg(privateItem))
			{
				bool haveNew = false;
				for (int j = 0; j < this.g_privateDetailList.length; j++)
				{
					object entry = this.g_privateDetailList[j];
					if (!(entry is PrivateDetail))
					{
						entry = RuntimeServices.Coerce(entry, typeof(PrivateDetail));
					}
					PrivateDetail detail = (PrivateDetail)entry;
					if (detail.bNew)
					{
						haveNew = true;
						break;
					}
				}
				if (haveNew != true)
				{
					this.g_needUpdatePrivate = false;
				}
				return;
			}
			tempDetail = new PrivateDetail();
			object rawName = privateItem["username"];
			if (!(rawName is string))
			{
				rawName = RuntimeServices.Coerce(rawName, typeof(string));
			}
			tempDetail.userName = (string)rawName;
			tempDetail.userID = Global.INT32(privateItem["userid"]);
			object rawAllianceName = privateItem["allianceName"];
			if (!(rawAllianceName is string))
			{
				rawAllianceName = RuntimeServices.Coerce(rawAllianceName, typeof(string));
			}
			tempDetail.allianceName = (string)rawAllianceName;
			// At 20 conversations the oldest is dropped before a new one is added.
			if (this.g_privateDetailList.length >= this.g_PrivateListNum)
			{
				this.g_privateDetailList.shift();
			}
			this.g_privateDetailList.push(tempDetail);
		}
		// Only incoming messages mark the conversation unread. Each conversation keeps at most 40
		// messages through addItem.
		tempDetail.lastChatID = RuntimeServices.UnboxInt32(privateItem["chatId"]);
		if (this.IsPrivateSendMsg(privateItem) != true)
		{
			tempDetail.bNew = true;
		}
		this.addItem(tempDetail.detailList, privateItem, false);
		this.g_needUpdatePrivate = true;
		// If this conversation is open, the message is also added live to the detail view.
		// curPrivateChat is set by OpenPrivateDetail.
		if (this.g_showPrivateDetail && Global.INT32(this.curPrivateChat["userid"]) == tempDetail.userID)
		{
			this.privateDetail.addDetailItem(privateItem);
		}
	}

	/// <summary>
	/// Officers give the member view the officer view's geometry. Non-officers are forced to the
	/// member sub-tab and take the global view's geometry.
	/// </summary>
	private  void SyncAllianceScrollViewRect()
	{
		if (this.isOfficer)
		{
			this.allianceScrollView.rect.y = this.officerScrollView.rect.y;
			this.allianceScrollView.rect.height = this.officerScrollView.rect.height;
			this.allianceScrollView.AutoLayout();
		}
		else
		{
			this.tbOfficer.selectedIndex = 0;
			this.allianceScrollView.rect.y = this.globalScrollView.rect.y;
			this.allianceScrollView.rect.height = this.globalScrollView.rect.height;
			this.allianceScrollView.AutoLayout();
		}
	}

	/// <summary>
	/// Keyboard Return sends unless the bar is still sliding, then always ends input.
	/// </summary>
	public virtual void Return()
	{
		if (!this.isMoveComponent)
		{
			this.onSendChat(null);
		}
		this.g_messageTxt.Done();
	}

	public virtual void InputBoxKeyboard_OnOut()
	{
		this.resetBottomOriginalPos();
		this.g_messageTxt.Done();
	}

	/// <summary>
	/// Starts a slide-down. The step animation in Update runs only on non-Android platforms.
	/// </summary>
	public virtual void Hide()
	{
		this.isMoveComponent = true;
		this.isMoveUp = false;
		this.g_messageTxt.Done();
	}

	private  void pushMessage(string msg)
	{
		MenuMgr.instance.PushMessage(msg, new Rect(0, -100, 640, 100), new Rect(0, 0, 640, 100));
	}

	/// <summary>
	/// Splits the keyboard height into maxStep equal steps. For example, 400 / 5 gives 80 pixels
	/// per step. It starts a slide-up unless the bar is already up, and adjusts the layout before
	/// storing the new height, because the adjustment needs the old one.
	/// </summary>
	public virtual void setMoveSpeed(float keyboardHeight)
	{
		this.moveSpeed = keyboardHeight / this.maxStep;
		if (!this.componentMoveIsTop)
		{
			this.isMoveUp = true;
			this.isMoveComponent = true;
		}
		this.AdjustInputLayout_AfterInputModeChanged(keyboardHeight);
		this.keyboardViewHeight = keyboardHeight;
	}

	/// <summary>
	/// Handles a keyboard that changes height while the bar is up. For example, going from 400 to
	/// 450 moves the bar up 50 and shrinks every view by 50. It is skipped on a first show, when
	/// the stored height is still 0.
	/// </summary>
	public virtual void AdjustInputLayout_AfterInputModeChanged(float keyboardHeight)
	{
		float changedHeight = keyboardHeight - this.keyboardViewHeight;
		if (this.g_messageTxt.OnFocus && this.keyboardViewHeight > 0 && this.componentMoveIsTop && this.componentMove.rect.y < this.OriginalYPosition)
		{
			this.componentMove.rect.y = this.componentMove.rect.y - changedHeight;
			this.globalScrollView.rect.height = this.globalScrollView.rect.height - changedHeight;
			this.globalScrollView.AutoLayout();
			this.globalScrollView.MoveToBottom();
			this.officerScrollView.rect.height = this.officerScrollView.rect.height - changedHeight;
			this.officerScrollView.AutoLayout();
			this.officerScrollView.MoveToBottom();
			this.SyncAllianceScrollViewRect();
			this.allianceScrollView.AutoLayout();
			this.allianceScrollView.MoveToBottom();
			this.privateDetail.chatView.rect.height = this.privateDetail.chatView.rect.height - changedHeight;
			this.privateDetail.chatView.AutoLayout();
			this.privateDetail.chatView.MoveToBottom();
			Rect InputRect = this.RealInputRect();
			this.g_messageTxt.ChangeInputBoxAt(InputRect.x, InputRect.y, InputRect.width, InputRect.height);
		}
	}

	/// <summary>
	/// Shows "conversations/cap" and the unread count. The counter turns red once the list is at
	/// its 20-conversation cap.
	/// </summary>
	private void UpdatePrivateListNum()
	{
		this.lblPrivateListNum.txt = string.Format(Data.getArString("Chat.ConversationNumber"), this.g_privateDetailList.length, this.g_PrivateListNum);
		this.lblNew.txt = string.Format(Data.getArString("Chat.ConversationNew"), this.g_NewPrivate);
		if (this.g_privateDetailList.length >= this.g_PrivateListNum)
		{
			this.lblPrivateListNum.mystyle.normal.textColor = this.colorRed;
		}
		else
		{
			this.lblPrivateListNum.mystyle.normal.textColor = this.colorWhite;
		}
	}

	/// <summary>
	/// Clears the global and alliance views and the join panel, hides the native input box and
	/// frees unused assets after the menu has fully closed.
	/// </summary>
	public override void OnPopOver()
	{
		this.globalScrollView.Clear();
		this.allianceScrollView.Clear();
		this.alliancejoinerObj.Clear();
		Resources.UnloadUnusedAssets();
		NativeCaller.getInstance().HideInputBox();
		GC.Collect();
	}

	/// <summary>
	/// Opens one conversation: marks it read in both the data and its list row (lowering the unread
	/// count once), then gives the detail view a slice(0) copy of its messages. The navigator swaps
	/// to the detail, and the bottom bar switches to send mode.
	/// </summary>
	public virtual void OpenPrivateDetail(object _data)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			this.androidChat.OnIndexChanged(false, false);
			this.showInput = false;
		}
		this.curPrivateChat = _data as Hashtable;
		int i = 0;
		PrivateDetail detail = null;
		for (i = 0; i < this.g_privateDetailList.length; i++)
		{
			detail = this.g_privateDetailList[i] as PrivateDetail;
			if (Global.INT32(this.curPrivateChat["userid"]) == detail.userID)
			{
				if (detail.bNew)
				{
					detail.bNew = false;
				}
				break;
			}
		}
		for (i = 0; i < this.privateScrollView.numUIObject; i++)
		{
			PrivateItem item = this.privateScrollView.getUIObjectAt(i) as PrivateItem;
			if (item.userId == Global.INT32(this.curPrivateChat["userid"]))
			{
				if (item.bNewest)
				{
					item.SetNew(false);
					this.g_NewPrivate--;
				}
				break;
			}
		}
		this.privateDetail.ClearChat();
		this.privateDetail.SetDetailObj(_data);
		this.privateDetail.SetDetailList(detail.detailList.slice(0));
		this.privateDetail.UpdateRect();
		this.nc.pop(this.privateScrollView);
		this.nc.push(this.privateDetail);
		this.SetComponentMoveStat(0);
		this.g_privateEditModel = false;
		this.g_showPrivateDetail = true;
	}

	/// <summary>
	/// Returns from a conversation to the list, ending input and switching the bottom bar back to
	/// list mode.
	/// </summary>
	public virtual void BackToList(int userID)
	{
		this.isMoveComponent = false;
		this.nc.pop(this.privateDetail);
		this.nc.push(this.privateScrollView);
		this.SetComponentMoveStat(2);
		this.g_privateEditModel = true;
		this.g_showPrivateDetail = false;
		this.g_messageTxt.Done();
		if (Application.platform == RuntimePlatform.Android)
		{
			this.showInput = true;
		}
	}

	/// <summary>
	/// 0 and 1 select send mode, which hides the private list controls; any other value selects
	/// private-list mode.
	/// </summary>
	private  void SetComponentMoveStat(int selTab)
	{
		if (selTab == 0 || selTab == 1)
		{
			this.g_buttonSend.txt = Data.getArString("Common.Send_button");
			this.g_buttonSend.OnClick = new System.Action(this.handleBtnSend);
			this.g_privateEditModel = false;
			this.inputImply.SetVisible(true);
			this.g_messageTxt.SetVisible(true);
			this.g_headMenu.btn_getmore.SetDisabled(false);
			this.btnEdit.SetVisible(false);
			this.btnEdit.SetDisabled(true);
			this.lblPrivateListNum.SetVisible(false);
			this.lblNew.SetVisible(false);
		}
		else
		{
			this.g_buttonSend.txt = Data.getArString("Common.Empty");
			this.g_buttonSend.OnClick = new System.Action(this.handleEmptyPrivate);
			this.g_buttonRequest.SetVisible(false);
			// Edit mode is set to true first so that HandleEditPrivate toggles it to false. The
			// bar therefore ends in non-edit mode, showing Edit and Empty.
			this.g_privateEditModel = true;
			this.HandleEditPrivate();
			this.inputImply.SetVisible(false);
			this.g_messageTxt.Done();
			if (Application.platform == RuntimePlatform.Android)
			{
				this.showInput = true;
			}
			this.g_messageTxt.SetVisible(false);
			this.g_headMenu.btn_getmore.SetDisabled(true);
			this.btnEdit.SetVisible(true);
			this.btnEdit.SetDisabled(false);
			this.lblPrivateListNum.SetVisible(true);
			this.lblNew.SetVisible(true);
			this.UpdatePrivateListNum();
		}
	}
}
