/*
 * Renders one row of the campaign chapter list. A row is either a group title, with separator
 * graphics and the group name and no button, or a clickable chapter with its name, a lock icon and
 * decorations. SetRowData chooses the mode from the PVEChapter's bGroupSep flag, and DrawItems
 * follows that choice. Clicking an unlocked chapter asks CampaignMenu to push that chapter's menu.
 */
using UnityEngine;

[System.Serializable]
public class ChapterItem : FullClickItem {

	private PVEChapter data;

	public Label lockIcon;
	public Label iconNext;
	public Label swordsIcon;
	public Label decoration;
	public Label chapterName;
	public int chapterId;

	protected Color originalColor;
	protected bool bGroupTitle;
	protected bool g_needDivideLine;
	private bool bCurrent;

	public Label titleBgLeft;
	public Label titleBgRight;
	public Label titleBgEdgeUP;
	public Label titleBgEdgeDown;
	public Label itemTitle;

	public override void Init()
	{
		btnDefault.OnClick = new System.Action(handleBtn);
		bGroupTitle = false;
		InitBackground();
		itemTitle.Init();
		g_needDivideLine = true;
		bCurrent = false;
	}

	/// <summary>
	/// Virtual so that subclasses can replace the background setup. The divider is placed across
	/// the bottom 2 pixels, inset 10 on each side, so it depends on rect already being sized when
	/// Init runs.
	/// </summary>
	protected virtual void InitBackground()
	{
		line.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/alliance_line") as Texture2D;
		line.rect = new Rect(10, rect.height - 2, rect.width - 20, 2);
		titleBgLeft.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/PVE/PVE_SEPERATOR") as Texture2D;
		titleBgRight.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/PVE/PVE_SEPERATOR") as Texture2D;
	}

	private void handleBtn()
	{
		// Locked chapters ignore clicks. Group-title rows never get here, because their button is
		// hidden.
		if (data.Locked)
		{
			return;
		}

		CampaignMenu campaign = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaign != null)
		{
			campaign.pushChapterMenu(data);
		}
	}

	public override void SetRowData(object _data)
	{
		data = _data as PVEChapter;
		bGroupTitle = data.bGroupSep;
		bCurrent = data.bCurrent;

		if (bGroupTitle)
		{
			btnDefault.SetVisible(false);
			itemTitle.txt = data.getGroupName();
			// Title rows draw no divider; chapter rows set the flag back to true below.
			g_needDivideLine = false;
		}
		else
		{
			g_needDivideLine = true;
			btnDefault.SetVisible(true);
			chapterId = data.Id;
			chapterName.txt = data.Name;
			lockIcon.SetVisible(data.Locked);
			// The "next" arrow shows only for unlocked chapters, and only on iPhone.
			iconNext.SetVisible(!data.Locked && Application.platform == RuntimePlatform.IPhonePlayer);

			if (!data.Locked)
			{
				// Only unlocked chapters get the pressed-state texture.
				btnDefault.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/mail_Click") as Texture2D;
			}
		}
	}

	public override void DrawItems()
	{
		if (bGroupTitle)
		{
			titleBgLeft.Draw();
			titleBgRight.Draw();
			titleBgEdgeUP.Draw();
			titleBgEdgeDown.Draw();
			itemTitle.Draw();
		}
		else
		{
			if (g_needDivideLine)
			{
				line.Draw();
			}
			btnDefault.Draw();
			lockIcon.Draw();

			// The decoration is drawn at 60% alpha, and the saved colour is then restored so the
			// icons and name that follow draw at full opacity.
			originalColor = GUI.color;
			GUI.color = new Color(1f, 1f, 1f, 0.6f);
			decoration.Draw();
			GUI.color = originalColor;

			swordsIcon.Draw();
			chapterName.Draw();
			iconNext.Draw();
		}
	}
}
