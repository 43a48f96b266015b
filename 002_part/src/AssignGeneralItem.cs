/*
 * Renders one row of the general-assignment list and binds it to a row hashtable with the keys
 * kid, name, level, salary and pos. SetRowData looks up the knight by id for the icon, fills the
 * labels and wires the select button to General.assignJob, passing a callback object. When that
 * callback is invoked, OnAssignDone closes the popup, shows a toast, and refreshes GeneralMenu's
 * position list and general tab from General's current data.
 */
using System;
using System.Collections;
using fortress;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class AssignGeneralItem : ListItem
{
    public Label bgLabel;
    public Label separateLine;
    public Label salaryLabel;
    public GeneralIcon genIcon;

    public override int Draw()
    {
        // Children are drawn inside the group, so their rects are relative to this row's rect. The
        // draw order sets the layering, with bgLabel first as the backdrop.
        GUI.BeginGroup(rect);

        bgLabel.Draw();
        genIcon.Draw();
        title.Draw();
        description.Draw();
        btnSelect.Draw();
        salaryLabel.Draw();
        separateLine.Draw();

        GUI.EndGroup();
        return 0;
    }

    public override void SetRowData(System.Object data)
    {
        int cur_kingdom = GameMain.instance().getCurCityOrder();

        Hashtable row = data as Hashtable;

        int knight_id = fortress.Global.INT32(row["kid"]);
        Knight k = GearManager.Instance().GearKnights.GetKnight(knight_id);
        genIcon.InitKnightData(k);
        genIcon.DrawTileByGraphics = false;

        object knightName = row["name"];
        // A name that is not a string is coerced through the Boo runtime so that the cast on the
        // next line succeeds.
        if (!(knightName is string))
            knightName = RuntimeServices.Coerce(knightName, typeof(string));
        title.txt = GeneralHelper.getKnightShowName((string)knightName, cur_kingdom);
        description.txt = fortress.Data.getArString("Common.Lv") + row["level"];

        salaryLabel.txt = row["salary"] + " " + fortress.Data.getArString("Generals.Ghr");
        btnSelect.txt = fortress.Data.getArString("Common.Assign");

        // The lambda captures row, so the position and knight id are read from that same hashtable
        // at click time.
        btnSelect.OnClick = new Action<object>((param) => {
            General.instance().assignJob(RuntimeServices.UnboxInt32(row["pos"]), fortress.Global.INT32(row["kid"]), new AssignDoneCallback(this));
        });
    }

    internal void OnAssignDone()
    {
        MenuMgr.instance.PopMenu("", "trans_pop");
        MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.General_ASSIGNOK"));
        ((MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu).positionList as GeneralPositionList).SetData(General.instance().getLeaders());
        ((MenuMgr.instance.GetMenu("GeneralMenu") as GeneralMenu).generalTab as GeneralTab).setListData(General.instance().getGenerals());
    }

    /// <summary>
    /// Adapts the Boo ICallable that assignJob expects back onto the owning row. Any call arguments
    /// are ignored.
    /// </summary>
    private class AssignDoneCallback : Boo.Lang.ICallable
    {
        private AssignGeneralItem owner;

        public AssignDoneCallback(AssignGeneralItem _owner)
        {
            owner = _owner;
        }

        public object Call(object[] args)
        {
            owner.OnAssignDone();
            return null;
        }
    }
}
