using System;
using fortress;

/// <summary>
/// The wheel game's time from the seed's "wheelgame" ({ "startTime", "endTime" }, unix seconds):
/// the game is open from its start to its end; a seed without it has no wheel game.
/// </summary>
[Serializable]
public class WheelGameDataProvider
{
	[NonSerialized]
	private static WheelGameDataProvider instance;

	public long startTime;

	public long endTime;

	public static WheelGameDataProvider GetInstance()
	{
		if (instance == null)
			instance = new WheelGameDataProvider();
		return instance;
	}

	/// <summary>
	/// Takes the seed's "wheelgame"; null (no wheel game) closes it.
	/// </summary>
	public virtual void UpdateBySeed(HashObject wheelGame)
	{
		if (wheelGame == null)
		{
			startTime = 0;
			endTime = 0;
			return;
		}
		startTime = Global.INT64(wheelGame["startTime"]);
		endTime = Global.INT64(wheelGame["endTime"]);
	}

	public virtual bool IsWheelGameEnabled
	{
		get
		{
			long now = GameMainCS.unixtime();
			return endTime > 0 && startTime <= now && now < endTime;
		}
	}

	/// <summary>
	/// The time left until the game ends, short ("5m14s"), with days when showDays; 0 once it has
	/// ended.
	/// </summary>
	public virtual string TimeLeftStr(bool showDays)
	{
		long left = endTime - GameMainCS.unixtime();
		return Global.timeFormatShortStr(left > 0 ? left : 0, showDays);
	}
}
