/*
 * Shows a popup explaining the player's, the alliance's and friends' alliance points, and lets the
 * player claim any unclaimed points. OnPush fetches the shared AllianceExtInfo and calls
 * ResetDisplay. ResetDisplay fills every label from localized strings, sets the claim button's
 * state and then calls AutoLayout to stack the labels. ClaimAlliancePoint sends a request, updates
 * the shared totals in its callback and rebuilds the display. DrawItem paints the backings first,
 * then the texts, then the icons and the button.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using fortress;
/*
 * 联盟积分的内容
 * */

[Serializable]
public class ClaimAlliancePointPop: PopMenu {
	public Label myDes;
	public Label myDesback;
	public Label myTip;
	public Label myTipback;
	public Label myicon;
	public Label titleback1;        //标题底纹
	public Label titleback2;        //标题底纹
	public Label allianceDes;
	public Label allianceDesback;
	public Label allianceTip;    
	public Label allianceTipback;  
	public Label allianceIcon;
	
	public Label friendDes;
	public Label friendDesback;
	public Label friendTip; 	
	public Label friendTipback;		
	public Label friendIcon; 
	public Label history;
	public Label history2;
	public Label historyIcon;
	public Label history2Icon;
	public Label currentAp;
	public Label currentApback;
	public Label currentApForClaim;
	public Label currentApForClaimTip;
	public Label alliancePointIcon;
	public Button btnClaim;
	
	
	/// <summary>
	/// Y position where AutoLayout starts stacking the first label.
	/// </summary>
	public int startY;
	public Label line;
	
	/// <summary>
	/// Assigned in OnPush, so ResetDisplay and the claim callback only work after the popup has
	/// been pushed.
	/// </summary>
	public AllianceExtInfo ext;
	
	
	
	public override void Init()
	{
		base.Init ();
	}
	
	public override void OnPush(object param)
	{
		ext = AllianceExtInfo.instance();
		ResetDisplay();
	}
	
	
	void ResetDisplay ()
	{
		
		title.txt = Data.getArString("AllianceInstruction.AP_Title");
		myTip.txt = string.Format( Data.getArString("AllianceInstruction.AP_Subtitle1"), Global.NumFormat(ext.MyExpendPoint));
		myDes.txt = string.Format(Data.getArString("AllianceInstruction.AP_Text1"),ext.GetFormalRulesTip());
		
		allianceTip.txt = string.Format( Data.getArString("AllianceInstruction.AP_Subtitle2"),Global.NumFormat( ext.ExpendPoint  ));
		allianceDes.txt = Data.getArString("AllianceInstruction.AP_Text2");
		
		friendTip.txt = Data.getArString("AllianceInstruction.AP_Subtitle3");
		friendDes.txt = Data.getArString("AllianceInstruction.AP_Text3_1");
		history.txt =string.Format(Data.getArString("AllianceInstruction.AP_Text3_2"),Global.NumFormat (ext.MyOwnPaymentPoint)) ;
		history2.txt =string.Format(Data.getArString("AllianceInstruction.AP_Text3_3"),Global.NumFormat (ext.MyClaimedAlliancePoint)) ;
		
		// A positive unclaimed count fills the claim lines, empties currentAp and makes the button
		// blue. Zero or less does the reverse and greys the button.
		if(ext.MyUnclaimedAlliancePoint >0)
		{
			btnClaim.changeToBlue();
			currentApForClaim.txt = string.Format(Data.getArString("AllianceInstruction.AP_Text3_4_1"), Global.NumFormat(ext.MyUnclaimedAlliancePoint));
			currentApForClaimTip.txt = Data.getArString("AllianceInstruction.AP_Text3_4_1");
			currentAp.txt =  string.Empty ;
		}
		else
		{
			currentApForClaim.txt = string.Empty;
			currentApForClaimTip.txt = string.Empty;
			currentAp.txt = Data.getArString("AllianceInstruction.AP_Text3_4_3");
			btnClaim.changeToGrey();
		}
		

		// Runs after every text is set, because AutoHeight sizes each label from its current
		// content.
		AutoLayout(startY);
		
		btnClaim.txt = Data.getArString("Common.Claim");
		// Plain assignment, so calling ResetDisplay again replaces the handler rather than adding
		// a second one.
		btnClaim.OnClick = ClaimAlliancePoint;
		
		
	}
	
	
	
	public virtual void AutoLayout(int start)
	{
		// Labels are stacked top to bottom in this order, each directly under the one before. For
		// example, with start 100 and myTip 30 high, myDes starts at 130.
		Label[] list= new Label[]
		{myTip, myDes, 
			allianceTip, allianceDes,
			friendTip, friendDes, history, history2
		};
		
		
		foreach(Label ui in list)
		{
			ui.rect.x = 10;
			ui.rect.width = 580;
			ui.AutoHeight( 15 );
			ui.rect.y = start;
			start =(int)( start+ ui.rect.height );
			
		}
		
		
		// The icons, title backings and history rows are placed only after the loop, because they
		// copy the labels' final y positions.
		myicon.rect.y =     myTip.rect.y - 5;  	
		allianceIcon.rect.y =   allianceTip.rect.y - 5;
		friendIcon.rect.y = friendTip.rect.y ;
		
		
		
		
		myTipback.rect.y = myTip.rect.y;
		allianceTipback.rect.y =allianceTip.rect.y;
		friendTipback.rect.y = friendTip.rect.y;
		
		
		
		// The current-points row sits just below history2, and the claim amount shares that row.
		currentAp.rect.y = history2.rect.y + history2.rect.height;
		alliancePointIcon.rect.y = currentAp.rect.y;
		history2Icon.rect.y = history2.rect.y;
		historyIcon.rect.y 	=  history.rect.y;
		
		
		// The whole rect is copied, so each backing takes the size of its text as well as its
		// position.
		myDesback.rect = myDes.rect;
		allianceDesback.rect = allianceDes.rect;
		friendDesback.rect = friendDes.rect;
		currentApback.rect = currentAp.rect;
		
		currentApForClaim.rect.y = currentAp.rect.y;
		currentApForClaimTip.rect.y = currentApForClaim.rect.y + currentApForClaim.rect.height;
		
	}
	
	
	
	void ClaimAlliancePoint()
	{
		
		
		IDictionary dict = new Dictionary<string, string> ();
		dict.Add ("_ac", "claimPayment");
		
		UnityNet.ClaimAlliancePoint(dict, delegate (HashObject result) {
			
			// These updates read MyUnclaimedAlliancePoint before it is zeroed two lines later.
			// Moving the reset earlier would add nothing and show 0 in the message.
			ext.MyClaimedAlliancePoint = ext.MyClaimedAlliancePoint + ext.MyUnclaimedAlliancePoint;
			ext.MyExpendPoint = ext.MyExpendPoint + ext.MyUnclaimedAlliancePoint;
			string  msg = string.Format(Data.getArString("Alliance.ClaimedLP"),ext.MyUnclaimedAlliancePoint);
			MenuMgr.instance.PushMessage(msg);
			ext.MyUnclaimedAlliancePoint = 0;
			// With unclaimed now at 0, ResetDisplay takes the else branch and sets currentAp. The
			// next line then overwrites that text with the after-claim wording.
			ResetDisplay();
			currentAp.txt =  Data.getArString("AllianceInstruction.AP_Text3_4_2") ;
			
		});
		
	}
	
	/// <summary>
	/// Only the claim button gets a per-frame update.
	/// </summary>
	public override void Update()
	{
		btnClaim.Update();
	}
	
	/// <summary>
	/// Later draws paint over earlier ones, which keeps the backings behind the text and icons.
	/// </summary>
	public override void DrawItem()
	{
		line.Draw();
		titleback1.Draw();
		titleback2.Draw();
		myDesback.Draw();
		
		allianceDesback.Draw();
		
		friendDesback.Draw();
		
		currentApback.Draw();
		
		foreach(UIObject ui in new UIObject[]{myTipback, 
			myTip, myDes, allianceTipback, 
			allianceTip, allianceDes, 
			friendTipback, friendTip, friendDes, 
			history, history2, currentAp     })
			ui.Draw();
		
		
		historyIcon.Draw();
		history2Icon.Draw();
		myicon.Draw();
		allianceIcon.Draw();
		friendIcon.Draw();
		
		alliancePointIcon.Draw();
		currentApForClaim.Draw();
		btnClaim.Draw();
		
		
	}
}
