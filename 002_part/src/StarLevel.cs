/*
 * Draws a row of star points centered in its rect, filled for each index below the current level
 * and empty for the rest. Init sets how many points there are, and setting Level assigns the full
 * and empty point textures. SetShowNormal chooses between 30-pixel and 24-pixel points.
 */
using System;
using UnityEngine;

[Serializable]
public class StarLevel : UIObject
{
    int fullLv = 0;
    int level = 0;
    public Label back;
    public Label activePoint;
    public Label defaultPoint;
    public Label num;

    float pointWidth = 20.0f;

    bool showNormal = true;
    public virtual void SetShowNormal(bool param)
    {
        showNormal = param;
    }

    public virtual int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
            LoadLevel(level);
        }
    }

    public virtual void Init(int _lv)
    {
        fullLv = _lv;
        rect.width = 120;
    }

    void LoadLevel(int l)
    {
        // A negative level is still stored by the setter; only the texture assignment is skipped,
        // and Draw then shows every point empty.
        if (l < 0) return;
        activePoint.mystyle.normal.background = TextureMgr.instance().LoadTexture("skill_point_full", TexturePath.GEAR);
        defaultPoint.mystyle.normal.background = TextureMgr.instance().LoadTexture("skill_point_empty", TexturePath.GEAR);
    }

    public override void OnPopOver()
    {
        TryDestroy(this);
    }

    public override int Draw()
    {
        if (!visible)
            return 0;
        GUI.BeginGroup(rect);
        Rect start;
        // Centering example: with showNormal and fullLv 5, x starts at 55 - 2.5 * 20 = 5, so
        // points sit at 5, 25, 45, 65 and 85, overlapping by 10 pixels.
        if (this.showNormal)
            start = new Rect(55 - this.fullLv / 2.0f * this.pointWidth, (float)0, 30, 30);
        else
            start = new Rect(40 - this.fullLv / 2.0f * this.pointWidth, (float)0, 24, 24);
        for (int i = 0; i < this.fullLv; i++)
        {
            // A level above fullLv fills every point, since the loop stops at fullLv.
            if (i < this.level)
            {
                this.activePoint.rect = start;
                this.activePoint.Draw();
            }
            else
            {
                defaultPoint.rect = start;
                defaultPoint.Draw();
            }
            start.x += this.pointWidth;
        }
        GUI.EndGroup();
        return 0;
    }
}
