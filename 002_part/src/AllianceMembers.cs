/*
 * Alliance member tab whose toolbar switches between the paged regular-member list, the leaders
 * panel and the ranking panel. viewIndex decides which view Draw and Update forward to; the
 * toolbar's index change sets it and, for the ranking indices, configures and reloads the ranking
 * panel. The pager's page changes request that page from Alliance, and the reply callback updates
 * the pager, curPage and the scroll list. Init points all three lists' item delegates at this
 * object, so clicks from any of them arrive in handleItemAction and open a profile or a mail menu.
 * showMembers resets the tab to the first view and page, and it relies on the delegates that Init
 * wires.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using fortress;
using Object = UnityEngine.Object;
using Array = UnityScript.Lang.Array;
using Hash = Boo.Lang.Hash;

[Serializable]
public class AllianceMembers : BaseAllianceTab, IEventHandler
{
    public Label l_bg1;

    public Label l_bg2;

    public Label l_bg3;

    public Label tl_1;

    public Label tl_2;

    public Label tl_3;

    public Label tl_4;

    public Button4Page b4g;

    public ScrollList scroll_list;

    public ListItem ins_item;

    public ToolBar tab;

    public ComposedUIObj memCon;

    public Info2_Leaders leadCon;

    public ResourceSentRank rankCon;

    /// <summary>
    /// 0 shows the member list, 1 shows the leaders panel, and 2 or 3 show the ranking panel in
    /// donate or help mode.
    /// </summary>
    public int viewIndex;

    protected Array showList;

    /// <summary>
    /// Holds the page last reported by a reply, starting at 1; UpdateMemberItems requests this page
    /// again.
    /// </summary>
    protected int curPage;

    public AllianceMembers()
    {
        curPage = 1;
    }

    public override void Init()
    {
        scroll_list.Init(ins_item);
        b4g.Init();
        b4g.pageChangedHandler = pageChangedHandler;
        tl_1.txt = Data.getArString("Alliance.MemberNameAndPosition");
        tl_2.txt = string.Empty;
        tl_3.txt = Data.getArString("Common.Might");
        tl_4.txt = Data.getArString("Alliance.MemberLastLogin");
        scroll_list.itemDelegate = this;
        leadCon.Init();
        rankCon.Init();
        tab.indexChangedFunc = indexChangedFunc;
        // The leader and ranking lists share this handler, so handleItemAction receives the action
        // names of all three lists.
        leadCon.scroll_list.itemDelegate = this;
        rankCon.rank_scroll.itemDelegate = this;
    }

    public override void Clear()
    {
        scroll_list.Clear();
        memCon.clearUIObject();
        leadCon.clearUIObject();
        rankCon.clearUIObject();
    }

    public override int Draw()
    {
        GUI.BeginGroup(rect);
        tab.Draw();
        switch (viewIndex)
        {
            case 0:
                memCon.Draw();
                break;
            case 1:
                leadCon.Draw();
                break;
            case 2:
            // Indices 2 and 3 both draw the same ranking panel; indexChangedFunc decides which
            // mode it is in.
            case 3:
                rankCon.Draw();
                break;
        }

        GUI.EndGroup();
        return 0;
    }

    public override void Update()
    {
        switch (viewIndex)
        {
            case 0:
                scroll_list.Update();
                break;
            case 1:
                leadCon.Update();
                break;
            case 2:
            case 3:
                rankCon.Update();
                break;
        }
    }

    public virtual void UpdateMemberItems()
    {
        pageChangedHandler(curPage);
    }

    public virtual void showMembers()
    {
        // The donation-ranking entry is offered only when ranking is enabled, so the toolbar has
        // three entries or two.
        if (AllianceExtInfo.instance().RankEnable)
        {
            tab.toolbarStrings = new string[3]
            {
                Data.getArString("Alliance.Regulars"),
                Data.getArString("Alliance.Leader"),
                Data.getArString("Alliance.DonateRanking")
            };
        }
        else
        {
            tab.toolbarStrings = new string[2]
            {
                Data.getArString("Alliance.Regulars"),
                Data.getArString("Alliance.Leader")
            };
        }

        // The view, toolbar selection and page are reset together before the request, so the pager
        // and the list start at page 1.
        viewIndex = 0;
        tab.selectedIndex = 0;
        curPage = 1;
        pageChangedHandler(curPage);
        leadCon.showLeaders();
    }

    protected virtual void indexChangedFunc(int idx)
    {
        viewIndex = idx;
        switch (idx)
        {
            case 0:
            {
                break;
            }
            case 1:
            {
                break;
            }
            // Each ranking mode sets up the panel's layout first and then reloads its members.
            case 3:
            {
                rankCon.SetHelpUI();
                rankCon.showMembers();
                break;
            }
            case 2:
            {
                rankCon.SetDonateUI();
                rankCon.showMembers();
                break;
            }
        }
    }

    public override void handleItemAction(string action, object param)
    {
        string text = action;
        if (text == "alliance_memb_name" || text == "alliance_lditem_name")
        {
            MenuMgr.getInstance().PushMenu("AllianceUserProfile", param, "trans_pop");
        }
        else
        {
            if (!(text == "alliance_lditem_mail"))
                return;
            Hashtable mailParams = new Hash();
            mailParams["title"] = Data.getArString("Alliance.MessageLeader");
            // For the leader-mail action, param is read as an AllianceMemberVO for the recipient's
            // id and name.
            mailParams["toIds"] = (param as AllianceMemberVO).userId;
            mailParams["type"] = "user";
            mailParams["tileId"] = string.Empty;
            mailParams["toname"] = (param as AllianceMemberVO).name;
            MenuMgr.getInstance().PushMenu("AllianceMail", mailParams, "trans_pop");
        }
    }

    protected virtual void pageChangedHandler(int page)
    {
        // curPage is not set here; pageLoaded sets it from the page number the reply reports.
        Alliance.getInstance().reqAllianceMemberList(page, pageLoaded);
        int num = viewIndex;
        // When a ranking view is open, it is reloaded along with the member page request.
        if (num == 2 || num == 3)
        {
            rankCon.showMembers();
        }
    }

    protected virtual void pageLoaded(int cur, int total, Array list)
    {
        b4g.setPages(cur, total);
        curPage = cur;
        // The scroll position is reset before the new rows are set, so a new page is shown from
        // its top.
        scroll_list.ResetPos();
        scroll_list.SetData(list);
    }
}
