/*
 * Lays out a panel of buffs in a three-column grid and keeps each buff's countdown text current.
 * SetData clones the icon, tip and timer template labels once per BuffInfo and appends each trio
 * to UIS in list order. Update rewrites the timer of trio j from buffs[j], Draw paints the headers
 * and every cloned label inside this panel's rect, and OnDestroy releases the clones. Init must
 * run before SetData, because SetData appends to UIS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using Boo.Lang;

[Serializable]
public class BuffGroup : UIObject
{
    public Label title;
    public Label icon;
    public Label tip;
    public Label timer;

    public Label header;
    public Label back;

    /// <summary>
    /// Holds one entry per buff, with the icon, tip and timer labels at indexes 0, 1 and 2.
    /// </summary>
    private System.Collections.Generic.List<UIObject[]> UIS;
    private IList<BuffInfo> buffs;

    public override void Init()
    {
        UIS = new System.Collections.Generic.List<UIObject[]>();
    }
    public virtual void SetTitle(String tip)
    {
        title.txt = tip;
    }

    public virtual void SetData(IList<BuffInfo> list)
    {
        buffs = list;
        int i = 0;
        int j = 0;
        int col = 3;

        for (int p = 0; p < list.Count; p++)
        {
            // Row and column come from the flat index: p = 4 gives row 1 and column 1, so that
            // icon sits at x = 206, y = 143.
            i = p / col;
            j = p - i * col;

            Label I = Instantiate(icon) as Label;
            I.rect.x = 30 + j * 176;
            I.rect.y = i * 100 + 43;
            I.tile.spt = TextureMgr.instance().ElseIconSpt();
            I.useTile = true;
            // A texture path wins over tiles. Without one, an empty IconImage falls back to the
            // tile named for IconId.
            if (!string.IsNullOrEmpty(buffs[p].TexturePath))
            {
                I.useTile = false;
                I.mystyle.normal.background = TextureMgr.instance().LoadTexture(buffs[p].TexturePath) as Texture2D;
            }
            else if (string.IsNullOrEmpty(buffs[p].IconImage))
                I.tile.name = MyItems.GetItemTileName(buffs[p].IconId);
			else
                I.tile.name = buffs[p].IconImage;
			
			
            Label T = Instantiate(tip) as Label;
            T.rect.x = 30 + j * 176 + 70;
            T.rect.y = i * 100 + 65;
            T.txt = buffs[p].Tip;
			
            Label R = Instantiate(timer) as Label;
            R.rect.x = 30 + j * 176;
            R.rect.y = i * 100 + 104;
            UIObject[] C = { I, T, R };
            UIS.Add(C);
        }
        // The height grows by 94 for each row after the first. An empty list leaves i at 0 and the
        // height at 140.
        this.rect.height = 140 + i * 94;
    }
    public override void Update()
    {
        for (int j = 0; j < buffs.Count; j++)
        {
            Label R = UIS[j][2] as Label;
            if (buffs[j].Enable)
                R.txt = this.TimeString(buffs[j]);
            else
                R.txt = fortress.Data.getArString("Common.End");
        }
    }
    public override void OnDestroy()
    {
        foreach (UIObject[] buffIcon in UIS)
        {
            foreach (UIObject uiobj in buffIcon)
            {

                TryDestroy(uiobj);
            }
        }
    }
    public override int Draw()
    {
        GUI.BeginGroup(this.rect);

        this.title.Draw();
		
        this.header.Draw();
        this.back.Draw();

        foreach (UIObject[] buffIcon in UIS)
        {
            foreach (UIObject uiobj in buffIcon)
            {
                uiobj.Draw();
            }
        }

        GUI.EndGroup();
        return 0;
    }

    private string TimeString(BuffInfo buff)
    {
        string time;
        if (buff.Forever)
        {
            time = buff.TimeStr;
        }
        else
        {
            int localTime = (int)GameMain.unixtime();
            // When the start time is now or later, the span from start to Secound is shown.
            // Otherwise the time left from now until Secound is shown.
            if (buff.StartTime >= GameMain.unixtime())
            {
                time = Global.timeFormatStr(buff.Secound - buff.StartTime);
            }
            else
            {
                time = Global.timeFormatStr(buff.Secound - localTime);
            }
        }
        return time;
    }
}
