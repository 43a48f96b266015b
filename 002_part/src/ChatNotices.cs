using System;
using Array = UnityScript.Lang.Array;

/// <summary>
/// The notices of the chat's notice row, read from the seed's "chatSales" (see
/// saleNotices.ReadNotices). The row shows one at a time, each for its own seconds, then the next.
/// </summary>
[Serializable]
public class ChatNotices
{
	[NonSerialized]
	private static ChatNotices singleton;
	protected Array notices = new Array();
	protected int current;
	protected float shownTime;

	public static ChatNotices instance()
	{
		if (singleton == null)
		{
			singleton = new ChatNotices();
			GameMain.instance().resgisterRestartFunc(new DelegateCallable(new Action(delegate { singleton = null; })));
		}
		return singleton;
	}

	public virtual void InitChatNotices()
	{
		notices = saleNotices.ReadNotices(GameMain.instance().getSeed()["chatSales"], () => new Notice());
		current = 0;
		shownTime = 0;
	}

	public virtual Array GetNoticesList()
	{
		return notices;
	}

	public virtual Notice GetCurrentNotice()
	{
		return notices.length > 0 ? notices[current % notices.length] as Notice : null;
	}

	/// <summary>
	/// Moves on to the next notice once the current one has been shown for its seconds.
	/// </summary>
	public virtual void Update(float deltaTime)
	{
		Notice notice = GetCurrentNotice();
		if (notice == null)
			return;
		shownTime += deltaTime;
		if (shownTime >= notice.Seconds)
		{
			shownTime = 0;
			current = (current + 1) % notices.length;
		}
	}
}
