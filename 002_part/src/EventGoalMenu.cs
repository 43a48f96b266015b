/*
 * Full-screen menu listing an event's score goals from highest to lowest score. Init clones the
 * header, prepares the list and tiles a paper background. OnPush reads the goals from the passed
 * event detail and fills the list. OnPopOver destroys the cloned header and clears the list, so
 * Init must run again before the menu is drawn after that.
 */
using System;
using fortress;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class EventGoalMenu : Menu
{
	public MenuHead clone_menuHead;

	public MenuHead g_headMenu;

	public ScrollList scroll_list;

	public EventGoalItem listItem;

	public Label bg_reward;

	public Label bg_title;

	public Label lb_title1;

	public Label lb_title2;

	private Array allGoalItems;

	public override void Init()
	{
		base.Init();
		// The header is instantiated from a template so each opening gets its own copy, which
		// OnPopOver destroys.
		g_headMenu = (MenuHead)UnityEngine.Object.Instantiate(clone_menuHead);
		g_headMenu.Init();
		g_headMenu.setTitle(Data.getArString("EventCenter.EventCenter"));
		g_headMenu.backButtonType = Constant.MenuHead_ButtonType.Back;
		g_headMenu.setBackButtonTexture();
		allGoalItems = new Array();
		scroll_list.Init(listItem);
		bg_reward.Init();
		bg_title.Init();
		InitBackground();
	}

	private void InitBackground()
	{
		Texture2D texture = TextureMgr.instance().LoadTexture("ui_paper_bottom", TextureType.BACKGROUND);
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(texture, null);
		bgMiddleBodyPic.name = "ui_paper_bottom";
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		// Tile count comes from the menu height. For a height of 900 and a tile height of 200,
		// (899 / 200) + 1 = 5.495 truncates to 5 tiles, which cover 1000 pixels.
		repeatTimes = (int)((rect.height - 1f) / bgMiddleBodyPic.rect.height + 1f);
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		HashObject eventDetail = param as HashObject;
		// Goals are the values of "scoreReward" under "ranking" in the pushed event detail, each a
		// HashObject with at least a "score".
		Array objectValues = Global.GetObjectValues(eventDetail["ranking"]["scoreReward"]);
		Array scoreRewards = new Array();
		for (int i = 0; i < objectValues.length; i++)
		{
			scoreRewards.push(objectValues[i] as HashObject);
		}
		scoreRewards.Sort((p1, p2) => CompareByScoreDescending(p1 as HashObject, p2 as HashObject));
		scroll_list.SetData(scoreRewards);
		// Rows are laid out vertically after the data is set, so the order of these two calls
		// matters.
		scroll_list.AutoLayoutVertical();
	}

	public override void DrawItem()
	{
		bg_reward.Draw();
		bg_title.Draw();
		lb_title1.Draw();
		lb_title2.Draw();
		scroll_list.Draw();
	}

	public override void DrawBackground()
	{
		g_headMenu.Draw();
		DrawMiddleBg();
		// The top frame is pinned 80 pixels down, just below the header drawn above it.
		frameTop.rect = new Rect(0f, 80f, frameTop.rect.width, frameTop.rect.height);
		frameTop.Draw(true);
	}

	public override void Update()
	{
		g_headMenu.Update();
		scroll_list.Update();
	}

	public override void OnPopOver()
	{
		UIObject.TryDestroy(g_headMenu);
		g_headMenu = null;
		scroll_list.Clear();
	}

	internal int CompareByScoreDescending(HashObject p1, HashObject p2)
	{
		// Subtracting p1's score from p2's sorts higher scores first. For scores 100 and 300, the
		// result is 300 - 100 = 200, which is positive, so the 100 goal goes after the 300 goal.
		return Global.INT32(p2["score"]) - Global.INT32(p1["score"]);
	}
}
