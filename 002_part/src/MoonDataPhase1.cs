/*
 * Holds the state of the moon process as a lazily created singleton. SyncData fills it from a
 * server hash; the singleton is discarded when the game restarts. CalcRemainingTime is called
 * repeatedly to count down toward the end time, smoothing between whole ticks of GameMain.unixtime
 * with Time.deltaTime. When the end is reached it moves the process from state 1 to state 2, and
 * GetCompleteProcess turns the countdown into a completion fraction.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MoonDataPhase1
{
	[NonSerialized]
	private static MoonDataPhase1 singleton;

	/// <summary>
	/// Read by AcademyBuilding to decide whether the moon tab is shown and updated. No code in this
	/// class sets it.
	/// </summary>
	public bool SystemLock;

	private int type;

	private int cTier;

	private int fTiers;

	private int inProc;

	private int tierId;

	private int taskId;

	/// <summary>
	/// reward and rewardCount are parallel arrays: index i holds an item id and that item's count.
	/// </summary>
	private UnityScript.Lang.Array reward;

	private UnityScript.Lang.Array rewardCount;

	private int ptId;

	private int timeDur_sec;

	private long startTime;

	private long endTime;

	private long createTime;

	private long timeRemaining;

	private long timeNeeded;

	/// <summary>
	/// A fractional countdown to endTime. It is reset to the exact difference whenever unixtime
	/// advances and reduced by Time.deltaTime on each CalcRemainingTime call.
	/// </summary>
	private double timeRemainingMS;

	/// <summary>
	/// The unixtime value seen at the last resync. CalcRemainingTime compares against it to detect
	/// a new tick.
	/// </summary>
	private long lastUnixTime;

	public static MoonDataPhase1 instance()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(MoonDataPhase1.singleton, null))
		{
			MoonDataPhase1.singleton = new MoonDataPhase1();
			if (GameMain.instance() != null)
			{
				// Registering ResetSingleton drops the instance on restart, so the next instance()
				// call builds a fresh one.
				GameMain.instance().resgisterRestartFunc(new CompilerGenerated.ObjectFunctionCallable(MoonDataPhase1.ResetSingleton));
			}
		}
		return MoonDataPhase1.singleton;
	}

	public virtual int Type
	{
		get
		{
			return this.type;
		}
		set
		{
			this.type = value;
		}
	}

	public virtual int CTier
	{
		get
		{
			return this.cTier;
		}
		set
		{
			this.cTier = value;
		}
	}

	public virtual int FTiers
	{
		get
		{
			return this.fTiers;
		}
		set
		{
			this.fTiers = value;
		}
	}

	public virtual int InProc
	{
		get
		{
			return this.inProc;
		}
		set
		{
			this.inProc = value;
		}
	}

	public virtual int TierId
	{
		get
		{
			return this.tierId;
		}
		set
		{
			this.tierId = value;
		}
	}

	public virtual UnityScript.Lang.Array Reward
	{
		get
		{
			return this.reward;
		}
		set
		{
			this.reward = value;
		}
	}

	public virtual UnityScript.Lang.Array RewardCount
	{
		get
		{
			return this.rewardCount;
		}
		set
		{
			this.rewardCount= value;
		}
	}

	public virtual int TaskId
	{
		get
		{
			return this.taskId;
		}
		set
		{
			this.taskId = value;
		}
	}

	public virtual int PtId
	{
		get
		{
			return this.ptId;
		}
		set
		{
			this.ptId = value;
		}
	}

	public virtual int TimeDur_sec
	{
		get
		{
			return this.timeDur_sec;
		}
		set
		{
			this.timeDur_sec = value;
		}
	}

	public virtual long StartTime
	{
		get
		{
			return this.startTime;
		}
		set
		{
			this.startTime = value;
		}
	}

	public virtual long EndTime
	{
		get
		{
			return this.endTime;
		}
		set
		{
			this.endTime = value;
		}
	}

	public virtual long CreateTime
	{
		get
		{
			return this.createTime;
		}
		set
		{
			this.createTime = value;
		}
	}

	public virtual long TimeRemaining
	{
		get
		{
			return this.timeRemaining;
		}
		set
		{
			this.timeRemaining = value;
		}
	}

	public virtual void SyncData(HashObject _data)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_data, null))
		{
			return;
		}
		this.lastUnixTime = GameMain.unixtime();
		// timeRemainingMS is seeded with the span left until the end time; until the
		// next second passes, GetCompleteProcess works from this value.
		this.timeRemainingMS = (double)(fortress.Global.INT64(_data["eTS"]) - GameMain.unixtime());
		this.type = fortress.Global.INT32(_data["type"]);
		this.cTier = fortress.Global.INT32(_data["cTier"]);
		this.fTiers = fortress.Global.INT32(_data["fTiers"]);
		this.inProc = fortress.Global.INT32(_data["inProc"]);
		this.tierId = fortress.Global.INT32(_data["tierId"]);
		this.taskId = fortress.Global.INT32(_data["taskId"]);
		this.ptId = fortress.Global.INT32(_data["ptId"]);
		this.timeDur_sec = fortress.Global.INT32(_data["timeDur_sec"]);
		this.startTime = fortress.Global.INT64(_data["bTS"]);
		this.endTime = fortress.Global.INT64(_data["eTS"]);
		this.createTime = fortress.Global.INT64(_data["cTS"]);
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(this.reward, null))
		{
			this.reward = new UnityScript.Lang.Array();
			this.rewardCount = new UnityScript.Lang.Array();
		}
		else
		{
			this.reward.Clear();
			this.rewardCount.Clear();
		}
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(_data["reward"], null))
		{
			// Each reward entry is a hash whose key is the item id and whose value is a hash
			// holding the count. For example, key "3001" with count 5 appends 3001 to reward and 5
			// to rewardCount. If an entry has several keys, the last one enumerated wins.
			UnityScript.Lang.Array rewards = (UnityScript.Lang.Array)fortress.Global.GetObjectValues(_data["reward"]);
			HashObject hashObject = null;
			for (int i = 0; i < rewards.length; i++)
			{
				hashObject = (rewards[i] as HashObject);
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject, null))
				{
					continue;
				}
				string itemIdText = null;
				string countText = null;
				IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(hashObject.Table);
				while (enumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
					itemIdText = dictionaryEntry.Key.ToString();
					UnityScript.Lang.UnityRuntimeServices.Update(enumerator, dictionaryEntry);
					HashObject countData = dictionaryEntry.Value as HashObject;
					UnityScript.Lang.UnityRuntimeServices.Update(enumerator, dictionaryEntry);
					if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(countData, null))
					{
						countText = countData.Value.ToString();
					}
				}
				long itemId = fortress.Global.INT64(itemIdText);
				int count = fortress.Global.INT32(countText);
				this.rewardCount.Add(count);
				this.reward.Add(itemId);
			}
		}
		// timeNeeded is the full duration used as the denominator in GetCompleteProcess.
		this.timeNeeded = this.endTime - this.startTime;
		this.timeRemaining = this.endTime - GameMain.unixtime();
	}

	public virtual float GetCompleteProcess()
	{
		// CalcRemainingTime clamps timeRemaining at zero. This early return therefore applies only
		// to a negative value set by SyncData or the setter.
		if (this.timeRemaining < 0L)
		{
			return 1f;
		}
		// Example: start 1000, end 1600 and timeRemainingMS 150 give 1 - 150/600 = 0.75.
		return (float)(1.0 - this.timeRemainingMS / Convert.ToDouble(this.timeNeeded));
	}

	public virtual void CalcRemainingTime()
	{
		// Resyncs only when the clock has moved to a new tick. Between ticks, the deltaTime
		// subtraction below lets the value fall smoothly.
		if (GameMain.unixtime() > this.lastUnixTime)
		{
			this.lastUnixTime = GameMain.unixtime();
			this.timeRemainingMS = (double)(this.endTime - GameMain.unixtime());
		}
		this.timeRemainingMS -= (double)UnityEngine.Time.deltaTime;
		this.timeRemaining = this.endTime - GameMain.unixtime();
		if (this.timeRemaining <= 0L)
		{
			this.timeRemaining = 0L;
			// Reaching the end moves a running process (state 1) to state 2.
			// AcademyBuilding.OnPush opens the moon tab in that state.
			if (this.inProc == 1)
			{
				this.InProc = 2;
			}
		}
	}

	[Boo.Lang.DuckTyped]
	internal static object ResetSingleton()
	{
		MoonDataPhase1 obj = null;
		MoonDataPhase1.singleton = null;
		return obj;
	}
}
