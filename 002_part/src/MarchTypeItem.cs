using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A row of the march menu's type page (MarchTypeCon): a radio button with the march type's name,
/// on while its row ({"type", "name", "selected"}) is the chosen one; switching it on tells the
/// menu "TYPE_SELECT" with the row.
/// </summary>
[Serializable]
public class MarchTypeItem : ListItem
{
	public ToggleButton radioBtn;

	protected Hashtable m_data;

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		if (m_data != null)
			radioBtn.selected = (bool)m_data["selected"];
		radioBtn.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void SetRowData(object data)
	{
		m_data = data as Hashtable;
		radioBtn.txt = m_data["name"] as string;
		radioBtn.valueChangedFunc = valueChangedFunc;
	}

	protected virtual void valueChangedFunc(bool b)
	{
		if (b && handlerDelegate != null)
			handlerDelegate.handleItemAction("TYPE_SELECT", m_data);
	}
}
