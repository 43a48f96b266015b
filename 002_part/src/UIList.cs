using System;
using UnityEngine;

/// <summary>
/// A column of items that grows with them: each AddItem stacks the item under the last one and
/// the list's rect takes in its height, downwards when growDown is set, else upwards (the bottom
/// edge stays where it was). rectFixed keeps the rect the list had at Init, before any item.
/// </summary>
[Serializable]
public class UIList : UIObject
{
	public bool growDown = false;
	public UnityScript.Lang.Array items = new UnityScript.Lang.Array();
	public Rect rectFixed;
	protected bool hidden = false;

	public override void Init()
	{
		rectFixed = rect;
		items = new UnityScript.Lang.Array();
		hidden = false;
	}

	public virtual void Init(UIObject parent)
	{
		Init();
	}

	public virtual void AddItem(UIObject item)
	{
		items.Push(item);
		RefreshPos();
	}

	public virtual int GetItemsCnt()
	{
		return items.length;
	}

	public override void Clear()
	{
		items.Clear();
		rect = rectFixed;
	}

	/// <summary>
	/// Stacks the items from the top of the list and sizes rect to hold them all.
	/// </summary>
	public virtual void RefreshPos()
	{
		rect = rectFixed;
		float y = 0;
		for (int i = 0; i < items.length; i++)
		{
			UIObject item = items[i] as UIObject;
			item.rect.y = y;
			y += item.rect.height;
		}
		if (!growDown)
			rect.y -= y;
		rect.height += y;
	}

	public virtual void ShowAll()
	{
		RefreshPos();
		hidden = false;
	}

	public virtual void ShowPart()
	{
		ShowAll();
	}

	public virtual void ShowCur()
	{
		ShowAll();
	}

	public virtual void Hide()
	{
		rect = rectFixed;
		hidden = true;
	}

	public virtual bool IsHide()
	{
		return hidden;
	}

	public virtual bool IsShowAll()
	{
		return !hidden;
	}

	/// <summary>
	/// The rows (ListItems) ask their data again.
	/// </summary>
	public virtual void UpdateData()
	{
		for (int i = 0; i < items.length; i++)
		{
			ListItem item = items[i] as ListItem;
			if (item != null)
				item.UpdateData();
		}
	}

	public override void Update()
	{
		for (int i = 0; i < items.length; i++)
			(items[i] as UIObject).Update();
	}

	/// <summary>
	/// The items inside rect, clipped to it: a hidden list shows only what fits its fixed rect.
	/// </summary>
	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		for (int i = 0; i < items.length; i++)
			(items[i] as UIObject).Draw();
		GUI.EndGroup();
		return -1;
	}
}
