using System;
using UnityEngine;

/// <summary>
/// Input helpers: the filters of the map-coordinate fields (1 to MAP_MAX) and the point touched.
/// </summary>
public class InputUtil
{
	public static int MAP_MIN = 1;
	public static int MAP_MAX = 800;

	/// <summary>
	/// While typing a coordinate: digits only, and a number above MAP_MAX becomes MAP_MAX
	/// ("950" gives "800"); an empty text stays empty.
	/// </summary>
	public static string MapLocationInputHandler(string oldStr, string newStr)
	{
		string digits = InputText.FilterInputForNumber(oldStr, newStr);
		if (digits.Length == 0)
		{
			return digits;
		}
		long v;
		if (!long.TryParse(digits, out v) || v > MAP_MAX)
		{
			return MAP_MAX.ToString();
		}
		return v.ToString();
	}

	/// <summary>
	/// When a coordinate is entered: the number kept between MAP_MIN and MAP_MAX (an empty or
	/// non-numeric text gives MAP_MIN).
	/// </summary>
	public static string MapLocationInputFinishHandler(string input)
	{
		long v;
		if (!long.TryParse(input, out v) || v < MAP_MIN)
		{
			return MAP_MIN.ToString();
		}
		if (v > MAP_MAX)
		{
			return MAP_MAX.ToString();
		}
		return v.ToString();
	}

	/// <summary>
	/// The point of the first finger (or the mouse) in GUI coordinates (top-left origin).
	/// </summary>
	public static Vector2 GetSingleTouch()
	{
		Vector2 p;
		if (Input.touchCount > 0)
		{
			p = Input.GetTouch(0).position;
		}
		else
		{
			p = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
		return new Vector2(p.x, Screen.height - p.y);
	}
}
