using System;

/// <summary>
/// One timed entry of a queue (a build, a research, a training, a march...): when it started and
/// ends, what it is, and how the queue bar shows it (title, time, speed-up button).
/// </summary>
[Serializable]
public class QueueItem : BaseVO
{
	public int id;
	public int cityId;
	public int itemType;
	public string itemName;
	public int level;
	public QueueType classType;

	public long startTime;
	public long endTime;
	//the whole time the entry takes, in seconds
	public long needed;
	public long timeRemaining;

	//a title set here replaces the one the queue bar makes from the name and level
	public string titleStr;
	public bool showTime = true;
	public bool showSpeedUp = true;
	//a caption and an action for the bar's button in place of the speed-up
	public string btnStr;
	public string btnAction;

	//alliance help: helps had and allowed, whether the help request was sent
	public int help_cur;
	public int help_max;
	public bool helpNeedCheck;
	protected bool helpSent;

	public virtual void mergeDataFrom(HashObject src)
	{
		rawData = src;
	}

	public virtual void calcRemainingTime()
	{
		timeRemaining = endTime - GameMain.unixtime();
	}

	/// <summary>
	/// Moves the end to neweta and the start back by the same amount, so the shown duration stays
	/// the same.
	/// </summary>
	public virtual void speed2EndTime(long neweta)
	{
		long newSecs = endTime - neweta;
		endTime = neweta;
		startTime -= newSecs;
		calcRemainingTime();
	}

	public virtual bool willBeRemoveFromBar
	{
		get { return timeRemaining <= 0; }
	}

	//the entry's time is still running
	public virtual bool IsActive
	{
		get { return endTime > GameMain.unixtime(); }
	}

	/// <summary>
	/// Builds and researches may ask the alliance for help, once, while helps are left.
	/// </summary>
	public virtual bool canUseHelp()
	{
		if (classType != QueueType.BuildingQueue && classType != QueueType.ResearchQueue)
			return false;
		return !helpSent && help_cur < help_max && timeRemaining > 0;
	}

	public virtual void helpSended()
	{
		helpSent = true;
		helpNeedCheck = true;
	}
}
