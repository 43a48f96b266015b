/*
 * Draws one read-only row of an alliance list: a name button, owner, member count and status text
 * taken from a DipAllianceVO.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class Dip_ViewItem : ListItem
{
    public Label line_bg;

    public Button btn_name;

    public Label l_owner;

    public Label l_nums;

    public Label l_status;

    protected DipAllianceVO davo;

    public override int Draw()
    {
        GUI.BeginGroup(rect);
        (line_bg as UIObject).Draw();
        (btn_name as UIObject).Draw();
        (l_owner as UIObject).Draw();
        (l_nums as UIObject).Draw();
        (l_status as UIObject).Draw();
        GUI.EndGroup();
        return 0;
    }

    /// <summary>
    /// data must be a DipAllianceVO. The owner column falls back to founderName when host is null
    /// or empty, and the name button gets no click handler here.
    /// </summary>
    public override void SetRowData(object data)
    {
        davo = data as DipAllianceVO;
        (btn_name as SimpleUIObj).txt = davo.name;
        if (!string.IsNullOrEmpty(davo.host) && UnityScript.Lang.Extensions.get_length(davo.host) > 0)
        {
            (l_owner as SimpleUIObj).txt = davo.host;
        }
        else
        {
            (l_owner as SimpleUIObj).txt = davo.founderName;
        }
        (l_nums as SimpleUIObj).txt = RuntimeServices.op_Addition(string.Empty, (davo.membersCount));
        (l_status as SimpleUIObj).txt = davo.statusStr;
    }
}
