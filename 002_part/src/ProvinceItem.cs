/*
 * A scroll-list row for one province. SetRowData binds it to a Province. Draw picks the background
 * and radio state from that Province's selected flag, and a radio change reports "province_select"
 * to the handler.
 */
using System;
using UnityEngine;

[Serializable]
public class ProvinceItem : ListItem
{
	public ToggleButton radioBtn;
	public TeleportProvince.Province m_data;
	public Label backLabel;
	public Label selectedBack;
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		if (! m_data.selected)
			backLabel.Draw();
		else
			selectedBack.Draw();
		title.Draw();
		
		if ( m_data != null )
			radioBtn.selected = m_data.selected;
		radioBtn.Draw();
		
		GUI.EndGroup();
		
		return 0;
	}
	
	public override void SetRowData(System.Object data)
	{
		m_data = data as TeleportProvince.Province;
		title.txt = m_data.name;
		radioBtn.valueChangedFunc = this.valueChangedFunc;
	}
	
	/// <summary>
	/// Only a change to true is reported, so unticking a radio sends nothing. The receiving handler
	/// clears the previous selection itself.
	/// </summary>
	protected virtual void valueChangedFunc(bool b)
	{
		if (b && handlerDelegate != null)
			handlerDelegate.handleItemAction("province_select", m_data);
	}
}
