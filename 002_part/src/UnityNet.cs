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
		if (!debugServers.ContainsKey(serverId))
		{
			DebugServers();
		}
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
	public static string localError(string errorCode, string errorMsg, object feedback)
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
		monoBehaviour.StartCoroutine(Request(url, baseUrl + url, wwwForm, okFunc, errorFunc));
	}

	private static IEnumerator Request(string name, string url, WWWForm form, object okFunc, object errorFunc)
	{
		WWW www = new WWW(url, form);
		float deadline = Time.realtimeSinceStartup + TIME_OUT_DURATION;
		while (!www.isDone && Time.realtimeSinceStartup < deadline)
		{
			yield return null;
		}
		HashObject result = null;
		string error = !www.isDone ? "timeout" : www.error;
		if (error == null)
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

	#endregion

	#region knights
	// Knights, gear, the campaign, the world boss and marches.

	#endregion

	#region alliance
	// Alliance, mail, chat and the map.

	#endregion
}
