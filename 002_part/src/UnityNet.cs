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

	#endregion
}
