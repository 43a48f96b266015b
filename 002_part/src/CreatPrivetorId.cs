/*
 * Account-creation sub-menu where the player enters an email and the password twice. Register
 * checks the fields with CheckInput, then sends the email and first password through
 * UnityNet.Register. On success, RegisterSuccess stores the returned identity and token, saves the
 * email, grants gem, item and chest rewards, runs login and pops the menu. OnPush clears the
 * fields each time the menu opens, and backing out reports a BI event before popping the sub-menu.
 * Two extra buttons open the privacy policy and terms URLs from the server seed.
 */
using System;
using UnityEngine;

[Serializable]
public class CreatPrivetorId : SubMenu
{
	public Label email,password,password2;
	public TextField emailTextField,passwordTextField,password2TextField;
	
	public Button btnCreat;
	public Label backLabel;
	
	public Label passwordRule;
	
	public Button btnPrivacy;
	public Button btnTerms;
	
	public Label lblAnd;
	public Label lbldisclaimer;
	
	public CreatPrivetorId()
	{
		
	}
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		title.txt = fortress.Data.getArString("Settings.CreatAccount_Title");
		email.txt=fortress.Data.getArString("Settings.Email");
		password.txt=fortress.Data.getArString("Settings.Password");
		password2.txt=fortress.Data.getArString("Settings.PasswordAgain");
		btnCreat.txt = fortress.Data.getArString("Common.Create");
		btnCreat.OnClick = new Action<object>(Register);
		
		// The password fields are written through _txt, the same member CheckInput compares, while
		// the email field uses txt.
		passwordTextField._txt  = "";
		password2TextField._txt  = "";
		
		passwordRule.txt = fortress.Data.getArString("Settings.PasswordRule");
		
		btnPrivacy.txt = fortress.Data.getArString("Settings.PrivacyPolicy");
		btnTerms.txt = fortress.Data.getArString("Settings.Service");
		
		lblAnd.txt = fortress.Data.getArString("Settings.CreatAccount_And");
		lbldisclaimer.txt = fortress.Data.getArString("Settings.CreatAccount_Disclaimer");
		
		btnPrivacy.OnClick = new Action<object>(OpenPrivacyPolicy);
		btnTerms.OnClick = new Action<object>(OpenServiceTerms);
	}
	
	public override void DrawItem()
	{
		title.Draw();
		backLabel.Draw();
		email.Draw();
		emailTextField.Draw();
	
		password.Draw();
		passwordTextField.Draw();
	
		password2.Draw();
		password2TextField.Draw();
		
		passwordRule.Draw();
		btnBack.Draw();
		btnCreat.Draw();
		
		btnPrivacy.Draw();
		btnTerms.Draw();
		
		lblAnd.Draw();
		lbldisclaimer.Draw();
	}
	
	public virtual void Register(object param)
	{
		if(CheckInput() == false)
			return;
		
		// No failure callback is passed, so only the success path is handled in this class.
		UnityNet.Register(emailTextField.txt,passwordTextField.txt, RegisterSuccess, null);
	}
	
	public virtual void RegisterSuccess(HashObject result)
	{
		// Reports BI code 303 at the stored BI position before the result is processed; the back
		// path in DefaultBack reports 301.
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition,303);
		
		// The result must hold naid, privetor_id, access_token and rewards; they are stored before
		// the rewards are granted and login runs.
		Datas.instance().setNaid(result["naid"].Value as string);
		Datas.instance().setPrivetorId(fortress.Global.INT64(result["privetor_id"]));
		Datas.instance().setAccessToken(result["access_token"].Value as string);
		
		Datas.instance().setEmail(emailTextField.txt);
		
		AddRewards(result["rewards"]);
		GameMain.instance().LoginSucess();
		
		MenuMgr.instance.PopMenu("");
	}
	
	/// <summary>
	/// Checks run in order. First, the email and first password must be non-empty, or
	/// Error.err_1600 is shown. Next, the two password entries must match, or both are cleared and
	/// InvalidPassword is shown. Last, the password must be non-empty. For example, "abc" against
	/// "abd" fails the match check and empties both fields.
	/// </summary>
	private bool CheckInput(){
	    if(emailTextField.txt!="" && passwordTextField.txt != "")
	    {
	        if(passwordTextField._txt != password2TextField._txt)
			{
				ErrorMgr.instance().PushError(null,fortress.Data.getArString("Settings.InvalidPassword"));
				passwordTextField._txt="";
				password2TextField._txt="";
				return false;
			}
	        if(passwordTextField._txt == "")
	        {
	            ErrorMgr.instance().PushError(null,fortress.Data.getArString("Settings.InputPassword"));
				passwordTextField._txt="";
				password2TextField._txt="";
				return false;
	        }
	        return true;
	    }
	    else
			ErrorMgr.instance().PushError("",fortress.Data.getArString("Error.err_1600"));
	    return false;
	}
	
	public override void OnPush(object param)
	{
		passwordTextField._txt="";
		password2TextField._txt="";
		emailTextField.txt="";
	}
	
	public virtual void AddRewards(HashObject rewards)
	{
		// Rewards holds gems, an items map of item id to count, and a chests map of the same
		// shape. Each key and count is parsed to int and added to inventory, so
		// {"items":{"101":2}} adds two of item 101.
		Payment.instance().AddGems(fortress.Global.INT32(rewards["gems"]));
		
		UnityScript.Lang.Array stuffItems = _Global.GetObjectKeys(rewards["items"]);
		HashObject Items = rewards["items"];
		
		for( int i=0;i<stuffItems.length;i++)
		{
			MyItems.instance().AddItem( fortress.Global.INT32(stuffItems[i]) , fortress.Global.INT32(Items[stuffItems[i] as string]));
		}
		
		//宝箱
		HashObject chestRewards = rewards["chests"];
		stuffItems = _Global.GetObjectKeys(chestRewards);
		for(int i=0;i<stuffItems.length;i++)
		{
			MyItems.instance().AddItem( fortress.Global.INT32(stuffItems[i]) , fortress.Global.INT32(chestRewards[stuffItems[i] as string]));
		}
	}
	
	public override void DrawBackground(){}
	
	public override void OnPop()
	{
		// Hides the on-screen keyboard, if one exists, when the menu is popped.
		if(InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
	}
	
	public override void DefaultBack(object parram){
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 301);
		m_parent.PopSubMenu();
	}
	
	internal void OpenPrivacyPolicy(object param)
	{
		string urlstr = GameMain.instance().getSeed()["staticUrl"]["privacyPolicy"].Value as string;
		Application.OpenURL(urlstr);
	}
	
	internal void OpenServiceTerms(object param)
	{
		string urlstr = GameMain.instance().getSeed()["staticUrl"]["servicTerms"].Value as string;
		Application.OpenURL(urlstr);
	}
}
