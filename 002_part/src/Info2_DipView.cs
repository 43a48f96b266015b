/*
 * Shows the alliance's diplomacy list, filtered by three toggles and split into pages. showDipList
 * reads the list from Alliance. filterChange then rebuilds filter_list from all_list, keeping
 * status 1 when friendly is on, 3 when pending is on and 2 when hostile is on, and returns to page
 * 1. pageChangedHandler copies a slice of filter_list into show_list for the scroll list.
 */
using System;
using Boo.Lang.Runtime;
using fortress;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class Info2_DipView : ComposedUIObj
{
	public NavigatorHead nav_head;

	public Label tl_1;

	public Label tl_2;

	public Label tl_3;

	public Label tl_4;

	public ScrollList scroll_list;

	public Dip_ViewItem ins_viewItem;

	public ComposedUIObj con;

	public Button4Page b4g;

	[NonSerialized]
	public static int PAGE_NUM = 10;

	protected UnityScript.Lang.Array all_list;

	protected UnityScript.Lang.Array show_list;

	public ToggleButton tg1;

	public ToggleButton tg3;

	public ToggleButton tg2;

	protected UnityScript.Lang.Array filter_list;

	public override void Init()
	{
		tl_1.txt = Data.getArString("Alliance.AllianceNameAndOwner");
		tl_2.txt = string.Empty;
		tl_3.txt = Data.getArString("Alliance.Members");
		tl_4.txt = Data.getArString("Common.Status");
		tg1.txt = Data.getArString("Alliance.relationFriendly");
		tg2.txt = Data.getArString("Alliance.statusPending");
		tg3.txt = Data.getArString("Alliance.relationHostile");
		// All three toggles start on, so the first filter keeps every row with status 1, 2 or 3.
		tg1.selected = tg2.selected = tg3.selected = true;
		scroll_list.Init(ins_viewItem);
		tg1.valueChangedFunc = tg2.valueChangedFunc = tg3.valueChangedFunc = filterChange;
		nav_head.Init();
		nav_head.titleTxt = Data.getArString("Common.Diplomacy");
		b4g.Init();
		b4g.pageChangedHandler = pageChangedHandler;
	}

	public override void clearUIObject()
	{
		scroll_list.Clear();
		con.clearUIObject();
		base.clearUIObject();
	}

	public virtual void setNController(NavigatorController nc)
	{
		nav_head.controller = nc;
	}

	public virtual void showDipList()
	{
		nav_head.updateBackButton();
		all_list = Alliance.getInstance().dipAllianceList;
		filter_list = all_list;
		pageChangedHandler(1);
		// This rebuilds filter_list at once, so the unfiltered page shown by the line before is
		// replaced.
		filterChange(true);
	}

	protected virtual void pageChangedHandler(int page)
	{
		int startIndex = page * PAGE_NUM - PAGE_NUM;
		int endIndex = startIndex + PAGE_NUM;
		// The pager gets the requested page before the end index is cut to the list length.
		b4g.setPages(page, (filter_list.length - 1) / PAGE_NUM + 1);
		if (endIndex > filter_list.length)
		{
			endIndex = filter_list.length;
		}
		show_list = filter_list.slice(startIndex, endIndex);
		scroll_list.ResetPos();
		scroll_list.SetData(show_list);
	}

	public override void Update()
	{
		scroll_list.Update();
	}

	protected virtual void filterChange(bool b)
	{
		bool showFriendly = tg1.selected;
		bool showPending = tg2.selected;
		bool showHostile = tg3.selected;
		// Whether the list shows depends on all_list, not on the filtered result, so filters that
		// match nothing leave an empty list on screen.
		scroll_list.SetVisible(!RuntimeServices.EqualityOperator(all_list, null) && all_list.length > 0);
		if (all_list == null)
		{
			return;
		}
		int stat = 0;
		filter_list = new UnityScript.Lang.Array((object[])new UnityScript.Lang.Array[0]);
		for (int i = 0; i < all_list.length; i++)
		{
			stat = ((DipAllianceVO)all_list[i]).status;
			// Rows whose status is not 1, 2 or 3 never pass any filter.
			if ((showFriendly && stat == 1) || (showHostile && stat == 2) || (showPending && stat == 3))
			{
				filter_list.push(all_list[i]);
			}
		}
		pageChangedHandler(1);
	}
}
