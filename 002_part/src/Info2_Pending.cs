/*
 * Shows an alliance's pending join requests as a paged list with checkboxes. showMemberList loads
 * the whole list from Alliance.getInstance().pendingApprovals, sets the page count and shows page
 * 1. pageChangedHandler slices one page into show_list, clears its ticks and hands it to
 * scroll_list. The check-all toggle and each row's callback to handleItemAction refresh the
 * "selected of shown" label through calclNums. Init must run before showMemberList, since it wires
 * the toggle and the list's row template.
 */
using System;
using Boo.Lang.Runtime;
using fortress;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Info2_Pending : ComposedUIObj , IEventHandler
{
    public NavigatorHead nav_head;
    public ComposedUIObj listCon;
    public Label l_bg1;
    public Label l_bg2;
    public Label l_bg3;
    public ScrollList scroll_list;

    public ToggleButton check_all;
    public Label tb_l1;
    public Label tb_l2;
    public Label tb_l3;
    public Button4Page b4g;

    public PendingItem ins_pendingItem;

    public Label bottom_l;
    public Button btn_refuse;
    public Button btn_accept;

    /// <summary>
    /// all_list holds every request and show_list only the current page. Ticks are stored on the
    /// AllianceMemberVO objects themselves.
    /// </summary>
    private Array all_list;
    private Array show_list;
    public UnityEngine.Texture2D texture_bottom;
    public int PAGE_NUM = 10;

	public Tile bottomTile = null;

    public override void Init()
    {
        nav_head.Init();
        b4g.Init();
        check_all.valueChangedFunc = checkChange;
        scroll_list.Init(ins_pendingItem);
        scroll_list.itemDelegate = this;
        btn_refuse.txt = Data.getArString("Common.Reject_button");
        btn_accept.txt = Data.getArString("Common.Approve");
        tb_l1.txt = Data.getArString("Common.Name");
        tb_l2.txt = Data.getArString("Common.Cities");
        tb_l3.txt = Data.getArString("Common.Might");
		bottomTile.spt = TextureMgr.instance().BackgroundSpt();
		Rect tileRect = bottomTile.rect;
		tileRect.width = 640;
		tileRect.height = 105;
		tileRect.x  = 0;
		// The bottom bar is 640 by 105, placed at y 705.
		tileRect.y  = 960-255;
		bottomTile.rect = tileRect;
		bottomTile.name = "tool bar_bottom";
    }
    override public void clearUIObject()
    {
        listCon.clearUIObject();
        scroll_list.Clear();
        base.clearUIObject();
    }

	override public void DrawBackGround()
	{
		if (bottomTile.spt != null) bottomTile.Draw(true);
	}

    virtual protected void resetInit()
    {
        b4g.pageChangedHandler = pageChangedHandler;
    }

    override public void Update()
    {
        scroll_list.Update();
    }

    virtual public void showMemberList()
    {
        nav_head.titleTxt = Data.getArString("AllianceInfo.PendingRequests");
        nav_head.updateBackButton();
        all_list = Alliance.getInstance().pendingApprovals;

        // Integer division gives the page count: 25 requests at 10 per page is 24/10 + 1 = 3
        // pages. An empty list gives -1/10 + 1 = 1, since C# truncates toward zero.
        b4g.setPages(1, (all_list.length - 1) / PAGE_NUM + 1);
        check_all.selected = false;
        resetInit();
        pageChangedHandler(1);
    }

    virtual protected void pageChangedHandler(int page)
    {
        // Page 1 covers 0 to 10. Page 3 of 25 covers 20 to 30, clipped to 25, which gives five
        // rows (the slice end is exclusive).
        var start = page * PAGE_NUM - PAGE_NUM;
        var end = start + PAGE_NUM;
        if (end > all_list.length) end = all_list.length;
        show_list = all_list.slice(start, end);
        // Ticks on a page are cleared each time it is shown, so a selection never survives a page
        // change.
        changeListSelected(show_list, false);
        scroll_list.ResetPos();
        scroll_list.SetData(show_list);
        calclNums();
    }

    virtual protected void checkChange(bool b)
    {
        // Check-all affects only the rows on the current page.
        changeListSelected(show_list, b);
        scroll_list.ResetPos();
        scroll_list.SetData(show_list);
        calclNums();
    }

    virtual protected void changeListSelected(Array list, bool selected)
    {
        if (list != null)
        {
            for (var i = 0; i < list.length; i++)
            {
                (list[i] as AllianceMemberVO).selected = selected;
            }
        }
    }

    /// <summary>
    /// Only user IDs from the current page are returned.
    /// </summary>
    virtual public Array getSelectedIDs()
    {
        var result = new Array();
        if (show_list != null)
        {
            for (var i = 0; i < show_list.length; i++)
            {
                if ((show_list[i] as AllianceMemberVO).selected) result.push((show_list[i] as AllianceMemberVO).userId);
            }
        }
        return result;
    }

    virtual protected void calclNums()
    {
        var s_ld = getSelectedIDs();
        // The label is given the selected count and the page size; the page size is 0 while
        // nothing has been shown.
        bottom_l.txt = Data.getArString("AllianceInfo.NumSelected", (KArray)(System.Array)new int[] { s_ld.length , RuntimeServices.EqualityOperator(show_list, null) ? 0 : show_list.length });
    }

    virtual public void handleItemAction(string action, object param)
    {
        calclNums();
    }
}
