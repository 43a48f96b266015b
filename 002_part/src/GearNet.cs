/*
 * Sends gear requests for knights and arms through one shared instance and applies the replies to
 * the GearManager weaponry. Arms wait in a queue. Update adds Unity's frame delta each call and
 * sends at most one mount request whenever the accumulated time reaches Constant.Gear.NetInterval.
 * Knights wait in a separate queue, and each SaveNow call sends one save. Success replies resync
 * the weaponry. The unlock reply updates the arm's star level and experience. Public callable
 * fields let a menu react to unlock results and knight errors.
 */
using CompilerGenerated;
using fortress;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GearNet
{
	[NonSerialized]
	private static GearNet sInstance = new GearNet();

	/// <summary>
	/// Knights waiting for SaveNow. EnKnightQueue adds each knight only if it is not already
	/// waiting.
	/// </summary>
	private Queue<Knight> knights;

	/// <summary>
	/// Seconds accumulated since the last mount request was sent.
	/// </summary>
	private double time;

	/// <summary>
	/// Arms waiting to be mounted. Update takes one per interval.
	/// </summary>
	private Queue<Arm> mounts;

	public Boo.Lang.ICallable OnUnLockOK;

	public Boo.Lang.ICallable OnUnLockNotOK;

	public Boo.Lang.ICallable OnAfterKnightError;

	public GearNet()
	{
		knights = new Queue<Knight>();
		mounts = new Queue<Arm>();
	}

	public static GearNet Instance()
	{
		return sInstance;
	}

	public virtual void Update()
	{
		time += Time.deltaTime;
		if (!(time < Constant.Gear.NetInterval))
		{
			// Leftover time is dropped rather than carried over. For example, with an interval of
			// 1 and 1.3 accumulated, time becomes 0, not 0.3.
			time = 0f;
			if (!(mounts == null) && mounts.Count > 0)
			{
				Arm arm = mounts.Dequeue();
				// A null arm that is dequeued is discarded and still uses up this interval.
				if (!(arm == null))
				{
					knightGearMount(arm);
				}
			}
		}
	}

	public virtual void SaveNow()
	{
		// Only one knight is saved per call. Any others stay queued for later calls.
		if (!(knights == null) && knights.Count > 0)
		{
			Knight knight = knights.Dequeue();
			if (!(knight == null))
			{
				KnightGearSave(knight);
			}
		}
	}

	public virtual void EnKnightQueue(Knight knight)
	{
		// Contains scans the queue, so a knight that is already waiting is not sent twice.
		if (!knights.Contains(knight))
		{
			knights.Enqueue(knight);
		}
	}

	public virtual void EnMountQueue(Arm arm)
	{
		if (!mounts.Contains(arm))
		{
			mounts.Enqueue(arm);
		}
	}

	public virtual void knightGearList()
	{
		UnityNet.knightGearList(new CompilerGenerated.HashObjectCallable(getArmsListOK));
	}

	private void getArmsListOK(HashObject seed)
	{
		// A nonzero "fte" value turns on the general menu icon.
		ServiceLocator.GetGearSysController().IsShowGeneralMenuIcon = Global.INT32(seed["fte"]) != 0;
		GearManager.RareNotice = Global.INT32(seed["rareNotice"]);
		// Clearing first leaves the weaponry holding only the arms from this reply.
		GearManager.Instance().GearWeaponry.Clear();
		((IParser)GearManager.Instance().GearWeaponry).Parse(seed);
		GearReport.Instance().Init();
	}

	/// <summary>
	/// Asks for the jewels in every arm's sockets ({"data": {"&lt;uniqId&gt;": {"slot1".."slot4"}}}).
	/// </summary>
	public virtual void requestJewelOnGearList()
	{
		UnityNet.reqWWW("gearJewel.php", new Boo.Lang.Hash { { "_ac", "list" } }, new Action<HashObject>(JewelListOK), null);
	}

	private void JewelListOK(HashObject result)
	{
		fortress.Models.Jewel.JewelSocketsManager.Instance().InitWithData(result);
	}

	public virtual void KnightGearSave(Knight knight)
	{
		UnityNet.KnightGearSave(knight, new CompilerGenerated.HashObjectCallable(gearKnightSave), new CompilerGenerated.ErrorCallable(gearKnightUnSave));
	}

	private void gearKnightSave(HashObject seed)
	{
		GearManager.Instance().GearWeaponry.SynSeed();
	}

	private void gearKnightUnSave(string msg, string errorCode)
	{
		if (errorCode != null)
		{
			// The error code picks the message key. For example, "3116" looks up "Error.err_3116".
			// A null code shows nothing.
			string arString = Data.getArString("Error.err_" + errorCode);
			ErrorMgr.instance().PushError(string.Empty, arString);
		}
	}

	private void ClickError()
	{
		// Re-parses the weaponry and then calls the listener with no arguments.
		GearManager.Instance().GearWeaponry.Parse();
		OnAfterKnightError?.Call(new object[0]);
	}

	public virtual void knightGearMount(Arm arm)
	{
		if (!(arm == null) && !(arm.Skills == null))
		{
			int playerID = arm.PlayerID;
			// Collects each skill's stone in skill order. For example, two skills with stones 5
			// and 0 send [5, 0].
			int[] stoneIds = new int[arm.Skills.Count];
			for (int i = 0; i < arm.Skills.Count; i++)
			{
				stoneIds[i] = arm.Skills[i].Stone;
			}
			knightGearMount(playerID, stoneIds);
		}
	}

	private void knightGearMount(int uniqId, int[] ids)
	{
		UnityNet.knightGearMount(uniqId, ids, new CompilerGenerated.HashObjectCallable(MountOK), new CompilerGenerated.ErrorCallable(MountError));
	}

	private void MountOK(HashObject seed)
	{
		GearManager.Instance().GearWeaponry.SynSeed();
	}

	private void MountError(string msg, string errorCode)
	{
		// Restores the weaponry by parsing it again after a failed mount.
		GearManager.Instance().GearWeaponry.Parse();
		if (errorCode.Equals("3116"))
		{
		}
	}

	public virtual void knightGearUnlockSkill(int uniqId, string ids)
	{
		// Failures go to whatever OnUnLockNotOK holds at the time of this call.
		UnityNet.knightGearUnlockSkill(uniqId, ids, GameMain.instance().getCurCityId(), new CompilerGenerated.HashObjectCallable(UnlockOK), OnUnLockNotOK);
	}

	private void UnlockOK(HashObject seed)
	{
		try
		{
			// A reply missing either field changes nothing.
			if (seed["uniqId"] == null || seed["currentExp"] == null)
			{
				return;
			}
			int armId = 0;
			if (seed["uniqId"] != null)
			{
				armId = Global.INT32(seed["uniqId"]);
			}
			Arm arm = GearManager.Instance().GearWeaponry.GetArm(armId);
			if (arm == null)
			{
				return;
			}
			int currentExp = 0;
			if (seed["currentExp"] != null)
			{
				currentExp = Global.INT32(seed["currentExp"]);
			}
			int level = 0;
			if (seed["currentLevel"] != null)
			{
				level = Global.INT32(seed["currentLevel"]);
			}
			Menu curMenu = MenuMgr.getInstance().GetCurMenu();
			// The listener receives the arm's old experience and star level next to the new
			// values, so this call must come before the arm is updated below.
			if (OnUnLockOK != null && (UnityEngine.Object)curMenu != (UnityEngine.Object)null && curMenu.menuName == "ArmMenu")
			{
				OnUnLockOK.Call(new object[] { armId, arm.Experence, currentExp, level, arm.StarLevel });
			}
			if (seed["currentLevel"] != null)
			{
				arm.StarLevel = Global.INT32(seed["currentLevel"]);
			}
			if (seed["currentExp"] != null)
			{
				arm.Experence = Global.INT32(seed["currentExp"]);
			}
			if (seed["toExp"] != null)
			{
				arm.ToExperence = Global.INT32(seed["toExp"]);
			}
			// Tells the enhance tab to refresh after the arm has been updated.
			MenuMgr.getInstance().sendNotification("UpdateEnhanceTab", null);
		}
		catch (Exception ex)
		{
			// The exception is logged and reported to the server, and it is not rethrown.
			Global.Log(ex.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION", null, null, ex.Message + "  0000000000 UnlockOK  ", true);
		}
	}
}
