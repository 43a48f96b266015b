/*
 * Alliance browsing tab with two modes that share one scroll list, pager and search bar: a plain,
 * searchable alliance list and a glory leaderboard. gloryDisplayFlag selects the mode.
 * showAllianceList and showGloryList set that flag, re-lay out the headers and search bar through
 * ChangePageUI, and load page 1. Results from both modes go into alc_listload, which fills the
 * list, shows a warning when it is empty, and updates the pager. In glory mode the player's own
 * alliance row and a season countdown are drawn, and Update reformats the countdown every frame.
 * Selecting a row pushes a detail panel onto a navigator whose base is mainCon.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using fortress;
using Object = UnityEngine.Object;
using UnityScript.Lang;
using Extensions = UnityScript.Lang.Extensions;
using Array = UnityScript.Lang.Array;
using Hash = Boo.Lang.Hash;

[Serializable]
public class AlliancesTab : BaseAllianceTab, IEventHandler
{
    public Label l_bg1;

    public Label l_bg2;

    public Label l_bg3;

    public Label alc_l_t1;

    public Label alc_l_t2;

    public Label alc_l_t3;

    public Label alc_l_t4;

    public Label alc_l_t5;

    public Label alc_l_warning;

    public ScrollList alc_sv_scroll;

    public ListItem alc_sv_sitem;

    public Button4Page alc_sv_b4g;

    public ComposedUIObj mainCon;

    public AllianceDetailCon2 allianceDetailCon;

    public Label l_index;

    public Label l_aname;

    public Label l_owner;

    public Label l_might;

    public Label l_icon;

    public Label t_bg;

    public Label t_bg2;

    public Label t_name;

    public Label t_name2;

    public Label l_my_bg;

    /// <summary>
    /// Season end in unix seconds, taken from the glory reply; a value of zero or less is treated
    /// as a season that has already ended.
    /// </summary>
    private long endTime;

    private int gloryPageNo;

    public AllianceSearchBar asbar;

    /// <summary>
    /// Search filter sent with every page request in both modes; an empty string means no filter.
    /// </summary>
    private string searchStr;

    /// <summary>
    /// Alliance shown in the detail panel; send_message reads its host as the mail recipient.
    /// </summary>
    protected AllianceVO detailAlliance;

    private bool gloryDisplayFlag;

    public AlliancesTab()
    {
        searchStr = string.Empty;
    }

    public override void Init()
    {
        // A new navigator is made on each Init, with mainCon pushed as its base, so topUI tells
        // whether the list or the detail panel is showing.
        nc = new NavigatorController();
        asbar.Init();
        asbar.callback_x = new DelegateCallable(callback_x);
        asbar.callback_search = new DelegateCallable(callback_search);
        alc_sv_scroll.Init(alc_sv_sitem);
        alc_sv_scroll.itemDelegate = this;
        alc_sv_b4g.Init();
        alc_sv_b4g.pageChangedHandler = alc_gotoPage;
        alc_l_warning.txt = Data.getArString("Alliance.NO_Alliances");
        alc_l_warning.SetVisible(false);
        allianceDetailCon.Init();
        // The detail panel's send button mails the host of detailAlliance, which
        // gotoAllianceDetail sets before the panel is shown.
        allianceDetailCon.btn_send.OnClick = send_message;
        allianceDetailCon.nav_head.controller = nc;
        nc.push(mainCon);
        alc_l_t1.txt = Data.getArString("Common.NO_");
        alc_l_t2.txt = Data.getArString("Alliance.AllianceNameAndOwner");
        alc_l_t3.txt = string.Empty;
        alc_l_t4.txt = Data.getArString("Alliance.Members");
        alc_l_t5.txt = Data.getArString("Common.Might");
        t_name.txt = Data.getArString("Alliancewar.endsin")+": ";
    }

    public override void Clear()
    {
        alc_sv_scroll.Clear();
        mainCon.clearUIObject();
        allianceDetailCon.clearUIObject();
    }

    public override void Update()
    {
        base.Update();
        if (nc.topUI == mainCon)
        {
            // The list scrolls and updates only while it is the top panel, not while the detail
            // panel covers it.
            alc_sv_scroll.Update();
        }

        if (gloryDisplayFlag)
        {
            FormatTimeLeft();
        }
    }

    public virtual void ClearForDetail()
    {
        if (nc.topUI == allianceDetailCon)
        {
            nc.pop();
        }
    }

    public override int Draw()
    {
        base.Draw();
        // The own-alliance row and the countdown belong to glory mode and are hidden while the
        // detail panel is on top.
        if (gloryDisplayFlag && nc.topUI != allianceDetailCon)
        {
            l_my_bg.Draw();
            l_index.Draw();
            l_aname.Draw();
            l_owner.Draw();
            l_might.Draw();
            l_icon.Draw();
            t_bg.Draw();
            t_bg2.Draw();
            t_name2.Draw();
            t_name.Draw();
        }

        return 0;
    }

    public virtual void showGloryList()
    {
        gloryDisplayFlag = true;
        // Both the visible search field and the stored filter are cleared, so the leaderboard
        // starts unfiltered.
        searchStr = (asbar.it_search.txt = string.Empty);
        ChangePageUI();
        AllianceInfoItem allianceInfoItem = alc_sv_sitem as AllianceInfoItem;
        // Rows are flagged for glory data here, and showAllianceList sets the flag back when
        // returning to the plain list.
        allianceInfoItem.isGloryDataFlag = true;
        requestAlliancesGlory(1);
    }

    public virtual void showAllianceList()
    {
        gloryDisplayFlag = false;
        ChangePageUI();
        AllianceInfoItem allianceInfoItem = alc_sv_sitem as AllianceInfoItem;
        // Rows go back to plain alliance data, undoing the glory flag set in showGloryList.
        allianceInfoItem.isGloryDataFlag = false;
        searchStr = (asbar.it_search.txt = string.Empty);
        alc_gotoPage(1);
    }

    private void ChangePageUI()
    {
        if (gloryDisplayFlag)
        {
            // In the glory layout the list spans y 183 to 631 instead of y 150 to 710. The column
            // headers and backgrounds move down about 20 to 40 units, and the search bar's buttons
            // are resized.
            alc_sv_scroll.rect.height = 448f;
            alc_sv_scroll.rect.y = 183f;
            alc_l_t1.txt = Data.getArString("Common.Rank") + "/" + Data.getArString("Glory.RankItem1");
            alc_l_t2.txt = Data.getArString("ShowCreateAlliance.AllianceName");
            alc_l_t4.txt = Data.getArString("Common.Owner");
            alc_l_t5.txt = Data.getArString("Glory.TabTitle");
            asbar.btn_search.rect.height = 55f;
            asbar.btn_search.rect.width = 190f;
            asbar.it_search.rect.x = 0f;
            asbar.btn_search.rect.x = 399f;
            asbar.btn_search.rect.y = 14f;
            asbar.it_search.rect.y = 7.5f;
            asbar.btn_x.rect.x = 341f;
            asbar.btn_x.rect.y = 15f;
            l_bg3.rect.y = 110f;
            l_bg3.rect.height = 610f;
            l_bg1.rect.y = 110f;
            l_bg1.rect.height = 610f;
            l_bg2.rect.height = 75f;
            l_bg2.rect.y = 110f;
            alc_l_t1.rect.y = 129f;
            alc_l_t2.rect.y = 120f;
            alc_l_t3.rect.y = 120f;
            alc_l_t4.rect.y = 140f;
            alc_l_t5.rect.y = 129f;
            alc_l_t2.rect.x = 135f;
            alc_l_t4.rect.x = 235f;
            alc_l_t5.rect.x = 441f;
        }
        else
        {
            // The plain layout puts the list back at y 150 with height 560, sets every header row
            // to y 100, and restores the plain-mode header texts.
            alc_sv_scroll.rect.height = 560f;
            alc_sv_scroll.rect.y = 150f;
            alc_l_t1.txt = Data.getArString("Common.NO_");
            alc_l_t2.txt = Data.getArString("Alliance.AllianceNameAndOwner");
            alc_l_t4.txt = Data.getArString("Alliance.Members");
            alc_l_t5.txt = Data.getArString("Common.Might");
            asbar.btn_search.rect.height = 85f;
            asbar.btn_search.rect.width = 210f;
            asbar.it_search.rect.x = 0f;
            asbar.it_search.rect.y = 20f;
            asbar.btn_x.rect.x = 341f;
            asbar.btn_x.rect.y = 28f;
            l_bg3.rect.y = 90f;
            l_bg3.rect.height = 630f;
            l_bg1.rect.y = 90f;
            l_bg1.rect.height = 630f;
            l_bg2.rect.height = 55f;
            l_bg2.rect.y = 90f;
            alc_l_t1.rect.y = 100f;
            alc_l_t2.rect.y = 100f;
            alc_l_t3.rect.y = 100f;
            alc_l_t4.rect.y = 100f;
            alc_l_t5.rect.y = 100f;
            alc_l_t2.rect.x = 40f;
            alc_l_t4.rect.x = 297f;
            alc_l_t5.rect.x = 415f;
        }

        // Old rows are cleared after each relayout, so rows from the other mode are not shown in
        // the new columns before the next page arrives.
        alc_sv_scroll.Clear();
        alc_sv_scroll.ResetPos();
    }

    private void alc_gotoPage(int page)
    {
        // The pager, search and clear-search paths all come through here, so the current mode
        // decides which request serves the page.
        if (gloryDisplayFlag)
        {
            requestAlliancesGlory(page);
        }
        else
        {
            Alliance.getInstance().reqAllianceGetOtherInfO(page, searchStr, alc_listload);
        }
    }

    private void requestAlliancesGlory(int page)
    {
        Array requestParams = new Array();
        // Parameters are positional: the search string first, then the page number.
        requestParams.Add(searchStr);
        requestParams.Add(page);
        gloryPageNo = page;
        UnityNet.reqAllianceGlory(requestParams, requestAlliancesGloryOK, null);
    }

    private void requestAlliancesGloryOK(HashObject result)
    {
        // Each leaderboard entry becomes an AllianceVO flagged as glory data. The entries are then
        // sorted by ascending ranking, because the reply's order is not relied on.
        Array leaderboard = (Array)Global.GetObjectValues(result["leaderboard"]);
        Array alliances = new Array();
        for (int i = 0; i < leaderboard.length; i++)
        {
            AllianceVO allianceVO = new AllianceVO();
            allianceVO.mergeDataFromOthers(leaderboard[i]);
            allianceVO.gloryValueFlag = true;
            alliances.push(allianceVO);
        }

        alliances.sort(rankSortFunc);
        SetSelfAllianceGloryValue(result);
        alc_listload(result, alliances);
    }

    protected virtual int rankSortFunc(object a, object b)
    {
        // The difference is reduced to -1, 0 or 1. For example, rankings 7 and 3 give 4, and 4
        // divided by 4 gives 1, so the alliance ranked 3 sorts first.
        int diff = (a as AllianceVO).ranking - (b as AllianceVO).ranking;
        if (diff != 0)
        {
            diff /= Mathf.Abs(diff);
        }

        return diff;
    }

    private void SetSelfAllianceGloryValue(HashObject result)
    {
        // With no self entry, the player has no row in the leaderboard, so every own-row label and
        // the icon are blanked.
        if (RuntimeServices.EqualityOperator(result["self"], null))
        {
            l_index.txt = string.Empty;
            l_icon.mystyle.normal.background = null;
            l_icon.useTile = false;
            l_owner.txt = string.Empty;
            l_aname.txt = string.Empty;
            l_might.txt = string.Empty;
        }
        else
        {
            l_index.txt = result["self"]["rank"].Value + string.Empty;
            object gloryIcon = result["self"]["gloryIcon"].Value;
            if (!(gloryIcon is string))
            {
                gloryIcon = RuntimeServices.Coerce(gloryIcon, typeof(string));
            }

            string iconName = (string)gloryIcon;
            // The icon is shown as a tile only when the texture manager has that tile; otherwise
            // the label shows no icon.
            if (TextureMgr.instance().IsTileExist(iconName))
            {
                l_icon.TileName = iconName;
                l_icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(iconName);
                l_icon.useTile = true;
            }
            else
            {
                l_icon.mystyle.normal.background = null;
                l_icon.useTile = false;
            }

            l_owner.txt = result["self"]["displayName"].Value + string.Empty;
            l_aname.txt = result["self"]["allianceName"].Value + string.Empty;
            l_might.txt = result["self"]["glory"].Value + string.Empty;
        }

        // When endTime is positive, the countdown label is shown and its title is moved 130 units
        // left to sit beside it. Otherwise only the season-ended text is shown, at x 0.
        // FormatTimeLeft repeats this decision every frame.
        endTime = Global.INT64(result["endTime"]);
        if (endTime > 0L)
        {
            t_name2.visible = true;
            t_name.visible = true;
            t_name.rect.x = -130f;
        }
        else
        {
            t_name2.visible = false;
            t_name.visible = true;
            t_name.rect.x = 0f;
            t_name.txt = Data.getArString("Glory.SeasonEnd");
        }
    }

    public virtual void FormatTimeLeft()
    {
        if (endTime > 0)
        {
            // Remaining seconds are taken against the game's unix clock and narrowed to int.
            int secondsLeft = (int)(endTime - GameMain.unixtime());
            string text;
            if (secondsLeft > 0)
            {
                TimeSpan timeSpan = new TimeSpan(secondsLeft * TimeSpan.TicksPerSecond);
                text = Global.timeFormatStr(secondsLeft);
                // Green means at least one day is left, and red means less than a day. For
                // example, 90000 seconds is about 1.04 days, which shows green, and 3600 seconds
                // shows red.
                text = ((!(timeSpan.TotalDays >= 1.0))
                    ? $"<color=\"#fd0000\">{text}</color>"
                    : $"<color=\"#01ff00\">{text}</color>");
            }
            else
            {
                // Once the end time passes while endTime is still positive, a red 0 is shown
                // instead of the season-ended text.
                text = string.Format("<color=\"#fd0000\">{0}</color>", 0);
            }

            t_name2.visible = true;
            t_name.visible = true;
            t_name.rect.x = -130f;
            t_name2.txt = text;
            // The title text is set again each frame because the season-ended branch may have
            // replaced it.
            t_name.txt = Data.getArString("Alliancewar.endsin")+": ";
        }
        else
        {
            t_name2.visible = false;
            t_name.visible = true;
            t_name.rect.x = 0f;
            t_name.txt = Data.getArString("Glory.SeasonEnd");
        }
    }

    private void alc_listload(HashObject result, Array list)
    {
        alc_sv_scroll.SetData(list);
        alc_sv_scroll.ResetPos();
        // A null list counts as empty, just like a list with zero entries.
        if (RuntimeServices.EqualityOperator(list, null) || list.length == 0)
        {
            alc_l_warning.SetVisible(true);
            // The warning tells an empty search result apart from there being no alliances at all.
            if (Extensions.get_length(searchStr) > 0)
            {
                alc_l_warning.txt = Data.getArString("GetAllianceSearchResults.NoResults");
            }
            else
            {
                alc_l_warning.txt = Data.getArString("Alliance.NO_Alliances");
            }
        }
        else
        {
            alc_l_warning.SetVisible(false);
        }

        // The pager is set from the reply's currentPage and noOfPages in both modes, so the glory
        // reply is read for those keys too.
        alc_sv_b4g.setPages(Global.INT32(result["currentPage"]), Global.INT32(result["noOfPages"]));
    }

    private void callback_x()
    {
        // Clearing a search that is already empty does nothing, which avoids reloading page 1.
        if (searchStr == string.Empty)
        {
            return;
        }

        searchStr = string.Empty;
        alc_gotoPage(1);
    }

    private void callback_search()
    {
        searchStr = asbar.getSearchText();
        // Search text shorter than the locale's minimum name length shows an error instead of
        // loading a page.
        if (Extensions.get_length(searchStr) < LocaleHelper.GetMinNameLimit())
        {
            ErrorMgr.instance().PushError(string.Empty, Data.getArString("Leaderboard.inputErr"));
        }
        else
        {
            alc_gotoPage(1);
        }
    }

    private void gotoAllianceDetail(AllianceVO avo)
    {
        detailAlliance = avo;
        nc.push(allianceDetailCon);
        allianceDetailCon.nav_head.updateBackButton();
        // The detail panel gets a fixed height of 585 before the alliance is filled in.
        allianceDetailCon.detail.setRectHeight(585);
        allianceDetailCon.detail.setAllianceInfo(avo);
        // The map button is active only when both coordinates are positive. Its click closure
        // captures avo, so it pops the menu and goes to that alliance's coordinates.
        if (avo.coordX > 0 && avo.coordY > 0)
        {
            allianceDetailCon.btn_GotoMap.changeToBlue();
            allianceDetailCon.btn_GotoMap.OnClick = (Action)delegate
            {
                MenuMgr.getInstance().PopMenu(string.Empty);
                GameMain.instance().gotoMap(avo.coordX, avo.coordY);
            };
        }
        else
        {
            allianceDetailCon.btn_GotoMap.changeToGrey();
        }
    }

    protected virtual void send_message(object clickParam)
    {
        Hashtable mailParams = new Hash();
        mailParams["title"] = Data.getArString("Alliance.MessageLeader");
        mailParams["toIds"] = detailAlliance.hostUserId;
        mailParams["type"] = "user";
        mailParams["tileId"] = string.Empty;
        mailParams["toname"] = detailAlliance.hostGenderAndName;
        MenuMgr.getInstance().PushMenu("AllianceMail", mailParams, "trans_pop");
    }

    public override void handleItemAction(string action, object data)
    {
        // Only the row's "next" action opens the detail panel; all other row actions are ignored.
        if (action == "alliance_item_next")
        {
            gotoAllianceDetail(data as AllianceVO);
        }
    }
}
