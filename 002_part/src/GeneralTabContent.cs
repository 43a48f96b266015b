/*
 * Shows the generals tab: a scroll list of GeneralItem rows, or a "no general" label when the list
 * is empty. setListData chooses between the two by array length and resets the scroll position.
 * Clear destroys each row item before clearing the list.
 */
using System;
using fortress;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class GeneralTabContent : UIObject, GeneralTab
{
    public Label noGeneralLabel;
    public GeneralItem generalItem;
    public ListItem[] generalArray;
    public ScrollList generalList;

    public override void Init()
    {
        this.generalList.Init(this.generalItem);
        this.noGeneralLabel.txt = Data.getArString("Generals.NoGeneral");
    }

    public override int Draw()
    {
        GUI.BeginGroup(rect);
        this.noGeneralLabel.Draw();
        this.generalList.Draw();
        GUI.EndGroup();
        return 0;
    }

    /// <summary>
    /// An empty array hides the list without calling SetData, so the list keeps its previous rows
    /// until Clear runs.
    /// </summary>
    public virtual void setListData(UnityScript.Lang.Array data)
    {
        if (data.length > 0)
        {
            this.generalList.SetVisible(true);
            this.noGeneralLabel.SetVisible(false);
            this.generalList.SetData(data);
            this.generalList.ResetPos();
        }
        else
        {
            this.generalList.SetVisible(false);
            this.noGeneralLabel.SetVisible(true);
        }
    }

    public override void Clear()
    {
        if (this.generalList.items != null)
        {
            // The loop walks the items from last to first, destroying each one cast as a
            // GeneralItem.
            for (int i = this.generalList.items.length - 1; i >= 0; i--)
            {
                GeneralItem item = this.generalList.items[i] as GeneralItem;
                TryDestroy(item);
            }
        }
        this.generalList.Clear();
    }
}
