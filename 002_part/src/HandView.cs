/*
 * Draws a pointing-hand texture that swings back and forth inside its rect, along one axis chosen
 * by pos. Init picks the texture and a phase offset, centres the hand on the other axis, and works
 * out the travel range. FixedUpdate advances time and calcXY turns it into an offset through a
 * triangle wave. Draw paints the hand at that offset, relative to the rect.
 */
using System;
using UnityEngine;

[Serializable()]
public class HandView : UIElement
{
    public Texture2D hand;
    public Int32 hx = 0;
    public Int32 hy = 0;
    public Int32 pos = 0;
    public double dtime;
    /// <summary>
    /// dt is the starting phase in seconds, copied into dtime by Init.
    /// </summary>
    public Int32 dp = 0;

    public float loopTime;
    public float dt = 0;
    /// <summary>
    /// TX and TY hold the travel range: the rect size minus the hand size once a texture is loaded.
    /// </summary>
    protected Int32 TX;
    protected Int32 TY;
    public HandView()
    {
        loopTime = 1;
    }

    public override void  Sys_Constructor()
    {
    }

    public virtual void  Init(ElementVO evo)
    {
        rect = evo.rect;
        pos = evo.getInt("pos");
        loopTime = 1;
        // Pointing up and pointing left start half a loop later than right and down. Any pos other
        // than 0 to 3 leaves hand unchanged, and calcXY then moves nothing.
        switch (pos)
        {
            case 0:
                hand = TextureConfig.instance().LoadTextureByKey("pointing_right", TextureType.BACKGROUND);
                dt = 0;
                break;
            case 1:
                hand = TextureConfig.instance().LoadTextureByKey("pointing_up", TextureType.BACKGROUND);
                dt = loopTime / 2;
                break;
            case 2:
                hand = TextureConfig.instance().LoadTextureByKey("pointing_left", TextureType.BACKGROUND);
                dt = loopTime / 2;
                break;
            case 3:
                hand = TextureConfig.instance().LoadTextureByKey("pointing_down", TextureType.BACKGROUND);
                dt = 0;
                break;

        }
        TX = (Int32)rect.width;
        TY = (Int32)rect.height;
        if (hand != null)
        {
            // A horizontal hand is centred vertically, and a vertical one is centred horizontally;
            // e.g. a rect 100 high and a hand 40 high gives hy = 30.
            if (pos == 0 || pos == 2)
            {
                hy = (Int32)((rect.height - hand.height) / 2);
            }
            else
            {
                hx = (Int32)((rect.width - hand.width) / 2);
            }
            TX -= hand.width;
            TY -= hand.height;
        }


        dtime = dt;
        calcXY();
    }

    protected virtual void  calcXY()
    {
        switch (pos)
        {
            case 0:
            case 2:
                hx = (Int32)(TX * funcTime((float)dtime, loopTime));
                break;
            case 1:
            case 3:
                hy = (Int32)(TY * funcTime((float)dtime, loopTime));
                break;
        }
    }

    /// <summary>
    /// Triangle wave over total seconds, rising from 0 to 1 and back to 0. With total = 1, cur =
    /// 1.3 gives q = 1, cur 0.3, f = 0.6, and cur = 1.8 gives 1.6, folded to 0.4.
    /// </summary>
    protected virtual float funcTime(float cur, float total)
    {
        Int32 q = (Int32)(cur / total);
        float f = 0;
        cur = cur - q * total;
        f = 2 * cur / total;
        if (f > 1)
        {
            f = 2 - f;
        }
        return f;
    }

    public override void  FixedUpdate()
    {
        dtime += Time.fixedDeltaTime;
        calcXY();
    }

    public override Int32 Draw()
    {
        if (!visible)
        {
            return 0;
        }
        // The group makes hx and hy relative to the rect's top-left corner.
        GUI.BeginGroup(rect);
        if (hand != null)
        {
            this.drawTexture(hand, hx, hy);
        }
        GUI.EndGroup();
        return 0;
    }

    override public void focusCamera(float cx, float by)
    {
        // Only the horizontal centre follows the camera; by is ignored.
        rect.x = cx - rect.width / 2;
    }
}
