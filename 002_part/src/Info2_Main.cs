/*
 * Builds and refreshes the alliance information screen. The screen is a scroll view holding a
 * detail block (name, leader, members, ranking or glory badge, might, level progress) and a bottom
 * block of Info_Button rows with message and leave buttons. Init clones the row prefab and sets
 * default row texts. showAllianceInfo fills everything from an AllianceVO and the shared
 * AllianceExtInfo, chooses which rows appear and lays out the scroll view. FixedUpdate keeps the
 * level bar and text current from ext, and reads it unguarded, so showAllianceInfo must run first.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class Info2_Main : ComposedUIObj {
    public Button btnHelp;
    public Button btnRename;
    public Label iconRename;

    public ScrollView scroll_view;
    public ComposedUIObj detailCon;
    public ComposedUIObj bottomCon;
    public Label whiteright;
    public Label allianceIcon;

    public Label levelIcon;
    public Label percentBack;
    public Label percent;
    public PercentBar percentBar;
    public Label lv;
    public Label apNew;
    public Button btnDonate;
    public Button btnRanking;
    public Button btnDonateItem;
    public Button btnDonateRules;
    
    public Label lblAllianceLvl;

    /// <summary>
    /// Widgets shown or hidden as one group in showAllianceInfo, depending on ext.Enable.
    /// </summary>
    private UIObject[] alliancelevelUIS;

    // back ground line
    public Label l_bg1;
    public Label l_bg2;
    // all name
    public Label sv_l_name ,ld_name;
    public Label sv_l_leader, ld_leader;
    public Label sv_l_members , ld_members;
    public Label sv_l_ranking, ld_ranking, glory_icon;
    public Label sv_l_might , ld_might;
    public Label sv_l_join;
    public Button btn_joinMatch;

    public Label sv_l_des;
    public Button btn_des;
    // bottom
    public VBox sv_box;
    public Info_Button sv_b_ib1;
    public Info_Button sv_b_ib2;
    public Info_Button sv_b_ib3;
    public Info_Button sv_b_ib4;
    public Info_Button sv_b_ib5;
    public Info_Button sv_b_ib6;
    public Info_Button sv_b_ib8;
    public Button btn_message;
    public Button btn_leave;
    public UnityEngine.Texture2D texture_line;
    public UnityEngine.Texture2D texture_bottom;

    // prefab
    public Info_Button ins_InfoButton;
    public AllianceExtInfo ext;

    /// <summary>
    /// Init rebuilds this array with levelIcon added, replacing the one built here, so the Init
    /// version is the one showAllianceInfo walks.
    /// </summary>
    public Info2_Main()
    {
        alliancelevelUIS = new UIObject[] { lv, apNew, percentBack, percent, percentBar, allianceIcon, btnDonate, btnRanking, lblAllianceLvl};
    }

    #region override methods

    override public void DrawBackGround()
    {
        drawTexture(texture_bottom, 0, 707);

        // The null check lets this draw before showAllianceInfo has assigned ext; the badge shows
        // only for more than zero unclaimed points.
        apNew.SetVisible(!RuntimeServices.EqualityOperator(ext, null) && ext.MyUnclaimedAlliancePoint > 0);
    }

    public override void Init()
    {
        // Each row is its own clone of the prefab and is destroyed in clearUIObject. Row 1 gets
        // its text later in showAllianceInfo, which also overwrites rows 4, 5 and 6.
        sv_b_ib1 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib3 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib2 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib4 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib5 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib6 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib8 = (Info_Button)GameObject.Instantiate(ins_InfoButton);
        sv_b_ib1.Init ();
        sv_b_ib2.Init ();
        sv_b_ib3.Init ();
        sv_b_ib4.Init ();
        sv_b_ib5.Init ();
        sv_b_ib6.Init ();
        sv_b_ib8.Init ();
        btn_message.txt = fortress.Data.getArString("MembersInfo.MsgEveryone");
        btn_leave.txt = fortress.Data.getArString("AllianceInfo.LeaveAlliance");

        sv_b_ib2.setStrings(fortress.Data.getArString("AllianceInfo.SetDiplomacy_Content"), fortress.Data.getArString("AllianceInfo.SetDiplomacy"));
        sv_b_ib3.setStrings(fortress.Data.getArString("AllianceInfo.ViewDiplomacy_Content"), fortress.Data.getArString("AllianceInfo.ViewDiplomacy"));
        sv_b_ib4.setStrings(fortress.Data.getArString("Alliance.bosslist"), fortress.Data.getArString("Alliance.bosslist"));
        sv_b_ib5.setStrings(fortress.Data.getArString("AllianceInfo.Buffs"), fortress.Data.getArString("AllianceInfo.ViewBuffs"));
        sv_b_ib6.setStrings(fortress.Data.getArString("Alliance.Shop"), fortress.Data.getArString("Alliance.ViewShop"));
        sv_b_ib8.setStrings(fortress.Data.getArString("Alliance.ReportsWall"),fortress.Data.getArString("Alliance.ReportsWallSub"));
        sv_box.reLayout();

        alliancelevelUIS = new UIObject[] { lv, apNew, percentBack, percent, percentBar, allianceIcon, levelIcon, btnDonate, btnRanking, lblAllianceLvl};
    }

    override public void clearUIObject()
    {
        // After the base clear, every cloned row is destroyed and its field set to null, so no
        // reference to a destroyed row remains.
        detailCon.clearUIObject();

        base.clearUIObject();

        
        UIObject.TryDestroy(sv_b_ib1);
		sv_b_ib1 = null;
        
        UIObject.TryDestroy(sv_b_ib3);
		sv_b_ib3 = null;
        
        UIObject.TryDestroy(sv_b_ib2);
		sv_b_ib2 = null;
        
        UIObject.TryDestroy(sv_b_ib4);
		sv_b_ib4 = null;
        
        UIObject.TryDestroy(sv_b_ib5);
		sv_b_ib5 = null;

		UIObject.TryDestroy(sv_b_ib6);
		sv_b_ib6 = null;
        
        UIObject.TryDestroy(sv_b_ib8);
		sv_b_ib8 = null;
    }
    override public void FixedUpdate()
    {
        base.FixedUpdate();

		// For example, OverPoint 1200 and FullPoint 5000 give a bar filled 1200 of 5000 with both
		// numbers in the text. At top level the bar is forced full at 100 of 100 and the text is
		// replaced by the full-level string.
		percent.txt = string.Format("{0}/{1}", fortress.Global.NumFormat(ext.OverPoint), fortress.Global.NumFormat(ext.FullPoint));
		if (!ext.IsTopLevel)
		{
            percentBar.Init(ext.OverPoint, ext.FullPoint);
			lblAllianceLvl.txt = ext.Level + string.Empty;
		}
		else
		{
			percentBar.Init(100, 100);
			percent.txt = fortress.Data.getArString("Alliance.FullLevel");
			lblAllianceLvl.txt = ext.Level + string.Empty;	
		}
    }

    virtual public void showAllianceInfo(AllianceVO avo)
    {
        sv_l_name.txt = string.Empty;
        ld_name.txt = avo.name;
        sv_l_leader.txt = fortress.Data.getArString("allianceTitle.title1") + ":" ;
        ld_leader.txt = avo.leaderName;
        sv_l_members.txt = fortress.Data.getArString("Alliance.Members") + ":";
        ld_members.txt =  string.Format("{0} ({1})" , avo.membersCount , string.Format(fortress.Data.getArString("Alliance.InfoPosition") , avo.role));

        HashObject seed = GameMain.instance().getSeed();
        // The glory layout applies only when the seed has a gloryFlag that is truthy. Otherwise
        // the icon is hidden and the plain ranking number is shown at x 180.
        if (!RuntimeServices.EqualityOperator(seed["gloryFlag"], null) && RuntimeServices.ToBool(seed["gloryFlag"].Value))
		{
			sv_l_ranking.txt = fortress.Data.getArString("Glory.TabTitle") + ":";
			// A non-empty glory title places the value label at x 268. No title gives the no-badge
			// text at x 180.
			if (avo.gloryTitle != null && !avo.gloryTitle.Equals(string.Empty))
			{
				ld_ranking.txt = string.Empty + fortress.Data.getArString(avo.gloryTitle);
				this.ld_ranking.rect.x = 268;
			}
			else
			{
				ld_ranking.txt = fortress.Data.getArString("Glory.NoBadgeAlliance");
				this.ld_ranking.rect.x = 180;
			}
			// The icon uses a sprite tile only if the texture manager has that tile; otherwise the
			// background is cleared and tile drawing is turned off.
			if (TextureMgr.instance().IsTileExist(avo.gloryIcon))
			{
	            glory_icon.TileName = avo.gloryIcon;
	            glory_icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(avo.gloryIcon);
	            glory_icon.useTile = true;
			}
			else
			{
				glory_icon.mystyle.normal.background = null;
				glory_icon.useTile = false;
			}
		}
		else
		{
			glory_icon.SetVisible(false);
			this.ld_ranking.rect.x = 180;
			sv_l_ranking.txt = fortress.Data.getArString("Common.Ranking") + ":";
			ld_ranking.txt = string.Empty + avo.ranking;
		}

		sv_l_might.txt = fortress.Data.getArString("Common.Might") + ":";
		ld_might.txt = fortress.Global.NumFormat(avo.might);

        // ext is assigned here, and DrawBackGround and FixedUpdate read it from then on.
        ext = AllianceExtInfo.instance();
		// With the level system on, the detail block is 490 tall and the background lines are 480
		// and 490. With it off, all level widgets are hidden and the three heights drop by 135 to
		// 355, 345 and 355.
		if(ext.Enable)
		{
	        foreach (var ui in alliancelevelUIS)
	        {
	            ui.SetVisible (true);
	        }
			// This runs after the loop, so it overrides the visibility the loop just set for the
			// badge.
			apNew.SetVisible (ext.MyUnclaimedAlliancePoint > 0);
		
			detailCon.rect.height = 490;
			l_bg1.rect.height = 480;
			l_bg2.rect.height = 490;
		}			
		else
		{
	        foreach (var ui in alliancelevelUIS)
	        {
	            ui.SetVisible (false);
	        }
			detailCon.rect.height = 355;
			l_bg1.rect.height = 345;
			l_bg2.rect.height = 355;
		}

		percent.txt = string.Format("{0}/{1}", fortress.Global.NumFormat(ext.OverPoint), fortress.Global.NumFormat(ext.FullPoint));
		if (!ext.IsTopLevel)
		{
            percentBar.Init(ext.OverPoint, ext.FullPoint);
			lblAllianceLvl.txt = ext.Level + string.Empty;
		}
		else
		{
			percentBar.Init(100, 100);
			percent.txt = fortress.Data.getArString("Alliance.FullLevel");
			lblAllianceLvl.txt = ext.Level + string.Empty;	
		}

		// Handlers are assigned with "=", so calling this method again replaces them rather than
		// adding more.
		btnDonate.OnClick = new Action(Donate);
		btnDonate.txt = fortress.Data.getArString("Alliance.Donate");

		btnDonateItem.OnClick = new Action(DonateItem);
		btnDonateRules.OnClick = new Action(DonateRules);
		
		btnDonateRules.txt = fortress.Data.getArString("Alliance.InstructionForAP_Button");
		btnDonateItem.txt = fortress.Data.getArString("AllianceDummyItem.Donate");

		sv_l_join.txt = fortress.Data.getArString("Alliance.InfoJoinReqs");
		sv_l_des.txt = fortress.Data.getArString("Common.Description") + ":";
		// A chairman sees the change-description text on both buttons, and others see the view
		// text. Both popups receive avo.
		if (avo.isChairman())
		{			
			btn_des.txt = fortress.Data.getArString("Alliance.ChangeAllianceDescription");
			btn_joinMatch.txt = fortress.Data.getArString("Alliance.ChangeAllianceDescription");
		}
		else
		{
			btn_des.txt = fortress.Data.getArString("Alliance.ViewAllianceDescription");
			btn_joinMatch.txt = fortress.Data.getArString("Alliance.ViewAllianceDescription");
		}

		btn_des.OnClick = new Action(delegate
		{
			MenuMgr.instance.PushMenu("AllianceDesPopup", avo, "trans_pop");
		});

		btn_joinMatch.OnClick = new Action(delegate
		{
			MenuMgr.instance.PushMenu("AllianceMatchMenuPopup", avo, "trans_pop");
		});

		// The box is rebuilt in this order: buff and shop rows (only when ext.Enable), boss row,
		// pending and set-diplomacy rows for admins, then view-diplomacy and reports rows. The
		// buff and shop rows get new titles in place of Init's and have their new marker turned
		// off.
		sv_box.clearUIObject();
		if(ext.Enable)
		{
			sv_b_ib5.setStrings(fortress.Data.getArString("AllianceInfo.ViewAllianceBuff_Title"), fortress.Data.getArString("AllianceInfo.ViewAllianceBuff_Desc"));
			sv_b_ib5.DisplaynewIcon (false);
			sv_b_ib6.setStrings(fortress.Data.getArString("AllianceInfo.ViewAllianceShop_Title"), fortress.Data.getArString("AllianceInfo.ViewAllianceShop_Desc"));
			sv_b_ib6.DisplaynewIcon (false);
			sv_box.addUIObject(sv_b_ib5);
			sv_box.addUIObject(sv_b_ib6);
		}
		sv_box.addUIObject(sv_b_ib4);
        sv_box.reLayout();
		if (avo.isAdmin())
		{
	        sv_box.addUIObject(sv_b_ib1);
	        sv_box.addUIObject(sv_b_ib2);
		}
        sv_box.addUIObject(sv_b_ib3);
        sv_box.addUIObject(sv_b_ib8);
        sv_box.reLayout();
        // The buttons sit 30 below the box's bottom edge. For example, a box height of 400 and a
        // leave-button height of 60 put both buttons at box y + 430 and make bottomCon 490 tall.
        btn_leave.rect.y = sv_box.rect.y + sv_box.rect.height + 30;
        btn_message.rect.y = sv_box.rect.y + sv_box.rect.height + 30;
        bottomCon.rect.height = sv_box.rect.height + 30 + btn_leave.rect.height;

        // The count is 0 when there is no pending list. It goes into row 1's title through the
        // KArray argument.
        var all_pend = 0;
        if (Alliance.getInstance().pendingApprovals != null)
            all_pend = Alliance.getInstance().pendingApprovals.length;

        sv_b_ib1.setStrings(fortress.Data.getArString("Alliance.Pending_Member_Content", (fortress.KArray)(System.Array)new int[] { all_pend }), fortress.Data.getArString("Alliance.ShowPending"));
        // The scroll view is refilled with the detail block above the bottom block, laid out, and
        // scrolled back to the top.
        scroll_view.clearUIObject();
        scroll_view.addUIObject(detailCon);
        scroll_view.addUIObject(bottomCon);
        scroll_view.AutoLayout();
        scroll_view.MoveToTop();

		btnHelp.OnClick = new Action<object>(delegate(object param) { 
			InGameHelpSetting parant_v = new InGameHelpSetting();
			parant_v.type = "other";
			parant_v.key  = "alliance";
			parant_v.name = fortress.Data.getArString("Common.Alliance");
			
			MenuMgr.instance.PushMenu("InGameHelp",parant_v, "trans_horiz");
		});

		btnRename.OnClick = new Action<object>(delegate(object param) {
			MenuMgr.instance.PushMenu("AllianceRename", null, "trans_pop");
		});
		btnRename.txt=fortress.Data.getArString("Common.Rename");

		// Rename visibility follows the player's own alliance from Alliance.getInstance(), not the
		// avo being shown.
		btnRename.SetVisible(Alliance.getInstance().myAlliance.isChairman());
		iconRename.SetVisible(Alliance.getInstance().myAlliance.isChairman());

		//allianceboss
		string reward_string = null;
		// Normal and elite counts are summed: 2 normal plus 1 elite rewards gives 3 in the
		// reward-list text, and 0 gives the no-reward text. The boss row's content always appends
		// this reward text in parentheses.
		int reward_num = avo.allianceBossReward_normal + avo.allianceBossReward_elite;	
		if(reward_num > 0)
			reward_string =	string.Format(fortress.Data.getArString("Allianceboss.RewardList") , reward_num);
		else
			reward_string = fortress.Data.getArString("Allianceboss.NoReward");

		int boss_num = avo.allianceBossNum_normal + avo.allianceBossNum_elite;
		if(boss_num > 0)
		{

			string text_v = string.Format(fortress.Data.getArString("Allianceboss.bosslistnum"), boss_num);
			sv_b_ib4.setStrings(text_v,fortress.Data.getArString("Alliance.bosslist") + " ("+ reward_string + ")");
		}
		else
			sv_b_ib4.setStrings(fortress.Data.getArString("Allianceboss.bosslistnone"), fortress.Data.getArString("Alliance.bosslist") + " ("+ reward_string + ")");

		// Each button turns blue or grey from its ext flag. Its click handler stays assigned
		// either way.
		if(ext.DonateEnable)
			btnDonate.changeToBlue();
		else
			btnDonate.changeToGrey();

		if(ext.DonateItemEnable)
			btnDonateItem.changeToBlue();
		else
			btnDonateItem.changeToGrey();

		if(ext.PaymentAPEnable)
			btnDonateRules.changeToBlue();
		else
			btnDonateRules.changeToGrey();
    }
	
	/// <summary>
	/// The three donate actions each open their popup with no parameter.
	/// </summary>
	private void DonateItem() 
	{
		MenuMgr.instance.PushMenu("DonateItemPop", null, "trans_pop");
	}

	private void DonateRules()
	{
		MenuMgr.instance.PushMenu("ClaimAlliancePointPop", null, "trans_pop");
	}

	private void Donate()
	{
		MenuMgr.instance.PushMenu("DonatePopup", null, "trans_pop");
	}

    #endregion
}
