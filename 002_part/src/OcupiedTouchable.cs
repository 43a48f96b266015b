using System;
using UnityEngine;

/// <summary>
/// An invisible area that takes gestures: drawn each frame at rect so the gesture manager counts
/// it as present there, with a name and a z-order that tell it from the other touchables, and a
/// tag for the object it stands for.
/// </summary>
[Serializable]
public class OcupiedTouchable : UIObject
{
	public new object tag;

	public override object GetTag()
	{
		return tag;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		return -1;
	}
}
