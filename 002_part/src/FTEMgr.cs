using System;
using UnityEngine;

/// <summary>
/// The first-time tutorial of a new player (the step-by-step guide of the immediate-mode GUI; see
/// FTEMgrImpl). The statics tell the rest of the game about it without the manager: whether it
/// runs, whether this player began it on this device, whether a tutorial was finished here before.
/// </summary>
[Serializable]
public abstract class FTEMgr : IEventHandler
{
	// The device id chosen at the first start (Prelude), reused by later logins; a restart clears
	// it.
	[NonSerialized]
	public static string MobileID;

	[NonSerialized]
	protected static bool running = false;

	// A tutorial was finished on this device (by any player).
	[NonSerialized]
	public static string FinishedKey = "FTE_FINISHED";

	/// <summary>
	/// The PlayerPrefs key of the step a player reached in a world.
	/// </summary>
	public static string StepKey(int tvuid, int worldid)
	{
		return "FTE_STEP_" + tvuid + "_" + worldid;
	}

	public static bool isUserStartFTE(int tvuid, int worldid)
	{
		return PlayerPrefs.HasKey(StepKey(tvuid, worldid));
	}

	public static bool isFTERuning()
	{
		return running;
	}

	// Who does the tutorial a second time on this device may skip it.
	public static bool isUserDidSecondFTE()
	{
		return PlayerPrefs.GetInt(FinishedKey, 0) > 0;
	}

	// A restart of the game stops the tutorial; the next login decides again.
	public static void restartSetFTE()
	{
		running = false;
	}

	public abstract bool isFinished { get; }
	public abstract bool isForbiddenMenuMgrEvent { get; }
	public abstract bool isAllowContentTouch { get; }

	public abstract void PreInit();
	public abstract void Init();
	public abstract void firstInitStep();
	public abstract void startFTE();
	public abstract bool isCurrentCompleteFTE();
	public abstract void showFTENext(int step);
	public abstract void hideFTE(int step);
	public abstract void checkNextFTE(params int[] steps);
	public abstract void Update();
	public abstract void FixedUpdate();
	public abstract void Draw();
	public abstract void handleItemAction(string action, object @params);
}
