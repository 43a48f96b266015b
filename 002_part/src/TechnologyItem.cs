/*
 * One row of the technology scroll list. SetRowData fills title, description, icon and lock from a
 * TechVO. Both the row's default button and the right button report "open_tech_content" with that
 * TechVO to the handler delegate, and the right button is shown only on iPhone.
 */
using UnityEngine;
using System;
using fortress;

[Serializable]
public class TechnologyItem : FullClickItem 
{
	public Label l_title;
	public Label l_description;
	public Label l_img;
	public Button btn_right;
	public SimpleLabel sl_lock;
	public Texture2D line_texture;

	public SimpleButton area_Btn;
	
	private TechVO tvo;
	
	public override int Draw()
	{
		base.Draw();
		GUI.BeginGroup(rect);
		l_title.Draw();
		l_description.Draw();
		l_img.Draw();
		sl_lock.Draw();
		btn_right.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void SetRowData(object data) 
	{
		tvo = data as TechVO;
		// The lock shows for locked techs unless they are at level 10.
		sl_lock.SetVisible(tvo.locked && tvo.level != 10);
		Action<object> clickHandler = delegate(object param)
		{
			onClick(param);
		};
		btn_right.OnClick = clickHandler;
		btnDefault.OnClick = clickHandler;
		l_title.txt = tvo.name + " (" +Data.getArString("Common.Lv")+ tvo.level +")";
		l_description.txt = tvo.description;
		
		l_img.useTile = true;
		l_img.tile.spt = TextureMgr.instance().ResearchSpt();
		l_img.tile.SetSpriteEdge(0);
		l_img.tile.name = TextureConfig.instance().LoadTileNameFromSetting(tvo.texturePath, TextureType.MAIN_MENU);
		
		btn_right.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
	}

	protected virtual void onClick(object param)
	{
		if(handlerDelegate != null)
			handlerDelegate.handleItemAction("open_tech_content", tvo);
	}

	/// <summary>
	/// The icon is drawn by graphics only while the row lies fully inside the visible list area.
	/// For example, with pos 100 and row y 80, 80 - 100 &lt; 0 turns it off.
	/// </summary>
	public override void SetScrollPos(int pos, int listHeight)
	{
		if(l_img)
			if(this.rect.y - pos < 0 || !(this.rect.y + this.rect.height - pos <= listHeight))
				l_img.drawTileByGraphics = false;
			else
		 		l_img.drawTileByGraphics = true;
	}
}
