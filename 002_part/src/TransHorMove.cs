using System;
using UnityEngine;

/// <summary>
/// The sideways transition ("trans_horiz"): the coming menu slides in from the right edge of the
/// screen to its rect, and a leaving menu slides out to the right.
/// </summary>
[Serializable]
public class TransHorMove : Transition
{
	protected override void SlideTo(UIObject menu, Rect origin, float away)
	{
		menu.rect.x = origin.x + away * (UIConstants.SCREEN_WIDTH - origin.x);
	}
}
