/*
 * Shows an alliance's information as a stack of panels on the navigation controller `nc`, with the
 * main panel at the bottom and sub-panels pushed on top. Clicks from the main panel's buttons and
 * the pending panel's buttons all reach `buttonHandler`, which branches on the string click
 * parameter. `Init` must run first: it initializes the sub-panels, binds their buttons and pushes
 * the main panel. `showAllianceInfo` stores the alliance record that later clicks read for the
 * admin check, officer type, member count and mail target. `updateTitle` changes the header and
 * toolbar for the diplomacy-settings, buffs and shop panels, and `menuLeftHandler` (also reached
 * from `LeftHandler` and `OnBackButton`) restores them when one of those panels is popped.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Object = UnityEngine.Object;

[Serializable]
public class AllianceInfo2 : BaseAllianceTab, IEventHandler {
    public Info2_Main        info2_main;
    public Info2_Pending     info2_pend;
    public Info2_Leaders     info2_leader;
    public Info2_DipView     info2_dipView;
    public Info2_DipSet      info2_dipSet;
    public Info2_Buffs       info2_buffs;
    public NGUIContainer     info2_allianceCastle;
    public Info2_Shop        info2_shop;

    /// <summary>
    /// Set only by `showAllianceInfo`; the IB1, IB2, IM_LEAVE and IM_MESSAGE branches dereference
    /// it, so those clicks need `showAllianceInfo` to have run first.
    /// </summary>
    protected AllianceVO     avo;

    /// <summary>
    /// Cached menu reference, reassigned in `updateTitle` and the IB8 branch each time it is
    /// needed; `menuLeftHandler` looks the menu up into a local instead.
    /// </summary>
    protected AllianceMenu allianceMenu;

    public AllianceInfo2() {
        
    }

    override public void Init() {
        base.Init();
        info2_main.Init();
        // Leave and message buttons bind `buttonHandler` through `OnClick`, while the scroll-list
        // entries below wrap it in `DelegateCallable` as `nextHandler`; in both cases the
        // `clickParam` string is what `buttonHandler` switches on.
        info2_main.btn_leave.OnClick  = this.buttonHandler;
        info2_main.btn_leave.clickParam = "IM_LEAVE";
        info2_main.btn_message.OnClick = this.buttonHandler;
        info2_main.btn_message.clickParam = "IM_MESSAGE";
        info2_main.sv_b_ib1.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib2.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib3.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib4.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib5.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib6.nextHandler = new DelegateCallable(this.buttonHandler);
        info2_main.sv_b_ib8.nextHandler = new DelegateCallable(this.buttonHandler);

        info2_main.sv_b_ib1.clickParam = "IB1";
        info2_main.sv_b_ib2.clickParam = "IB2";
        info2_main.sv_b_ib3.clickParam = "IB3";
        info2_main.sv_b_ib4.clickParam = "IB4";
        info2_main.sv_b_ib5.clickParam = "IB5";
        info2_main.sv_b_ib6.clickParam = "IB6";
        info2_main.sv_b_ib8.clickParam = "IB8";

        info2_pend.Init();
        info2_pend.btn_accept.OnClick = this.buttonHandler;
        info2_pend.btn_accept.clickParam = "PM_ACCEPT";
        info2_pend.btn_refuse.OnClick = this.buttonHandler;
        info2_pend.btn_refuse.clickParam = "PM_REFUSE";

        // The pending and diplomacy-view panels share this tab's controller, so pushes and pops
        // from their headers act on the same stack.
        info2_pend.nav_head.controller = nc;

        info2_dipView.Init();
        info2_dipView.nav_head.controller = nc;

        info2_dipSet.Init(); // must be Init after dipView

        info2_buffs.Init();

        info2_shop.Init();
        
        // Pushed last so the main panel is the stack's root; with only it present, `uiNumbers` is
        // 1 and `OnBackButton` reports nothing handled.
        nc.push(info2_main);
    }

    override public void Clear() {
        info2_main.clearUIObject();
        info2_buffs.clearUIObject();
        info2_pend.clearUIObject();
        info2_leader.clearUIObject();
        info2_dipView.clearUIObject();
        info2_dipSet.clearUIObject();
        info2_shop.clearUIObject();
    }

    virtual public void showAllianceInfo(AllianceVO avo) {
        this.avo = avo;

        // Reassigned on every show as well as in `Init`, so the pending panel keeps pointing at
        // the current controller.
        info2_pend.nav_head.controller = nc;
        info2_main.showAllianceInfo(avo);
    }

    virtual public void SyncAllianceBuffInfo() {
        info2_buffs.Sync();
    }

    override public void FixedUpdate() {
        nc.u_FixedUpdate();
    }

    override public void Update() {
        nc.u_Update();
    }

    /// <summary>
    /// Chooses the header from the panel on top of the stack. For diplomacy settings, buffs and
    /// shop it also turns off the menu background, hides the toolbar and routes the header's left
    /// button to `menuLeftHandler`. Main, pending and diplomacy view only get the common title, and
    /// any other top panel leaves the header unchanged.
    /// </summary>
    override public void updateTitle() {
        UIObject ui = nc.topUI;

        if (ui == info2_main || ui == info2_pend || ui == info2_dipView)
            menuHead.setTitle(fortress.Data.getArString("Common.Alliance"));
        else if ( ui == info2_dipSet) {
            allianceMenu = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu);
            allianceMenu.SetBgDrawAble(false);
            menuHead.setTitle(fortress.Data.getArString("AllianceInfo.SetDiplomacy"));
             menuHead.leftHandler = this.menuLeftHandler;
            allianceMenu.toolBar.SetVisible(false);
        }
        else if (ui == info2_buffs)
        {
            allianceMenu = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu);
            allianceMenu.SetBgDrawAble(false);
            menuHead.setTitle(fortress.Data.getArString("Alliance.AllianceBuff"));
            menuHead.leftHandler = this.menuLeftHandler;
            allianceMenu.toolBar.SetVisible(false);
        }
        else if (ui == info2_shop)
        {
            allianceMenu = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu);
            allianceMenu.SetBgDrawAble(false);
            menuHead.setTitle(fortress.Data.getArString("Alliance.AllianceShop"));
            menuHead.leftHandler = this.menuLeftHandler;
            allianceMenu.toolBar.SetVisible(false);
        }
    }

    virtual public void LeftHandler() {
        menuLeftHandler();
    }

    /// <summary>
    /// Undoes what `updateTitle` set: clears the left handler and restores background and toolbar.
    /// The toolbar is shown again even if none of the three panels is on top, in which case nothing
    /// is popped. Buffs and shop are also cleared after popping, while diplomacy settings is only
    /// popped.
    /// </summary>
    protected virtual void menuLeftHandler() {
         menuHead.leftHandler = null;
        AllianceMenu allianceMenu = MenuMgr.instance.GetMenu("AllianceMenu") as AllianceMenu;
        allianceMenu.SetBgDrawAble(true);
        if (nc.topUI == info2_dipSet)
            nc.pop(info2_dipSet);
        else if (nc.topUI == info2_buffs)
        { 
            nc.pop(info2_buffs);
            info2_buffs.clearUIObject();
        }  
        else if (nc.topUI == info2_shop)
        {
            nc.pop(info2_shop);
            info2_shop.clearUIObject();
        }
        allianceMenu.toolBar.SetVisible(true);
    }

    void buttonHandler(System.Object clickParam) {
        // Switching on an `object` with string cases matches by string value; a parameter that is
        // not one of these strings falls through with no effect.
        switch (clickParam) {
        case "IB1":
            // IB1 and IB2 act only for admins; for anyone else the click does nothing.
            if (avo.isAdmin()) {
                nc.push(info2_pend);
                info2_pend.showMemberList();
            }
            break;
        case "IB2":
            if (avo.isAdmin()) {
                nc.push(info2_dipSet);
                info2_dipSet.show();
            }
            break;
        case "IB3":
            nc.push(info2_dipView);
            info2_dipView.setNController(nc);
            info2_dipView.showDipList();
            break;
        case "IB4":
            // Closes the alliance menu at once, then either messages an open campaign menu or
            // pushes a new one with argument 2.
            MenuMgr.instance.PopMenu("AllianceMenu", "trans_immediate");
            Menu campaignMenu = MenuMgr.instance.getMenu("CampaignMenu");
            if(campaignMenu != null)
            {
                campaignMenu.SendMenuMessage("popAllianceMenu", -1);    
            }
            else
            {
                MenuMgr.instance.PushMenu("CampaignMenu", 2, "trans_immediate");
            }
            break;
        case "IB5":
            nc.push(info2_buffs);
            info2_buffs.show();
            break;
        case "IB6":
            nc.push(info2_shop);
            info2_shop.show(AllianceExtInfo.instance().EnableShop);
            break;
        case "IM_LEAVE":
            var confirmDialog = MenuMgr.getInstance().getConfirmDialog();
            var cooldown = string.Empty;
            // A null result means no join cooldown text, which selects the descriptions without a
            // cooldown below.
            cooldown = Alliance.getInstance().getjoinCoolDown();
            // Officer type 1 gets a taller dialog. With other members present, confirming opens
            // `AssignLeaderMenu` through `IM_showAssign` instead of leaving; when this is the only
            // member, confirming leaves directly.
            if(avo.userOfficerType == 1)
            {
                confirmDialog.setLayout(600, 540);
                confirmDialog.setTitleY(60);
                confirmDialog.setContentRect(70, 140, 0, 260);

                if(avo.membersCount > 1)
                {
                    MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("AllianceInfo.ResignDescription"),
                                                        fortress.Data.getArString("AllianceInfo.LeaveAlliance"), new CallableAction(IM_showAssign), new CallableAction(IM_cancelLeave));
                    confirmDialog.setButtonText(fortress.Data.getArString("AllianceInfo.Resign"), fortress.Data.getArString("Common.Cancel"));
                    
                }
                else
                {
                    if (cooldown != null)
                        MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("MessagesModal.QuitCantJoin").Replace("%1$s", cooldown),
                                                            fortress.Data.getArString("AllianceInfo.LeaveAlliance"), new CallableAction(IM_leaveAlliance), new CallableAction(IM_cancelLeave));
                    else
                        MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("AllianceInfo.YouAreOnlyPersonDescription"),
                                                        fortress.Data.getArString("AllianceInfo.LeaveAlliance"), new CallableAction(IM_leaveAlliance), new CallableAction(IM_cancelLeave));
                    confirmDialog.setButtonText(fortress.Data.getArString("Common.Leave"), fortress.Data.getArString("Common.Cancel"));

                }
            }
            else
            {
                // Every other officer type gets the shorter dialog, and confirming always leaves
                // through `IM_leaveAlliance`.
                confirmDialog.setLayout(600,380);
                confirmDialog.setTitleY(60);
                confirmDialog.setContentRect(70,140, 0, 100);
                var contentText = string.Empty;
                if (cooldown != null)
                    contentText = fortress.Data.getArString("MessagesModal.QuitCantJoin").Replace("%1$s", cooldown);
                else {
                    contentText = fortress.Data.getArString("Alliance.LeaveAllianceDescription");
                    //-- 离开联盟发出提示
                    if(AllianceExtInfo.instance().Enable)
                        contentText = string.Format("{0}\r\n{1}",fortress.Data.getArString("Alliance.LeaveAllianceDescription"),
                                                        string.Format( fortress.Data.getArString("Alliance.FPLost_LeaveAlliance"),
                                                        AllianceExtInfo.instance().LBS));
                }
                MenuMgr.getInstance().PushConfirmDialog(contentText,
                        fortress.Data.getArString("AllianceInfo.LeaveAlliance"),
                        new CallableAction(IM_leaveAlliance),
                        new CallableAction(IM_cancelLeave));
                confirmDialog.setButtonText(fortress.Data.getArString("Common.Leave"), fortress.Data.getArString("Common.Cancel"));
            }
            break;
        case "IM_MESSAGE":
            // Mail to the whole alliance: `toIds` holds the alliance id and type "allianceall",
            // unlike the per-user mail in `handleItemAction`.
            Hashtable data = new Hash();
            data["title"] = fortress.Data.getArString("MembersInfo.MsgEveryone");
            data["toIds"] = avo.allianceId;
            data["type"] = "allianceall";
            data["tileId"] = string.Empty;
            data["toname"] = avo.name;
            MenuMgr.getInstance().PushMenu("AllianceMail", data, "trans_pop");
            break;
        case "PM_ACCEPT":
        case "PM_REFUSE":
            // Accept and refuse share this branch; only the action string differs, and an empty
            // selection shows an error without sending anything.
            UnityScript.Lang.Array ids = info2_pend.getSelectedIDs();
            if (ids.length == 0)
                ErrorMgr.instance().PushError("", fortress.Data.getArString("AllianceInfo.SelectAtLeastOne"));
            else {
                string action = "approve";
                // Static `Equals` compares by value, so a "PM_REFUSE" parameter selects "reject".
                if (Equals(clickParam, "PM_REFUSE"))
                    action = "reject";
                // The request is sent with `pending_result` as its callback, and the current top
                // panel is popped right after sending rather than in the callback.
                Alliance.getInstance().reqPendingAction(ids, action, pending_result);
                nc.pop();
            }
            break;
        case "IB8": // mcpvp
            allianceMenu = (MenuMgr.getInstance().GetMenu("AllianceMenu") as AllianceMenu);
            // Switches the alliance menu to its tab at index 4.
            allianceMenu.indexChangedFunc(4);
            break;
        }
    }

    void IM_showAssign() {
        MenuMgr.getInstance().PushMenu("AssignLeaderMenu", null);
    }

    void IM_leaveAlliance() {
        Alliance.getInstance().reqLeaveAlliance(IM_leaveResult);
    }

    void IM_cancelLeave() {
        MenuMgr.getInstance().PopMenu("");
    }

    /// <summary>
    /// After a successful leave the alliance menu is closed, a toast is shown and the alliance chat
    /// history is cleared.
    /// </summary>
    void IM_leaveResult() {
        MenuMgr.getInstance().PopMenu("AllianceMenu");
        MenuMgr.getInstance().PushMessage(fortress.Data.getArString("ToastMsg.Alliance_LeaveSucess"));
        (MenuMgr.getInstance().getChatMenu() as ChatMenu).clearAllianceChat();
    }

    void pending_result() {
        nc.pop(info2_pend);
    }

    /// <summary>
    /// Handles clicks from leader-list items: the name opens the user profile with `param` as
    /// given, and mail prepares a direct message to that member.
    /// </summary>
    override public void handleItemAction(string action, System.Object param) {
        switch (action) {
        case "alliance_lditem_name":
            MenuMgr.getInstance().PushMenu("AllianceUserProfile", param, "trans_pop");
            break;
        case "alliance_lditem_mail":
            Hashtable data = new Hash();
            data["title"] = "Message Leader";
            // Both lookups use `as` and then read a member, so `param` must be an
            // `AllianceMemberVO` here or the access throws.
            data["toIds"] = (param as AllianceMemberVO).userId;
            data["type"] = "user";
            data["tileId"] = string.Empty;
            data["toname"] = (param as AllianceMemberVO).name;
            MenuMgr.getInstance().PushMenu("AllianceMail", data, "trans_pop");
            break;
        case "alliance_pditem_name":
            break;

        }
    }

    /// <summary>
    /// Returns true when the back press was consumed by popping a sub-panel, and false when only
    /// the root panel remains so the caller handles it. The three header-changing panels close
    /// through `menuLeftHandler` so the header and toolbar are restored; any other sub-panel is
    /// simply popped.
    /// </summary>
    override public bool OnBackButton() {
        Debug.Log("uiNumber is ====" + nc.uiNumbers);
        if (nc.uiNumbers > 1) {
            if (nc.topUI == info2_dipSet || nc.topUI == info2_buffs || nc.topUI == info2_shop ) 
            {
                Debug.Log("1111111111111111");
                menuLeftHandler();
            }
            else
            {
                Debug.Log("222222222222");
               nc.pop();
            }
        
            return true;
        }
        return false;
    }
}
