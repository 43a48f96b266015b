using System;
using UnityEngine;
using fortress;

/// <summary>
/// The blue light bonus of a paying player, from the seed's "blueLight" ({ level, cur, max }): cur
/// of the max gems of the level are paid for; reaching max gives the level's chest. The main chrome
/// shows its icon until the player opens it from there, then not again for that level.
/// </summary>
[Serializable]
public class BlueLightData
{
	public int level;

	public long cur;

	public long max;

	/// <summary>
	/// Set once the player opened the blue light from the main chrome: its icon is hidden.
	/// </summary>
	public bool hide_flag;

	private const string OPENED_LEVEL_KEY = "blueLightOpenedLevel";

	/// <summary>
	/// Reads the seed's "blueLight"; a seed without it has no bonus. The icon stays hidden for a
	/// level already opened from the main chrome.
	/// </summary>
	public virtual void init(HashObject seed)
	{
		HashObject blueLight = seed == null ? null : seed["blueLight"];
		if (blueLight == null)
		{
			level = 0;
			cur = 0;
			max = 0;
		}
		else
		{
			level = Global.INT32(blueLight["level"]);
			cur = Global.INT64(blueLight["cur"]);
			max = Global.INT64(blueLight["max"]);
		}
		hide_flag = max > 0 && PlayerPrefs.GetInt(OPENED_LEVEL_KEY + Datas.instance().tvuid(), -1) == level;
	}

	/// <summary>
	/// Whether the main chrome shows the icon: a bonus to fill that was not opened from there yet.
	/// </summary>
	public virtual bool showIcon
	{
		get
		{
			return max > 0 && cur < max && !hide_flag;
		}
	}

	/// <summary>
	/// Remembers that the player opened this level's blue light from the main chrome.
	/// </summary>
	public virtual void openWithMainChrome()
	{
		PlayerPrefs.SetInt(OPENED_LEVEL_KEY + Datas.instance().tvuid(), level);
		PlayerPrefs.Save();
	}
}
