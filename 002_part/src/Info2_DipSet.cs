/*
 * Builds an alliance search panel: the user searches alliances by name, pages through the results
 * and assigns one diplomatic relation to the rows they tick. Init sends the search button and the
 * three relation buttons to one handler, each with its own click parameter, and hooks up the pager
 * and the select-all toggle. A search reply reaches resultLoaded, which keeps the whole result in
 * all_list and shows page 1. Paging copies a slice of all_list into show_list, and selection and
 * relation requests work only on show_list.
 */
using System;
using Boo.Lang.Runtime;
using fortress;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class Info2_DipSet : ComposedUIObj
{
	public Label l_t1;

	public Label l_t2;

	public InputText it_in;

	public Button btn_search;

	public ComposedUIObj rcon;

	public ToggleButton check_all;

	public Label tl_1;

	public Label tl_2;

	public Label tl_3;

	public Label tl_4;

	public ScrollList scroll_list;

	public Label rl_bg1;

	public Label rl_bg2;

	public Label rl_bg3;

	public ListItem ins_setItem;

	public Button4Page b4g;

	public Button btn_friendly;

	public Button btn_neutral;

	public Button btn_hostile;

	protected UnityScript.Lang.Array all_list;

	protected UnityScript.Lang.Array show_list;

	public int PAGE_NUM = 10;

	public Tile frameTop;

	public Tile bottom_texture;

	public Tile bgMiddleBodyPic;

	public Tile bottomTile;

	public int bgStartY = 5;

	protected int repeatTimes;

	public override void Init()
	{
		scroll_list.Init(ins_setItem);
		btn_friendly.OnClick = new Action<object>(buttonHandler);
		btn_friendly.clickParam = "FRIEND";
		btn_friendly.txt = Data.getArString("Alliance.relationFriendly");
		btn_neutral.OnClick = new Action<object>(buttonHandler);
		btn_neutral.clickParam = "NEUTRAL";
		btn_neutral.txt = Data.getArString("Alliance.relationNeutral");
		btn_hostile.OnClick = new Action<object>(buttonHandler);
		btn_hostile.clickParam = "HOSTILE";
		btn_hostile.txt = Data.getArString("Alliance.relationHostile");
		btn_search.OnClick = new Action<object>(buttonHandler);
		btn_search.clickParam = "SEARCH";
		btn_search.txt = Data.getArString("Common.Search");
		l_t1.txt = Data.getArString("Common.Search");
		l_t2.txt = Data.getArString("Common.SearchResults");
		b4g.Init();
		b4g.pageChangedHandler = pageChangedHandler;
		check_all.valueChangedFunc = checkChange;
		tl_1.txt = Data.getArString("Alliance.AllianceNameAndOwner");
		tl_2.txt = string.Empty;
		tl_3.txt = Data.getArString("Common.Ranking");
		tl_4.txt = Data.getArString("Common.Might");
		it_in.type = TouchScreenKeyboardType.Default;
		bgMiddleBodyPic.name = "ui_bg_wood";
		bgMiddleBodyPic.spt = TextureMgr.instance().BackgroundSpt();
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_bg_wood");
		frameTop.name = "frame_metal_top";
		frameTop.spt = TextureMgr.instance().BackgroundSpt();
		frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
		Rect topRect = frameTop.rect;
		topRect.x = 0f;
		frameTop.rect = topRect;
		topRect = frameTop.rect;
		topRect.y = 0f;
		frameTop.rect = topRect;
		bottomTile.spt = TextureMgr.instance().BackgroundSpt();
		Rect bottomRect = bottomTile.rect;
		bottomRect.width = 640f;
		bottomTile.rect = bottomRect;
		bottomRect = bottomTile.rect;
		bottomRect.height = 105f;
		bottomTile.rect = bottomRect;
		bottomRect = bottomTile.rect;
		bottomRect.x = 0f;
		bottomTile.rect = bottomRect;
		bottomRect = bottomTile.rect;
		bottomRect.y = 775f;
		bottomTile.rect = bottomRect;
		bottomTile.name = "tool bar_bottom";
		// Counts the wood tiles needed to cover the panel height; with height 800 and tile height
		// 100 it is (799 / 100 + 1) = 8.99, truncated to 8.
		repeatTimes = (int)((rect.height - 1f) / bgMiddleBodyPic.rect.height + 1f);
	}

	public override void clearUIObject()
	{
		rcon.clearUIObject();
		scroll_list.Clear();
		base.clearUIObject();
	}

	public override void show()
	{
	}

	public override void Update()
	{
		scroll_list.Update();
	}

	protected virtual void resultLoaded(UnityScript.Lang.Array list)
	{
		all_list = list;
		// Shows page 1 before the pager gets its range.
		pageChangedHandler(1);
		// Page count is (length - 1) / PAGE_NUM + 1: 23 results give 3 pages, and an empty result
		// gives 1, because C# integer division of -1 by 10 truncates to 0.
		b4g.setPages(1, (all_list.length - 1) / PAGE_NUM + 1);
	}

	protected virtual void pageChangedHandler(int page)
	{
		// Pages are 1-based: page 3 with PAGE_NUM 10 gives rows 20 to 30, and the end is cut to
		// the list length on the last page.
		int startIndex = page * PAGE_NUM - PAGE_NUM;
		int endIndex = startIndex + PAGE_NUM;
		if (endIndex > all_list.length)
		{
			endIndex = all_list.length;
		}
		scroll_list.ResetPos();
		show_list = all_list.slice(startIndex, endIndex);
		scroll_list.SetData(show_list);
		if (show_list.length > 0)
		{
			// The first visible row's data is also set on the template item.
			ins_setItem.SetRowData(show_list[0]);
		}
	}

	protected virtual void checkChange(bool b)
	{
		// The select-all toggle ticks or clears only the rows of the current page, not the whole
		// search result.
		changeListSelected(show_list, b);
	}

	protected virtual void changeListSelected(UnityScript.Lang.Array list, bool selected)
	{
		if (list != null)
		{
			for (int i = 0; i < list.length; i++)
			{
				((DipAllianceVO)list[i]).selected = selected;
			}
		}
	}

	protected virtual void buttonHandler(object clickParam)
	{
		// val stays -1 for SEARCH and for any unknown parameter, so those return before the
		// relation request; FRIEND sends 1, NEUTRAL sends 0 and HOSTILE sends 2.
		int val = -1;
		object obj = clickParam;
		if (RuntimeServices.EqualityOperator(obj, "SEARCH"))
		{
			string searchText = it_in.txt;
			// The trimmed text must have at least 3 characters, but the untrimmed text is what
			// gets sent.
			if (string.IsNullOrEmpty(searchText) || searchText.Trim().Length < 3)
			{
				ErrorMgr.instance().PushError(string.Empty, Data.getArString("GetAllianceSearchResults.EntryAtleast"));
			}
			else
			{
				Alliance.getInstance().reqAllianceSearch(it_in.txt, resultLoaded);
			}
		}
		else if (RuntimeServices.EqualityOperator(obj, "FRIEND"))
		{
			val = 1;
		}
		else if (RuntimeServices.EqualityOperator(obj, "NEUTRAL"))
		{
			val = 0;
		}
		else if (RuntimeServices.EqualityOperator(obj, "HOSTILE"))
		{
			val = 2;
		}
		if (val < 0)
		{
			return;
		}
		// Only ticked rows on the current page are collected, so rows ticked on other pages are
		// lost when the page changes.
		UnityScript.Lang.Array selectedIDs = getSelectedIDs();
		if (selectedIDs.length == 0)
		{
			ErrorMgr.instance().PushError(string.Empty, Data.getArString("SetAllianceDiplomacies.SelectAtLeastOne"));
		}
		else
		{
			Alliance.getInstance().reqSetAllianceDiplomacies(selectedIDs, val, dip_result);
		}
	}

	public virtual UnityScript.Lang.Array getSelectedIDs()
	{
		// Starts as an empty array so callers can check its length without a null check.
		UnityScript.Lang.Array selectedIDs = new UnityScript.Lang.Array((object[])new UnityScript.Lang.Array[0]);
		if (show_list != null)
		{
			for (int i = 0; i < show_list.length; i++)
			{
				if (((DipAllianceVO)show_list[i]).selected)
				{
					selectedIDs.push(((DipAllianceVO)show_list[i]).allianceId);
				}
			}
		}
		return selectedIDs;
	}

	protected virtual void dip_result()
	{
	}

	public override void DrawBackGround()
	{
		// The middle background is drawn first so the top frame and bottom toolbar are drawn over
		// it.
		DrawMiddleBg();
		if (frameTop.spt != null)
		{
			frameTop.Draw(true);
		}
		if (bottomTile.spt != null)
		{
			bottomTile.Draw(true);
		}
	}

	public virtual void DrawMiddleBg()
	{
		// Every tile but the last is drawn in a loop; the last tile is moved up 1 pixel and drawn
		// with false. With bgStartY 5, tile height 100 and repeatTimes 8, the loop draws at 5, 105
		// … 605 and the last tile at 704.
		for (int i = 0; i < repeatTimes - 1; i++)
		{
			Tile tile = bgMiddleBodyPic;
			Rect rect = new Rect(0f, (float)bgStartY + (float)i * bgMiddleBodyPic.rect.height, 640f, bgMiddleBodyPic.rect.height);
			tile.Draw(rect, true);
		}
		Tile tile2 = bgMiddleBodyPic;
		Rect rect2 = new Rect(0f, (float)bgStartY + ((float)repeatTimes - 1f) * bgMiddleBodyPic.rect.height - 1f, 640f, bgMiddleBodyPic.rect.height);
		tile2.Draw(rect2, false);
	}
}
