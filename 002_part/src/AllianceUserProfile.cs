/*
 * Popup showing another alliance member's profile with message, promote, demote and remove
 * actions. OnPush shows what the member record already holds and hides all action buttons, then
 * requests the general user info. info_loaded fills the labels and calls setButtonStatus, which
 * shows actions by the viewer's admin rights and rank and by whether the target is the viewer. All
 * buttons share buttonHandler, which dispatches on each button's clickParam string. Promote and
 * demote results update local leader data and call info_loaded again to refresh the buttons.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using fortress;

[Serializable]
public class AllianceUserProfile : PopMenu {
	public Label l_name;
	public Label ld_name;
	public Label l_city;
	public Label ld_city;
	public Label l_might;
	public Label ld_might;
	public Label l_alliance;
	public Label ld_alliance;
	public Label l_apos;
	public Label ld_apos;
	public Label l_adip;
	public Label ld_adip;
	public Label l_time;
	public Label ld_time;
	public Button btn_send;
	public Button btn_promote;
	public Button btn_demote;
	public Button btn_remove;
	public Texture2D line_texure;
	public Label l_line1;
	public Label l_line2;
	public Label glory;
	protected GeneralUserInfoVO gvo;
	
	public override void DrawItem () {
		l_line1.Draw ();
		l_line2.Draw ();
		l_name.Draw ();
		l_city.Draw ();
		l_time.Draw ();
		l_might.Draw ();
		l_alliance.Draw ();
		l_apos.Draw ();
		l_adip.Draw ();
		glory.Draw ();
		btn_send.Draw ();
		btn_promote.Draw ();
		btn_demote.Draw ();
		btn_remove.Draw ();
		title.Draw ();
		btnClose.Draw ();
	}
	
	public override void Init () {
		base.Init ();
		btnClose.OnClick = 
		btn_send.OnClick =
		btn_promote.OnClick =
		btn_demote.OnClick =
		btn_remove.OnClick = buttonHandler;
		btn_send.clickParam = "SEND";
		btn_promote.clickParam = "PROMOTE";
		btn_demote.clickParam = "DEMOTE";
		btn_remove.clickParam = "REMOVE";
		btnClose.clickParam = "CLOSE";
		title.txt = fortress.Data.getArString ("Alliance.UserProfile");
		btn_send.txt = fortress.Data.getArString ("Common.SendMessage");
		btn_promote.txt = fortress.Data.getArString ("Common.Promote");
		btn_demote.txt = fortress.Data.getArString ("Common.Demote");
		btn_remove.txt = fortress.Data.getArString ("Common.Remove");
	}
	
	public override void OnPush (object data){
		AllianceMemberVO mvo = data as AllianceMemberVO;
		Alliance.getInstance ().reqGetUserGeneralInfo (mvo.userId, info_loaded);
		AllianceVO avo = Alliance.getInstance().myAlliance;
		// Stays false, so every action button is hidden until info_loaded runs setButtonStatus.
		bool isSetable = false;
		if (avo != null && avo.isAdmin ()) {
			btn_send.setXY (45, 552);
		} else
			btn_send.setXY (175, 615);
			// These lines run on both admin paths; only the setXY call above is conditional.
			title.txt = mvo.name;
			string temp = mvo.lastLogin;
			temp = temp != null ? temp : string.Empty;
 			l_time.txt = fortress.Data.getArString ("MembersInfo.LastOnline") + ": " + temp;
			glory.txt = fortress.Data.getArString ("Glory.TabTitle") + ": ";
			btn_send.SetVisible (isSetable);
			btn_promote.SetVisible (isSetable);
			btn_demote.SetVisible (isSetable);
			btn_remove.SetVisible (isSetable);
	}
	
	/// <summary>
	/// Send is shown for anyone but oneself. Promote, demote and remove need an admin viewer and
	/// canset.
	/// </summary>
	protected virtual void setButtonStatus(bool isself,bool canset)
	{
		AllianceVO avo = Alliance.getInstance().myAlliance;
		bool active = avo != null && avo.isAdmin () && canset;
		btn_send.SetVisible (!isself);
		if(active){
			btn_send.setXY(45,552);
		}else
			btn_send.setXY(175,615);
		btn_promote.SetVisible (active);
		btn_demote.SetVisible (active);
		btn_remove.SetVisible (active);
		// Promote is greyed out for a target of officerType 3 when no vice-chancellor slot is free
		// or the viewer is one.
		if( 
		   ( (!Alliance.getInstance().isAvailablePosForViceChancellor() 
			  && gvo.officerType==3 ) 
		    || 
		    (avo.isVC() && gvo.officerType == 3) ) 
			)
		{
			// The empty handler replaces buttonHandler until a later call restores it.
			btn_promote.OnClick = delegate(object param) {
			};
			btn_promote.changeToGrey();
		}
		else{
			btn_promote.OnClick = buttonHandler;
			btn_promote.changeToBlue();	
		}
		
		// Demote's handler and colour change only while the admin actions are shown.
		if(active)
			if(gvo.officerType==6)
			{
				btn_demote.OnClick = null;
				btn_demote.changeToGrey();
			}
			else{
				btn_demote.OnClick = buttonHandler;
				btn_demote.changeToBlue();	
			}
	}
	
	protected virtual void buttonHandler (object clickParam)
	{
		switch (clickParam) {
		case "CLOSE":
			close ();
			break;
		case "SEND":
			Hashtable argsSend = new Hash ();
			argsSend ["title"] = fortress.Data.getArString ("Alliance.MessageCouncil");
			argsSend ["toIds"] = gvo.userId;
			argsSend ["type"] = "user";
			argsSend ["tileId"] = string.Empty;
			argsSend ["toname"] = gvo.name;
			MenuMgr.getInstance ().PushMenu ("AllianceMail", argsSend, "trans_pop");
			break;
		case "PROMOTE":
			// Promotion asks for officerType minus one and demotion for plus one; for example,
			// officerType 4 is promoted to 3.
			Alliance.getInstance ().reqAlliancePromoteMembers (gvo.userId, gvo.officerType, gvo.officerType - 1,mote_result1);
			break;
		case "DEMOTE":
			// Type 6 is where demotion stops, so no request is sent for it.
			if (gvo.officerType == 6) {// already at lower rank
				ErrorMgr.instance().PushError("", fortress.Data.getArString("MembersInfo.Demote_Error"));
			} else {
				Alliance.getInstance ().reqAlliancePromoteMembers (gvo.userId, gvo.officerType, gvo.officerType + 1,mote_result2);
			}
			break;
		case "REMOVE":
			Alliance.getInstance ().reqAllianceRemoveMember (gvo.userId, gvo.oldOfficerType, gvo.officerType, removeM_result);
			break;
		}
	}

	public override void OnPop()
	{
		// AllianceMenu answers this notification by refreshing its member list.
		sendNotification("alliace_member_promote",null);
	}
	
	protected virtual void mote_result1 (int newType){
		gvo.changeOfficeType (newType);
		AllianceVO avo =Alliance.getInstance().myAlliance;
		switch(newType)
		{
		case 1:
			// Promoting someone to type 1 sets the viewer's own type to 6 and replaces the type-1
			// leader entry with the target.
			avo.setUserOfficerType(6);
			Alliance.getInstance().removeLeaderByType(1);
			Alliance.getInstance().removeLeaderById(gvo.userId);
			Alliance.getInstance().addLeaderbyId(gvo.userId, newType);
			break;
		case 2:
			Alliance.getInstance().addLeaderbyId(gvo.userId, newType);
			break;
		}

		// info_loaded runs again with the changed record so the button states match the new rank.
		MenuMgr.getInstance ().sendNotification ("alliance_info_loaded", null);
		info_loaded (gvo);
		MenuMgr.getInstance ().PushMessage (fortress.Data.getArString("ToastMsg.Alliance_PromoteSuccess"));
	}
	
	protected virtual void mote_result2 (int newType){
		// Tested before changeOfficeType, because the old type decides whether the member is
		// dropped from the leaders.
		if(gvo.officerType == 2)
			Alliance.getInstance().removeLeaderById(gvo.userId);

		gvo.changeOfficeType (newType);
		info_loaded (gvo);
		MenuMgr.getInstance ().PushMessage (fortress.Data.getArString("ToastMsg.Alliance_DemoteSuccess"));
	}
	
	protected virtual void removeM_result (){
		close ();
		string s = (fortress.Data.getArString ("ToastMsg.Alliance_Kicksuccess"));
		if(AllianceExtInfo.instance().Enable) {
			// With extended alliance info enabled, a second line formatted with LBK is added to
			// the toast.
			s = string.Format ("{0}\r\n{1}", fortress.Data.getArString ("ToastMsg.Alliance_Kicksuccess"),string.Format(fortress.Data.getArString ("Alliance.FPLost_RemovedFromAlliance_Toaster"), AllianceExtInfo.instance ().LBK));
		}
		MenuMgr.getInstance ().PushMessage (s);
	}

	protected virtual void info_loaded (GeneralUserInfoVO gvo) {
		this.gvo = gvo;
		title.txt = gvo.name;
		l_name.txt = fortress.Data.getArString ("Common.Name") + ": " + gvo.name;
		l_city.txt = fortress.Data.getArString ("Common.Cities") + ": " + gvo.cities;
		l_might.txt = fortress.Data.getArString ("Common.Might") + ": " + gvo.might;
		l_alliance.txt = fortress.Data.getArString ("Common.Alliance") + ": " + gvo.allianceName;
		l_apos.txt = fortress.Data.getArString ("Profile.AlliancePosition") + " " + gvo.positionStr;
		l_adip.txt = fortress.Data.getArString ("Profile.AllianceDiplomacy") + " " + fortress.Data.getArString ("Alliance.relationFriendly");
		// A glory value of "-1" is shown as "-".
		glory.txt = fortress.Data.getArString ("Glory.TabTitle") + ": " + (gvo.gloryValue.Trim()=="-1"?"-":gvo.gloryValue );
		AllianceVO avo = Alliance.getInstance ().myAlliance;
		bool selfe = (gvo.userId == Datas.instance ().tvuid ());
		// Compares the viewer's officer type with the target's position type; setButtonStatus
		// receives it as canset.
		bool beatCEO = avo.userOfficerType < gvo.positionType;
		setButtonStatus (selfe, beatCEO);
	}
	
	public override void OnPopOver () {}
}
