/*
 * Popup that lists idle knights so one can be assigned to a position. OnPush takes a Hashtable
 * with the keys title and positionId and sets the title from it. If there are no idle knights, it
 * hides the list and shows the no-general label; otherwise it builds one row per knight for the
 * scroll list, which uses assignGeneralItem as its row template. OnPopOver clears the list.
 */
using System;
using System.Collections;
using fortress;
using Boo.Lang;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class AssignGeneralMenu : PopMenu
{
    public Label separateLine;
    public ScrollList listView;
    public AssignGeneralItem assignGeneralItem;
    public Label noGeneralLabel;

    public override void Init()
    {
        base.Init();
        listView.Init(assignGeneralItem);

    }

    public override void DrawItem()
    {
        separateLine.Draw();
        noGeneralLabel.Draw();
        listView.Draw();
    }

    public override void Update()
    {
        listView.Update();
    }

    public override void OnPush(System.Object p)
    {
        title.txt = String.Format(fortress.Data.getArString("Common.Assign_Pos"), (p as Hashtable)["title"]);

        UnityScript.Lang.Array idleKinghtsList = General.instance().getIdleKinghtsList();
        // With an empty idle list, only the no-general label stays visible.
        if (idleKinghtsList.length > 0)
        {
            int positionId = default(int);
            positionId = RuntimeServices.UnboxInt32((p as Hashtable)["positionId"]);
            listView.SetVisible(true);
            noGeneralLabel.SetVisible(false);

            UnityScript.Lang.Array rows = new UnityScript.Lang.Array();

            foreach (object item in idleKinghtsList)
            {
                // Salary is the knight's level times 20, stored as a string, so a level 3 knight
                // gets "60". Every row carries the same positionId.
                rows.Push(new Hash {
                    {"name",      (item as HashObject)["knightName"].Value},
                    {"level",     (item as HashObject)["knightLevel"].Value},
                    {"salary",    (fortress.Global.INT32((item as HashObject)["knightLevel"]) * 20) + ""},
                    {"pos",       positionId},
                    {"kid",       (item as HashObject)["knightId"].Value}
                });
            }

            listView.SetData(rows);
            listView.ResetPos();
        }
        else
        {
            listView.SetVisible(false);
            noGeneralLabel.SetVisible(true);
        }
    }

    public override void OnPopOver()
    {
        listView.Clear();
    }

}
