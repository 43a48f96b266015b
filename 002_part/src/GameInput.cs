using System;
using UnityEngine;

/// <summary>
/// Input axes that also come from touches: "Mouse ScrollWheel" is the pinch of two fingers (how
/// much they moved apart since the last call, in hundreds of pixels, positive apart). oldPos1 and
/// oldPos2 are the fingers of the last call; the caller sets them to zero when the pinch ends.
/// </summary>
public class GameInput
{
	public static Vector2 oldPos1 = Vector2.zero;
	public static Vector2 oldPos2 = Vector2.zero;

	public static float GetAxis(string axisName)
	{
		if (axisName != "Mouse ScrollWheel" || Input.touchCount != 2)
		{
			return 0f;
		}
		Vector2 p1 = Input.GetTouch(0).position;
		Vector2 p2 = Input.GetTouch(1).position;
		float value = 0f;
		if (oldPos1 != Vector2.zero || oldPos2 != Vector2.zero)
		{
			value = (Vector2.Distance(p1, p2) - Vector2.Distance(oldPos1, oldPos2)) / 100f;
		}
		oldPos1 = p1;
		oldPos2 = p2;
		return value;
	}
}
