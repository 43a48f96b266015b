/*
 * One tappable row in the alliance info list, with a title, content text, an arrow button and an
 * optional "new" marker over a wide hit area. Both the arrow and the hit area go to onClick, which
 * calls nextHandler with clickParam only when a handler is set. Init sizes the hit area from the
 * row's rect, so the rect must be set before Init runs.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Info_Button : UIObject {
    public Label l_title;
    public Label l_content;
    public Button btn_next;
    public UnityEngine.Texture2D texture_line;
	
	public Boo.Lang.ICallable nextHandler = null;
	public object clickParam = null;

	public SimpleButton area_Btn;
	public Label newIcon;

    override public void Init()
    {
		btn_next.OnClick = new Action<object>(onClick);
		area_Btn.OnClick = onClick;
		// For example, a 620 by 80 row gets an area at x 10, y -5, sized 610 by 75.
		area_Btn.rect.height = rect.height - 5;
		area_Btn.rect.x = 10;
		area_Btn.rect.y = -5;
		area_Btn.rect.width = rect.width - area_Btn.rect.x;
		// Default textures and 14-pixel borders are applied only when no pressed background is
		// already set, so styles set beforehand are kept.
		if (area_Btn.mystyle.active.background == null)
		{
			area_Btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/a_0_square");
			area_Btn.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
			area_Btn.mystyle.border.left = 14;
			area_Btn.mystyle.border.right = 14;
			area_Btn.mystyle.border.top = 14;
			area_Btn.mystyle.border.bottom = 14;
		}

		newIcon.SetVisible(false);
		// The arrow is hidden on Android, where the hit area still takes taps.
		btn_next.SetVisible(UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android);
    }
	
    override public int Draw()
    {
        GUI.BeginGroup(rect);
		drawTexture(texture_line, 13, 71, 620, 9);
		Color temp = GUI.color;
		// The hit area is tinted 40% black, and the previous color is restored before the labels
		// draw.
		GUI.color = new Color(0,0,0,0.4f);
		area_Btn.Draw();
		GUI.color = temp;
        l_title.Draw();
		newIcon.Draw();
        l_content.Draw();
        btn_next.Draw();
        GUI.EndGroup();
        return 0;
    }

    virtual public void setStrings(string title, string content)
    {
        l_title.txt = title;
        l_content.txt = content;
    }

    virtual public void DisplaynewIcon(bool isnew)
    {
		newIcon.SetVisible(isnew);
		// The marker sits 40 to the right of the title text's width, on the title's row.
		float news_x = l_title.GetWidth() + 40;
		newIcon.rect.x = news_x;
		newIcon.rect.y = l_title.rect.y;
    }

	private void onClick(object obj)
	{
		if(!RuntimeServices.EqualityOperator(nextHandler, null))
			nextHandler.Call(new object[]{clickParam});
	}
}
