using System;
using UnityEngine;

/// <summary>
/// Page buttons under a paged list: previous and next, with "current/total" between them. Pages
/// count from 1. A button moves the current page and calls pageChangedHandler with it; a button
/// that would leave 1..total is disabled.
/// </summary>
[Serializable]
public class Button4Page : UIObject
{
	public Button btnPrev;
	public Button btnNext;
	public Label l_page;
	public Action<int> pageChangedHandler;

	protected int curPage = 1;
	protected int totalPage = 1;

	public override void Init()
	{
		btnPrev.OnClick = new Action<object>(OnPrev);
		btnNext.OnClick = new Action<object>(OnNext);
		setPages(1, 1);
	}

	public virtual void setPages(int cur, int total)
	{
		curPage = cur;
		totalPage = total;
		l_page.txt = curPage + "/" + totalPage;
		btnPrev.SetDisabled(curPage <= 1);
		btnNext.SetDisabled(curPage >= totalPage);
	}

	protected virtual void OnPrev(object param)
	{
		GoTo(curPage - 1);
	}

	protected virtual void OnNext(object param)
	{
		GoTo(curPage + 1);
	}

	protected virtual void GoTo(int page)
	{
		if (page < 1 || page > totalPage)
			return;
		setPages(page, totalPage);
		if (pageChangedHandler != null)
			pageChangedHandler(page);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		l_page.Draw();
		btnPrev.Draw();
		btnNext.Draw();
		GUI.EndGroup();
		return -1;
	}
}
