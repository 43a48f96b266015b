/*
 * A checkable row in the pending-requests list showing one AllianceMemberVO's name, cities and
 * might. The checkbox writes the VO's selected flag, so the list's page data holds the ticks. Each
 * change reports "PENDING" to handlerDelegate so the list can recount. SetRowData stores amvo
 * before Init and restores the box from amvo.selected.
 */
using System;
using UnityEngine;

[Serializable]
public class PendingItem : ListItem {
    public Label line_bg;
    public ToggleButton checkBox;
    public Label l_name;
    public Label l_cn;
    public Label l_might;

    protected AllianceMemberVO amvo;

    public SimpleButton area_Btn;

    override public void Init()
    {
        checkBox.valueChangedFunc = selectChange;
        // The hit area covers the whole row.
        area_Btn.rect.width = rect.width;
        area_Btn.rect.height = rect.height;
        area_Btn.OnClick = buttonHandler;
    }
    override public void SetRowData(object data)
    {
        amvo = data as AllianceMemberVO;
        Init();
        l_name.txt = amvo.name;
        l_cn.txt = string.Empty + amvo.cities;
        l_might.txt = string.Empty + amvo.might;
        checkBox.selected = amvo.selected;
    }

    virtual protected void selectChange(bool b)
    {
        // Without a VO the flag is skipped, but the delegate is still told.
        if (amvo != null)
            amvo.selected = b;
        if (handlerDelegate != null)
            handlerDelegate.handleItemAction("PENDING", amvo);
    }

    virtual protected void buttonHandler(object clickParam)
    {
        // A tap anywhere on the row toggles the box and sends the change through selectChange.
        checkBox.selected = !checkBox.selected;
        selectChange(checkBox.selected);
    }

    override public int Draw()
    {
        GUI.BeginGroup(rect);
        area_Btn.Draw();
        line_bg.Draw();
        checkBox.Draw();
        l_name.Draw();
        l_cn.Draw();
        l_might.Draw();
        GUI.EndGroup();
        return 0;
    }
}
