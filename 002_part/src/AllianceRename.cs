/*
 * Popup that renames the player's alliance. Blank or all-space input is ignored. Otherwise the
 * trimmed name is sent and the popup closes at once, before the reply arrives. On success the
 * reply handler removes one item 924 if any is held, stores the new name locally and broadcasts
 * "alliance_info_loaded" so open alliance views refresh.
 */
using UnityEngine;
using System;
using Boo.Lang;

[Serializable]
public class AllianceRename : PopMenu {
	public InputText inputCode;
	public Button btnConfirm;
	public Label labelUseItem;
	public override void Init () {
		base.Init ();
		btnClose.OnClick = Close;		
		btnConfirm.OnClick = OnClickConfirm;
		btnConfirm.txt = fortress.Data.getArString ("Common.OK_Button");
		title.txt = fortress.Data.getArString ("AllianceName.Desc");
		labelUseItem.txt = fortress.Data.getArString ("AllianceName.Cost") + " " + fortress.Data.getArString  ("itemName.i" + 924);
		// The name length limit depends on the locale.
		inputCode.maxChar = LocaleHelper.GetMaxNameLimit ();
	}	

	public override void DrawItem () {
		btnClose.Draw ();
		title.Draw ();
		labelUseItem.Draw ();
		inputCode.Draw ();
		btnConfirm.Draw ();
	}
	
	public virtual void OnClickConfirm (object param) {
		var cek = inputCode.txt != null ? inputCode.txt.Trim() : null; 
		if (cek == null || cek.Length == 0) {
			return;
		}
		var cityId = Alliance.getInstance ().myAlliance.allianceId;
		UnityNet.reqEditAllianceName (cityId, cek,delegate(HashObject result) { 
		 	if (Boo.Lang.Runtime.RuntimeServices.ToBool (result ["ok"].Value)) {	
				// The item is taken only if the player holds one, so the count never drops below
				// zero here.
				if (MyItems.instance().countForItem(924)>0){
					MyItems.instance().subtractItem(924);
				}
				Alliance.getInstance().myAlliance.name = cek;
				MenuMgr.getInstance().sendNotification("alliance_info_loaded", null);	
			}
		}
		, null);
		MenuMgr.instance.PopMenu("AllianceRename");
	}
	public virtual void Close (object param) {
		MenuMgr.instance.PopMenu("AllianceRename");
	}

}
