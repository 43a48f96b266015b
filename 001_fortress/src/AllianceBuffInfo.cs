/*
 * Holds one alliance buff parsed from a server hash: levels, effect values, costs, upgrade
 * prerequisites and, for temporary buffs, a time window. The constructor and Upgrade read the same
 * keys, so a later server reply refreshes the object in place, while Active only moves the window.
 * Effect, Timer and Seconds compare EndTime with the game clock, so a temporary buff reports zero
 * effect once its window has passed.
 */
using System;
using System.Collections.Generic;
using fortress;

public class AllianceBuffInfo
{
	#region Fields

	private int _effect;
	private string[] _effectTips;
	private string[] _nextEffects;
	
	#endregion

	#region Ctor

	public AllianceBuffInfo(HashObject param, string name, bool temp)
	{
		Name = name;
		Icon = name;
		IsTemp = temp;
		// Start time and activation cost are read only for temporary buffs or the one named "t7";
		// other buffs keep zero for them.
		if (IsTemp || Name == "t7")
		{
			StartTime = Global.INT64(param["bTS"]);
			EndTime = Global.INT64(param["eTS"]);
			ActiveCost = Global.INT64(param["enableCost"]);
		}
		EndTime = Global.INT64(param["eTS"]);
		Sort = Global.INT32(param["sort"]);
		// Effect and NextEffect are set before the tip arrays below because those setters fall
		// back to text built from these values.
		Effect = Global.INT32(param["cEffect"]);
		NextEffect = Global.INT32(param["nEffect"]);
		FullLvl = Global.INT32(param["tLevel"]);
		Category = Global.INT32(param["cate"]);
		Lvl = Global.INT32(param["cLevel"]);
		NextLvlCost = Global.INT64(param["upgradeCost"]);
		Type = Global.INT32(param["type"]);
		var splitChar = new[] { ',' };
		// Splitting with a limit of two keeps any further commas in the second part: "5,up,to"
		// gives ["5", "up,to"].
		EffectTips = param["cEffects"].Value.ToString().Split(splitChar, 2);
		NextEffects = param["nEffects"].Value.ToString().Split(splitChar, 2);

		// When deps or bTypes is absent, earlier prerequisite values stay as they were; when
		// present, UpReqBuffs is replaced by a fresh map.
		if(param["deps"] != null)
		{
			UpReqAlLvl = Global.INT32(param["deps"]["aLevel"]);
			if (param["deps"]["bTypes"] != null)
			{
				var IDs = Global.GetHashObjectKeys(param["deps"]["bTypes"]);
				UpReqBuffs = new Dictionary<string, int>();
				foreach (var id in IDs)
				{
					var v = Global.INT32(param["deps"]["bTypes"][id]);
					UpReqBuffs.Add(id, v);
				}
			}
		}
	}
	
	#endregion

	#region Properties

	public string Name { get; set; }
	public string Icon { get; set; }
	public int FullLvl { get; set; }
	public int Lvl { get; set; }
	public int Sort { get; set; }
	/// <summary>
	/// Remaining seconds as text, or empty once EndTime is not after the current time; EndTime 1000
	/// at time 940 gives "60".
	/// </summary>
	public string Timer { get { if (!IsTemp) throw new NotSupportedException("Only for temporary buff"); if (EndTime <= fortress.GameMainCS.unixtime()) return string.Empty; return string.Format("{0}", EndTime - fortress.GameMainCS.unixtime()); } }
	public Int64 Seconds { get { if (!IsTemp) throw new NotSupportedException("Only for temporary buff"); if (EndTime <= fortress.GameMainCS.unixtime()) return 0; return (EndTime - fortress.GameMainCS.unixtime()); } }
	public int Effect 
	{ 
		get
		{
			// A temporary buff contributes its stored value only while Enable holds; a permanent
			// one always does.
			return ((IsTemp && Enable) || !IsTemp) ? _effect : 0;
		}
		
		set 
		{
			_effect = value;
		} 
	}

	public string EffectTip { get { return _effect.ToString(); } }
	public string[] EffectTips 
	{ 
		get 
		{
			// A missing or one-part array reads as the plain effect number with an empty second
			// part.
			if (_effectTips == null || _effectTips.Length < 2)
			{
				return new[] { EffectTip, string.Empty };
			}
			return _effectTips; 
		} 
		set
		{
			if (value.Length < 2)
			{
				_effectTips = new[] { EffectTip, string.Empty };
			}
			else
			{
				_effectTips = value;
			}
		}
	}
	public int NextEffect { get; set; }
	public string[] NextEffects 
	{
		get
		{
			if (_nextEffects == null || _nextEffects.Length < 2)
			{
				return new[] { NextEffect + string.Empty, string.Empty };
			}
			return _nextEffects;
		}
		set
		{
			if (value.Length < 2)
			{
				_nextEffects = new[] { NextEffect + string.Empty, string.Empty };
			}
			else
			{
				_nextEffects = value;
			}
		}
	}
	public bool IsTemp { get; set; }

	public int UpReqAlLvl { get; set; }
	public Dictionary<string, int> UpReqBuffs { get; private set; }

	public long NextLvlCost { get; set; }
	public long ActiveCost { get; set; }
	public int Category { get; set; }
	public int Type { get; set; }
	public long StartTime { get; set; }
	public long EndTime { get; set; }
	public bool Enable
	{
		get { return fortress.GameMainCS.unixtime() < EndTime; }
	}

	#endregion
	
	#region Methods

	/// <summary>
	/// Refreshes level, effect, cost and prerequisite data from an upgrade reply; Name, Sort and
	/// Category keep their constructor values.
	/// </summary>
	public void Upgrade(HashObject param)
	{
		if (IsTemp || IsTemp || Name == "t7")
		{
			StartTime = Global.INT64(param["bTS"]);
			EndTime = Global.INT64(param["eTS"]);
			ActiveCost = Global.INT64(param["enableCost"]);
		}
		Effect = Global.INT32(param["cEffect"]);
		NextEffect = Global.INT32(param["nEffect"]);
		FullLvl = Global.INT32(param["tLevel"]);
		Lvl = Global.INT32(param["cLevel"]);
		NextLvlCost = Global.INT64(param["upgradeCost"]);
		Type = Global.INT32(param["type"]);
		var splitChar = new[] { ',' };
		EffectTips = param["cEffects"].Value.ToString().Split(splitChar, 2);
		NextEffects = param["nEffects"].Value.ToString().Split(splitChar, 2);

		if (param["deps"] != null)
		{
			UpReqAlLvl = Global.INT32(param["deps"]["aLevel"]);
			if (param["deps"]["bTypes"] != null)
			{
				var IDs = Global.GetHashObjectKeys(param["deps"]["bTypes"]);
				UpReqBuffs = new Dictionary<string, int>();
				foreach (var id in IDs)
				{
					var v = Global.INT32(param["deps"]["bTypes"][id]);
					UpReqBuffs.Add(id, v);
				}
			}
		}
	}

	/// <summary>
	/// Only temporary buffs take the new window and cost; for any other buff the call changes
	/// nothing.
	/// </summary>
	public void Active(HashObject param)
	{
		if (IsTemp)
		{
			StartTime = Global.INT64(param["bTS"]);
			EndTime = Global.INT64(param["eTS"]);
			ActiveCost = Global.INT64(param["enableCost"]);
		}
	}

	#endregion
}
