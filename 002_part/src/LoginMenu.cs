/*
 * Email-and-password login popup. Login rejects empty fields with an error, otherwise calls
 * UnityNet.Login with LoginSuccess as the callback. LoginSuccess stores the returned ids, access
 * token, last server id, tvuid and the typed email in the Datas singleton, saves the whole result
 * and pops the menu. It then restarts the game when the current scene level is at least the city
 * level, or runs signup otherwise. OnPush prefills the stored email and clears the password.
 */
using System;
using fortress;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class LoginMenu : PopMenu
{
	public Label email;
	public TextField emailTextField;
	public Label password;
	public TextField passwordTextField;
	public Label l_bg;
	public Button btnLogin;
	public Button btnForget;
	/// <summary>
	/// OnPush sets this to a CallableAction wrapping Restart.
	/// </summary>
	public ICallable AfternLogin;

	public LoginMenu()
	{
	}

	public override void Init()
	{
		base.Init();
		title.txt = fortress.Data.getArString("Settings.Login");
		email.txt = fortress.Data.getArString("Settings.Email");
		password.txt = fortress.Data.getArString("Settings.Password");
		btnLogin.txt = fortress.Data.getArString("Settings.Login");
		btnForget.txt = fortress.Data.getArString("Settings.ForgetPassword");
		this.passwordTextField._txt = string.Empty;
		this.btnLogin.OnClick = new Action(this.Login);
		this.btnClose.SetVisible(false);
		this.btnForget.OnClick = new Action(this.OnForgetPassword);
	}

	public override void DrawItem()
	{
		this.title.Draw();
		this.l_bg.Draw();
		this.email.Draw();
		this.emailTextField.Draw();
		this.password.Draw();
		this.passwordTextField.Draw();
		this.btnForget.Draw();
		this.btnLogin.Draw();
	}

	public virtual void Login()
	{
		if (!this.CheckFormate())
		{
			return;
		}
		UnityNet.Login(this.emailTextField.txt, this.passwordTextField.txt, new Action<HashObject>(this.LoginSuccess), null);
	}

	public virtual void LoginSuccess(HashObject result)
	{
		// naid and access_token are coerced to string when the result holds another type.
		object naid = result["naid"].Value;
		if (!(naid is string))
		{
			naid = RuntimeServices.Coerce(naid, typeof(string));
		}
		global::Datas.instance().setNaid((string)naid);
		global::Datas.instance().setPrivetorId(Global.INT64(result["privetor_id"]));
		object accessToken = result["access_token"].Value;
		if (!(accessToken is string))
		{
			accessToken = RuntimeServices.Coerce(accessToken, typeof(string));
		}
		global::Datas.instance().setAccessToken((string)accessToken);
		global::Datas.instance().setWorldid(Global.INT32(result["lastServerId"]));
		global::Datas.instance().setTvuid(Global.INT32(result["tvuid"]));
		global::Datas.instance().setEmail(this.emailTextField.txt);
		global::Datas.instance().SaveServerDataForClient(result);
		MenuMgr.instance.PopMenu(string.Empty);
		GameMain.instance().LoginSucess();
		// From the city scene level up the game is restarted; below it the signup path runs.
		if (GameMain.instance().curSceneLev() >= GameMainCS.CITY_SCENCE_LEVEL)
		{
			GameMain.instance().restartGame();
		}
		else
		{
			GameMain.instance().Signup();
		}
	}

	private void Restart()
	{
	}

	public override void OnPush(object param)
	{
		this.emailTextField.txt = global::Datas.instance().getEmail();
		this.passwordTextField._txt = string.Empty;
		this.AfternLogin = new CallableAction(this.Restart);
	}

	/// <summary>
	/// Only checks for empty text: any non-empty email and password pass to the network call.
	/// </summary>
	private bool CheckFormate()
	{
		bool result;
		if (this.emailTextField.txt == string.Empty || this.passwordTextField.txt == string.Empty)
		{
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Error.err_1600"));
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Sends BI event 404, then opens the password recovery page in the browser.
	/// </summary>
	private void OnForgetPassword()
	{
		UnityNet.SendPrivetorBI(PrivetorId.BIPosition, 404);
		Application.OpenURL("https://www.privetor.com/account/forgot");
	}

	/// <summary>
	/// Deactivates the on-screen keyboard if one exists, so it does not stay open after the menu
	/// closes.
	/// </summary>
	public override void OnPop()
	{
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
	}

	/// <summary>
	/// Adapts an Action to ICallable: Call ignores its arguments, runs the action and returns null.
	/// </summary>
	private class CallableAction : ICallable
	{
		private readonly Action action;

		public CallableAction(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			this.action();
			return null;
		}
	}
}
