using System;
using UnityEngine;

/// <summary>
/// A row of a list: a title, a description, an icon and a select button, drawn inside its rect;
/// the list gives it its data (SetRowData), refreshes it (UpdateData) and tells it where the list
/// is scrolled (SetScrollPos). Actions of the row go to handlerDelegate.
/// </summary>
[Serializable]
public class ListItem : UIObject
{
	public Label title;
	public Label description;
	public Label icon;
	public Button btnSelect;

	[NonSerialized]
	public IEventHandler handlerDelegate;

	// The row's id (an item id, a type id...).
	public int ID;

	// The row's place in its list.
	protected int indexInList;
	protected int scrollPos;
	protected int listHeight;

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		prot_calcScreenRect();
		Color old = BeginAlpha();
		GUI.BeginGroup(rect);
		if (title != null)
		{
			title.Draw();
		}
		if (description != null)
		{
			description.Draw();
		}
		if (icon != null)
		{
			icon.Draw();
		}
		if (btnSelect != null)
		{
			btnSelect.Draw();
		}
		GUI.EndGroup();
		GUI.color = old;
		return -1;
	}

	// The row's data; a plain row keeps none.
	public virtual void SetRowData(object data)
	{
	}

	public virtual void UpdateData()
	{
	}

	// A row of an id shows what that id is (an item's name, picture and description).
	public virtual void SetID(int id)
	{
		ID = id;
		InitContent();
	}

	public virtual void InitContent()
	{
	}

	public virtual int GetID()
	{
		return ID;
	}

	public virtual void SetIndexInList(int index)
	{
		indexInList = index;
	}

	public virtual int GetIndexInList()
	{
		return indexInList;
	}

	// Whether the list should take this row out at its next update.
	public virtual bool willBeRemoved()
	{
		return false;
	}

	/// <summary>
	/// The list's scroll offset and visible height: the icon is drawn by graphics only while the
	/// row is wholly in view.
	/// </summary>
	public virtual void SetScrollPos(int pos, int listHeight)
	{
		scrollPos = pos;
		this.listHeight = listHeight;
		if (icon != null)
		{
			icon.drawTileByGraphics = (rect.y - pos) >= 0 && (rect.y + rect.height - pos) <= listHeight;
		}
	}

	public override void SetDisabled(bool disabled)
	{
		base.SetDisabled(disabled);
		if (btnSelect != null)
		{
			btnSelect.SetDisabled(disabled);
		}
	}
}
