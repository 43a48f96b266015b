/*
 * Elite version of the chapter row. It replaces the base background setup with its own content and
 * title backgrounds and hides the divider line. It then draws those backgrounds behind the same
 * parts the base row draws.
 */
using UnityEngine;

[System.Serializable]
public class ChapterItem_Elite : ChapterItem {

	public Label itemBG_Content;
	public Label itemBG_Title;

	public override void Init()
	{
		base.Init();
	}

	protected override void InitBackground()
	{
		itemBG_Content.Init();
		itemBG_Content.SetVisible(true);
		itemBG_Title.Init();
		itemBG_Title.SetVisible(true);
		// The base SetRowData later sets this arrow's visibility again for each row, based on the
		// lock state and the platform.
		iconNext.SetVisible(true);
		line.SetVisible(false);
	}

	public override void DrawItems()
	{
		if (bGroupTitle)
		{
			itemBG_Title.Draw();
			itemTitle.Draw();
		}
		else
		{
			if (g_needDivideLine)
			{
				line.Draw();
			}
			// The content background is drawn first, so the button and icons appear on top of it.
			itemBG_Content.Draw();
			btnDefault.Draw();
			lockIcon.Draw();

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
