/*
 * Manages one client connection to a system server through the shared NetworkManager singleton.
 * Init reads the server address, recreates the network manager with 8192-sized arguments, and
 * subscribes callbacks and message handlers. RegistUser stores the identity that the connected
 * callback later sends as a signup message. Run connects, and Update must be called regularly:
 * after three missed heartbeats or any network error it closes the connection before pumping the
 * network manager.
 */
using System;
using Boo.Lang.Runtime;
using fortress;

[Serializable]
public class SysNetMgr : object
{
	[NonSerialized]
	private static SysNetMgr _instance;

	private int m_serverID;

	private int m_userID;

	private string m_nickName;

	private int m_allianceID;

	/// <summary>
	/// Set on the first Init so later Init calls do not subscribe the events or register the
	/// handlers again.
	/// </summary>
	private bool m_HandlerRegisted;

	private bool m_NeedReconnect;

	[NonSerialized]
	private static string m_IP;

	[NonSerialized]
	private static int m_Port;

	public static SysNetMgr Instance()
	{
		if (RuntimeServices.EqualityOperator(_instance, null))
		{
			_instance = new SysNetMgr();
		}
		return _instance;
	}

	public virtual void Init()
	{
		m_IP = Data.sysServerIP;
		m_Port = Data.sysServerPort;
		NetworkManager.Instance.Close();
		NetworkManager.Instance.Create(8192, 8192);
		if (!m_HandlerRegisted)
		{
			m_HandlerRegisted = true;
			NetworkManager.Instance.OnNetworkConnected += new NetworkConnectedHandler(this.OnNetworkConnected);
			NetworkManager.Instance.OnNetworkMissHeartBeat += new NetworkMissHeartBeatHandler(this.OnNetworkMissHeartBeat);
			NetworkManager.Instance.OnNetworkError += new NetworkErrorHandler(this.OnNetworkError);
			NetworkManager.Instance.RegisterHandler(new MsgHandler());
			NetworkManager.Instance.RegisterHandler(new EventRespHandler());
			NetworkManager.Instance.RegisterHandler(new ErrorHandler());
		}
	}

	/// <summary>
	/// Call this before the connection completes, since OnNetworkConnected reads these fields.
	/// </summary>
	public virtual void RegistUser(int serverID, int userID, string nickName, int allianceID)
	{
		m_serverID = serverID;
		m_userID = userID;
		m_nickName = nickName;
		m_allianceID = allianceID;
	}

	private void OnNetworkConnected(object userData)
	{
		teldalio.signup signup = new teldalio.signup();
		signup.playerid = m_userID;
		signup.nick = m_nickName;
		signup.realmid = m_serverID;
		signup.allianceid = m_allianceID;
		signup.source = 0;
		signup.cver = BuildSetting.CLIENT_VERSION;
		NetworkManager.Instance.Send(signup, "Signup");
	}

	private void OnNetworkMissHeartBeat(int missCount)
	{
		Global.Log("Miss Heart Beat " + missCount.ToString() + " Times.");
		// Counts 1 and 2 only log, while 3 or more flag the connection for closing.
		if (missCount >= 3)
		{
			m_NeedReconnect = true;
		}
	}

	private void OnNetworkError(string from, string errorMessage)
	{
		Global.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Network Error! From: ", from), ", Error Message: "), errorMessage));
		m_NeedReconnect = true;
	}

	public virtual void Run()
	{
		NetworkManager.Instance.Connect(m_IP, m_Port);
	}

	public virtual void Close()
	{
		NetworkManager.Instance.Close();
	}

	public virtual void Update()
	{
		if (m_NeedReconnect)
		{
			// Cleared first so one flagged failure triggers a single Close.
			m_NeedReconnect = false;
			NetworkManager.Instance.Close();
		}
		NetworkManager.Instance.Update();
	}
}
