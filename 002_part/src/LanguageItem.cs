/*
 * Draws one selectable language row and reports a new selection upward. SetRowData binds a
 * ChooseLanguage.Lang, Draw copies its selected flag into the radio button on every call, and a
 * toggle to true forwards the bound item to handleItemAction under "province_select".
 */
using System;

using UnityEngine;


[System.Serializable]
public class LanguageItem : ListItem {
	public ToggleButton radioBtn;
	public ChooseLanguage.Lang m_data;	
	public Label backLabel;
	public Label selectedBack;
	
	public override int Draw(){
		GUI.BeginGroup(rect);
		
		// With no bound data the row is drawn with the unselected background.
		if( m_data == null || !m_data.selected )
			backLabel.Draw();
		else 
			selectedBack.Draw();
		
		title.Draw();
		
		if(m_data != null)
			radioBtn.selected = m_data.selected;
		radioBtn.Draw();
		GUI.EndGroup();			
		return 0;
	}
	
	public override void SetRowData(object data){
		title.txt = (data as ChooseLanguage.Lang).name;
		radioBtn.valueChangedFunc = valueChangedFunc;
		m_data = data as ChooseLanguage.Lang;	
	}
	
	protected virtual void valueChangedFunc(bool b){
		if (radioBtn.selected){
			title.mystyle.normal.textColor = new Color(1f, 1f, 1f, 1f);
		}else{
			title.mystyle.normal.textColor = new Color(0.41960785f, 0.22352941f, 0.02745098f, 1f);
		}
		if(b && handlerDelegate != null)
			handlerDelegate.handleItemAction("province_select",m_data );	
	}
}
