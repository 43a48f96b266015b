using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using fortress.Models.Jewel;
using fortress.Views.Jewel;

/// <summary>
/// The player's arms by unique id, read from the gear list answer ("arms": {"&lt;uniqId&gt;": arm}).
/// The answer is kept: Parse() reads it again (dropping changes the server refused) and SynSeed()
/// writes the arms back into it once the server took a change. Worn arms sit in their knights'
/// slots.
/// </summary>
[Serializable]
public class Weaponry : IParser
{
	private Dictionary<int, Arm> arms;
	private HashObject seed;
	private bool parseValid;

	public Weaponry()
	{
		arms = new Dictionary<int, Arm>();
	}

	public virtual void Parse(HashObject data)
	{
		parseValid = false;
		if (data == null)
			return;
		seed = data;
		GearManager.Instance().ParseSettings(data);
		Parse();
	}

	/// <summary>
	/// Reads the kept gear list again.
	/// </summary>
	public virtual void Parse()
	{
		if (seed == null)
			return;
		Clear();
		if (seed["arms"] != null)
		{
			foreach (object item in Global.GetObjectValues(seed["arms"]))
			{
				Arm arm = new Arm();
				arm.Parse(item as HashObject);
				if (arm.IsParseValid())
					arms[arm.PlayerID] = arm;
			}
		}
		foreach (Arm arm in arms.Values)
			Attach(arm);
		parseValid = true;
	}

	public virtual bool IsParseValid()
	{
		return parseValid;
	}

	/// <summary>
	/// Writes the arms as they are now into the kept gear list.
	/// </summary>
	public virtual void SynSeed()
	{
		if (seed == null)
			seed = new HashObject();
		HashObject list = new HashObject();
		foreach (Arm arm in arms.Values)
			list[arm.PlayerID.ToString()] = arm.ToHashObject();
		seed["arms"] = list;
	}

	/// <summary>
	/// Drops every arm, and takes them off their knights.
	/// </summary>
	public virtual void Clear()
	{
		foreach (Knight knight in GearManager.Instance().GearKnights.GetKnights().Values)
			knight.ClearArms();
		arms.Clear();
	}

	private void Attach(Arm arm)
	{
		if (arm.KnightID == 0)
			return;
		Knight knight = GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		if (knight != null)
			knight.SetArm(arm);
	}

	public virtual void AddArm(Arm arm)
	{
		if (arm == null)
			return;
		arms[arm.PlayerID] = arm;
		Attach(arm);
	}

	public virtual void RemoveArm(Arm arm)
	{
		if (arm == null)
			return;
		arms.Remove(arm.PlayerID);
		Knight knight = GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		if (knight != null)
			knight.RemoveArm(arm);
		if (seed != null && seed["arms"] != null)
			seed["arms"].Remove(arm.PlayerID.ToString());
	}

	public virtual Arm GetArm(int playerId)
	{
		Arm arm;
		arms.TryGetValue(playerId, out arm);
		return arm;
	}

	/// <summary>
	/// Every arm, in a list of the caller's own.
	/// </summary>
	public virtual List<Arm> GetArms()
	{
		return new List<Arm>(arms.Values);
	}

	/// <summary>
	/// The first arm of the kind gdsId; null when the player has none.
	/// </summary>
	public virtual Arm GetArmsByGId(int gdsId)
	{
		foreach (Arm arm in arms.Values)
		{
			if (arm.GDSID == gdsId)
				return arm;
		}
		return null;
	}

	/// <summary>
	/// The arms of the kind gdsId; without includeUsed, only those free to hand in (neither worn
	/// nor locked).
	/// </summary>
	public virtual List<Arm> GetAllArmsByGId(int gdsId, bool includeUsed)
	{
		List<Arm> result = new List<Arm>();
		foreach (Arm arm in arms.Values)
		{
			if (arm.GDSID != gdsId)
				continue;
			if (!includeUsed && (arm.IsArmed || arm.Locked))
				continue;
			result.Add(arm);
		}
		return result;
	}

	/// <summary>
	/// The arms of a gear category (ArmType.Weapon: of every category), best first: rarity, stars,
	/// strengthen level, then kind and id.
	/// </summary>
	public virtual List<Arm> GetSortArmsByType(int category)
	{
		List<Arm> result = new List<Arm>();
		foreach (Arm arm in arms.Values)
		{
			if (IsOfType(arm, category))
				result.Add(arm);
		}
		result.Sort(CompareBestFirst);
		return result;
	}

	/// <summary>
	/// The arms that can be fed to the current one: of the category, neither locked nor worn, and
	/// not the current arm itself.
	/// </summary>
	public virtual List<Arm> GetUnlockedNotArmedNotCurrentArms(int category, Arm current)
	{
		List<Arm> result = new List<Arm>();
		foreach (Arm arm in arms.Values)
		{
			if (arm.Locked || arm.IsArmed || arm == current || !IsOfType(arm, category))
				continue;
			result.Add(arm);
		}
		result.Sort(CompareBestFirst);
		return result;
	}

	/// <summary>
	/// Whether a jewel sits in one of the arm's sockets (such an arm cannot be sold).
	/// </summary>
	public virtual bool CheckArmJewl(int playerId)
	{
		int[] sockets = JewelSocketsManager.Instance().GetJewelSockets(playerId);
		foreach (int socket in sockets)
		{
			if (JewelCommonLogic.IsJewelSocketEmbeded(socket))
				return true;
		}
		return false;
	}

	private static bool IsOfType(Arm arm, int category)
	{
		return category == (int)ArmType.Weapon || arm.Category == category;
	}

	private static int CompareBestFirst(Arm a, Arm b)
	{
		if (a.Rare != b.Rare)
			return b.Rare - a.Rare;
		if (a.StarLevel != b.StarLevel)
			return b.StarLevel - a.StarLevel;
		if (a.SkillLevel != b.SkillLevel)
			return b.SkillLevel - a.SkillLevel;
		if (a.GDSID != b.GDSID)
			return a.GDSID - b.GDSID;
		return a.PlayerID - b.PlayerID;
	}
}
