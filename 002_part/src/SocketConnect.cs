/*
 * Keeps one shared chat client that connects to the chat server, collects incoming messages and
 * sorts them into per-channel lists for the chat UI. Init builds the lists, reads the server
 * address and registers network callbacks, and Run starts the connection. Each Update then pumps
 * the network, handles a pending reconnect, and drains queued messages through GetChatList into
 * the channel lists and the combined main-screen list. The UI takes channel lists through the
 * get*Item methods, which empty them as they return them. It also builds short main-screen lines
 * with generateMesForMainChrom and reads dirty flags to know when to redraw.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Boo.Lang;

[Serializable]
public class SocketConnect
{
	[NonSerialized]
	static int GETTED_CHAT = 1;

	[NonSerialized]
	static int GETTING_CHAT;

	/// <summary>
	/// GETTED_CHAT means no fetch is in progress. GetChatList sets GETTING_CHAT at its start and
	/// sets this value back on each normal exit.
	/// </summary>
	int getChatStatus = GETTED_CHAT;

	/// <summary>
	/// Type indexes that AddOwnItem maps to lists: 2 goes to alliance, 5 to officer, 3 to private,
	/// and 1, 4 or any other value go to global.
	/// </summary>
	[NonSerialized]
	static int TYPE_GLOBAL = 1;

	[NonSerialized]
	static int TYPE_ALLIANCE = 2;

	[NonSerialized]
	static int TYPE_PRIVATE = 3;

	[NonSerialized]
	static int TYPE_ALLIANCEHELP = 4;

	[NonSerialized]
	static int TYPE_ALLIANCEOFFICER = 5;

	int maxNumForChatSaved;

	/// <summary>
	/// Per-channel message lists. Each is capped at 40 entries by addItem, and the get*Item method
	/// for that channel empties it when it is read.
	/// </summary>
	UnityScript.Lang.Array g_itemsGloble = null;

	UnityScript.Lang.Array g_itemsAlliance = null;

	UnityScript.Lang.Array g_itemOfficer = null;

	/// <summary>
	/// Combined list for the main-screen strip, capped at 80 entries. generateMesForMainChrom
	/// removes entries from it and shifts it.
	/// </summary>
	UnityScript.Lang.Array g_itemsAll = null;

	UnityScript.Lang.Array g_itemPrivate = null;

	/// <summary>
	/// Directory of ChatPlayer entries, one per user id seen. GetUserIDbyName searches it by name.
	/// </summary>
	UnityScript.Lang.Array g_playerArray = null;

	int defaultInterval = 10,  //update globe every 10s
			FAST_INTERVAL = 5,
			SLOW_INTERVAL = 20;

	int GET_CHAT_DURATION = 30;

	/// <summary>
	/// Unix time of the last GetChatList call. whetherGetChat compares it with FAST_INTERVAL.
	/// </summary>
	long lastGetChatTime = 0;

	long lastSendChatTime = 0;

	long curTime = 0;

	/// <summary>
	/// The loop in generateMesForMainChrom breaks once checkTimes++ exceeds this value, so with 2
	/// it emits at most 3 lines (checkTimes 0, 1 and 2).
	/// </summary>
	int g_messageNoForMainChrom = 2;
	/// <summary>
	/// Pixel width limit that calculateLength fits a line into. Lines between 394 (434 - 40) and
	/// 434 wide are accepted.
	/// </summary>
	[NonSerialized]
	static int wordsLength = 434;

	//dirty falg
	bool g_isNeedUpdateMes;
	/// <summary>
	/// Set whenever a channel list gains an item. Only SetUpdate clears it, so the reader must
	/// reset it after pulling lists.
	/// </summary>
	public bool isNeedUpdateMes {
		get { return g_isNeedUpdateMes; }
	}
	public void SetUpdate(bool bUpdate)	{ g_isNeedUpdateMes = bUpdate; }
	bool g_isNeedUpdateMainchrom;
	/// <summary>
	/// Set when g_itemsAll changes. Cleared at the start of generateMesForMainChrom, which may set
	/// it again if the strip still has more to scroll.
	/// </summary>
	public bool isNeedUpdateMainchrom{
		get { return g_isNeedUpdateMainchrom; }
	}

	#region New Socket Connect Mechod

	[NonSerialized]
	static SocketConnect singleton;

	private int exceptionNum = 0;

	private int exceptionNumLimit = 3;

	/// <summary>
	/// Lazily creates the shared instance. The instance still needs Init and then Run before it
	/// talks to the server.
	/// </summary>
	public static SocketConnect getInstance()
	{
		if (singleton == null) {
			singleton = new SocketConnect();
		}
		return singleton;
	}

	public SocketConnect()
	{
		// The incoming queue is built here, not in Init, so messages queued before or between Init
		// calls survive Init.
		m_GlobalList = new System.Collections.Generic.List<Hashtable>();
	}

	/// Controler Method

	public bool Init()
	{
		// Each Init replaces every list, discarding messages and known players from any earlier
		// session.
		getChatStatus = GETTED_CHAT;
		g_itemsGloble = new UnityScript.Lang.Array();
		g_itemsAlliance = new UnityScript.Lang.Array();
		g_itemOfficer = new UnityScript.Lang.Array();
		g_itemsAll = new UnityScript.Lang.Array();
		g_itemPrivate = new UnityScript.Lang.Array();
		g_playerArray = new UnityScript.Lang.Array();
		
		// Address and port are stored in static fields, so they are shared and are not serialized.
		m_IP = fortress.Data.chatServerIP;
		m_Port = fortress.Data.chatServerPort;

		// Close before Create drops any existing connection before a new one is made.
		NetworkManager.Instance.Close();
		NetworkManager.Instance.Create(8192, 8192);

		// The guard makes event subscription and handler registration happen once per instance.
		// Without it, repeated Init calls would add duplicate callbacks.
		if (!m_HandlerRegisted) {
			m_HandlerRegisted = true;
			NetworkManager.Instance.OnNetworkConnected += new NetworkConnectedHandler(OnNetworkConnected);
			NetworkManager.Instance.OnNetworkSendPacket += new NetworkSendPacketHandler(OnNetworkSendPacket);
			NetworkManager.Instance.OnNetworkMissHeartBeat += new NetworkMissHeartBeatHandler(OnNetworkMissHeartBeat);
			NetworkManager.Instance.OnNetworkError += new NetworkErrorHandler(OnNetworkError);
			NetworkManager.Instance.RegisterHandler(new ErrorHandler());
			NetworkManager.Instance.RegisterHandler(new ChatinfoHandler());
			NetworkManager.Instance.RegisterHandler(new RenameHandler());
			NetworkManager.Instance.RegisterHandler(new EventRespHandler());
		}
		m_bInitOK = true;

		return true;
	}

	/// <summary>
	/// Starts the connection. The signup packet is sent in OnNetworkConnected, so RegistUser must
	/// have run before this for the right identity to be sent.
	/// </summary>
	public void Run()
	{
		NetworkManager.Instance.Connect(m_IP, m_Port);
	}

	public void Update()
	{
		// The reconnect flag is set from network callbacks and acted on here. Closing and
		// re-signing happens on the Update call rather than inside the callback.
		if (m_NeedReconnect) {
			m_NeedReconnect = false;
			NetworkManager.Instance.Close();
			GameMain.instance().ReSign();
		}
		NetworkManager.Instance.Update();

		// Drains the incoming queue after the network has been pumped in the same Update.
		if (whetherGetChat())
			GetChatList();
	}
	/// add a network error to the chat tip
	public void AddNetError()
	{
		// Written straight into the lists, bypassing the incoming queue. Its message key
		// "Chat.ExceptionMessage" takes the fallback branch in generateMesForMainChrom.
		Hashtable chatItem = null;
		chatItem = new Hash { { "chatId", 0 },
			{ "username", "Chat.ExceptionName" },
			{ "time", string.Empty },
			{ "message", "Chat.ExceptionMessage" },
			{ "type", "exception" } };
		AddChromItem(chatItem);
		AddOwnItem(chatItem, TYPE_ALLIANCE);
		AddOwnItem(chatItem, TYPE_ALLIANCEOFFICER);
		AddOwnItem(chatItem, TYPE_GLOBAL);
	}
	
	/// <summary>
	/// Queued like a server message, so GetChatList routes it as an exception. For code 5,
	/// generateMesForMainChrom later looks up "Error.err_5".
	/// </summary>
	public void AddChatError(int errorCode)
	{
		Hashtable chatItem = new Hashtable();
		chatItem.Add("chatId", 0);
		chatItem.Add("username", "Chat.ExceptionName");
		chatItem.Add("time", "0");
		chatItem.Add("message", errorCode.ToString());
		chatItem.Add("type", "exception");
		m_GlobalList.Add(chatItem);
	}

	/// <summary>
	/// Always resets the interval to FAST_INTERVAL (5 s). GetChatList restores GETTED_CHAT on each
	/// normal return, so this is true on every Update unless a previous call stopped midway, in
	/// which case it waits more than 5 seconds.
	/// </summary>
	public bool whetherGetChat()
	{
		curTime = GameMain.unixtime();
		defaultInterval = FAST_INTERVAL;
		return (curTime - lastGetChatTime) > defaultInterval || getChatStatus == GETTED_CHAT;
	}

	/// <summary>
	/// Case-insensitive linear search through g_playerArray. Returns the first match's id, or -1
	/// when no known player has that name.
	/// </summary>
	public int GetUserIDbyName(string userName)
	{
		int userId = -1;
		for(int i = 0; i < g_playerArray.length; i++)
		{
			ChatPlayer user = g_playerArray[i] as ChatPlayer;
			if(userName.ToLower() == user.userName.ToLower())
			{
				userId = user.userID;
				break;
			}
		}
		return userId;
	}

	public void sendChat(string chatType, string sendMessage, string whisperTo)
	{
		sendChat(chatType, sendMessage, whisperTo, string.Empty);
	}

	public void sendChatWithAddition(string chatType, string sendMessage, string addition)
	{
		sendChat(chatType, sendMessage, string.Empty, addition);
	}

	/// <summary>
	/// The locally built item is echoed into the lists before sending, so the sender sees their own
	/// line without waiting for the server.
	/// </summary>
	public void sendChat(string chatType, string sendMessage, string whisperTo, string addition)
	{
		// Null or empty messages are dropped before any list or network work.
		if (sendMessage == null || sendMessage.Length <= 0)
			return;


		int typeIndex = ChatMenu.getChatTypeIndex(chatType);
		Hashtable chatItem = ChatMenu.buildChatItem(typeIndex, sendMessage, whisperTo);
		string username = chatItem["username"] as string;

		//calculate time
		string time = fortress.Global.timeFormatExceptDate(GameMain.unixtime());

		//private chat need these 
		int privateUserId = 0;
		string privateUserName = string.Empty;
		int raceId = Datas.instance().getRaceId();
		HashObject allianceData = GameMain.instance().getSeed()["allianceDiplomacies"];
		int allianceId = -1;
		string allianceName = "";
		int officerType = Alliance.getInstance().MyOfficerType;

		//get allianceId and AllianceName
		if (allianceData != null) {
			allianceId = fortress.Global.INT32(allianceData["allianceId"]);
			allianceName = allianceData["allianceName"].Value as string;
		}

		// Maps the UI chat type to the wire type. Anything other than whisper, alliance or officer
		// is sent as "globle". Whisper resolves the recipient id from the player directory, giving
		// -1 for an unknown name.
		string chatType2 = "globle";
		if (chatType == "whisper") {
			chatType2 = "whisper";
			privateUserId = GetUserIDbyName(whisperTo);
			privateUserName = whisperTo;
			allianceId = 0;
		}
		else if (chatType == "alliance") {
			chatType2 = "alliance";
		}
		else if (chatType == "officer") {
			chatType2 = "officer";
		}
		else {
			allianceId = 0;
		}
		// Alliance boss messages are not echoed locally. GetChatList rewrites them when the server
		// sends them back.
		if (!(chatType == "alliance" && addition == "alliance_boss"))
		{
			AddChromItem(chatItem);
			AddOwnItem(chatItem, typeIndex);
		}

		SendMsg(username, raceId, time, chatType2, privateUserId, privateUserName, "chat", sendMessage, allianceId, allianceName, officerType, addition);
	}

	/// <summary>
	/// Sends only while connected. Otherwise a network-error line is added to the chat lists and
	/// the message is not sent.
	/// </summary>
	void SendMsg(string userName, int raceID, string time, string chatType, int privateUserId, string privateUserName, string tag, string msg, int allianceID, string allianceName, int userTitle, string addition)
	{
		if (NetworkManager.Instance.Connected) {
			lastSendChatTime = GameMain.unixtime();

			dorbenex.chatinfo chatMsg = new dorbenex.chatinfo();
			chatMsg.realmid = m_serverID;
			chatMsg.senderid = m_userID;
			chatMsg.sendernick = m_nickName;
			chatMsg.msg = msg;
			// Alliance and officer messages go on the channel m_allianceID set by RegistUser, and
			// all other messages go on channel 0. The allianceID attribute below also uses
			// m_allianceID.
			if (chatType.ToString() == "alliance" || chatType.ToString() == "officer")
				chatMsg.channelid = m_allianceID;
			else
				chatMsg.channelid = 0;
			chatMsg.receiverid = privateUserId;

			dorbenex.sigpara para1 = new dorbenex.sigpara();
			para1.key = "race";
			para1.val = raceID.ToString();
			chatMsg.extattr.Add(para1);

			dorbenex.sigpara para2 = new dorbenex.sigpara();
			para2.key = "time";
			para2.val = time;
			chatMsg.extattr.Add(para2);

			dorbenex.sigpara para4 = new dorbenex.sigpara();
			para4.key = "privateuserName";
			// The recipient name is lowercased, which matches the case-insensitive lookup in
			// GetUserIDbyName.
			para4.val = privateUserName.ToLower();
			chatMsg.extattr.Add(para4);

			dorbenex.sigpara para5 = new dorbenex.sigpara();
			para5.key = "allianceID";
			para5.val = m_allianceID.ToString();
			chatMsg.extattr.Add(para5);

			dorbenex.sigpara para7 = new dorbenex.sigpara();
			para7.key = "allianceName";
			para7.val = allianceName;
			chatMsg.extattr.Add(para7);

			dorbenex.sigpara para8 = new dorbenex.sigpara();
			para8.key = "type";
			para8.val = chatType.ToString();
			chatMsg.extattr.Add(para8);

			dorbenex.sigpara para9 = new dorbenex.sigpara();
			para9.key =  "title";
			para9.val = userTitle.ToString();

			dorbenex.sigpara para10 = new dorbenex.sigpara();

			chatMsg.extattr.Add(para9);
			para10.key = "additionalInfo";
			para10.val = addition;
			chatMsg.extattr.Add(para10);
			NetworkManager.Instance.Send<dorbenex.chatinfo>(chatMsg, "Chat");
		}
		else {
			AddNetError();
		}
	}

    /// <summary>
    /// Main-screen entries use the larger cap of 80 and mark the strip for redraw.
    /// </summary>
    public void AddChromItem(Hashtable newItem)
    {
        addItem(g_itemsAll, newItem, true);
        g_isNeedUpdateMainchrom = true;
    }
    
	/// <summary>
	/// Chooses the channel list from the type index. Unmatched indexes, including
	/// TYPE_ALLIANCEHELP, land in global.
	/// </summary>
	public void AddOwnItem(Hashtable newItem, int chatType)
	{
		if (chatType == TYPE_ALLIANCE)
			addItem(g_itemsAlliance, newItem, false);
		else if (chatType == TYPE_ALLIANCEOFFICER)
			addItem(g_itemOfficer, newItem, false);
		else if (chatType == TYPE_PRIVATE)
			addItem(g_itemPrivate, newItem, false);
		else
			addItem(g_itemsGloble, newItem, false);
		g_isNeedUpdateMes = true;
	}

	/// <summary>
	/// Identity used by SendMsg, SendRenameMessage and the signup in OnNetworkConnected.
	/// </summary>
	public void RegistUser(int serverID, int userID, string nickName, int allianceID)
	{
		m_serverID = serverID;
		m_userID = userID;
		m_nickName = nickName;
		m_allianceID = allianceID;
	}

	public void RenameUser(string nickName)
	{
		m_nickName = nickName;
	}

	/// <summary>
	/// Shows a confirm dialog. The IgnoreUserConfirm callback records the ignore with UserSetting
	/// when the dialog invokes it.
	/// </summary>
	public void ignoreUser(int userId, string userName, ICallable resultFunc)
	{
		//Show sure or cancel ui.
		ICallable showSureCallback = new IgnoreUserConfirm(userId, userName, resultFunc);
			
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
		dialog.setButtonText(fortress.Data.getArString("Common.OK_Button"),fortress.Data.getArString("Common.Cancel"));
		dialog.setLayout(600, 360);
		dialog.setTitleY(60);
		dialog.setContentRect(70, 140, 0, 260);
		MenuMgr.instance.PushConfirmDialog(fortress.Data.getArString("Common.ignoreConfirm"), fortress.Data.getArString("Common.ignoreConfirmTitle"), showSureCallback, null);
	}

	/// <summary>
	/// Clears m_bInitOK and closes the socket. The lists and queue are kept.
	/// </summary>
	public void Close()
	{
		m_bInitOK = false;
		NetworkManager.Instance.Close();
	}

	/// <summary>
	/// Drops the oldest entry before pushing once the cap is reached. With 40 alliance items, a new
	/// one shifts to 39 and pushes back to 40, so the list never grows past its cap.
	/// </summary>
	void addItem(UnityScript.Lang.Array _array, Hashtable messageItem, bool isForMainCrom)
	{
		int MaxStackNum = isForMainCrom ? 80 : 40;
		if (_array.length >= MaxStackNum)
			_array.shift();
		_array.push(messageItem);
	}

	/// <summary>
	/// Reads the player's officerType from the seed. A missing seed, player or field counts as 6,
	/// which is not an officer. Values 1 to 5 are officers.
	/// </summary>
	bool IsOfficer()
	{
		HashObject seed = GameMain.instance().getSeed();
		int officerType = 6;
		bool result = false;
		if (seed != null && seed["player"] != null && seed["player"]["officerType"] != null) {
			officerType = fortress.Global.INT32(seed["player"]["officerType"]);
		}
		switch (officerType) {
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			result = true;
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Builds at most three formatted lines from the front of g_itemsAll and then removes the first
	/// entry, so repeated calls scroll the strip one message at a time.
	/// </summary>
	public UnityScript.Lang.Array generateMesForMainChrom(Label input)
	{
		Hashtable item = null;
		string calculatedMessage = string.Empty;
		int saidTimes = 0;
		string messageType = String.Empty;
		Hashtable tempItem = null;
		UnityScript.Lang.Array itemsForMainChrom = new UnityScript.Lang.Array();
		int checkTimes = 0;
		// Cleared before the loop. Only the shift at the end can set it again.
		g_isNeedUpdateMainchrom = false;
		for (int i=0; i<g_itemsAll.length; i++) {
			item = g_itemsAll[i] as Hashtable;
			messageType = item["type"] + string.Empty;
			// "rule", "noUser" and officer lines for non-officers are removed at index i. The i--
			// keeps the loop at the same index after the array shrinks.
			if (messageType == "rule" || messageType == "noUser")
			{
				g_itemsAll.RemoveAt(i);
				i--;
				continue;
			}
			if (messageType == "officer" && !IsOfficer())
			{
				g_itemsAll.RemoveAt(i);
				i--;
				continue;
			}
			// Counts only the lines that survive the removals above. The break also stops later
			// "rule" or officer entries from being removed in this pass.
			if (checkTimes++ > g_messageNoForMainChrom)
				break;
			item = g_itemsAll[i] as Hashtable;
			int userId = fortress.Global.INT32(item["userid"]);
			int raceId = fortress.Global.INT32(item["race"]);
			// The player's own messages use the local race id instead of the one carried in the
			// item.
			if (userId == Datas.instance().tvuid())
				raceId = Datas.instance().getRaceId();
			//set all buildItem
			if (fortress.Global.GetString(item["type"]) == "exception") {
				string exceptionName = fortress.Data.getArString(item["username"] as string);
				// Exception items carry an error code or a key. When the lookup returns the
				// literal "Error.err_Chat.ExceptionMessage", the generic exception text is used
				// instead.
				string exceptionMessage = fortress.Data.getArString("Error.err_" + item["message"].ToString());
				if (exceptionMessage == "Error.err_Chat.ExceptionMessage")
					exceptionMessage = fortress.Data.getArString("Chat.ExceptionMessage");
				calculatedMessage = calculateLength(exceptionName, exceptionMessage, input) + "  "  + fortress.Global.timeFormatExceptDate(GameMain.unixtime());
				tempItem = new Hash { { "type", item["type"] },
					{ "message", calculatedMessage },
					{ "RaceId", -1 },
					{ "UserId", -1 } };
			}
			else if (fortress.Global.GetString(item["type"]) == "alliance_boss") {
				string message = fortress.Global.GetString(item["message"]);
				// Shows only the second colon-separated field of the message.
				UnityScript.Lang.Array splitArr = (UnityScript.Lang.Array) message.Split(":"[0]);
				string name = fortress.Global.GetString(splitArr[1]);
				calculatedMessage = calculateLength(item["username"] as string, name, input) + "  <color=#000000>"
										+ item["time"] + "</color>";
				tempItem = new Hash { { "type", item["type"] },
				{ "message", calculatedMessage },
				{ "RaceId", raceId },
				{ "UserId", userId } };
			}
			else if (fortress.Global.GetString(item["type"]) == "globle") {
				// The connect-OK system line shows the current time, while normal lines show their
				// stored time in black.
				if (Equals(item["message"], fortress.Data.getArString("Chat.ConnectOK")) && Equals(item["username"], fortress.Data.getArString("Chat.ExceptionName")))
					calculatedMessage = calculateLength(item["username"] as string, item["message"] as string, input) + "  " + fortress.Global.timeFormatExceptDate(GameMain.unixtime());
				else
					calculatedMessage = calculateLength(item["username"] as string, item["message"] as string, input) + "  <color=#000000>"
						+ item["time"] + "</color>";
				tempItem = new Hash { { "type", item["type"] },
					{ "message", calculatedMessage },
					{ "RaceId", raceId },
					{ "UserId", userId } };
			}
			else {
				calculatedMessage = calculateLength(item["username"] as string, item["message"] as string, input) + "  <color=#000000>"
									+ item["time"] + "</color>";

				tempItem = new Hash { { "type", item["type"] },
					{ "message", calculatedMessage },
					{ "RaceId", raceId },
					{ "UserId", userId } };
			}
			itemsForMainChrom.push(tempItem);
		}

		// With more than two entries left, the oldest is dropped. For 5 entries the strip shows 0
		// to 2 now and 1 to 3 on the next call, and the flag asks for that call.
		if (g_itemsAll.length > 2) {
			g_itemsAll.shift();
			if (itemsForMainChrom.length > 0)
				g_isNeedUpdateMainchrom = true;
		}
		return itemsForMainChrom;
	}

	/// <summary>
	/// Returns "name:message" unchanged when it fits in wordsLength pixels. Otherwise it
	/// binary-searches a prefix length and appends "...".
	/// </summary>
	string calculateLength(string name, string message, Label input)
	{
		string result = name + ":" + message;
		string conbineResult = result;
		float minWidth;
		float maxWidth;
		int position;
		int last = 0;
		int end = result.Length;
		input.mystyle.CalcMinMaxWidth(new GUIContent(result), out minWidth, out maxWidth);
		// Widths are measured with the label's GUIStyle maxWidth, the single-line width of the
		// text.
		if (maxWidth > wordsLength) {
			while (true) {
				// Halves [last, end]: prefixes that are too wide lower end, and prefixes narrower
				// than 394 raise last. A 100-character line starts at 50 and moves to 25 or 75.
				// The search stops on a width in range or when the span no longer moves.
				position = (end + last) / 2;
				conbineResult = result.Substring(0, position);
				if (position == last)
					break;
				input.mystyle.CalcMinMaxWidth(new GUIContent(conbineResult), out minWidth, out maxWidth);
				if (maxWidth > wordsLength) {
					end = position;
				}
				else if (maxWidth < wordsLength - 40) {
					last = position;
				}
				else {
					break;
				}
			}
			return conbineResult + "...";
		}
		return conbineResult;
	}

	#endregion
	public void sendAllianceMessage(string message)
	{
		sendChat("alliance", message, string.Empty);
	}

	//alliance offer
	public void sendAllianceChat(string message)
	{
		// Adds a local-only alliance line marked alcrequest. It is written to the alliance and
		// main lists but not sent to the server, and only the message flag is set.
		int type = TYPE_ALLIANCEHELP;
		Hashtable tempItem = null;
		string time = fortress.Global.timeFormatExceptDate(GameMain.unixtime());
		string userName = SELSARENPlayer.CurrentPlayer.Name;
		int userTitle = Alliance.getInstance().MyOfficerType;
		tempItem = new Hash { { "chatId", 0 },
			{ "username", userName },
			{ "userid", Datas.instance().tvuid() },
			{ "time", time },
			{ "message", message },
			{ "type", "alliance" },
			{ "title", userTitle},
			{ "alcrequest", true} };

		addItem(g_itemsAlliance, tempItem, false);
		addItem(g_itemsAll, tempItem, true);
		g_isNeedUpdateMes = true;
	}

	/// <summary>
	/// Drains the incoming queue once and routes each item by its type into the channel lists and
	/// then g_itemsAll. Award and rename items never reach g_itemsAll.
	/// </summary>
	public void GetChatList()
	{
	  	 bool result =  true;
		getChatStatus = GETTING_CHAT;
		lastGetChatTime = GameMain.unixtime();
		// Returns null when the queue is empty. Status is reset before returning so the next
		// Update can fetch again.
		UnityScript.Lang.Array newChatArray = GetChatArray();
		if (newChatArray == null) {
			getChatStatus = GETTED_CHAT;
			return;
		}
		for (int i = 0; i < newChatArray.length; i++) {
			Hashtable item = newChatArray[i] as Hashtable;
			
			string timing = fortress.Global.GetString(item["time"]);
			int userId = fortress.Global.INT32(item["userid"]);
			bool isNew = true;
			ChatPlayer player = new ChatPlayer(){
				userID = userId,
				userName = item["username"] as string
			};
			// Updates the player directory before the ignore check, so ignored users can still be
			// resolved by name. An id seen again only has its name refreshed.
			if (userId != -1) {
				for (int j = 0; j < g_playerArray.length; j++) {
					ChatPlayer oldPlayer = g_playerArray[j] as ChatPlayer;
					if (oldPlayer.userID == userId) {
						if (oldPlayer.userName != player.userName) {
							isNew = false;
							oldPlayer.userName = player.userName;
						}
						else
							isNew = false;
						break;
					}
				}
				// result is always true here, so this adds the player only when no existing entry
				// had the same id.
				if (isNew == result) {
					g_playerArray.Add(player);
				}
			}
			if (UserSetting.getInstance().isIgnoredUser(userId)) {
				continue;
			}

			string chatType = fortress.Global.GetString(item["type"]);
			// Whispers are copied into the global, alliance and private lists as well as the main
			// list.
			if (chatType == "whisper") {
				addItem(g_itemsGloble, item, false);
				addItem(g_itemsAlliance, item, false);
				addItem(g_itemPrivate, item, false);
			}else if (chatType == "alliance_req") {
			
				CityInfo city = new CityInfo();
				city.Id = fortress.Global.INT32(item["fromCityId"]);
				city.Name = fortress.Global.GetString(item["fromCityName"]);
				city.X = fortress.Global.INT32(item["fromCityXCoord"]);
				city.Y = fortress.Global.INT32(item["fromCityYCoord"]);
				
				AllianceRequest request = new AllianceRequest();
				request.city = city;
				request.Type = fortress.Global.INT32(item["requestType"]);
				
				int sum = 0;
				string resStr = string.Empty;
				// Only request type 1 carries resources. The JSON is read into slot 0 for gold,
				// slots 1 to 4 for resource1 to resource4 and slot 7 for resource7 when present.
				// The remaining slots stay 0.
				if (request.Type == 1) {
					string resArr = fortress.Global.GetString(item["resoureArr"]);
					HashObject res = new JSONParse().Parse(resArr);
					long[] resourceAmounts = new long[9];
					resourceAmounts[0] = fortress.Global.INT64(res["gold"]);
					for (int x = 1; x <= 4; x++)  resourceAmounts[x] = fortress.Global.INT64(res["resource" + x]);
					if (res["resource7"] != null)  resourceAmounts[7] = fortress.Global.INT64(res["resource7"]);
					request.Res = resourceAmounts;
					
					sum = (int)request.Sum();
					resStr = request.ResValues();
				}else {
					request.Res = null;
					resStr = string.Empty;
					sum = 0;
				}
				timing = fortress.Global.GetString(item["requestTime"]);
				
				// Replaces the raw item with a display item. getTitleOfOfficer is given null data,
				// so the title is always 6.
				Hashtable requestItem = new Hash { { "chatId", fortress.Global.GetString(item["id"]) },
					{ "requestId", fortress.Global.GetString(item["id"]) },
					{ "username", fortress.Global.GetString(item["fromUserName"]) },
					{ "userid", fortress.Global.GetString(item["fromUserId"]) },
					{ "time", timing },
					{ "title", getTitleOfOfficer(fortress.Global.GetString(item["fromUserId"]), null) },
					{ "message", request.ToString() },
					{ "type", "alliance_req" },
					{ "alcrequest", true},
					{ "requestX", city.X },
					{ "requestY", city.Y},
					{ "res", sum},
					{ "resArr", resStr},
					{"requestType", request.Type} };	
					
				addItem(g_itemsAlliance, requestItem, false);
				item = requestItem;
			}
			else if (chatType == "alliance" || chatType == "officer") {
				
				string addition = fortress.Global.GetString(item["additionalInfo"]);
				
				// A boss message split on ':' into "A:B:C" becomes "A:" plus
				// Message.InviteAlliance formatted with B and the localized C. With fewer than
				// three parts the text is kept.
				if (chatType == "alliance" && addition == "alliance_boss") {
					//get i18n
					item["type"] = "alliance_boss";
					string message = fortress.Global.GetString(item["message"]);
					UnityScript.Lang.Array splitArr = (UnityScript.Lang.Array) message.Split(":"[0]);
					if (splitArr.length >= 3) {
						string info = fortress.Data.getArString("Message.InviteAlliance");
						string calInfo = string.Format(info, splitArr[1], fortress.Data.getArString(splitArr[2] as string));
						string serInfo = splitArr[0] + ":" + calInfo;
						item["message"] = serInfo;
					}
					addItem(g_itemsAlliance, item, false);
				}
				else if (chatType == "alliance") {
					addItem(g_itemsAlliance, item, false);
				}
				else {
					addItem(g_itemOfficer, item, false);
					// Officer messages always enter the officer list, but for non-officers they
					// are skipped before the main list and the dirty flags.
					if (!IsOfficer())
						continue;
				}
			}
			else if (chatType == "exception") {
				// Stamps the exception with the current time and copies it to the alliance,
				// officer and global lists.
				item["time"] = fortress.Global.timeFormatExceptDate(GameMain.unixtime());
				addItem(g_itemsAlliance, item, false);
				addItem(g_itemOfficer, item, false);
				addItem(g_itemsGloble, item, false);
			}else {
				// Awards go only into the global list as a localized line built from the
				// "sender:itemId" message. The continue leaves them out of the main list and the
				// flags.
				if (chatType == "award") {
					string message = fortress.Global.GetString(item["message"]);
					UnityScript.Lang.Array splitArr = (UnityScript.Lang.Array) message.Split(":"[0]);
					string rewardFrom = fortress.Global.GetString(item["rewardFrom"]);
					Hashtable awardItem = new Hash { { "username", item["username"] },
					{ "type", "award" },
					{ "itemId", fortress.Global.INT32(splitArr[1]) },
					{ "message", fortress.Data.getArString(rewardFrom, splitArr[0], fortress.Data.getArString("itemName.i" + splitArr[1])) } };
					addItem(g_itemsGloble, awardItem, false);
					continue;
				}
				else if (chatType == "rename") {
					// Rename items are dropped without touching any list.
					continue;
				}else {
					addItem(g_itemsGloble, item, false);
				}
			}
			// Every item that reaches here goes to the main list and raises both redraw flags.
			addItem(g_itemsAll, item, true);
			g_isNeedUpdateMes = true;
			g_isNeedUpdateMainchrom = true;
		}
		getChatStatus = GETTED_CHAT;
	}

	/// <summary>
	/// Looks up uid in officerData. A null table, a null uid or a missing entry gives 6.
	/// </summary>
	int getTitleOfOfficer(string uid, HashObject officerData)
	{
		if (officerData != null && uid != null && officerData[uid] != null)
			return fortress.Global.INT32(officerData[uid]);
		return 6; //Member
	}

	Hashtable createObjForHelp(string helpInfo)
	{
		Hashtable helpData = null;
		
		// An empty string gives null. Otherwise fields 0 to 6 of the comma-separated text become
		// the help keys, so the text needs at least seven fields.
		if (helpInfo != string.Empty) {
			UnityScript.Lang.Array fields = (UnityScript.Lang.Array) helpInfo.Split(","[0]);
			helpData = new Hash { { "inviterId", fields[0] },
					{ "inviterName", fields[1] },
					{ "cityId", fields[2] },
					{ "type", fields[3] },
					{ "dataType", fields[4] },
					{ "dataId", fields[5] },
					{ "dataLv", fields[6] } };
		}
		
		return helpData;
	}
	/// interface method
	public UnityScript.Lang.Array getAllChatItem()
	{
		return g_itemsAll;
	}

	public UnityScript.Lang.Array getAllianceItem()
	{
		// Copies and then empties the list, so each message is handed to the UI once.
		// getAllChatItem, by contrast, returns the live list without clearing it.
		UnityScript.Lang.Array items = g_itemsAlliance.slice(0);
		g_itemsAlliance.clear();
		return items;
	}

	public UnityScript.Lang.Array getGlobleItem()
	{
		UnityScript.Lang.Array items = g_itemsGloble.slice(0);
		g_itemsGloble.clear();
		return items;
	}
	public UnityScript.Lang.Array getAllianceOfficerItem()
	{
		UnityScript.Lang.Array items = g_itemOfficer.slice(0);
		g_itemOfficer.clear();
		return items;
	}

	public UnityScript.Lang.Array getPrivateItem()
	{
		UnityScript.Lang.Array items = g_itemPrivate.slice(0);
		g_itemPrivate.clear();
		return items;
	}

	/// <summary>
	/// Sends the current nickname only while connected. When offline nothing is sent and no error
	/// line is added.
	/// </summary>
	public void SendRenameMessage()
	{
		string tag = "rename";
		if (NetworkManager.Instance.Connected) {
			egs_rename.rename renameMsg = new egs_rename.rename();
			renameMsg.playerid = m_userID;
			renameMsg.nick = m_nickName;
			renameMsg.realmid = 0;
			NetworkManager.Instance.Send<egs_rename.rename>(renameMsg);
		}
	}

	/// <summary>
	/// Expects a Hashtable with "dlv" and "dName". The player name comes from the seed entry "u"
	/// plus the user id. Only the alliance list gets the line, and no dirty flag is set.
	/// </summary>
	public void helpInviterItem(object data)
	{
		string time = fortress.Global.timeFormatExceptDate(GameMain.unixtime());
		HashObject seed = GameMain.instance().getSeed();
		string message = fortress.Data.getArString("AllianceHelp.RequestSent", (data as Hashtable)["dlv"], (data as Hashtable)["dName"]);
		Hashtable tempItem = new Hash { { "time", time },
			{ "username", seed["players"]["u" + Datas.instance().tvuid()]["n"].Value },
			{ "message", message },
			{ "type", "fInitiate" } };
		
		addItem(g_itemsAlliance, tempItem, false);
	}

	/// <summary>
	/// Takes everything queued so far as one array and clears the queue. Returns null rather than
	/// an empty array when nothing is waiting.
	/// </summary>
	public UnityScript.Lang.Array GetChatArray()
	{
		UnityScript.Lang.Array newArray;
		if (m_GlobalList.Count != 0) {
			Hashtable[] myArray = new Hashtable[m_GlobalList.Count];
			for (int i = 0; i < m_GlobalList.Count; i++) {
				Hashtable item = m_GlobalList[i];
				myArray[i] = item;
			}
			m_GlobalList.Clear();
			newArray = (UnityScript.Lang.Array)myArray;
		}
		else {
			newArray = null;
		}
		return newArray;
	}

	/// <summary>
	/// Queues an incoming message. It is processed on the next GetChatList call, not immediately.
	/// </summary>
	public void AddChatMessage(Hashtable messageItem)
	{
		m_GlobalList.Add(messageItem);
	}

	void OnNetworkConnected(object userData)
	{
		fortress.Global.Log(string.Format("Connect {0}:{1} OK! UserData='{2}'.", m_IP.ToString(), m_Port.ToString(), (userData != null ? userData.ToString() : "<null>")));

		// Signs up with the identity from RegistUser on each successful connect.
		egs_packet.signup signupMsg = new egs_packet.signup();
		signupMsg.realmid = m_serverID;
		signupMsg.playerid = m_userID;
		signupMsg.nick = m_nickName;
		signupMsg.anllianceid = m_allianceID;
		signupMsg.cver = fortress.BuildSetting.CLIENT_VERSION;
		NetworkManager.Instance.Send<egs_packet.signup>(signupMsg, "Signup");
	}

	void OnNetworkSendPacket(object userData)
	{
		fortress.Global.Log(string.Format("Send Packet OK! UserData='{0}'.", (userData != null ? userData.ToString() : "<null>")));
	}

	void OnNetworkMissHeartBeat(int missCount)
	{
		fortress.Global.Log(string.Format("Miss Heart Beat {0} Times.", missCount.ToString()));

		// Three or more missed heartbeats schedule a reconnect, which the next Update performs.
		if (missCount >= 3) {
			m_NeedReconnect = true;
		}
	}

	void OnNetworkError(string from, string errorMessage)
	{
		fortress.Global.Log("Network Error! From: " + from + ", Error Message: " + errorMessage);
		// Any reported network error schedules a reconnect on the next Update.
		m_NeedReconnect = true;
	}

	[NonSerialized]
	static string m_IP;

	[NonSerialized]
	static int m_Port;

	int m_serverID;

	int m_userID;

	string m_nickName;

	int m_allianceID;

	/// <summary>
	/// Set once by Init so callbacks and handlers are registered only once.
	/// </summary>
	bool m_HandlerRegisted = false;

	/// <summary>
	/// Written by the network callbacks and consumed and reset by Update.
	/// </summary>
	bool m_NeedReconnect = false;

	public bool m_bInitOK = false;

	/// <summary>
	/// Pending incoming messages. AddChatMessage and AddChatError fill it, and GetChatArray drains
	/// it.
	/// </summary>
	System.Collections.Generic.List<Hashtable> m_GlobalList;

	/// <summary>
	/// Carries the ignore target into the confirm dialog so the choice can be applied after the
	/// user answers.
	/// </summary>
	[Serializable]
	class IgnoreUserConfirm : ICallable
	{
		int userId;

		string userName;

		ICallable resultFunc;

		public IgnoreUserConfirm(int userId, string userName, ICallable resultFunc)
		{
			this.userId = userId;
			this.userName = userName;
			this.resultFunc = resultFunc;
		}

		/// <summary>
		/// Ignores its arguments and always returns null. The ignore is recorded through
		/// UserSetting, which receives the caller's resultFunc.
		/// </summary>
		public object Call(object[] args)
		{
			UserSetting.getInstance().IgnoreUser(userId, userName, resultFunc);
			return null;
		}
	}
}
