/*
 * Popup menu that lists the PVE rank tiers in a scroll list built from
 * PVELeaderBoard.GetPVEConfig. Init lays out the close button, the frame and the tiled paper
 * background, and binds pveTierList to the detailItem template. OnPush fills the list, and
 * OnPopOver empties both the list and the viewRank buffer. Both buttons pop the menu through
 * MenuMgr.
 */
using UnityEngine;
using System.Collections;
using fortress;

[System.Serializable]
public class LeagueBoardDetail : ComposedMenu
{
	public SimpleLabel frameLabel;
	private Rect backRect;

	public Button btnBack;
	public Label  labelLine;

	public ScrollList pveTierList;
	public FullClickItem detailItem;

	int curScore;
	
	UnityScript.Lang.Array viewRank = new UnityScript.Lang.Array();
	RankConfig curItem = null;
	RankConfig nextItem = null;
	
	public override void Init ()
	{
		int rightShift = 8;
		int topShift = 11;
		// The hit rect is enlarged by the shifts (108 by 111 for shifts of 8 and 11), while the
		// negative top and right overflows pull the drawn texture back in by the same amounts.
		btnClose.rect = new Rect(rect.width - 100-rightShift, 0, 100+rightShift, 100+topShift);
		btnClose.mystyle.overflow.left = btnClose.mystyle.normal.background.width - 100;
		btnClose.mystyle.overflow.bottom = btnClose.mystyle.normal.background.height - 100;
		btnClose.mystyle.overflow.top = -topShift;
		btnClose.mystyle.overflow.right = -rightShift;
				
		btnClose.OnClick = new System.Action(CloseMenu);
		btnBack.OnClick = new System.Action(HandleClick);
		
		title.txt = fortress.Data.getArString("PVERank.Title");
		
		frameLabel.rect.x = 0;
		frameLabel.rect.y = 0;
		frameLabel.rect.width = rect.width + 2;
		frameLabel.rect.height = rect.height + 5;
		if (frameLabel.mystyle.normal.background == null)
			frameLabel.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/popup1_transparent") as Texture2D;
		
		Texture2D m_middleBodyPic = TextureMgr.instance().LoadTexture( "Textures/UI/background/ui_paper_bottom" ) as Texture2D;
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite( m_middleBodyPic, null );
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect( "ui_paper_bottom" );
		bgMiddleBodyPic.name = "ui_paper_bottom";
		// Enough tiles to cover the height. For example, (600 - 15) / 100 + 1 = 6.85, which
		// truncates to 6.
		repeatTimes = (int)((rect.height - 15) / bgMiddleBodyPic.rect.height + 1);
		
		backRect = new Rect(5, 5, rect.width, rect.height - 15);
		
		pveTierList.Init(detailItem);
	}

	public virtual void CloseMenu()
	{
		MenuMgr.instance.PopMenu("");
	}

	public virtual void HandleClick()
	{
		CloseMenu();
	}
	
	public override int Draw ()
	{
		if(!visible) return -1;
		
		base.Draw();
		
		Color oldColor = GUI.color;
		
		GUI.color = m_color;
		
		GUI.BeginGroup(rect);
		frameLabel.Draw();
		
		btnClose.Draw();
		btnBack.Draw();
		
		GUI.EndGroup();
		
		GUI.color = oldColor;
		
		return 0;
	}
	
	public override void DrawBackground()
	{
		// The background is painted only during repaint events, which skips the layout and input
		// passes.
		if (Event.current.type != EventType.Repaint)
			return;
		
		GUI.BeginGroup(backRect);
		DrawMiddleBg((int)(rect.width - 30), 12);
		GUI.EndGroup();
	}
	
	public override void DrawItem()
	{
		title.Draw();
		labelLine.Draw();
		pveTierList.Draw();
	}
	
	public override void OnPush(object param)
	{
		curScore = fortress.Global.INT32(param);
		SetListData();
	}
	
	private void SetListData()
	{
		UnityScript.Lang.Array rankList = PVELeaderBoard.GetPVEConfig();
		
		RankConfig temp = new RankConfig();
		int de = 0;
		for(int i = 0; i < rankList.length; i++)
		{
			RankConfig tempRank = (RankConfig)rankList[i];
			// Consecutive config entries with the same name collapse into one row that holds the
			// last of them, so names A, B, B, C give A, B (second), C.
			if(tempRank.name == temp.name)
			{//deal Tier V,Tier VI,VII
				viewRank[de-1] = tempRank;
				temp = tempRank;
				continue;
			}
			else
			{
				viewRank.push(tempRank);
				temp = tempRank;
				de++;
			}
		}
		pveTierList.SetData(viewRank);
		pveTierList.ResetPos();
	}
	
	public override void Update()
	{
		pveTierList.Update();
	}
	
	public override void OnPopOver()
	{
		// SetListData appends to viewRank without resetting it, so both are cleared here;
		// otherwise the next push would add the old rows again.
		pveTierList.Clear();
		((System.Collections.CollectionBase)viewRank).Clear();
	}
	
}
