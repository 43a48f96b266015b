using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// A group of GUI objects drawn inside its rect: first its background, then the parts set in the
/// prefab (component), then the ones added at run time (addUIObject), each in order.
/// </summary>
[Serializable]
public class ComposedUIObj : UIObject
{
	public UIObject[] component = new UIObject[0];

	[NonSerialized]
	protected UnityScript.Lang.Array newComponent = new UnityScript.Lang.Array();

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		prot_calcScreenRect();
		Color old = BeginAlpha();
		GUI.BeginGroup(rect);
		DrawBackGround();
		DrawComponents();
		GUI.EndGroup();
		GUI.color = old;
		return -1;
	}

	// Shows the group.
	public virtual void show()
	{
		SetVisible(true);
	}

	// Drawn under the parts; a composed object has no background of its own.
	public virtual void DrawBackGround()
	{
	}

	protected virtual void DrawComponents()
	{
		for (int i = 0; i < component.Length; i++)
		{
			if (component[i] != null)
			{
				component[i].Draw();
			}
		}
		for (int i = 0; i < newComponent.length; i++)
		{
			UIObject obj = newComponent[i] as UIObject;
			if (obj != null)
			{
				obj.Draw();
			}
		}
	}

	/// <summary>
	/// Draws the visible parts one after the other from the top-left of the rect, each moved to
	/// follow the one before: in a column when vertical, else in a row. Hidden parts take no
	/// room.
	/// </summary>
	public virtual void AutoPositionDraw(bool vertical)
	{
		if (!visible)
		{
			return;
		}
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		DrawBackGround();
		float pos = 0;
		foreach (UIObject obj in AllParts())
		{
			if (obj == null || !obj.isVisible())
			{
				continue;
			}
			if (vertical)
			{
				obj.rect.y = pos;
				pos += obj.rect.height;
			}
			else
			{
				obj.rect.x = pos;
				pos += obj.rect.width;
			}
			obj.Draw();
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Places the visible added parts one below the other from the top; the group is as tall as they are.
	/// </summary>
	public virtual void AutoLayout()
	{
		float y = 0;
		for (int i = 0; i < newComponent.length; i++)
		{
			UIObject obj = newComponent[i] as UIObject;
			if (obj == null || !obj.isVisible())
			{
				continue;
			}
			obj.rect.y = y;
			y += obj.rect.height;
		}
		rect.height = y;
	}

	protected System.Collections.Generic.IEnumerable<UIObject> AllParts()
	{
		for (int i = 0; i < component.Length; i++)
		{
			yield return component[i];
		}
		for (int i = 0; i < newComponent.length; i++)
		{
			yield return newComponent[i] as UIObject;
		}
	}

	public virtual void addUIObject(UIObject obj)
	{
		newComponent.Add(obj);
	}

	public virtual void addUIObjectAt(UIObject obj, int index)
	{
		if (index < 0 || index > newComponent.length)
		{
			newComponent.Add(obj);
		}
		else
		{
			newComponent.Splice(index, 0, obj);
		}
	}

	public virtual void removeUIObjectAt(int index)
	{
		if (index >= 0 && index < newComponent.length)
		{
			newComponent.RemoveAt(index);
		}
	}

	public virtual UnityScript.Lang.Array getUIObject()
	{
		return newComponent;
	}

	public virtual UIObject getUIObjectAt(int index)
	{
		if (index < 0 || index >= newComponent.length)
		{
			return null;
		}
		return newComponent[index] as UIObject;
	}

	/// <summary>
	/// Takes the added parts away (they are not destroyed: callers add the same objects again).
	/// </summary>
	public virtual void clearUIObject()
	{
		newComponent.Clear();
	}

	// The part whose game object has the given name, or null.
	public virtual UIObject getChildByID(string id)
	{
		foreach (UIObject obj in AllParts())
		{
			if (obj != null && obj.name == id)
			{
				return obj;
			}
		}
		return null;
	}

	public override void OnClear()
	{
		foreach (UIObject obj in AllParts())
		{
			if (obj != null)
			{
				obj.OnClear();
			}
		}
	}
}
