using System;
using System.Collections;

/// <summary>
/// Commands for the server's push socket (see SocketAdapter), such as the request for the details
/// of a player who applied to join the alliance (Global.AllianceApplyInfo). The game opens no push
/// socket, so Connected stays false and a command is dropped with a log line, as SocketConnect
/// drops a chat line while its socket is down.
/// </summary>
[Serializable]
public class SocketManager
{
	public static SocketManager instance = new SocketManager();

	public bool Connected;

	public virtual void Send(Hashtable msg)
	{
		fortress.Global.Log("SocketManager: no push socket, command " + msg["cmd"] + " not sent");
	}
}
