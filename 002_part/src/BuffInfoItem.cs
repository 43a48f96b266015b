/*
 * Shows one buff's icon, tip and time text. SetData fills all three from a BuffInfo, and Update
 * recomputes only the time each frame so the countdown keeps moving.
 */
using System;
using UnityEngine;
using fortress;
using Boo.Lang;
[Serializable]
public class BuffInfoItem : UIObject
{
    public Label tip;
    public Label timeStr;
    public Label icon;

    private BuffInfo buff;

    public override int Draw()
    {
        if (!visible)
            return 0;

        GUI.BeginGroup(this.rect);

        this.icon.Draw();

        this.tip.Draw();

        this.timeStr.Draw();

        GUI.EndGroup();
        return -1;
    }

    public virtual void SetData(BuffInfo data)
    {
        this.buff = data;
        icon.SetVisible(buff.ShowIcon);
        this.tip.txt = this.buff.Tip;
        this.timeStr.txt = TimeString();
    }

    private string TimeString()
    {
        string time;
        // Permanent buffs show their fixed TimeStr. Others show the seconds from now until
        // Secound, formatted.
        if (buff.Forever)
        {
            time = buff.TimeStr;
        }
        else
        {
            int localTime = (int)GameMain.unixtime();
            time = Global.timeFormatStr(buff.Secound - localTime);
        }
        return time;
    }

    public override void Update()
    {
        this.timeStr.txt = this.TimeString();
    }
}
