/*
 * Tiles the bottom paper texture down the element's rect from bgStartY. Init must run before Draw
 * so the texture and repeat count are set.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SimpleBottomPaper:UIElement
{	
	public Texture2D bgMiddleBodyPic;
	public int bgStartY;


	public virtual void Init() 
	{
		bgStartY = 0;
		
		bgMiddleBodyPic = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/ui_paper_bottom" , TextureType.BACKGROUND);		
		
		rectReseted();
	}
	
	public virtual void rectReseted()
	{
		// Rounds up by truncation: a height of 250 with a 100-pixel texture gives 249/100 + 1 =
		// 3.49, cast to 3 tiles.
		repeatTimes = (int)((rect.height - 1) / bgMiddleBodyPic.height + 1);
	}
	
	protected int a;
	protected int repeatTimes;
	
	public override int Draw() 
	{
		GUI.BeginGroup(rect);
		
		DrawMiddleBg((int)rect.width);		
		
		GUI.EndGroup();
		
		return 0;
	}
	
	protected virtual void DrawMiddleBg(int width) 
	{
		for (a = 0;a < repeatTimes; ++a)
		{
			GUI.DrawTexture( new Rect(0,bgStartY + a * bgMiddleBodyPic.height,width,bgMiddleBodyPic.height) , bgMiddleBodyPic );
		}		
	}
}
