using System;
using UnityEngine;

/// <summary>
/// The blue "next" button of a tutorial step, placed at the element's rect; a click sends the
/// element's action, "next" when the data names none.
/// </summary>
[Serializable]
public class FTEBlueNextButton : SimpleButton
{
	[NonSerialized]
	public static int DefaultWidth = 140;
	[NonSerialized]
	public static int DefaultHeight = 60;

	public FTEBlueNextButton()
	{
	}

	public override void Sys_Constructor()
	{
		base.Sys_Constructor();
		EnableBlueButton(true);
		mystyle.alignment = TextAnchor.MiddleCenter;
	}

	/// <summary>
	/// The data may give only x and y; the button then has its default size.
	/// </summary>
	public virtual void Init(ElementVO evo)
	{
		rect = evo.rect;
		if (rect.width <= 0)
			rect.width = DefaultWidth;
		if (rect.height <= 0)
			rect.height = DefaultHeight;
		clickParam = string.IsNullOrEmpty(evo.action) ? FTEConstant.Action.Next : evo.action;
	}
}
