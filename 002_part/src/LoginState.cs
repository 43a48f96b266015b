/*
 * Shows the signed-in account and offers an account switch. OnPush fills the account label from
 * the stored email each time the screen is pushed, and changeAccount logs out of game services,
 * pushes the parent's login submenu and sends a BI event.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class LoginState : SubMenu{
	public Label account;
	public Label signIn;
	public Label manageAccount;
	public Label privetor;
	public Label logo;
	public Label backLabel2;
	public Button btnSwtichAccount;
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		signIn.txt = Data.getArString("Settings.SignedInAs");
		manageAccount.txt = Data.getArString("Settings.ManageAccount");
		btnSwtichAccount.txt = Data.getArString("AccountSwitch.Btn");
		btnSwtichAccount.OnClick = new Action(changeAccount);
	}
	
	public override void DrawItem(){
		btnBack.Draw();
		logo.Draw();
		backLabel2.Draw();
		
		signIn.Draw();
		account.Draw();
		manageAccount.Draw();
		privetor.Draw();
		btnSwtichAccount.Draw();
	}
	
	public override void OnPush(object param){
		account.txt = Datas.instance().getEmail();
	}
	
	public override void DrawBackground(){
		
	}
	
	protected virtual void changeAccount(){
		NativeCaller.getInstance().LogoutGameServices();
		// The parent must be a PlayerSetting; otherwise setting is null and reading setting.login
		// throws.
		PlayerSetting setting = m_parent as PlayerSetting;
		m_parent.PushSubMenu(setting.login, null);
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 4);
	}
	
}
