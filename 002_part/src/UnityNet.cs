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

	#endregion
}
