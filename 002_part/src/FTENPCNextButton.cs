/*
 * Draws an arrow texture in a 320 by 320 button, pinned to the bottom-right corner and sliding
 * left and back in a loop. Init loads the texture and fixes its height, Update moves it sideways
 * with time, and Draw paints it after the base button.
 */
using System;
using UnityEngine;
[System.Serializable]
public class FTENPCNextButton:SimpleButton
{
	protected Texture2D texture;
	protected double dtime;
    protected int tX;
    protected int tY;
    private float shakeTime;

    public virtual void  setshakeTime (float time)
    {
        shakeTime = time;
    }

    // Made with new and Sys_Constructor (NPCView, DialogItem), which place it by the size Init gives.
    public override void Sys_Constructor()
    {
        base.Sys_Constructor();
        Init();
    }

    public override void  Init()
    {
        rect.width = 320;
        rect.height = 320;
        shakeTime = 1;
        texture = TextureConfig.instance().LoadTextureByKey("arrow1", TextureType.BACKGROUND);
		dtime = 0;
        tY = (int)(rect.height - texture.height);
    }
	
	public override void  Update ()
	{
        dtime += Time.deltaTime;
        if (dtime > shakeTime * 2)
        {
            dtime -= shakeTime * 2;
        }
        tX = (int)(rect.width - texture.width);
        // dtime cycles over 0 to 2*shakeTime, so the arrow sits up to 20*shakeTime pixels left of
        // the right edge; with shakeTime 1, dtime 0 gives -20, 1 gives 0, 2 gives -20.
        if (dtime < shakeTime)
        {
            tX = (int)(tX + (dtime - shakeTime) * 20);
        }
        else
        {
            tX = (int)(tX - (dtime - shakeTime) * 20);
        }
    }

    public override void FixedUpdate()
	{
	}

    public override int Draw()
	{
        if (!visible)
            return 0;
        base.Draw();
        GUI.BeginGroup(rect);
        drawTexture(texture, tX, tY);
        GUI.EndGroup();
		return 0;
	}
}
