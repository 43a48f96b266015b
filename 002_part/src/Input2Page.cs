using System;
using UnityEngine;

/// <summary>
/// Page controls under a paged list: previous and next buttons, the current page in a field the
/// player can type a page into, "/total", and a Go button for the typed page. Pages count from 1.
/// A move to another page sets the current page and calls pageChangedHandler with it.
/// </summary>
[Serializable]
public class Input2Page : UIObject
{
	public Button btnPrev;
	public Button btnNext;
	public Button btnGo;
	public InputText inputPage;
	public Label l_total;
	public Action<int> pageChangedHandler;

	protected int curPage = 1;
	protected int totalPage = 1;

	public override void Init()
	{
		btnPrev.OnClick = new Action<object>(OnPrev);
		btnNext.OnClick = new Action<object>(OnNext);
		btnGo.OnClick = new Action<object>(OnGo);
		btnGo.txt = fortress.Data.getArString("Common.Go");
		inputPage.filterInputFunc = new Func<string, string, string>(InputText.FilterInputForNumber);
		setPages(1, 1);
	}

	public virtual void setPages(int cur, int total)
	{
		curPage = cur;
		totalPage = total;
		inputPage.txt = curPage.ToString();
		l_total.txt = "/" + totalPage;
		btnPrev.SetDisabled(curPage <= 1);
		btnNext.SetDisabled(curPage >= totalPage);
	}

	public virtual int getTotalPage()
	{
		return totalPage;
	}

	protected virtual void OnPrev(object param)
	{
		GoTo(curPage - 1);
	}

	protected virtual void OnNext(object param)
	{
		GoTo(curPage + 1);
	}

	// The typed page, kept within 1..total.
	protected virtual void OnGo(object param)
	{
		int page = 0;
		int.TryParse(inputPage.txt, out page);
		GoTo(Mathf.Clamp(page, 1, Mathf.Max(1, totalPage)));
	}

	protected virtual void GoTo(int page)
	{
		if (page < 1 || page > totalPage)
			return;
		setPages(page, totalPage);
		if (pageChangedHandler != null)
			pageChangedHandler(page);
	}

	/// <summary>
	/// Greys the previous, next and Go buttons and turns them off (while a page loads).
	/// </summary>
	public virtual void setAllGray()
	{
		btnPrev.SetDisabled(true);
		btnNext.SetDisabled(true);
		btnGo.SetDisabled(true);
		btnGo.changeToGrey();
	}

	public virtual void setToNormal()
	{
		btnGo.SetDisabled(false);
		btnGo.changeToBlue();
		setPages(curPage, totalPage);
	}

	public virtual void setAllComponentVisible(bool visible)
	{
		btnPrev.SetVisible(visible);
		btnNext.SetVisible(visible);
		btnGo.SetVisible(visible);
		inputPage.SetVisible(visible);
		l_total.SetVisible(visible);
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		btnPrev.Draw();
		inputPage.Draw();
		l_total.Draw();
		btnNext.Draw();
		btnGo.Draw();
		GUI.EndGroup();
		return -1;
	}
}
