/*
 * Holds static network settings for the client and builds the authentication query string that is
 * saved in PlayerPrefs. InitPlayerPrefs reads mobileId and platformId together with optional
 * account ids from Data, and changeMobileId replaces the id and rebuilds the stored string, so the
 * saved value reflects state only as of the last rebuild. getSelectedServer looks up the
 * selectedServer entry in debugServers and joins its sub-domain and main domain into one server
 * address.
 */
using fortress;
using UnityEngine;
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace fortress
{
[System.Serializable]
public class JsonFxResponse<T>
{
    [JsonFx.Json.JsonName("data")]
    public T data;
    [JsonFx.Json.JsonName("ok")]
    public bool ok;

	public JsonFxResponse() {}
}

public class SELSARENNet
{	
	protected static string constMdValue;
	protected static MonoBehaviour monoBehaviour;
	protected static string mobileId;
	
	protected static int IPHONE_PLATFORM_ID = 201;
	protected static int GOOGLEPLAY_PLATFORM_ID = 203;
	protected static int AMAZON_PLATFORM_ID = 204;
	/// <summary>
	/// Static initialisers run in textual order, so IPHONE_PLATFORM_ID already holds 201 here and
	/// platformId starts at 201.
	/// </summary>
	protected static int platformId = IPHONE_PLATFORM_ID;


	protected static string STATIC_KEY = "YOUR_STATIC_KEY";

	public static string NET_ERROR = "NET_ERROR";
	protected static bool exceptionOccurred = false;
	protected static bool reportNormalErrorToServer = true;
	protected static long gameNumber;

	public static float TIME_OUT_DURATION = 90;
	
	protected static string baseUrl = string.Empty;
	protected static int worldId = 0;
	public static string URL_US_OFFICIAL = "product";
	protected static System.Collections.Hashtable debugServers = new System.Collections.Hashtable();
	protected static string selectedServer;


	public static void InitPlayerPrefs()
	{	
		// Both gver and vcs carry the client version; with mobile id m1 the string starts
		// mobileid=m1&platformid=201&gver= followed by that version.
		string authVar = "mobileid="+mobileId+
				"&platformid="+platformId+
				"&gver="+BuildSetting.CLIENT_VERSION+
				"&vcs="+BuildSetting.CLIENT_VERSION;


		// Each optional parameter is appended only when Data holds a value: a non-zero id here,
		// and a non-empty string for the two below.
		if (Data.Instance().getPrivetorId() != 0)
		{
			authVar += "&privetor_id=" + Data.Instance().getPrivetorId();
		}

		if (!string.IsNullOrEmpty(Data.Instance().GetGameCenterPlayerId_Binded()))
		{
			authVar += "&gcuid=" + Data.Instance().GetGameCenterPlayerId_Binded();
		}

		if (!string.IsNullOrEmpty(Data.Instance().getNaid()))
		{
			authVar += "&naid=" + Data.Instance().getNaid();
		}

		
		//save fbtoken access_token
		PlayerPrefs.SetString("FB_TOKEN", "access_token");
		
		PlayerPrefs.SetString("AUTH_VAR", authVar);
	}
	
	public static void changeMobileId(string mid)
	{
		// An empty id is ignored, leaving both mobileId and the stored auth string unchanged.
		if(mid.Length > 0)
		{
			mobileId = mid;
			InitPlayerPrefs();
		}
	}
	
	public static string getSelectedServer()
	{
		// selectedServer must be a key of debugServers whose value is a Hashtable with subDomain
		// and mainDomain entries; a missing key yields null here and the next line throws.
		Hashtable serverInfo = (Hashtable) debugServers[selectedServer];
		string subDomain = serverInfo["subDomain"].ToString();
		string mainDomain = serverInfo["mainDomain"].ToString();
		
		// The parts are joined with no separator, so any dot between them must already be part of
		// one of the two values.
		string serverURL = subDomain + mainDomain;
		
		return serverURL;
	}
}
}
