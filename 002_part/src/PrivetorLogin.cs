/*
 * Login submenu with email and password fields and forgot-password, privacy and terms links.
 * OnPush refills the email, clears the password and sets AfternLogin to Restart. Login checks that
 * neither field is empty and then calls UnityNet.Login. LoginSuccess stores the account data,
 * sends a BI event, clears the password and calls AfternLogin. Restart shows a success message,
 * switches the parent PlayerSetting to its login state and restarts the game.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class PrivetorLogin :SubMenu{
	public Label email;
	public TextField emailTextField;	
	public Label password;
	public TextField passwordTextField;
	public Label backLabel;
	public Button btnLogin;
	public Button btnForget;
	public Button btnPrivacy;
	public Button btnTerms;
	public Label lblAnd;
	public Label lbldisclaimer;
	
	/// <summary>
	/// Called with no arguments after a successful login. OnPush resets it to Restart, so a value
	/// assigned before the push is replaced, while one assigned after it stays in effect.
	/// </summary>
	public Boo.Lang.ICallable AfternLogin;
	
	/// <summary>
	/// Adapts a parameterless Action to Boo's ICallable; Call ignores its arguments and returns
	/// null.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable{
		private Action action;
		
		public ActionCallable(Action action){
			this.action = action;
		}
		
		public object Call(object[] args){
			action();
			return null;
		}
	}
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		title.txt =  Data.getArString("Settings.Login");
		email.txt = Data.getArString("Settings.Email");
		password.txt = Data.getArString("Settings.Password");
		btnLogin.txt = Data.getArString("Settings.Login");
		btnForget.txt = Data.getArString("Settings.ForgetPassword");
		
		btnLogin.OnClick = new Action(Login);
		btnForget.OnClick = new Action(OnForgetPassword);
		passwordTextField._txt = string.Empty;
		
		btnPrivacy.txt = Data.getArString("Settings.PrivacyPolicy");
		btnTerms.txt = Data.getArString("Settings.Service");
		lblAnd.txt = Data.getArString("Settings.CreatAccount_And");
		lbldisclaimer.txt = Data.getArString("Settings.CreatAccount_Disclaimer");
		
		// Both links read their address from the seed's "staticUrl" when clicked.
		btnPrivacy.OnClick = new Action<object>(delegate(object param){
			string strUrl = GameMain.instance().getSeed()["staticUrl"]["privacyPolicy"].Value as string;
			Application.OpenURL(strUrl);
		});
		
		btnTerms.OnClick = new Action<object>(delegate(object param){
			string strUrl = GameMain.instance().getSeed()["staticUrl"]["servicTerms"].Value as string;
			Application.OpenURL(strUrl);
		});
	}
	
	public virtual void handleTextClicked(){
		
	}
	
	public override void DrawItem()
	{
		title.Draw();
		backLabel.Draw();
		
		email.Draw();
		emailTextField.Draw();
		
		password.Draw();
		passwordTextField.Draw();
		
		btnBack.Draw();
		btnForget.Draw();
		btnLogin.Draw();
		
		btnPrivacy.Draw();
		btnTerms.Draw();
		
		lblAnd.Draw();
		lbldisclaimer.Draw();
	}
	
	public virtual void Login(){
		
		if(!CheckFormate())
			return;
		
		UnityNet.Login(emailTextField.txt, passwordTextField.txt, LoginSuccess, null);
	}
	
	public virtual void LoginSuccess(HashObject result){		
		Datas.instance().setNaid(result["naid"].Value as string);
		Datas.instance().setPrivetorId(Global.INT64(result["privetor_id"]));
		Datas.instance().setAccessToken(result["access_token"].Value as string);
		
		Datas.instance().setWorldid(Global.INT32(result["lastServerId"]));
		Datas.instance().setTvuid(Global.INT32(result["tvuid"]));
		Datas.instance().setEmail(emailTextField.txt);
		Datas.instance().SaveServerDataForClient(result);
		
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 403);
		
		passwordTextField._txt = string.Empty;
		// AfternLogin starts null, so OnPush must have run before a login succeeds.
		AfternLogin.Call(new object[0]);
		
	}
	
	void Restart(){
		MenuMgr.instance.PushMessage(Data.getArString("Settings.LoginSuccess"));
		
		// The parent must be a PlayerSetting; otherwise setting is null and the call throws.
		PlayerSetting setting = m_parent as PlayerSetting;
		setting.SwitchToLoginState();
		
		GameMain.instance().LoginSucess();			
		GameMain.instance().restartGame();
	}
	
	public override void OnPush(object param){
		emailTextField.txt = Datas.instance().getEmail();
		passwordTextField._txt = string.Empty;
		AfternLogin = new ActionCallable(this.Restart);
	}
	
	bool CheckFormate(){
		// Either field empty, for example an email with a blank password, pushes error err_1600
		// and stops before any request.
		if(emailTextField.txt == string.Empty || passwordTextField.txt == string.Empty)
		{
			ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.err_1600"));
			return false;
		}
		return true;
	}
	
	void OnForgetPassword(){
		// Sends a BI event and then opens the password-recovery page in the browser.
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 404);
		Application.OpenURL("https://accounts.example/account/forgot");	
	}
	
	public override void DrawBackground(){
		
	}
	
	public override void DefaultBack(object parram){
		// Sends a BI event before popping this submenu.
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 401);
		m_parent.PopSubMenu();
	}
	
	public override void OnPop(){
		// Hides the on-screen keyboard, if one exists, when this submenu is popped.
		if(InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
	}
}
