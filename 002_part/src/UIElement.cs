using System;
using UnityEngine;

/// <summary>
/// A GUI object of the tutorial views and simple widgets, also made with new and Sys_Constructor
/// (without a game object) by the element factory; it can be placed on a point of the camera's
/// view.
/// </summary>
[Serializable]
public class UIElement : UIObject
{
	public UIElement()
	{
	}

	// The script constructor: the field values of a new element.
	public virtual void Sys_Constructor()
	{
		visible = true;
		alpha = 1f;
	}

	/// <summary>
	/// Places the element on a point of the camera's view: centred on cx, its bottom at by.
	/// </summary>
	public virtual void focusCamera(float cx, float by)
	{
		rect.x = cx - rect.width / 2;
		rect.y = by - rect.height;
	}
}
