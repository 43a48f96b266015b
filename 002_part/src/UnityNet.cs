using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Boo.Lang;
using UnityEngine;
using fortress;

/// <summary>
/// The client of the game's server. Each request posts its form, with the player's auth fields,
/// to "&lt;name&gt;.php" under the selected server's address, reads the JSON answer into a HashObject
/// and calls the ok callback with it. Where "ok" is false, the error callback gets the answer's
/// "msg" and "error_code" (with no error callback, the ok callback gets the answer); where the
/// request itself fails, the error callback gets the failure and CLIENT_EXCEPTION. The server
/// addresses are a setting: PlayerPrefs "SERVER_URL" holds the address of the release server.
/// </summary>
[Serializable]
public class UnityNet : SELSARENNet
{
	public static string CLIENT_EXCEPTION = "CLIENT_EXCEPTION";

	public static string SERVER_URL_KEY = "SERVER_URL";

	private static Dictionary<string, Action<bool, HashObject>> netCallbackListeners = new Dictionary<string, Action<bool, HashObject>>();

	public static void init(string mid, MonoBehaviour mb)
	{
		monoBehaviour = mb;
		mobileId = mid;
		InitPlayerPrefs();
	}

	/// <summary>The servers a player may pick: the release server, at the address the setting holds.</summary>
	public static Hashtable DebugServers()
	{
		Hashtable server = new Hashtable();
		server["subDomain"] = string.Empty;
		server["mainDomain"] = PlayerPrefs.GetString(SERVER_URL_KEY, string.Empty);
		debugServers[URL_US_OFFICIAL] = server;
		return debugServers;
	}

	public static void selectServer(string serverId)
	{
		// The list is read again from the setting, which may have changed since the last choice.
		DebugServers();
		selectedServer = serverId;
		baseUrl = getSelectedServer();
	}

	/// <summary>The server's answer may move the client to other domains.</summary>
	public static void initByServerSetting(string subDomain, string mainDomain)
	{
		baseUrl = subDomain + mainDomain;
	}

	public static string getBaseURL()
	{
		return baseUrl;
	}

	public static void setWorldId(int id)
	{
		worldId = id;
	}

	public static void initGameNumber(long number)
	{
		gameNumber = number;
	}

	public static void setReportNormalErrorToServer(bool report)
	{
		reportNormalErrorToServer = report;
	}

	public static void free()
	{
		netCallbackListeners.Clear();
		exceptionOccurred = false;
	}

	public static string getMD5Hash(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>The localized text of an error code, or the server's message where there is none.</summary>
	public static string localError(string errorCode, string errorMsg, object feedback = null)
	{
		string key = "Error.err_" + errorCode;
		return Data.IsExistString(key) ? Data.getArString(key) : errorMsg;
	}

	/// <summary>After each answer of the named request, the listener gets whether it was ok and the answer.</summary>
	public static void RegistNetCallbackListener(string url, Action<bool, HashObject> listener)
	{
		netCallbackListeners[url] = listener;
	}

	public static void reqWWW(string url, object form, ICallable okFunc, ICallable errorFunc)
	{
		Post(url, form, okFunc, errorFunc);
	}

	public static void reqWWW(string url, object form, ICallable okFunc, ICallable errorFunc, bool blockUI)
	{
		Post(url, form, okFunc, errorFunc);
	}

	public static void reqWWW(string url, object form, Action<HashObject> okFunc)
	{
		Post(url, form, okFunc, null);
	}

	public static void reqWWW(string url, object form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post(url, form, okFunc, errorFunc);
	}

	public static void reqWWW(string url, object form, Action<HashObject> okFunc, Action<string, string> errorFunc, bool blockUI)
	{
		Post(url, form, okFunc, errorFunc);
	}

	/// <summary>Calls an ICallable or a delegate (or nothing, for null) with the arguments.</summary>
	public static object Invoke(object func, params object[] args)
	{
		ICallable callable = func as ICallable;
		if (callable != null)
		{
			return callable.Call(args);
		}
		Delegate d = func as Delegate;
		return d == null ? null : d.DynamicInvoke(args);
	}

	/// <summary>Posts a request; okFunc and errorFunc are ICallables, delegates or null.</summary>
	public static void Post(string url, object form, object okFunc, object errorFunc)
	{
		WWWForm wwwForm = new WWWForm();
		string auth = PlayerPrefs.GetString("AUTH_VAR", string.Empty);
		foreach (string pair in auth.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			wwwForm.AddField(pair.Substring(0, eq), pair.Substring(eq + 1));
		}
		wwwForm.AddField("tvuid", Datas.instance().tvuid());
		wwwForm.AddField("worldid", worldId);
		IDictionary fields = form as IDictionary;
		if (fields != null)
		{
			foreach (DictionaryEntry entry in fields)
			{
				wwwForm.AddField(entry.Key.ToString(), entry.Value == null ? string.Empty : Global.ToString(entry.Value));
			}
		}
		// While the new player's tutorial runs, its local server answers what it knows.
		HashObject local = FTEMgr.isFTERuning() ? FTELocalServer.getInstance().doRequest(baseUrl + url, wwwForm) as HashObject : null;
		monoBehaviour.StartCoroutine(Request(url, baseUrl + url, wwwForm, okFunc, errorFunc, local));
	}

	private static IEnumerator Request(string name, string url, WWWForm form, object okFunc, object errorFunc, HashObject local)
	{
		WWW www = local == null ? new WWW(url, form) : null;
		float deadline = Time.realtimeSinceStartup + TIME_OUT_DURATION;
		while (www != null && !www.isDone && Time.realtimeSinceStartup < deadline)
		{
			yield return null;
		}
		HashObject result = local;
		string error = www == null ? null : !www.isDone ? "timeout" : www.error;
		if (error == null && result == null)
		{
			try
			{
				result = new JSONParse().Parse(www.text);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
		bool ok = result != null && Global.ToBool(result["ok"]);
		Action<bool, HashObject> listener;
		if (netCallbackListeners.TryGetValue(name, out listener))
		{
			listener(ok, result);
		}
		if (result == null)
		{
			exceptionOccurred = true;
			Debug.Log("UnityNet " + name + ": " + error);
			Invoke(errorFunc, error, CLIENT_EXCEPTION);
		}
		else if (ok || errorFunc == null)
		{
			Invoke(okFunc, result);
		}
		else
		{
			Invoke(errorFunc, Global.GetString(result["msg"]), Global.GetString(result["error_code"]));
		}
	}

	#region account
	// Account, start-up, settings, reports and payments.

	/// <summary>The ok callback of a redeem: the answer.</summary>
	public delegate void ackFun(HashObject result);

	/// <summary>The fields of a WWWForm, to post them as a form of this class.</summary>
	private static Hashtable FormFields(WWWForm form)
	{
		Hashtable fields = new Hashtable();
		foreach (string pair in Encoding.UTF8.GetString(form.data).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			fields[WWW.UnEscapeURL(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WWW.UnEscapeURL(pair.Substring(eq + 1));
		}
		return fields;
	}

	/// <summary>The player's seed (getSeed.php): the tree the start-up reads, with the server time.</summary>
	public static void getSeed(int tvuid, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["tvuid"] = tvuid;
		Post("getSeed.php", form, okFunc, errorFunc);
	}

	/// <summary>
	/// Signs the device's player in (signup.php), into the world given or, with -1, the world the
	/// player is in (a new player: the first world, with the race chosen at the prelude);
	/// firstCreate tells that the player has no role in that world yet. A Game Center id and alias
	/// bind the account to it, or sign in the account bound to it.
	/// </summary>
	public static void signup(int worldId, object okFunc, object errorFunc, bool firstCreate = false, string gcPlayerId = null, string gcAlias = null)
	{
		Hashtable form = new Hashtable();
		form["targetWorld"] = worldId;
		form["race"] = Datas.instance().getRaceId();
		form["firstCreate"] = firstCreate ? 1 : 0;
		if (gcPlayerId != null)
		{
			form["gcPlayerId"] = gcPlayerId;
			form["gcAlias"] = gcAlias;
		}
		Post("signup.php", form, okFunc, errorFunc);
	}

	/// <summary>A sign-in whose callback takes no answer: it runs once the server took the sign-in.</summary>
	public static void signup(int worldId, Action okFunc, object errorFunc, bool firstCreate)
	{
		signup(worldId, new Action<HashObject>(delegate(HashObject result) {
			if (Global.ToBool(result["ok"]))
			{
				okFunc();
			}
		}), errorFunc, firstCreate);
	}

	/// <summary>Logs in to the account of the e-mail (login.php).</summary>
	public static void Login(string email, string password, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["email"] = email;
		form["password"] = password;
		Post("login.php", form, okFunc, errorFunc);
	}

	/// <summary>Makes an account (a Privetor id) of the e-mail for the player (register.php).</summary>
	public static void Register(string email, string password, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["email"] = email;
		form["password"] = password;
		Post("register.php", form, okFunc, errorFunc);
	}

	/// <summary>Makes a WB id for the player (registerWBID.php).</summary>
	public static void RegisterWBID(string firstName, string lastName, string country, string email, string password, string password2, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["firstName"] = firstName;
		form["lastName"] = lastName;
		form["country"] = country;
		form["email"] = email;
		form["password"] = password;
		form["password2"] = password2;
		Post("registerWBID.php", form, okFunc, errorFunc);
	}

	/// <summary>Signs the player in to the WB id of the e-mail (loginWBID.php).</summary>
	public static void LoginWBID(string email, string password, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["email"] = email;
		form["password"] = password;
		Post("loginWBID.php", form, okFunc, errorFunc);
	}

	/// <summary>Reports the end of the loading (loginSuccess.php): login count, loading seconds, whether the tutorial was started, whether on wifi.</summary>
	public static void loginSuccess(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["loginCount"] = param[0];
		form["loadTime"] = param[1];
		form["fte"] = param[2];
		form["wifi"] = param[3];
		Post("loginSuccess.php", form, okFunc, errorFunc);
	}

	/// <summary>The server's time and client settings (serverTime.php).</summary>
	public static void reqServerTime(object okFunc, object errorFunc)
	{
		Post("serverTime.php", null, okFunc, errorFunc);
	}

	/// <summary>Whether the device's player already has a race (checkRaceStatus.php).</summary>
	public static void CheckRaceStatus(object okFunc, object errorFunc)
	{
		Post("checkRaceStatus.php", null, okFunc, errorFunc);
	}

	/// <summary>Which player, if any, the Game Center id is bound to (checkGameCenterIdStatus.php).</summary>
	public static void CheckGameCenerIdStatus(string gcPlayerId, object okFunc)
	{
		Hashtable form = new Hashtable();
		form["gcPlayerId"] = gcPlayerId;
		Post("checkGameCenterIdStatus.php", form, okFunc, null);
	}

	/// <summary>A warm start after the game was in the background (warmStart.php): the server time.</summary>
	public static void reqWarmStart(object okFunc, object errorFunc)
	{
		Post("warmStart.php", null, okFunc, errorFunc);
	}

	/// <summary>What changed in the seed since the last update (updateSeed.php).</summary>
	public static void UpdateSeedNet(bool marchForceUpdateFlag, Action<object> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["marchForceUpdate"] = marchForceUpdateFlag ? 1 : 0;
		Post("updateSeed.php", form, okFunc, errorFunc);
	}

	/// <summary>Reports a session (sessionTime.php): its seconds, whether the first, whether a cold start.</summary>
	public static void sessionTime(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["sessionTime"] = param[0];
		form["firstSession"] = param[1];
		form["coldStart"] = param[2];
		Post("sessionTime.php", form, okFunc, errorFunc);
	}

	/// <summary>The asset bundles the server offers and where they are (checkAssetBundles.php).</summary>
	public static void checkAssetBundles(object okFunc, object errorFunc)
	{
		Post("checkAssetBundles.php", null, okFunc, errorFunc);
	}

	/// <summary>Reports the loading times (reportPrefStatus.php); the first value is their JSON.</summary>
	public static void reqReportPrefStatus(UnityScript.Lang.Array paramArr)
	{
		Hashtable form = new Hashtable();
		form["status"] = paramArr[0];
		Post("reportPrefStatus.php", form, null, null);
	}

	/// <summary>The prices at which items sell for gold and for castar (sellItemGds.php).</summary>
	public static void ReqSellItemGds(Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("sellItemGds.php", null, okFunc, errorFunc);
	}

	/// <summary>Which pushes the player wants: of the city, of marches, of mail (updateContentPushSetting.php).</summary>
	public static void UpdateContentPushSetting(int citySet, int marchSet, int mailSet, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["city_set"] = citySet;
		form["march_set"] = marchSet;
		form["mail_set"] = mailSet;
		Post("updateContentPushSetting.php", form, okFunc, errorFunc);
	}

	/// <summary>Sets one of the player's settings ("s" + id in the seed's playerSettings) (changeUserSetting.php).</summary>
	public static void ChangeUserSetting(string settingId, string value, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["settingId"] = settingId;
		form["value"] = value;
		Post("changeUserSetting.php", form, okFunc, errorFunc);
	}

	/// <summary>An action on a message (action.php): the action, the message id and its box, e.g. "blockUser" of the sender.</summary>
	public static void reqAction(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["_ac"] = args[0];
		form["messageId"] = args[1];
		form["box"] = args[2];
		Post("action.php", form, okFunc, errorFunc);
	}

	/// <summary>The players the player blocked (blockUserList.php).</summary>
	public static void reqBlockUserList(object okFunc, object errorFunc)
	{
		Post("blockUserList.php", null, okFunc, errorFunc);
	}

	/// <summary>Ignores (1) or stops ignoring (0) a player (ignoreUser.php); the values are the user id and the flag.</summary>
	public static void reqIgnoreUser(UnityScript.Lang.Array userIdAndFlag, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userIdAndFlag[0];
		form["ignore"] = userIdAndFlag[1];
		Post("ignoreUser.php", form, okFunc, errorFunc);
	}

	/// <summary>The players the player ignores (ignoreUserList.php).</summary>
	public static void reqIgnoreUserList(object okFunc, object errorFunc)
	{
		Post("ignoreUserList.php", null, okFunc, errorFunc);
	}

	/// <summary>Unblocks the players of the list (unblockUser.php), their ids joined by commas.</summary>
	public static void reqUnblockUser(UnityScript.Lang.Array userIds, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["userIds"] = userIds.join(",");
		Post("unblockUser.php", form, okFunc, errorFunc);
	}

	/// <summary>The server's broadcast messages (popupMessage.php); form holds extra fields, or is null.</summary>
	public static void reqPopupMessage(object form, Action<HashObject> okFunc, object errorFunc)
	{
		Post("popupMessage.php", form, okFunc, errorFunc);
	}

	/// <summary>The profile of a player (getUserInfo.php).</summary>
	public static void GetUserInfo(int userId, Action<HashObject> okFunc, Action<string, string> errorFunc, bool blockUI)
	{
		Hashtable form = new Hashtable();
		form["userId"] = userId;
		Post("getUserInfo.php", form, okFunc, errorFunc);
	}

	/// <summary>The address of a help page (getHelp.php): 1 the FAQ, 2 the contact, 3 the forum.</summary>
	public static void GetHelp(int type, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hashtable form = new Hashtable();
		form["type"] = type;
		Post("getHelp.php", form, okFunc, errorFunc);
	}

	/// <summary>The player's report of a bug or an issue (reportBug.php).</summary>
	public static void reqReportBug(string message, Action<HashObject> okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["message"] = message;
		Post("reportBug.php", form, okFunc, errorFunc);
	}

	/// <summary>Redeems a promotion code (redeem.php) for its chest.</summary>
	public static void Redeem(string action, string code, ackFun okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["_ac"] = action;
		form["code"] = code;
		Post("redeem.php", form, okFunc, errorFunc);
	}

	/// <summary>Reports a tutorial of the new kind (fte.php), e.g. its branch finished.</summary>
	public static void ReqNewFteData(Hashtable message, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("fte.php", message, okFunc, errorFunc);
	}

	/// <summary>The sign-in calendar of the month and what the player signed (signupConfig.php).</summary>
	public static void ReqSignupConfig(Action<HashObject> okFunc, object errorFunc)
	{
		Post("signupConfig.php", null, okFunc, errorFunc);
	}

	/// <summary>Signs today in the calendar and takes its daily reward (userCheckIn.php).</summary>
	public static void UserCheckIn(Action<HashObject> okFunc, Func<string, string, bool> errorFunc)
	{
		Post("userCheckIn.php", null, okFunc, errorFunc);
	}

	/// <summary>Claims the chest of the calendar for that many signed days (claimSignupRewards.php).</summary>
	public static void ClaimUserSignupRewoards(Action<HashObject> okFunc, Func<string, string, bool> errorFunc, int rewardDays)
	{
		Hashtable form = new Hashtable();
		form["rewardDays"] = rewardDays;
		Post("claimSignupRewards.php", form, okFunc, errorFunc);
	}

	/// <summary>The worlds and the player's role in each (getNewWorldsInfo.php).</summary>
	public static void GetNewWorldsInfo(Action<HashObject> okFunc, object errorFunc)
	{
		Post("getNewWorldsInfo.php", null, okFunc, errorFunc);
	}

	/// <summary>Chooses which of the player's worlds goes into the target world at a merge (changeSourceWorld.php).</summary>
	public static void reqChangeSourceWorld(int targetWorldId, int sourceWorldId, Action<HashObject> okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["targetWorld"] = targetWorldId;
		form["sourceWorld"] = sourceWorldId;
		Post("changeSourceWorld.php", form, okFunc, errorFunc);
	}

	/// <summary>The planned world merges (worldMergeData.php).</summary>
	public static void reqWorldMergeData(Action<HashObject> okFunc, object errorFunc)
	{
		Post("worldMergeData.php", null, okFunc, errorFunc);
	}

	/// <summary>The player's scores for the Game Center boards (gameCenterLeaderBoardData.php).</summary>
	public static void reqGameCenterLeaderBoardData(object okFunc, object errorFunc)
	{
		Post("gameCenterLeaderBoardData.php", null, okFunc, errorFunc);
	}

	/// <summary>Reports whether an achievement was reported to Game Center (syncAchievementStatus.php).</summary>
	public static void SyncArchiveMentStatus(string achievementId, string status)
	{
		Hashtable form = new Hashtable();
		form["achievementId"] = achievementId;
		form["status"] = status;
		Post("syncAchievementStatus.php", form, null, null);
	}

	/// <summary>A page of the leaderboard (leaderboardInfo.php); the values are the mode (1 browse, 2 search), the page from 0, the keyword, the type and the date range.</summary>
	public static void reqLeaderboardInfo(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["mode"] = args[0];
		form["page"] = args[1];
		form["keyword"] = args[2];
		form["type"] = args[3];
		form["date"] = args[4];
		Post("leaderboardInfo.php", form, okFunc, errorFunc);
	}

	/// <summary>
	/// Reports an error of the client (reportError.php). An error that needs no tracking is
	/// reported only while the server asks for such errors (the sign-in's logSwitcher).
	/// </summary>
	public static void reportErrorToServer(string errorType, object errorCode, string errorTitle, string errorMsg, bool needTracking)
	{
		if (!needTracking && !reportNormalErrorToServer)
		{
			return;
		}
		Hashtable form = new Hashtable();
		form["type"] = errorType;
		form["code"] = errorCode;
		form["title"] = errorTitle;
		form["msg"] = errorMsg;
		form["gameNumber"] = gameNumber;
		Post("reportError.php", form, null, null);
	}

	/// <summary>Reports a store error of a purchase (reportPaymentError.php): its status and the store's answer.</summary>
	public static void reportPaymentErrorToServer(int status, string response)
	{
		Hashtable form = new Hashtable();
		form["status"] = status;
		form["response"] = response;
		Post("reportPaymentError.php", form, null, null);
	}

	public static void SendBI(int type, int step, int slice)
	{
		Hashtable form = new Hashtable();
		form["type"] = type;
		form["step"] = step;
		form["slice"] = slice;
		Post("sendBI.php", form, null, null);
	}

	public static void SendAllianceInvitationClickBI(int viewFrom)
	{
		Hashtable form = new Hashtable();
		form["viewFrom"] = viewFrom;
		Post("allianceInvitationClickBI.php", form, null, null);
	}

	public static void SendNoticeBI(int saleId)
	{
		Hashtable form = new Hashtable();
		form["saleId"] = saleId;
		Post("noticeBI.php", form, null, null);
	}

	public static void SendPaymentBI(int bi)
	{
		Hashtable form = new Hashtable();
		form["bi"] = bi;
		Post("paymentBI.php", form, null, null);
	}

	public static void SendPaymentDetailBI(int pos, int offerId)
	{
		Hashtable form = new Hashtable();
		form["pos"] = pos;
		form["offerId"] = offerId;
		Post("paymentDetailBI.php", form, null, null);
	}

	public static void SendPreLoadBI(int type, int subType, int step, int slice)
	{
		Hashtable form = new Hashtable();
		form["type"] = type;
		form["subType"] = subType;
		form["step"] = step;
		form["slice"] = slice;
		Post("preLoadBI.php", form, null, null);
	}

	public static void SendPrivetorBI(int position, int action)
	{
		Hashtable form = new Hashtable();
		form["position"] = position;
		form["action"] = action;
		Post("privetorBI.php", form, null, null);
	}

	public static void SendPushBI(string bi, int pushType)
	{
		Hashtable form = new Hashtable();
		form["bi"] = bi;
		form["pushType"] = pushType;
		Post("pushBI.php", form, null, null);
	}

	/// <summary>Sends the device's push settings (pushToken.php): the push type the settings keep.</summary>
	public static void SendPushToKen(object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["pushType"] = PlayerPrefs.GetInt("PUSH_TYPE", 0);
		Post("pushToken.php", form, okFunc, errorFunc);
	}

	public static void SendRaterBI(string action)
	{
		Hashtable form = new Hashtable();
		form["action"] = action;
		Post("raterBI.php", form, null, null);
	}

	/// <summary>
	/// The install notification for an install tracker. No tracking service is rebuilt and the
	/// ad-tracking stand-in has no install report, so the tracker's address is not called: the
	/// notification goes to the game server as a report (installNotify.php), with the tracker's
	/// address and the device's id under the field name the tracker takes for it (udidField).
	/// </summary>
	public static void SendMATInstallNotify(string trackerUrl, string macField, string ifaField, string udidField)
	{
		Hashtable form = new Hashtable();
		form["tracker"] = trackerUrl;
		form[udidField] = SystemInfo.deviceUniqueIdentifier;
		Post("installNotify.php", form, null, null);
	}

	/// <summary>
	/// Posts the form with the auth fields to the named php and hands over the answer as it is,
	/// bytes and text; a failed download gives the error callback an empty title and the error.
	/// </summary>
	public static void shortDownload(string url, WWWForm form, Action<byte[], string> okFunc, Action<string, string> errorFunc)
	{
		WWWForm wwwForm = new WWWForm();
		string auth = PlayerPrefs.GetString("AUTH_VAR", string.Empty);
		foreach (string pair in auth.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			wwwForm.AddField(pair.Substring(0, eq), pair.Substring(eq + 1));
		}
		wwwForm.AddField("tvuid", Datas.instance().tvuid());
		wwwForm.AddField("worldid", worldId);
		foreach (DictionaryEntry entry in FormFields(form))
		{
			wwwForm.AddField(entry.Key.ToString(), entry.Value.ToString());
		}
		monoBehaviour.StartCoroutine(Download(new WWW(baseUrl + url, wwwForm), okFunc, errorFunc));
	}

	private static IEnumerator Download(WWW www, Action<byte[], string> okFunc, Action<string, string> errorFunc)
	{
		yield return www;
		if (www.error == null)
		{
			okFunc(www.bytes, www.text);
		}
		else if (errorFunc != null)
		{
			errorFunc(string.Empty, www.error);
		}
	}

	/// <summary>The store's packages (paymentList.php), of the store named ("amazon") or of the device's.</summary>
	public static void reqPaymentList(string store, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["store"] = store;
		Post("paymentList.php", form, okFunc, errorFunc);
	}

	/// <summary>Asks the server to verify an Amazon purchase (amazonVerifyProduct.php) with the form's fields.</summary>
	public static void AmazonVerifyProduct(WWWForm form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("amazonVerifyProduct.php", FormFields(form), okFunc, errorFunc);
	}

	/// <summary>The player's Amazon orders the server knows (amazonOrderList.php); form holds extra fields, or is null.</summary>
	public static void reqAmazonOrderList(object form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("amazonOrderList.php", form, okFunc, errorFunc);
	}

	/// <summary>Asks the server to verify a Google Play purchase (googlePlayBuyProduct.php).</summary>
	public static void GooglePlayBuyProduct(string data, string signature, string trk, string payoutId, int cents, string currency, object okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["data"] = data;
		form["signature"] = signature;
		form["trk"] = trk;
		form["payoutid"] = payoutId;
		form["cents"] = cents;
		form["currency"] = currency;
		Post("googlePlayBuyProduct.php", form, okFunc, errorFunc);
	}

	/// <summary>The levels of the blue light bonus and the player's progress in them (blueLightDetail.php).</summary>
	public static void ShowBlueLightDetail(Action<HashObject> okFunc, object errorFunc)
	{
		Post("blueLightDetail.php", null, okFunc, errorFunc);
	}

	/// <summary>Buys a chest of the mystery offer (buyMysteryOfferItem.php); the values are the chest id and the offer id.</summary>
	public static void BuyMysteryOfferItem(UnityScript.Lang.Array param, Action<HashObject> okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["chestId"] = param[0];
		form["offerId"] = param[1];
		Post("buyMysteryOfferItem.php", form, okFunc, errorFunc);
	}

	/// <summary>Closes the freebie offer (closeFreebieOffer.php); the value is the offer id.</summary>
	public static void CloseFreebieOffer(UnityScript.Lang.Array param, Action<HashObject> okFunc, object errorFunc)
	{
		Hashtable form = new Hashtable();
		form["offerId"] = param[0];
		Post("closeFreebieOffer.php", form, okFunc, errorFunc);
	}

	#endregion

	#region city
	// The city and its economy: buildings, research, troops, items, shop, quests, events, mini-games.

	/// <summary>The form of a request whose callers pass its values in order: names[i] takes args[i].</summary>
	private static Hash CityFields(UnityScript.Lang.Array args, params string[] names)
	{
		Hash form = new Hash();
		for (int i = 0; args != null && i < names.Length && i < args.length; i++)
		{
			form[names[i]] = args[i];
		}
		return form;
	}

	/// <summary>A form of item use: the item, and the city where the caller names one.</summary>
	private static Hash ItemForm(int itemId, int cityId)
	{
		Hash form = new Hash();
		form["iid"] = itemId;
		if (cityId >= 0)
		{
			form["cid"] = cityId;
		}
		return form;
	}

	/// <summary>Picked gear per piece: field "piece&lt;pieceId&gt;" holds the comma-joined gear ids.</summary>
	private static Hash GearForm(string idField, int id, System.Collections.Generic.Dictionary<int, string> idStrMap)
	{
		Hash form = new Hash();
		form[idField] = id;
		foreach (System.Collections.Generic.KeyValuePair<int, string> piece in idStrMap)
		{
			form["piece" + piece.Key] = piece.Value;
		}
		return form;
	}

	// Items (MyItems): each use names the item; the server takes it from the player's items.

	public static void UseGloryItem(int itemId, object okFunc)
	{
		Post("useGloryItem.php", ItemForm(itemId, -1), okFunc, null);
	}

	public static void AddGeneral(int itemId, int cityId, object okFunc)
	{
		Post("addGeneral.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void UnlockGeneral(int itemId, int cityId, object okFunc)
	{
		Post("unlockGeneral.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void BuildLevelUp(int itemId, int cityId, object okFunc)
	{
		Post("buildLevelUp.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void useKnowledgeCrystal(int itemId, int useCnt, object okFunc)
	{
		Hash form = ItemForm(itemId, -1);
		form["count"] = useCnt;
		Post("useKnowledgeCrystal.php", form, okFunc, null);
	}

	public static void BoostProduction(int itemId, int cityId, object okFunc)
	{
		Post("boostProduction.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void BoostCombat(int itemId, int cityId, object okFunc)
	{
		Post("boostCombat.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void BoostCombatDebuff(int itemId, object okFunc)
	{
		Post("boostCombatDebuff.php", ItemForm(itemId, -1), okFunc, null);
	}

	public static void UseRandomChest(int itemId, int cityId, object okFunc)
	{
		Post("useRandomChest.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void Volunteer(int itemId, int cityId, object okFunc)
	{
		Post("volunteer.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void UseResourceItem(int itemId, int cityId, int amount, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["count"] = amount;
		Post("useResourceItem.php", form, okFunc, errorFunc);
	}

	public static void UseItem2AddGems(int itemId, object okFunc, object errorFunc)
	{
		Post("useItem2AddGems.php", ItemForm(itemId, -1), okFunc, errorFunc);
	}

	public static void UseItemAddWorldGems(int itemId, object okFunc, object errorFunc)
	{
		Post("useItemAddWorldGems.php", ItemForm(itemId, -1), okFunc, errorFunc);
	}

	public static void UseItemAddCastar(int itemId, object okFunc, object errorFunc)
	{
		Post("useItemAddCastar.php", ItemForm(itemId, -1), okFunc, errorFunc);
	}

	public static void UseTroopItem(int itemId, int cityId, int cnt, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["count"] = cnt;
		Post("useTroopItem.php", form, okFunc, errorFunc);
	}

	/// <summary>confirm 1 resends a use that the server asked the player to confirm (error 4287).</summary>
	public static void UseItemChest(int itemId, int confirm, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, -1);
		form["confirm"] = confirm;
		Post("itemChest.php", form, okFunc, errorFunc);
	}

	public static void BulkUseItemChest(int itemId, int amount, int confirm, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, -1);
		form["count"] = amount;
		form["confirm"] = confirm;
		Post("bulkUseItemChest.php", form, okFunc, errorFunc);
	}

	public static void FertilizePeople(int itemId, int cityId, object okFunc)
	{
		Post("fertilizePeople.php", ItemForm(itemId, cityId), okFunc, null);
	}

	public static void Hypnotize(int cityId, object okFunc)
	{
		Hash form = new Hash();
		form["cid"] = cityId;
		Post("hypnotize.php", form, okFunc, null);
	}

	public static void UsePeaceDove(int itemId, object okFunc)
	{
		Post("usePeaceDove.php", ItemForm(itemId, -1), okFunc, null);
	}

	/// <summary>Moves the city to a free place in the province pId.</summary>
	public static void RadomRelocate(int itemId, int cityId, int pId, object okFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["pid"] = pId;
		Post("radomRelocate.php", form, okFunc, null);
	}

	public static void Relocate(int itemId, int cityId, int xcoord, int ycoord, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["x"] = xcoord;
		form["y"] = ycoord;
		Post("relocate.php", form, okFunc, errorFunc);
	}

	public static void RnameCity(int itemId, int cityId, string name, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["name"] = name;
		Post("rnameCity.php", form, okFunc, errorFunc);
	}

	public static void ChangeName(int itemId, int cityId, string name, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, cityId);
		form["name"] = name;
		Post("changeName.php", form, okFunc, errorFunc);
	}

	public static void UseSRMap(int itemId, object okFunc)
	{
		Post("useSRMap.php", ItemForm(itemId, -1), okFunc, null);
	}

	// Shop: the shop list with the player's items, buying with gems or castar, selling.

	public static void GetInventoryList(object okFunc, object errorFunc, bool forceNoConnectMenu)
	{
		Post("showShop.php", new Hash(), okFunc, errorFunc);
	}

	public static void BuyInventory(int itemId, int count, object okFunc)
	{
		BuyInventory(itemId, count, okFunc, null);
	}

	public static void BuyInventory(int itemId, int count, object okFunc, object errorFunc)
	{
		Hash form = ItemForm(itemId, -1);
		form["count"] = count;
		Post("buyInventory.php", form, okFunc, errorFunc);
	}

	public static void BuyInventory(int itemId, int count, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		BuyInventory(itemId, count, (object)okFunc, (object)errorFunc);
	}

	/// <summary>index is the entry of the castar shop list the item is bought from.</summary>
	public static void BuyCastarInventory(int itemId, int amount, int index, object okFunc)
	{
		Hash form = ItemForm(itemId, -1);
		form["count"] = amount;
		form["index"] = index;
		Post("buyCastarInventory.php", form, okFunc, null);
	}

	public static void RefreshCastarShopItems(object okFunc)
	{
		Post("refreshCastarShopItems.php", new Hash(), okFunc, null);
	}

	/// <summary>urlParams: the city and the sold items as "id,count;id,count;".</summary>
	public static void SellItems(UnityScript.Lang.Array urlParams, object okFunc, object errorFunc)
	{
		Post("sellItems.php", CityFields(urlParams, "cid", "items"), okFunc, errorFunc);
	}

	// Buildings: the values come in the order Building.cs adds them.

	public static void reqBuild(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("construct.php", CityFields(args, "cid", "pos", "lv", "type", "bid"), okFunc, errorFunc);
	}

	public static void reqInstantBuild(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("instantBuild.php", CityFields(args, "cid", "gems", "items", "lv", "pos", "type", "bid"), okFunc, errorFunc);
	}

	/// <summary>Takes a building down by one level; lv is the level it goes down to.</summary>
	public static void reqDelete(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("delete.php", CityFields(args, "cid", "pos", "lv", "type", "bid"), okFunc, errorFunc);
	}

	public static void reqCancelBuild(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("cancelBuild.php", CityFields(args, "requestType", "cid", "pos", "bid"), okFunc, errorFunc);
	}

	public static void reqDestruct(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("destruct.php", CityFields(args, "requestType", "cid", "bid", "pos"), okFunc, errorFunc);
	}

	// Research.

	public static void reqUpgradeResearch(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("research.php", CityFields(args, "cid", "lv", "tid"), okFunc, errorFunc);
	}

	public static void reqInstantResearch(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("instantResearch.php", CityFields(args, "cid", "lv", "tid", "gems", "items"), okFunc, errorFunc);
	}

	// Troops (Barracks) and defenses (Walls); slot is the queue slot the training goes to.

	public static void reqTrainUnit(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("trainUnit.php", CityFields(args, "cid", "type", "quant", "iid", "slot"), okFunc, errorFunc);
	}

	public static void reqDismissUnits(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("dismissUnits.php", CityFields(args, "cid", "type", "quant"), okFunc, errorFunc);
	}

	public static void reqRemoveTraining(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("removeTraining.php", CityFields(args, "requestType", "cid", "type", "quant", "eta", "ticker", "needed", "slot"), okFunc, errorFunc);
	}

	public static void reqTrainDefense(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("trainDefense.php", CityFields(args, "cid", "type", "quant", "iid", "slot"), okFunc, errorFunc);
	}

	public static void reqRemoveFortifications(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("removeFortifications.php", CityFields(args, "requestType", "cid", "type", "quant", "eta", "ticker", "needed", "slot"), okFunc, errorFunc);
	}

	// Speed-ups: an hourglass item on a queue (city, item, and the target where one is named),
	// or gems that finish it.

	public static void reqConstructionApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("constructionApplySpeedUp.php", CityFields(args, "cid", "iid", "target"), okFunc, errorFunc);
	}

	public static void reqResearchApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("speedupResearch.php", CityFields(args, "cid", "iid", "target"), okFunc, errorFunc);
	}

	public static void reqTrainingApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("trainingApplySpeedUp.php", CityFields(args, "cid", "iid", "target"), okFunc, errorFunc);
	}

	public static void reqFortifyingApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("fortifyingApplySpeedUp.php", CityFields(args, "cid", "iid", "target"), okFunc, errorFunc);
	}

	public static void reqMarchApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("marchApplySpeedUp.php", CityFields(args, "cid", "iid", "target"), okFunc, errorFunc);
	}

	public static void reqScoutApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("scoutApplySpeedUp.php", CityFields(args, "cid", "iid"), okFunc, errorFunc);
	}

	public static void reqScanApplySpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("scanApplySpeedUp.php", CityFields(args, "cid", "iid"), okFunc, errorFunc);
	}

	/// <summary>type is the SpeedUp.PLAYER_ACTION_* of the queue; only marches send a target.</summary>
	public static void reqGemsInstantSpeedUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("speedupUseGems.php", CityFields(args, "cid", "type", "gems", "items", "target"), okFunc, errorFunc);
	}

	// The castle (CityCastle).

	public static void reqSanctuaryChange(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("sanctuaryChange.php", CityFields(args, "cid", "type", "gold", "kid", "mglv"), okFunc, errorFunc);
	}

	public static void reqraiseGoldModal(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("raiseGoldModal.php", CityFields(args, "cid"), okFunc, errorFunc);
	}

	public static void reqCityActionAbandon(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("cityActionAbandon.php", CityFields(args, "cid", "x", "y", "tid"), okFunc, errorFunc);
	}

	public static void reqChangeTaxModal(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("changeTaxModal.php", CityFields(args, "cid", "rate"), okFunc, errorFunc);
	}

	public static void reqIncreaseHappinessModal(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("increaseHappinessModal.php", CityFields(args, "cid", "type"), okFunc, errorFunc);
	}

	public static void reqChariotRaceModal(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("chariotRaceModal.php", CityFields(args, "cid", "type"), okFunc, errorFunc);
	}

	public static void reqCityWilds(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("cityWilds.php", CityFields(args, "cid"), okFunc, errorFunc);
	}

	// Quests, level-up rewards and new cities.

	/// <summary>qcid is the city where the quest was done, cid the current one.</summary>
	public static void reqQuestRewards(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("quest.php", CityFields(args, "qcid", "cid", "qid"), okFunc, errorFunc);
	}

	public static void reqClaimLevelUp(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("claimLevelUp.php", CityFields(args, "qcid", "cid", "qid"), okFunc, errorFunc);
	}

	/// <summary>plainId is the map tile of the new city, citySequence its order among the player's cities.</summary>
	public static void BuildCity(int fromCityId, int plainId, string cityName, int citySequence, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hash form = new Hash();
		form["cid"] = fromCityId;
		form["tid"] = plainId;
		form["name"] = cityName;
		form["order"] = citySequence;
		Post("buildCity.php", form, okFunc, errorFunc);
	}

	// The event center: "_ac" is list, detail, ranking or claim, then the language or the event.

	public static void reqGetEventList(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getEventList.php", CityFields(args, "_ac", "lang"), okFunc, errorFunc);
	}

	public static void reqGetCrossWorldList(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getCrossWorldList.php", CityFields(args, "_ac", "lang"), okFunc, errorFunc);
	}

	public static void reqGetEventDetailInfo(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getEventDetailInfo.php", CityFields(args, "_ac", "lang", "eid"), okFunc, errorFunc);
	}

	public static void reqGetEventDetailInfo(UnityScript.Lang.Array args, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		reqGetEventDetailInfo(args, (object)okFunc, (object)errorFunc);
	}

	public static void reqGetCrossWorldDetailInfo(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getCrossWorldDetailInfo.php", CityFields(args, "_ac", "lang", "eid"), okFunc, errorFunc);
	}

	public static void reqGetCrossWorldDetailInfo(UnityScript.Lang.Array args, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		reqGetCrossWorldDetailInfo(args, (object)okFunc, (object)errorFunc);
	}

	public static void reqGetEventPageOfRanking(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getEventPageOfRanking.php", CityFields(args, "_ac", "eid", "page"), okFunc, errorFunc);
	}

	public static void reqGetEventPageOfRanking(UnityScript.Lang.Array args, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		reqGetEventPageOfRanking(args, (object)okFunc, (object)errorFunc);
	}

	public static void reqGetEventPrize(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getEventPrize.php", CityFields(args, "_ac", "eid"), okFunc, errorFunc);
	}

	/// <summary>idx is the reward of the spend-and-get event that is claimed.</summary>
	public static void reqSpendNGetEventPrize(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("spendNGetEventPrize.php", CityFields(args, "_ac", "eid", "idx"), okFunc, errorFunc);
	}

	// The museum's exchanges (GearExchangeMan, MuseumImpl).

	public static void reqClaimEvent(int eventId, int batch, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["eid"] = eventId;
		form["batch"] = batch;
		Post("claimEvent.php", form, okFunc, errorFunc);
	}

	public static void reqClaimEventWithGear(int eventId, System.Collections.Generic.Dictionary<int, string> idStrMap, object okFunc, object errorFunc)
	{
		Post("claimEventWithGear.php", GearForm("eid", eventId, idStrMap), okFunc, errorFunc);
	}

	public static void ClaimArtifact(int artifactId, int batch, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["aid"] = artifactId;
		form["batch"] = batch;
		Post("claimArtifact.php", form, okFunc, errorFunc);
	}

	public static void ClaimArtifactWithGear(int artifactId, System.Collections.Generic.Dictionary<int, string> idStrMap, object okFunc, object errorFunc)
	{
		Post("claimArtifactWithGear.php", GearForm("aid", artifactId, idStrMap), okFunc, errorFunc);
	}

	public static void reqEventDetail(int towerType, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["tower"] = towerType;
		Post("eventDetail.php", form, okFunc, errorFunc);
	}

	public static void reqArtifactDetail(int towerType, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["tower"] = towerType;
		Post("artifactDetail.php", form, okFunc, errorFunc);
	}

	// Glory badges, the god buffs, moon runes.

	/// <summary>No fields reads the badges; "save" with the three chosen badges stores them.</summary>
	public static void GetGlorySetting(UnityScript.Lang.Array fields, object okFunc, object errorFunc)
	{
		Post("getGlorySetting.php", CityFields(fields, "_ac", "last", "individual", "alliance"), okFunc, errorFunc);
	}

	public static void GetGlorySetting(UnityScript.Lang.Array fields, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		GetGlorySetting(fields, (object)okFunc, (object)errorFunc);
	}

	/// <summary>Raises the city's god buff of the type to the level.</summary>
	public static void ExchangeGodBuff(int cityId, int type, int level, object okFunc, object errorFunc, bool blockUI)
	{
		Hash form = new Hash();
		form["cid"] = cityId;
		form["type"] = type;
		form["lv"] = level;
		Post("exchangeGodBuff.php", form, okFunc, errorFunc);
	}

	/// <summary>"timedReward" (phase 1: tier, task, point) or "itemdReward" (phase 2: event, rune item).</summary>
	public static void ClaimMoonReward(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Hash form = "timedReward".Equals(args.length > 0 ? args[0] : null)
			? CityFields(args, "_ac", "phase", "tier", "task", "pt")
			: CityFields(args, "_ac", "phase", "eid", "itype");
		Post("claimMoonReward.php", form, okFunc, errorFunc);
	}

	public static void ClaimMoonReward(UnityScript.Lang.Array args, Func<HashObject, bool> okFunc, Action<string, string> errorFunc)
	{
		ClaimMoonReward(args, (object)okFunc, (object)errorFunc);
	}

	// The gamble (mystery boxes) and its tokens.

	public static void GetAdvancedGambleInfo(object okFunc, object errorFunc)
	{
		Post("getAdvancedGambleInfo.php", new Hash(), okFunc, errorFunc);
	}

	public static void reqChooseMmbCard(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("chooseMmbCard.php", CityFields(args, "advanced", "price"), okFunc, errorFunc);
	}

	public static void reqGetToken(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getToken.php", CityFields(args, "iid"), okFunc, errorFunc);
	}

	public static void reqGetTokens(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("getTokens.php", CityFields(args, "iid", "count"), okFunc, errorFunc);
	}

	/// <summary>The wheel game: "info" (its prizes, key holes, jackpot and price) or "spin".</summary>
	public static void reqWheelGame(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("wheelGame.php", CityFields(args, "_ac"), okFunc, errorFunc);
	}

	// Mines and the watchtower.

	public static void ReqScanTiles(int x, int y, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Hash form = new Hash();
		form["x"] = x;
		form["y"] = y;
		Post("scanTiles.php", form, okFunc, errorFunc);
	}

	/// <summary>"use" an owned energy item or "buyAndUse" it at cost gems; energy is the client's count.</summary>
	public static void reqAddMineEnergy(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("addMineEnergy.php", CityFields(args, "_ac", "iid", "energy", "cost"), okFunc, errorFunc);
	}

	public static void reqUseHide(UnityScript.Lang.Array args, object okFunc, object errorFunc)
	{
		Post("useHide.php", CityFields(args, "cid"), okFunc, errorFunc);
	}

	#endregion

	#region knights
	// Knights, gear, the campaign, the world boss and marches.

	/// <summary>A form whose fields are named by names, in order, from the values of the array.</summary>
	private static Hash KnightsForm(UnityScript.Lang.Array values, params string[] names)
	{
		Hash form = new Hash();
		for (int i = 0; i < names.Length && i < values.length; i++)
		{
			form[names[i]] = values[i];
		}
		return form;
	}

	/// <summary>The player's gear: every arm, the gear tutorial flag and the rarity from which a sale asks for a typed code.</summary>
	public static void knightGearList(object okFunc)
	{
		Post("knightGearList.php", new Hash(), okFunc, null);
	}

	/// <summary>Saves which arms the knight wears: "arms" holds their unique ids, comma-joined, 0 for an empty slot.</summary>
	public static void KnightGearSave(object knight, object okFunc, object errorFunc)
	{
		dynamic k = knight;
		string arms = string.Empty;
		if (k.Arms != null)
		{
			foreach (dynamic arm in k.Arms)
			{
				arms += (arms.Length > 0 ? "," : string.Empty) + (arm == null ? 0 : (int)arm.PlayerID);
			}
		}
		Post("knightGearSave.php", new Hash { { "kid", (int)k.KnightID }, { "cid", (int)k.CityID }, { "arms", arms } }, okFunc, errorFunc);
	}

	/// <summary>Sets the stones of an arm's skill slots, one stone id per slot in skill order.</summary>
	public static void knightGearMount(int uniqId, int[] ids, object okFunc, object errorFunc)
	{
		Post("knightGearMount.php", new Hash { { "uniqId", uniqId }, { "stones", string.Join(",", ids) } }, okFunc, errorFunc);
	}

	/// <summary>Feeds the arms whose unique ids are listed (comma-joined) to the arm uniqId.</summary>
	public static void knightGearUnlockSkill(int uniqId, string ids, int cityId, object okFunc, object errorFunc)
	{
		Post("knightGearUnlockSkill.php", new Hash { { "uniqId", uniqId }, { "ids", ids }, { "cid", cityId } }, okFunc, errorFunc);
	}

	/// <summary>Locks (lock 1) or unlocks (lock 0) the arm uniqId.</summary>
	public static void ReqGearLockEquip(Hashtable form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("gearLock.php", form, okFunc, errorFunc);
	}

	/// <summary>Sells the arm uniqId of city cid; the answer's "gold" is what it fetched.</summary>
	public static void ReqGearSellEquip(Hashtable form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("gearSell.php", form, okFunc, errorFunc);
	}

	/// <summary>Sells the arms whose unique ids are listed (comma-joined); the answer's "golds" is what they fetched.</summary>
	public static void ReqGearSellEquipBatch(string uniqIds, int cityId, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("gearSellBatch.php", new Hash { { "uniqIds", uniqIds }, { "cid", cityId } }, okFunc, errorFunc);
	}

	/// <summary>Tries to raise the skill level of the arm enUniqId with the hammer item itemId.</summary>
	public static void ReqGearStrengthen(Hashtable form, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("gearStrengthen.php", form, okFunc, errorFunc);
	}

	/// <summary>parms: item, city, knight, and the gems to pay when the item is not owned.</summary>
	public static void reqGeneralExpBoost(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("generalExpBoost.php", KnightsForm(parms, "iid", "cid", "kid", "gems"), okFunc, errorFunc);
	}

	/// <summary>parms: item, city, knight; the item turns the knight into its legendary form.</summary>
	public static void reqUpgradeGeneral(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("upgradeGeneral.php", KnightsForm(parms, "iid", "cid", "kid"), okFunc, errorFunc);
	}

	/// <summary>parms: city, knight, post.</summary>
	public static void reqGeneralAssignJob(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("generalAssignJob.php", KnightsForm(parms, "cid", "kid", "pos"), okFunc, errorFunc);
	}

	/// <summary>parms: knight, city.</summary>
	public static void reqUnassignKnight(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("unassignKnight.php", KnightsForm(parms, "kid", "cid"), okFunc, errorFunc);
	}

	/// <summary>The alliance bosses of the campaign; action is bossList, rewardList, claimReward, resetCD or eliteResetCD.</summary>
	public static void GetAllianceBoss(object okFunc, string action)
	{
		Post("allianceBoss.php", new Hash { { "_ac", action } }, okFunc, null);
	}

	/// <summary>The chapter of the time-limited campaign id, with the player's history and open maps in it.</summary>
	public static void GetPeriodChapterData(int id, object okFunc)
	{
		Post("pvePeriodChapter.php", new Hash { { "id", id } }, okFunc, null);
	}

	/// <summary>The player's open chapters and maps of the normal campaign.</summary>
	public static void GetPVEHistory(object okFunc)
	{
		Post("pveHistory.php", new Hash { { "campaignType", 0 } }, okFunc, null);
	}

	/// <summary>The player's open chapters and maps of the elite campaign.</summary>
	public static void GetPVEHistory_Elite(object okFunc)
	{
		Post("pveHistory.php", new Hash { { "campaignType", 1 } }, okFunc, null);
	}

	/// <summary>parms: the energy potion, and its price in gems when it is not owned.</summary>
	public static void reqAddPVEEnergy(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Hash form = KnightsForm(parms, "iid", "gems");
		form["campaignType"] = 0;
		Post("pveEnergy.php", form, okFunc, errorFunc);
	}

	public static void reqAddElitePVEEnergy(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Hash form = KnightsForm(parms, "iid", "gems");
		form["campaignType"] = 1;
		Post("pveEnergy.php", form, okFunc, errorFunc);
	}

	/// <summary>The player's levels, scores and keys in the maps of a normal chapter.</summary>
	public static void GetChapterHistory(int chapterId, object okFunc)
	{
		Post("pveChapterHistory.php", new Hash { { "chapterId", chapterId }, { "campaignType", 0 } }, okFunc, null);
	}

	public static void GetChapterHistory_Elite(int chapterId, object okFunc)
	{
		Post("pveChapterHistory.php", new Hash { { "chapterId", chapterId }, { "campaignType", 1 } }, okFunc, null);
	}

	/// <summary>The enemy troops of a campaign level.</summary>
	public static void GetPVELevelEnemyInfo(int levelId, int campaignType, object okFunc, object errorFunc)
	{
		Post("pveLevelEnemy.php", new Hash { { "levelId", levelId }, { "campaignType", campaignType } }, okFunc, errorFunc);
	}

	/// <summary>Clears the player's score of a level and puts its boss back to full life.</summary>
	public static void ResetPVEScore(long levelId, Action<HashObject> okFunc)
	{
		Post("pveResetScore.php", new Hash { { "levelId", levelId } }, okFunc, null);
	}

	/// <summary>Opens the map after mapId, whose keys are all collected (a time-limited map also gives its reward).</summary>
	public static void UnlockMap(int mapId, bool isPeriod, Action<HashObject> okFunc)
	{
		Post("pveUnlockMap.php", new Hash { { "mapId", mapId }, { "isPeriod", isPeriod ? 1 : 0 }, { "campaignType", isPeriod ? 2 : 0 } }, okFunc, null);
	}

	public static void UnlockEliteMap(int mapId, bool isPeriod, Action<HashObject> okFunc)
	{
		Post("pveUnlockMap.php", new Hash { { "mapId", mapId }, { "isPeriod", isPeriod ? 1 : 0 }, { "campaignType", 1 } }, okFunc, null);
	}

	/// <summary>Uses a key item (itemId, -1 for none) or buys the keys for gems (gems, -1 for none) on the map mapId (-1: the player's current map).</summary>
	public static void UsePVEKey(int itemId, int gems, int mapId, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("pveUseKey.php", new Hash { { "itemId", itemId }, { "gems", gems }, { "mapId", mapId }, { "campaignType", 0 } }, okFunc, errorFunc);
	}

	public static void UseElitePVEKey(int itemId, int gems, int mapId, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("pveUseKey.php", new Hash { { "itemId", itemId }, { "gems", gems }, { "mapId", mapId }, { "campaignType", 1 } }, okFunc, errorFunc);
	}

	/// <summary>parms: board type (world, alliance, league), map, alliance, page (from 0), page size and the time-limited campaign's id where there is one.</summary>
	public static void reqPVELeaderboardInfo(UnityScript.Lang.Array parms, object okFunc)
	{
		Hash form = KnightsForm(parms, "type", "mapId", "allianceId", "page", "pageSize", "periodId");
		form["campaignType"] = 0;
		Post("pveLeaderboard.php", form, okFunc, null);
	}

	public static void reqPVELeaderboardInfo_Elite(UnityScript.Lang.Array parms, object okFunc)
	{
		Hash form = KnightsForm(parms, "type", "mapId", "allianceId", "page", "pageSize", "periodId");
		form["campaignType"] = 1;
		Post("pveLeaderboard.php", form, okFunc, null);
	}

	/// <summary>A paid cheer for the world boss event; the answer's "slot" is where the wheel stops.</summary>
	public static void RequestWorldBossEncourage_Paid(Action<HashObject> okFunc, Action<string, string> errorFunc, int eventId)
	{
		Post("worldBossEncourage.php", new Hash { { "eventId", eventId }, { "paid", 1 } }, okFunc, errorFunc);
	}

	/// <summary>A cheer paid with the event's item.</summary>
	public static void RequestWorldBossEncourage_Free(Action<HashObject> okFunc, Action<string, string> errorFunc, int eventId)
	{
		Post("worldBossEncourage.php", new Hash { { "eventId", eventId }, { "paid", 0 } }, okFunc, errorFunc);
	}

	/// <summary>Buys one more attack on the world boss.</summary>
	public static void RequestWorldBossBuyChance(Action<HashObject> okFunc, Action<string, string> errorFunc, int eventId)
	{
		Post("worldBossBuyChance.php", new Hash { { "eventId", eventId } }, okFunc, errorFunc);
	}

	/// <summary>Posts a line (eventId, sid, comment, ctype) to the world boss event's board.</summary>
	public static void SendMessageOfWorldBoss(Action<HashObject> okFunc, Action<string, string> errorFunc, Hashtable form)
	{
		Post("worldBossSendMessage.php", form, okFunc, errorFunc);
	}

	/// <summary>The lines of the world boss event's board (eventId, sid) that the player has not had yet, under data.newChats.</summary>
	public static void ReceiveWorldBossMessages(Action<HashObject> okFunc, Action<string, string> errorFunc, Hashtable form)
	{
		Post("worldBossMessages.php", form, okFunc, errorFunc);
	}

	/// <summary>Sends a march; reqVAR is the march menu's form (cid, type, kid, xcoord, ycoord, u&lt;unit&gt; counts, gold, r1..r4...).</summary>
	public static void reqExecuteMarch(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("march.php", reqVAR, okFunc, errorFunc);
	}

	/// <summary>Sends a march on the world boss of the event eventId.</summary>
	public static void RequestAttackWorldBoss(object reqVAR, object okFunc, object errorFunc)
	{
		Post("worldBossMarch.php", reqVAR, okFunc, errorFunc);
	}

	/// <summary>Sends a march on the campaign level levelId; campaignType 0 normal, 1 elite, 2 time-limited.</summary>
	public static void reqExecutePVEMarch(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("pveMarch.php", KnightsMarchForm(reqVAR, 0), okFunc, errorFunc);
	}

	public static void reqExecuteElitePVEMarch(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("pveMarch.php", KnightsMarchForm(reqVAR, 1), okFunc, errorFunc);
	}

	public static void reqExecuteTimePeriodMarch(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("pveMarch.php", KnightsMarchForm(reqVAR, 2), okFunc, errorFunc);
	}

	/// <summary>Sends a march on the alliance boss of a campaign map.</summary>
	public static void reqAllianceBossMarch(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("allianceBossMarch.php", KnightsMarchForm(reqVAR, 0), okFunc, errorFunc);
	}

	public static void reqAllianceBossMarch_Elite(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("allianceBossMarch.php", KnightsMarchForm(reqVAR, 1), okFunc, errorFunc);
	}

	/// <summary>The march form with the campaign type added.</summary>
	private static Hashtable KnightsMarchForm(object reqVAR, int campaignType)
	{
		Hashtable form = reqVAR is IDictionary ? new Hashtable((IDictionary)reqVAR) : new Hashtable();
		form["campaignType"] = campaignType;
		return form;
	}

	/// <summary>Sends a march on an alliance member's personal target.</summary>
	public static void reqAlliancePersonalAttack(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("alliancePersonalAttack.php", reqVAR, okFunc, errorFunc);
	}

	/// <summary>Sends troops to reinforce an ally; force "1" sends them past the ally's reinforcement limit.</summary>
	public static void reqAllianceReinforce(object reqVAR, Action<HashObject> okFunc, Action<string, string> errorFunc)
	{
		Post("allianceReinforce.php", reqVAR, okFunc, errorFunc);
	}

	/// <summary>parms: march.</summary>
	public static void reqFetchMarch(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("fetchMarch.php", KnightsForm(parms, "mid"), okFunc, errorFunc);
	}

	/// <summary>parms: city, march; calls the march back home.</summary>
	public static void reqUndefend(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("undefend.php", KnightsForm(parms, "cid", "mid"), okFunc, errorFunc);
	}

	/// <summary>parms: city, x, y, instant ("true"/"false"), "false", the gems an instant scout costs, its speed-up title.</summary>
	public static void reqScout(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("scout.php", KnightsForm(parms, "cid", "xcoord", "ycoord", "instant", "free", "gems", "title"), okFunc, errorFunc);
	}

	/// <summary>parms: tile, x, y, city.</summary>
	public static void reqWildernessAbandon(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("wildernessAbandon.php", KnightsForm(parms, "tid", "xcoord", "ycoord", "cid"), okFunc, errorFunc);
	}

	/// <summary>parms: tile; the answer lists the troops defending it.</summary>
	public static void reqWildernessView(UnityScript.Lang.Array parms, object okFunc, object errorFunc)
	{
		Post("wildernessView.php", KnightsForm(parms, "tid"), okFunc, errorFunc);
	}

	#endregion

	#region alliance
	// Alliance, mail, chat and the map.

	// Upgrades ("_ac" upgrade) or activates ("_ac" enable) the alliance buff of type "t" for "uap" points at level "clevel".
	public static void AllianceBuff(object form, object okFunc)
	{
		Post("allianceBuff.php", form, okFunc, null);
	}

	// One page ("page") of the alliance's points donation ranking.
	public static void AllianceDonateRank(object form, Action<HashObject> okFunc)
	{
		Post("allianceDonateRank.php", form, okFunc, null);
	}

	// One page ("page") of the ranking of resources sent to alliance members.
	public static void ResourceSendRank(object form, Action<HashObject> okFunc)
	{
		Post("resourceSendRank.php", form, okFunc, null);
	}

	// Asks the alliance to reinforce the city.
	public static void AllianceReinforceRequest(int cityId, object okFunc)
	{
		Hash form = new Hash();
		form["cid"] = cityId;
		Post("allianceReinforceRequest.php", form, okFunc, null);
	}

	// Asks the alliance for resources: res holds gold in slot 0, resources 1 to 4 in slots 1 to 4 and resource 7 in slot 7.
	public static void AllianceResourceRequest(int cityId, long[] res, object okFunc)
	{
		Hash form = new Hash();
		form["cid"] = cityId;
		form["gold"] = res[0];
		for (int i = 1; i <= 4; i++)
		{
			form["resource" + i] = res[i];
		}
		form["resource7"] = res[7];
		Post("allianceResourceRequest.php", form, okFunc, null);
	}

	// The alliance shop: "_ac" list, or buy with "itemId" and "cost".
	public static void AllianceShop(object form, object okFunc)
	{
		Post("allianceShop.php", form, okFunc, null);
	}

	// Claims the player's unclaimed alliance points ("_ac" claimPayment).
	public static void ClaimAlliancePoint(object form, Action<HashObject> okFunc)
	{
		Post("claimAlliancePoint.php", form, okFunc, null);
	}

	// Gives the alliance resources of the city "cid" ("gold", "r1".."r4") for alliance points; the answer holds the new "ext".
	public static void AllianceDonate(object form, Action<HashObject> okFunc)
	{
		Post("allianceDonate.php", form, okFunc, null);
	}

	// Gives the alliance "count" of the donation item "itemId" for alliance points; the answer holds the new "ext".
	public static void AllianceDonateItem(object form, Action<HashObject> okFunc)
	{
		Post("allianceDonateItem.php", form, okFunc, null);
	}

	public static void GetAllianceInfo(int allianceId, Action<HashObject> okFunc, Action<string, string> errorFunc, bool blockUI)
	{
		Hash form = new Hash();
		form["allianceId"] = allianceId;
		Post("getAllianceInfo.php", form, okFunc, errorFunc);
	}

	// param: the searched name and the page.
	public static void reqAllianceGlory(UnityScript.Lang.Array param, Action<HashObject> okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["search"] = param[0];
		form["page"] = param[1];
		Post("allianceGlory.php", form, okFunc, errorFunc);
	}

	public static void reqEditAllianceName(int allianceId, string name, Action<HashObject> okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["allianceId"] = allianceId;
		form["name"] = name;
		Post("editAllianceName.php", form, okFunc, errorFunc);
	}

	public static void UpdateAllianceDes(int allianceId, string description, object okFunc)
	{
		Hash form = new Hash();
		form["allianceId"] = allianceId;
		form["description"] = description;
		Post("updateAllianceDes.php", form, okFunc, null);
	}

	// The level and might a player needs to join the alliance; 0 for none.
	public static void UpdateAllianceMatch(int matchLevel, long matchMight, object okFunc)
	{
		Hash form = new Hash();
		form["matchLevel"] = matchLevel;
		form["matchMight"] = matchMight;
		Post("updateAllianceMatch.php", form, okFunc, null);
	}

	// param: chat type, chatTypeId, then the newest chat ids the player has of channels 1, 2, 3 and 5, then the world id.
	public static void reqGetChat(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["chatType"] = param[0];
		form["chatTypeId"] = param[1];
		form["c1"] = param[2];
		form["c2"] = param[3];
		form["c3"] = param[4];
		form["c5"] = param[5];
		Post("getChat.php", form, okFunc, errorFunc);
	}

	// param as chatData.getChatParams lays it out: the type, -3 for global chat (-5 for the others, which
	// then hold the recipient before the message), the message, 1, the recipient and the world id.
	public static void reqSendChat(UnityScript.Lang.Array param, object okFunc, object errorFunc, string addition)
	{
		int titleIndex = Global.INT32(param[1]) == -3 ? 0 : 1;
		Hash form = new Hash();
		form["chatType"] = param[0];
		form["message"] = param[2 + titleIndex];
		form["to"] = param[4 + titleIndex];
		form["addition"] = addition;
		Post("sendChat.php", form, okFunc, errorFunc);
	}

	// form: "type" detail, "userId" of the other player and "lastChatId", the newest whisper already shown.
	public static void reqGetOne2OneChat(object form, object okFunc, object errorFunc)
	{
		Post("getOne2OneChat.php", form, okFunc, errorFunc);
	}

	// param: the reported user's id, the chat type and the chat id.
	public static void reqReportUser(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["userId"] = param[0];
		form["chatType"] = param[1];
		form["chatId"] = param[2];
		Post("reportUser.php", form, okFunc, errorFunc);
	}

	// param: the action, the box (inbox, sysbox or outbox), the newest id the device holds of that box, and -1.
	public static void reqNewShowList(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["action"] = param[0];
		form["box"] = param[1];
		form["maxId"] = param[2];
		form["count"] = param[3];
		Post("newShowList.php", form, okFunc, errorFunc);
	}

	// param: the newest report id the device holds, then the group and filter type (-1 for none).
	public static void reqNewShowMarchReportsList(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["maxId"] = param[0];
		form["group"] = param[1];
		form["filterType"] = param[2];
		Post("newShowMarchReportsList.php", form, okFunc, errorFunc);
	}

	// param: the recipient's name, the subject, the message and the mail type.
	public static void reqSend(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["to"] = param[0];
		form["subject"] = param[1];
		form["message"] = param[2];
		form["type"] = param[3];
		Post("send.php", form, okFunc, errorFunc);
	}

	// param: inviterId, cityId, type (1 building, 2 research), dataId, dataLv, dataType.
	public static void reqGiveHelp(UnityScript.Lang.Array param, Action<HashObject> okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["inviterId"] = param[0];
		form["cityId"] = param[1];
		form["type"] = param[2];
		form["dataId"] = param[3];
		form["dataLv"] = param[4];
		form["dataType"] = param[5];
		Post("giveHelp.php", form, okFunc, errorFunc);
	}

	// param: the action.
	public static void reqBookmarkInfo(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["action"] = param[0];
		Post("bookmarkInfo.php", form, okFunc, errorFunc);
	}

	// param: the action and the bookmark ids joined by commas.
	public static void reqDelBookmark(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["action"] = param[0];
		form["bookmarkIds"] = param[1];
		Post("delBookmark.php", form, okFunc, errorFunc);
	}

	// param: the action, the tile ids, the names, and three flags (favorite, friendly, hostile) per tile, each joined by commas.
	public static void reqSetBookmarkLocation(UnityScript.Lang.Array param, object okFunc, object errorFunc)
	{
		Hash form = new Hash();
		form["action"] = param[0];
		form["tileIds"] = param[1];
		form["names"] = param[2];
		form["types"] = param[3];
		Post("setBookmarkLocation.php", form, okFunc, errorFunc);
	}

	#endregion
}
