/*
 * Draws one row of a country list. The row shows a normal or highlighted background chosen by the
 * bound CountryInfo's selected flag, the name, and a radio toggle copied from that flag each
 * frame. Toggling recolours the name and, when switched on, reports the row's data to the handler
 * as "province_select".
 */
using System;
using UnityEngine;

[Serializable]
public class CountryItem : ListItem {
	
	public ToggleButton radioBtn;
	
	public SelectCountry.CountryInfo m_data;
	
	public Label backLabel;
	public Label selectedBack;
	
	public CountryItem(){
		
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		if(m_data == null || !m_data.selected)
			backLabel.Draw();
		else
			selectedBack.Draw();
		title.Draw();
		if(m_data!=null)
			radioBtn.selected = m_data.selected;
		radioBtn.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void SetRowData(object data)
	{
		string txt = (data as SelectCountry.CountryInfo).name;
		// Names longer than 36 characters keep their first 37 and gain "...".
		if(txt.Length>36)
		{
			txt=txt.Substring(0,37);
			txt=txt+"...";
		}
	    title.txt  = txt;
		radioBtn.valueChangedFunc = valueChangedFunc;
		m_data = data as SelectCountry.CountryInfo;
	}
	
	protected virtual void valueChangedFunc(bool b){
		if(radioBtn.selected)
			title.mystyle.normal.textColor = new Color(1,1,1,1);
		else
			title.mystyle.normal.textColor = new Color(200/255.0F,200/255.0F,200/255.0F,1);
				
		if(b && this.handlerDelegate != null)
			this.handlerDelegate.handleItemAction("province_select", m_data);
	}

}
