using System;

/// <summary>
/// A chat sender seen so far: SocketConnect keeps one per user id to find whisper targets by name.
/// </summary>
[Serializable]
public class ChatPlayer
{
	public int userID;

	public string userName;
}
