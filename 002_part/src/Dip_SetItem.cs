/*
 * Draws one row of a selectable alliance list: owner, name, ranking and might next to a checkbox
 * bound to the row's DipAllianceVO.selected.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class Dip_SetItem : ListItem
{
    public Label l_bg;

    public ToggleButton check_box;

    public Label l_owner;

    public Label l_name;

    public Label l_top;

    public Label l_might;

    protected DipAllianceVO davo;

    /// <summary>
    /// The checkbox is loaded from davo before it is drawn and read back afterwards. A click
    /// handled inside its Draw is therefore stored on the row data, and the box shows that row's
    /// own state.
    /// </summary>
    public override int Draw()
    {
        GUI.BeginGroup(rect);
        if (davo != null)
            (check_box as ToggleButton).selected = davo.selected;
        (check_box as UIObject).Draw();
        if (davo != null)
            davo.selected = ((bool)(check_box as ToggleButton).selected);
        (l_bg as UIObject).Draw();
        (l_owner as UIObject).Draw();
        (l_name as UIObject).Draw();
        (l_top as UIObject).Draw();
        (l_might as UIObject).Draw();
        GUI.EndGroup();
        return 0;
    }

    /// <summary>
    /// data must be a DipAllianceVO. The owner column shows host when it is not empty and
    /// founderName otherwise; ranking and might are turned into text by concatenation.
    /// </summary>
    public override void SetRowData(object data)
    {
        davo = data as DipAllianceVO;
        if (!string.IsNullOrEmpty(davo.host) && davo.host.Length > 0)
        {
            (l_owner as SimpleUIObj).txt = davo.host;
        }
        else
        {
            (l_owner as SimpleUIObj).txt = davo.founderName;
        }

        (l_name as SimpleUIObj).txt = davo.name;
        (l_top as SimpleUIObj).txt = RuntimeServices.op_Addition(string.Empty, davo.ranking);
        (l_might as SimpleUIObj).txt = RuntimeServices.op_Addition(string.Empty, davo.might);
    }
}
