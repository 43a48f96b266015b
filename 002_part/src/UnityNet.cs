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

	#endregion

	#region city
	// The city and its economy: buildings, research, troops, items, shop, quests, events, mini-games.

	#endregion

	#region knights
	// Knights, gear, the campaign, the world boss and marches.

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
