/*
 * Draws three horizontal separator lines, then draws the composed children over them.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class Info1_Main : ComposedUIObj
{
    public Texture2D texture_line;

    public int TL_Y;

    public int TL_V;

    public Info1_Main()
    {
        TL_Y = 360;
        TL_V = 100;
    }

    /// <summary>
    /// With the default values the lines are 10 tall and 620 wide at y = 360, 460 and 560 inside
    /// rect. base.Draw runs after EndGroup, outside that group.
    /// </summary>
    public override int Draw()
    {
        GUI.BeginGroup(rect);

        drawTexture(((texture_line as Texture2D)), (float)10, (float)TL_Y, (float)620, (float)10);
        drawTexture(((texture_line as Texture2D)), (float)10, (float)(TL_Y + TL_V), (float)620, (float)10);
        drawTexture(((texture_line as Texture2D)), (float)10, (float)(TL_Y + 2 * TL_V), (float)620, (float)10);

        GUI.EndGroup();

        base.Draw();

        return 0;
    }
}
