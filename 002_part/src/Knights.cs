using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// The player's knights of every city by id, read from the seed's "knights"
/// ("city&lt;id&gt;": {"knt&lt;id&gt;": {...}}). A knight read again keeps its object, and with it the
/// arms it wears.
/// </summary>
[Serializable]
public class Knights : IParser
{
	private Dictionary<int, Knight> knights;
	private bool parseValid;

	public Knights()
	{
		knights = new Dictionary<int, Knight>();
	}

	public virtual void Parse(HashObject seed)
	{
		parseValid = false;
		if (seed == null || seed["knights"] == null)
			return;
		Dictionary<int, Knight> read = new Dictionary<int, Knight>();
		foreach (object cityObj in Global.GetObjectValues(seed["knights"]))
		{
			HashObject city = cityObj as HashObject;
			if (city == null)
				continue;
			foreach (object knightObj in Global.GetObjectValues(city))
			{
				HashObject data = knightObj as HashObject;
				if (data == null || data["knightId"] == null)
					continue;
				int id = Global.INT32(data["knightId"]);
				Knight knight;
				if (!knights.TryGetValue(id, out knight))
				{
					knight = new Knight();
					knight.Parse(data);
					AttachArms(knight);
				}
				else
				{
					knight.Parse(data);
				}
				read[id] = knight;
			}
		}
		knights = read;
		parseValid = true;
	}

	public virtual bool IsParseValid()
	{
		return parseValid;
	}

	/// <summary>
	/// A new knight wears the arms the weaponry gives it.
	/// </summary>
	private void AttachArms(Knight knight)
	{
		Weaponry weaponry = GearManager.Instance().GearWeaponry;
		foreach (Arm arm in weaponry.GetArms())
		{
			if (arm.KnightID == knight.KnightID)
				knight.SetArm(arm);
		}
	}

	public virtual Knight GetKnight(int knightId)
	{
		Knight knight;
		knights.TryGetValue(knightId, out knight);
		return knight;
	}

	public virtual Dictionary<int, Knight> GetKnights()
	{
		return knights;
	}

	public virtual void Clear()
	{
		knights.Clear();
	}
}
