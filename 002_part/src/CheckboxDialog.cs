/*
 * A confirmation pop-up for an instant build or an instant research, filled from the
 * CheckboxDialogVo passed to OnPush. OnPush centres the dialog, turns NGUI input off and fills the
 * tip, message and price labels from that object. Both buttons go through onClick, which pops the
 * menu first. OK then stores the checkbox choice and calls the object's okFunction with an
 * argument list that depends on the type. OnPop turns NGUI input back on.
 */
using UnityEngine;

[System.Serializable]
public class CheckboxDialog : PopMenu {
	public Label tip;
	public Label msg;
	public Button btnConfirm;
	public ToggleButton checkBox;
	public Label price;
	public Label msgTwo;
	
	private CheckboxDialogVo checkboxVo;
	
	public override void Init(){
		base.Init();
		// The checkbox starts unticked each time Init runs, so a previous choice is not carried
		// into a new dialog.
		checkBox.selected = false;
		this.btnClose.OnClick = this.onClick;
		btnClose.clickParam = "CLOSE";
		btnConfirm.txt = fortress.Data.getArString("Common.OK_Button");
		this.btnConfirm.OnClick = this.onClick;
		btnConfirm.clickParam = "OK";
	}
	
	public override void DrawItem(){
		tip.Draw();
		msg.Draw();
		btnClose.Draw();
		btnConfirm.Draw();
		checkBox.Draw();
		price.Draw();
		msgTwo.Draw();
	}
	
	public override void Update(){
		
	}
	
	public override void OnPush(object param){
		// Centres on a 640x960 layout; a 500-wide dialog gets x = (640 - 500) / 2 = 70.
		rect.x = (640 - rect.width)/2;
		rect.y = (960 - rect.height)/2;
		NGUIMediator.EnableNGUIInput(false);
		// The param must be a CheckboxDialogVo, because its fields are read right after the cast.
		checkboxVo = param as CheckboxDialogVo;
		if(checkboxVo.type == CheckboxDialogVo.INSTANT_BUILD)
			tip.txt = string.Format(fortress.Data.getArString("InstantBuild.Tip"), fortress.Data.getArString("buildingName.b" + checkboxVo.buildingTypeId));
		else if(checkboxVo.type == CheckboxDialogVo.INSTANT_RESEARCH)
			tip.txt = string.Format(fortress.Data.getArString("InstantResearch.Tip"), fortress.Data.getArString("techName.t" + checkboxVo.buildingTypeId));
		msg.txt = fortress.Data.getArString("InstantBuild.Content");
		msgTwo.txt = fortress.Data.getArString("InstantBuild.setting");
		price.txt = checkboxVo.price + "";
	}
	
	public override void OnPop(){
		base.OnPop();
		NGUIMediator.EnableNGUIInput(true);
	}
	
	protected virtual void onClick(object param){
		// The menu is popped before okFunction runs, for OK and Close alike.
		MenuMgr.getInstance().PopMenu("");
		if("OK".Equals(param)){
			// Only a ticked checkbox writes 0 under the INSTANT_FINISH key; an unticked one leaves
			// the stored value as it is.
			if(checkBox.selected)
				PlayerPrefs.SetInt("INSTANT_FINISH", 0);
			// The two types pass different lists: build passes cityPos third and closeFunction
			// last, while research passes callBackFunction third and no close delegate.
			// DynamicInvoke throws if the list does not match the delegate's parameters.
			if(checkboxVo.type == CheckboxDialogVo.INSTANT_BUILD)
				checkboxVo.okFunction.DynamicInvoke(checkboxVo.buildingTypeId, checkboxVo.currentLevel, checkboxVo.cityPos,
					checkboxVo.resourceToGems, checkboxVo.price, checkboxVo.closeFunction);
			else if(checkboxVo.type == CheckboxDialogVo.INSTANT_RESEARCH)
				checkboxVo.okFunction.DynamicInvoke(checkboxVo.buildingTypeId, checkboxVo.currentLevel, checkboxVo.callBackFunction,
					checkboxVo.resourceToGems, checkboxVo.price);
		}
	}
	
	/// <summary>
	/// The back button counts as Close only while the close button is visible; returning false lets
	/// the caller handle it otherwise.
	/// </summary>
	public override bool OnBackButton(){
		if(btnClose!=null&&btnClose.isVisible()){
			this.onClick("CLOSE");
			return true;
		}
		return false;
	}
}
