/*
 * Popup login form that also shows password-updated and log-in-again messages, with its close
 * button hidden in Init. OnPush prefills the stored email and clears the password field. Login
 * sends both fields through UnityNet.Login, and LoginSuccess stores the returned account values,
 * shows a success message and restarts the game.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class PasswordChange : PopMenu{
	public Label email;
	public TextField emailTextField;	
	public Label password;
	public TextField passwordTextField;
	public Label backLabel2;
	public Button btnLogin;
	
	public Label passwordChanged;
	public Label reLog;
	public Label logo;
	
	public override void Init(){
		base.Init();
		title.txt =  Data.getArString("Settings.Login");
		email.txt = Data.getArString("Settings.Email");
		password.txt = Data.getArString("Settings.Password");
		btnLogin.txt = Data.getArString("Settings.Login");		
		passwordChanged.txt = Data.getArString("Settings.PasswordUpdate");
		reLog.txt = Data.getArString("Settings.LoginAgain");
		
		btnLogin.OnClick = new Action(Login);
		
		btnClose.SetVisible(false);
	}
	
	public override void DrawItem()
	{
		title.Draw();	
		logo.Draw();
		backLabel2.Draw();
		
		email.Draw();
		emailTextField.Draw();
		
		password.Draw();
		passwordTextField.Draw();
		
		
		btnLogin.Draw();
		passwordChanged.Draw();
		reLog.Draw();
	}
	
	public virtual void Login(){
		
		if(!CheckFormate())
			return;
		
		// Only the success callback is given; null is passed as the fourth argument.
		UnityNet.Login(emailTextField.txt, passwordTextField.txt, LoginSuccess, null);
	}
	
	/// <summary>
	/// Unlike PrivetorLogin, this does not call SaveServerDataForClient or send BI. It restarts the
	/// game directly, without a callback.
	/// </summary>
	public virtual void LoginSuccess(HashObject result){
		// The keys naid, privetor_id, access_token, lastServerId and tvuid are read from the
		// response, while the stored email is the one typed in the field rather than one from the
		// response.
		Datas.instance().setNaid(result["naid"].Value as string);
		Datas.instance().setPrivetorId(Global.INT64(result["privetor_id"]));
		Datas.instance().setAccessToken(result["access_token"].Value as string);
		Datas.instance().setWorldid(Global.INT32(result["lastServerId"]));
		Datas.instance().setTvuid(Global.INT32(result["tvuid"]));		
		Datas.instance().setEmail(emailTextField.txt);
		
		MenuMgr.instance.PushMessage(Data.getArString("Settings.LoginSuccess"));
			
		GameMain.instance().LoginSucess();			
		GameMain.instance().restartGame();
	}
	
	public override void OnPush(object param){
		emailTextField.txt = Datas.instance().getEmail();
		// The password is cleared on each push, so a previous entry is not shown when the popup
		// reopens.
		passwordTextField.txt = string.Empty;
	}
	
	bool CheckFormate(){
		return true;
	}
}
