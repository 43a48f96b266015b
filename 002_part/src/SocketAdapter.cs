/// <summary>
/// The game's end of a push socket over which the server would send notices (SocketCallBacks that
/// MainChrom runs from HandlersQueue every frame) and drive the seed updates. The game opens no
/// such socket: the sign-in answer names only the chat and system sockets (SocketConnect,
/// SysNetMgr), and nothing connects one or says what its notices look like. So HandlersQueue stays
/// empty, and Ready is false: the seed updates run on the game's own timers.
/// </summary>
public class SocketAdapter
{
	public static UnityScript.Lang.Array HandlersQueue = new UnityScript.Lang.Array();

	/// <summary>
	/// Would take the notices that came since the last frame into HandlersQueue; without a push
	/// socket none come.
	/// </summary>
	public static void Update(float deltaTime)
	{
	}

	public static bool Ready()
	{
		return SocketManager.instance.Connected;
	}
}
