/*
 * Drives a pager with first, last, previous and next buttons and a "cur of max" label. Callers set
 * the range with SetPageInfo and listen on ShowPageCallBack. The buttons never change the page
 * themselves; they only report the target page, so the caller must call SetPageInfo again to move
 * the bar. The CurPage setter refreshes the label and enables or disables the buttons from the
 * current MaxPage.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using fortress.Views.Common;

/// <summary>
/// 使用方法：  1、设置当前页和最大页
///             2、监听翻页回调，做相应的数据处理（翻页之后会回调回这个方法，并且会传入目标页）
/// </summary>
public class PageBarControl : MonoBehaviour
{

    #region 公开方法
    public void SetPageInfo(int curPage, int maxPage)
    {
        MaxPage = maxPage;
        // MaxPage is set first because the CurPage setter reads it for the label and the button
        // states.
        CurPage = curPage;
    }

    /// <summary>
    /// Receives the target page number; with no subscriber, clicks do nothing.
    /// </summary>
    public Action<int> ShowPageCallBack;
    #endregion

    #region 私有方法
    public void Awake()
    {
        InitPageBtn();
    }

    private void InitPageBtn()
    {
        // Each list is replaced, which drops any onClick handlers configured in the inspector.
        frontPageBtn.onClick = new List<EventDelegate>() { new EventDelegate(OnFrontPageBtn) };
        endPageBtn.onClick = new List<EventDelegate>() { new EventDelegate(OnEndPageBtn) };
        prePageBtn.onClick = new List<EventDelegate>() { new EventDelegate(OnPrePageBtn) };
        nextPageBtn.onClick = new List<EventDelegate>() { new EventDelegate(OnNextPageBtn) };
    }

    private void ShowPage(int page)
    {
        if (ShowPageCallBack != null)
        {
            ShowPageCallBack(page);
        }
    }


    void OnFrontPageBtn()
    {
        ShowPage(1);
    }

    void OnEndPageBtn()
    {
        ShowPage(MaxPage);
    }

    void OnPrePageBtn()
    {
        // Previous and next refuse to leave the 1..MaxPage range, while first and last always
        // report 1 and MaxPage.
        if (CurPage <= 1)
            return;
        ShowPage(CurPage - 1);
    }

    void OnNextPageBtn()
    {
        if (CurPage >= MaxPage)
            return;
        ShowPage(CurPage + 1);
    }

    #endregion

    private int mCurPage;

    public UILabel pageNumLab;
    public NGUITextureButton frontPageBtn;
    public NGUITextureButton endPageBtn;
    public NGUITextureButton prePageBtn;
    public NGUITextureButton nextPageBtn;

    private int CurPage
    {
        get { return mCurPage; }
        set
        {
            mCurPage = value;

            // Example: SetPageInfo(2, 5) shows "2 of 5" and enables all four buttons;
            // SetPageInfo(1, 1) disables all four.
            pageNumLab.text = string.Format("{0} of {1}", mCurPage, MaxPage);

            if (CurPage == MaxPage)
            {
                nextPageBtn.isEnabled = false;
                endPageBtn.isEnabled = false;
            }
            else
            {
                nextPageBtn.isEnabled = true;
                endPageBtn.isEnabled = true;
            }
            if (CurPage <= 1)
            {
                prePageBtn.isEnabled = false;
                frontPageBtn.isEnabled = false;
            }
            else
            {
                prePageBtn.isEnabled = true;
                frontPageBtn.isEnabled = true;
            }
        }
    }

    private int MaxPage { get; set; }


}
