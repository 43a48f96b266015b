/*
 * Pop-up that lists event prizes over a half-transparent black mask. Init builds the fixed
 * decoration: a flower pattern, a title strip and a paper body stretched to the menu width less
 * 30. OnPush gives the prize array to the scroll list, and the OK button pops the menu; OnPopOver
 * clears the list.
 */
using System;
using Boo.Lang;
using fortress;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class EventAwardMenu : Menu
{
	public Label labelFrame;
	public Label bg_Flower;
	public Label bg_Line;
	public Tile bg_Title;
	public Label titleText;
	public Label lCongrats;
	public SimpleLabel mask;
	public Button btn_OK;
	public ScrollList prizeList;
	public NewSubItem subItem;
	private Rect bgTitlePos;
	public EventAwardMenu()
	{
	}

	public override void Init()
	{
		this.prizeList.Init(this.subItem);
		this.bg_Flower.setBackground("Award_Pattern", TextureType.ICON_ITEM);
		this.bg_Title.spt = TextureMgr.instance().BackgroundSpt();
		this.bg_Title.name = "Beginners-offer_tiao";
		// DrawItem draws the title strip at this fixed rect instead of the tile's own rect.
		this.bgTitlePos = new Rect(80f, 130f, 480f, 85f);
		this.repeatTimes = 6;
		this.bgStartY = 165;
		this.bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite((Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom"), null);
		this.bgMiddleBodyPic.rect = this.bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		// Rect is a struct, so it is copied, given the new width and assigned back; for example, a
		// 640-wide menu gives a 610-wide paper body.
		float width = this.rect.width - 30f;
		Rect bodyRect = this.bgMiddleBodyPic.rect;
		bodyRect.width = width;
		this.bgMiddleBodyPic.rect = bodyRect;
		this.bgMiddleBodyPic.name = "ui_paper_bottom";
		// The black square is loaded only when no background is already set on the mask.
		if (this.mask.mystyle.normal.background == null)
		{
			this.mask.mystyle.normal.background = TextureMgr.instance().LoadTexture("square_black", TextureType.BACKGROUND);
		}
		this.titleText.txt = Data.getArString("EventCenter.PrizesPage");
		this.lCongrats.txt = Data.getArString("EventCenter.PrizesPageDesc");
		this.btn_OK.OnClick = new Action(this.CloseMenu);
		this.btn_OK.txt = Data.getArString("Common.ok");
	}

	public override void DrawItem()
	{
		this.labelFrame.Draw();
		this.bg_Flower.Draw();
		this.bg_Line.Draw();
		this.btn_OK.Draw();
		this.bg_Title.Draw(this.bgTitlePos, true);
		this.titleText.Draw();
		this.lCongrats.Draw();
		this.prizeList.Draw();
	}

	public override void OnPush(object param)
	{
		UnityScript.Lang.Array prizes = param as UnityScript.Lang.Array;
		// A null or non-array parameter leaves the list's current data untouched.
		if (prizes != null)
		{
			this.prizeList.SetData(prizes);
		}
	}

	public override void OnPopOver()
	{
		this.prizeList.Clear();
	}

	public override void Update()
	{
		this.prizeList.Update();
	}

	public override void DrawMask()
	{
		Color oldColor = GUI.color;
		// The mask is drawn at 50% black. GUI.color is then restored so later drawing is not
		// tinted.
		GUI.color = new Color(0f, 0f, 0f, 0.5f);
		this.mask.Draw();
		GUI.color = oldColor;
	}

	public override void DrawBackground()
	{
		// The background is drawn only in Repaint events, which skips layout and input passes.
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}
		this.DrawMiddleBg(570, 36);
	}

	public virtual void CloseMenu()
	{
		MenuMgr.instance.PopMenu(string.Empty);
	}
}
