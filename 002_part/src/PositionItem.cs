/*
 * Renders one leader-position row and wires its assign or unassign button. SetRowData reads a
 * Hashtable with positionId, position, info, incumbent and kid. It picks the portrait and flag
 * tiles from positionId and shows either the incumbent's salary or the general salary rate.
 * SetScrollPos draws the tiles only while the row is fully visible.
 */
using fortress;
using System;

using System.Collections;


using UnityEngine;

using Boo.Lang.Runtime;

[Serializable]
public class PositionItem : ListItem
{
    public Label bgLabel;
    public Label separateLine;
    public Label incumbent;
    public Label flag;
    public Label titleContent;
    public Label descriptionContent;
    public Label incumbentContent;
    public Label salaryDes;

    public override int Draw()
    {
        GUI.BeginGroup(this.rect);
        this.bgLabel.Draw();
        this.icon.Draw();
        this.title.Draw();
        this.titleContent.Draw();
        this.description.Draw();
        this.descriptionContent.Draw();
        this.flag.Draw();
        this.incumbent.Draw();
        this.incumbentContent.Draw();
        this.btnSelect.Draw();
        this.salaryDes.Draw();
        this.separateLine.Draw();
        GUI.EndGroup();
        return 0;
    }

    public override void SetRowData(object data)
    {
        int salary;
        Hashtable table = data as Hashtable;
        this.icon.useTile = true;
        this.icon.tile.spt = TextureMgr.instance().GeneralSpt();
        // Example: positionId 12 gives the avatar setting key "li2" here and the flag tile
        // "position2-2" below.
        this.icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting("li" + (_Global.INT32(table["positionId"]) - 10), TextureType.AVATOR);
        this.flag.useTile = true;
        this.flag.tile.spt = TextureMgr.instance().ElseIconSpt();
        this.flag.tile.name = "position" + (_Global.INT32(table["positionId"]) - 10) + "-2";
        this.title.txt = Data.getArString("Common.Position") + ":";
        this.titleContent.txt = _Global.GetString(table["position"]);
        this.description.txt = Data.getArString("Common.Info") + ":";
        this.descriptionContent.txt = _Global.GetString(table["info"]);
        this.incumbent.txt = Data.getArString("Common.Incumbent") + ":";
        this.incumbentContent.txt = _Global.GetString(table["incumbent"]);
        // A missing or empty incumbent gives Assign and anything else gives Unassign. The click
        // handler compares against the same localized string to choose its action.
        this.btnSelect.txt = ((table["incumbent"] == null) || (_Global.GetString(table["incumbent"]) == string.Empty)) ? Data.getArString("Common.Assign") : Data.getArString("Common.Unassign");
        int pkid = _Global.INT32(table["kid"]);
        salary = 0;
        // A positive kid means the post is held, so that leader's salary is shown; otherwise the
        // text shows the general salary rate.
        if (pkid > 0)
        {
            salary = fortress.General.instance().getLeadersalary(pkid);
            this.salaryDes.txt = Data.getArString("Generals.salary") + ": " + salary + " " + Data.getArString("Generals.Ghr");
        }
        else
        {
            salary = fortress.General.instance().getLeaderSalaryRate();
            this.salaryDes.txt = salary + " " + Data.getArString("Generals.generalSalaryRateDes");
        }
        this.btnSelect.OnClick = new Action<object>(delegate(object param)
        {
            if (this.btnSelect.txt == Data.getArString("Common.Assign"))
            {
                Hashtable info = new Hashtable();
                info.Add("title", table["position"]);
                info.Add("positionId", table["positionId"]);
                MenuMgr.instance.PushMenu("AssignGeneralMenu", info, "trans_pop");
            }
            else
            {
                // Unassigning sends the position id and the captured kid. On the callback it shows
                // a toast, then reloads both the positions and generals tabs of the menu
                // registered as "GeneralMenu".
                fortress.General.instance().unassignKnight(RuntimeServices.UnboxInt32(table["positionId"]), pkid, new GeneralsCallable(delegate (object[] args)
                {
                    MenuMgr.instance.PushMessage(Data.getArString("ToastMsg.General_UNASSIGNOK"));
                    (MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu).positionList.SetData(fortress.General.instance().getLeaders());
                    (MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu).generalTab.setListData(fortress.General.instance().getGenerals());
                    return null;
                }));
            }
        });
    }

    public override void SetScrollPos(int pos, int listHeight)
    {
        // Unity's object test skips the tile toggling when the icon is missing or destroyed. Rows
        // only partly inside the list count as outside.
        if ((icon))
        {
            if (((this.rect.y - pos) >= 0) && (this.rect.y + this.rect.height - pos) <= listHeight)
            {
                this.icon.drawTileByGraphics = true;
                this.flag.drawTileByGraphics = true;
            }
            else
            {
                this.icon.drawTileByGraphics = false;
                this.flag.drawTileByGraphics = false;
            }
        }
    }
}
