using System;
using UnityEngine;

/// <summary>
/// The native chat bar that the device shows over the game (on Android through AndroidKeyboard).
/// </summary>
[Serializable]
public class KChatBarMgr
{
	/// <summary>
	/// Closes the chat bar; on other systems there is none to close.
	/// </summary>
	public static void closeChatBar()
	{
		if (RuntimePlatform.Android != Application.platform)
			return;
		AndroidKeyboard.Instance().CloseChatBar();
	}
}
