using System;
using UnityEngine;

/// <summary>
/// A row of the march menu's general page: a radio button with the knight's name, on while it is
/// the chosen general (GeneralInfoVO.selected), and its level; switching it on tells the menu
/// "march_general_select" with the knight.
/// </summary>
[Serializable]
public class MarchGeneralItem : ListItem
{
	public ToggleButton radioBtn;

	protected GeneralInfoVO m_data;

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		if (m_data != null)
			radioBtn.selected = m_data.selected;
		radioBtn.Draw();
		description.Draw();
		GUI.EndGroup();
		return 0;
	}

	public override void SetRowData(object data)
	{
		m_data = data as GeneralInfoVO;
		radioBtn.txt = GeneralHelper.getKnightShowName(m_data.knightName, GameMain.instance().getCurCityOrder());
		description.txt = fortress.Data.getArString("Common.Lv") + m_data.knightLevel;
		radioBtn.valueChangedFunc = valueChangedFunc;
	}

	protected virtual void valueChangedFunc(bool b)
	{
		if (b && handlerDelegate != null)
			handlerDelegate.handleItemAction("march_general_select", m_data);
	}
}
