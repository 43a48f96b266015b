using System;
using fortress;

/// <summary>
/// The settings' page that signs the player in to a WB id made before (the WB id page's "already
/// have one"): the id's e-mail and password; the WB id then goes into the seed's "wb_account".
/// </summary>
[Serializable]
public class WBLogin : SubMenu
{
	public Label backLabel;

	public Label email;

	public TextField emailTextField;

	public Label password;

	public TextField passwordTextField;

	public Button btnLogin;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		title.txt = Data.getArString("Settings.Login");
		email.txt = Data.getArString("WbidModal.Email");
		password.txt = Data.getArString("WbidModal.Password");
		btnLogin.txt = Data.getArString("Settings.Login");
		btnLogin.OnClick = new Action(Login);
		passwordTextField._txt = string.Empty;
	}

	/// <summary>
	/// Every push starts with empty fields.
	/// </summary>
	public override void OnPush(object param)
	{
		emailTextField.txt = string.Empty;
		passwordTextField._txt = string.Empty;
	}

	/// <summary>
	/// Empty fields are refused here; a wrong e-mail or password by the server.
	/// </summary>
	public virtual void Login()
	{
		if (emailTextField.txt == string.Empty || passwordTextField.txt == string.Empty)
		{
			ErrorMgr.instance().PushError(string.Empty, Data.getArString("Error.err_1600"));
			return;
		}
		UnityNet.LoginWBID(emailTextField.txt, passwordTextField.txt, LoginSuccess, null);
	}

	/// <summary>
	/// Keeps the WB id in the seed, so the settings know the player has one, and closes the
	/// settings.
	/// </summary>
	public virtual void LoginSuccess(HashObject result)
	{
		GameMain.instance().getSeed()["wb_account"] = result["wb_account"];
		passwordTextField._txt = string.Empty;
		MenuMgr.instance.PushMessage(Data.getArString("Settings.LoginSuccess"));
		MenuMgr.instance.PopMenu(string.Empty);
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
		btnLogin.Draw();
	}

	public override void OnPop()
	{
		// Hides the on-screen keyboard so it does not stay open over the next page.
		if (InputText.getKeyBoard() != null)
			InputText.getKeyBoard().active = false;
	}
}
