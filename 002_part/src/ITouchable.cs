using System;
using UnityEngine;

/// <summary>
/// Something GestureManager can hit: its rect on screen, a name and a z-order (higher first), and
/// the function it calls each time it is drawn so the manager counts it as active.
/// </summary>
public interface ITouchable
{
	Rect GetAbsoluteRect();

	string GetName();

	bool IsVisible();

	object GetTag();

	int GetZOrder();

	void SetTouchableActiveFunction(MulticastDelegate Activated);
}
