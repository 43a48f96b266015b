/*
 * A list row for one alliance member, showing a race icon, a name button, cities, might and a mail
 * button. Both buttons forward to the list's handlerDelegate with their own action string and the
 * row's AllianceMemberVO. SetRowData calls Init each time, so the handlers are wired before data
 * is shown.
 */
using System;
using UnityEngine;

[Serializable]
public class LeadersItem : ListItem {
    public Label l_line;
    public Button btn_name;
    public Label l_cities;
    public Label l_might;
    public Button btn_mail;
    public Label l_RaceIcon;

    protected AllianceMemberVO amvo;

    override public void Init()
    {
        btn_name.OnClick = new Action<object>(buttonHandler);
        btn_mail.OnClick = new Action<object>(buttonHandler);
        btn_name.clickParam = "alliance_lditem_name";
        btn_mail.clickParam = "alliance_lditem_mail";
    }
    override public int Draw()
    {
        GUI.BeginGroup(rect);
        l_RaceIcon.Draw();
        l_line.Draw();
        btn_name.Draw();
        l_cities.Draw();
        l_might.Draw();
        btn_mail.Draw();
        GUI.EndGroup();
        return 0;
    }
    override public void SetRowData(object data)
    {
        Init();
        amvo = data as AllianceMemberVO;
        btn_name.txt = amvo.name;
        l_might.txt = string.Empty + amvo.might;
        l_cities.txt = string.Empty + amvo.cities;
        // The race icon is loaded for each member from their race value.
        l_RaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race48", amvo.race);
    }

    /// <summary>
    /// With no delegate set, clicks do nothing.
    /// </summary>
    virtual protected void buttonHandler(object clickParam)
    {
        if (handlerDelegate != null)
        {
            handlerDelegate.handleItemAction(clickParam as string, amvo);
        }
    }
}
