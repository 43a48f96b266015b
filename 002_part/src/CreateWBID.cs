/*
 * Runs the web account sign-up form inside the player settings menu. OnPush clears every field,
 * and Update checks each frame that all fields are filled, a country is chosen and the accept
 * toggle is on; only then does the create button turn blue. Country choice goes through the
 * parent's selectCountryMenu, whose callback, wired in Init, writes the result back through
 * OnSelectCountry. Register sends the form through UnityNet.RegisterWBID; on success
 * RegisterSuccess stores the returned account in the shared seed, grants any rewards and closes
 * the menu. Init must run first, since it hooks the buttons and expects the parent to be a
 * PlayerSetting.
 */
using System;
using UnityEngine;

[Serializable]
public class CreateWBID : SubMenu
{
	public Label firstName;

	public TextField firstNameTF;

	public Label lastName;

	public TextField lastNameTF;

	public Label selectCountryLabel;

	public Label selectCountryTF;

	public Button selectCountryBtn;

	public global::SelectCountry.CountryInfo selectCountryInfo;

	public Label email;

	public TextField emailTextField;

	public Label password;

	public TextField passwordTextField;

	public Label password2;

	public TextField password2TextField;

	public Button btnCreat;

	public Label backLabel;

	public ToggleButton toggleAccept;

	public Button btnPrivacy;

	public Button btnTerms;

	public Label lblAnd;

	public Label lbldisclaimer;

	/// <summary>
	/// Cached enable state of the create button; it gates Register and lets UpdateEnableState touch
	/// the button only when the state flips.
	/// </summary>
	private bool _EnableCreate;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		_EnableCreate = false;
		firstName.txt = fortress.Data.getArString("WbidModal.FirstName");
		lastName.txt = fortress.Data.getArString("WbidModal.LastName");
		selectCountryLabel.txt = fortress.Data.getArString("WbidModal.Country");
		selectCountryBtn.OnClick = showCountryListMenu;
		// The cast expects a PlayerSetting parent; with any other parent playerSetting is null and
		// the next line throws.
		PlayerSetting playerSetting = m_parent as PlayerSetting;
		playerSetting.selectCountryMenu.callback = new DelegateCallable(OnSelectCountry);
		title.txt = fortress.Data.getArString("Settings.CreatAccount_Title");
		email.txt = fortress.Data.getArString("WbidModal.Email");
		password.txt = fortress.Data.getArString("WbidModal.Password");
		password2.txt = fortress.Data.getArString("Settings.PasswordAgain");
		btnCreat.txt = fortress.Data.getArString("Common.Create");
		btnCreat.OnClick = Register;
		btnCreat.EnableBlueButton(_EnableCreate);
		passwordTextField._txt = string.Empty;
		password2TextField._txt = string.Empty;
		lbldisclaimer.txt = fortress.Data.getArString("WbidModal.Accept");
		btnPrivacy.txt = fortress.Data.getArString("WbidModal.PrivacyPolicy");
		btnTerms.txt = fortress.Data.getArString("WbidModal.TermsOfUse");
		lblAnd.txt = fortress.Data.getArString("WbidModal.And");
		btnPrivacy.OnClick = (Action)delegate
		{
			// The link is read from the seed's urls table at click time, not at Init, so a seed
			// replaced later is still used.
			string url = GameMain.instance().getSeed()["urls"]["wb_policy"].Value as string;
			Application.OpenURL(url);
		};
		btnTerms.OnClick = (Action)delegate
		{
			string url = GameMain.instance().getSeed()["urls"]["wb_terms"].Value as string;
			Application.OpenURL(url);
		};
	}

	/// <summary>
	/// True only when the seed has a wb_account entry that itself holds a wbid; RegisterSuccess
	/// writes that entry, after which ShowWBID returns false.
	/// </summary>
	public static bool AlreadyHave()
	{
		HashObject seed = GameMain.instance().getSeed();
		if (seed["wb_account"] != null && seed["wb_account"]["wbid"] != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Offers the form only to a player whose Privetor id is non-zero and who has no web account
	/// recorded in the seed yet.
	/// </summary>
	public static bool ShowWBID()
	{
		if (Datas.instance().getPrivetorId() != 0 && !AlreadyHave())
		{
			return true;
		}
		return false;
	}

	private void UpdateEnableState()
	{
		// All five text fields must be non-empty, a country chosen and the toggle on; for example,
		// filling every field but leaving the toggle off keeps canCreate false.
		bool canCreate = !string.IsNullOrEmpty(firstNameTF.txt) && !string.IsNullOrEmpty(lastNameTF.txt) && !string.IsNullOrEmpty(emailTextField.txt) && !string.IsNullOrEmpty(passwordTextField.txt) && !string.IsNullOrEmpty(password2TextField.txt) && selectCountryInfo != null && toggleAccept.selected;
		// Comparing first means EnableBlueButton is called only on a change, not on every frame.
		if (_EnableCreate != canCreate)
		{
			_EnableCreate = canCreate;
			btnCreat.EnableBlueButton(_EnableCreate);
		}
	}

	public override void Update()
	{
		UpdateEnableState();
	}

	public override void DrawItem()
	{
		title.Draw();
		backLabel.Draw();
		firstName.Draw();
		firstNameTF.Draw();
		lastName.Draw();
		lastNameTF.Draw();
		selectCountryLabel.Draw();
		selectCountryTF.Draw();
		email.Draw();
		emailTextField.Draw();
		password.Draw();
		passwordTextField.Draw();
		password2.Draw();
		password2TextField.Draw();
		selectCountryBtn.Draw();
		btnBack.Draw();
		btnCreat.Draw();
		toggleAccept.Draw();
		btnPrivacy.Draw();
		btnTerms.Draw();
		lblAnd.Draw();
		lbldisclaimer.Draw();
	}

	public virtual void Register(object param)
	{
		// A click on the grey button sends nothing; selectCountryInfo is non-null here because
		// canCreate required it.
		if (_EnableCreate)
		{
			// No failure callback is passed, so only the success path is handled here.
			UnityNet.RegisterWBID(firstNameTF.txt, lastNameTF.txt, selectCountryInfo.code, emailTextField.txt, passwordTextField.txt, password2TextField.txt, RegisterSuccess, null);
		}
	}

	public virtual void showCountryListMenu(object param)
	{
		PlayerSetting playerSetting = m_parent as PlayerSetting;
		m_parent.PushSubMenu(playerSetting.selectCountryMenu, param);
	}

	public virtual void RegisterSuccess(HashObject result)
	{
		HashObject seed = GameMain.instance().getSeed();
		// Copying wb_account into the seed makes AlreadyHave true from now on.
		seed["wb_account"] = result["wb_account"];
		AddRewards(result["rewards"]);
		MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.WBIDCreated"));
		// PopMenu closes the whole menu, unlike DefaultBack, which pops only this sub-menu.
		MenuMgr.instance.PopMenu(string.Empty);
	}

	public override void OnPush(object param)
	{
		lastNameTF.txt = string.Empty;
		passwordTextField._txt = string.Empty;
		password2TextField._txt = string.Empty;
		emailTextField.txt = string.Empty;
		firstNameTF.txt = string.Empty;
		toggleAccept.selected = false;
		selectCountryTF.txt = string.Empty;
		selectCountryInfo = null;
		// Recomputing here greys the button at once, since every field was just emptied.
		UpdateEnableState();
	}

	public virtual void AddRewards(HashObject rewards)
	{
		// A reply without rewards grants nothing.
		if (rewards == null)
		{
			return;
		}
		_ = GameMain.instance().getSeed();
		Payment.instance().AddGems(fortress.Global.INT32(rewards["gems"]));
		// Item keys are ids; each key is parsed to an int and paired with the count under the same
		// key, so key "12" with value 3 adds three of item 12.
		object[] keys = (object[])_Global.GetObjectKeys(rewards["items"]).ToBuiltin(typeof(object));
		HashObject itemCounts = rewards["items"];
		for (int i = 0; i < keys.Length; i++)
		{
			MyItems.instance().AddItem(fortress.Global.INT32(keys[i]), fortress.Global.INT32(itemCounts[(string)keys[i]]));
		}
		// Chests are granted through the same AddItem call as items.
		HashObject chestCounts = rewards["chests"];
		keys = (object[])_Global.GetObjectKeys(chestCounts).ToBuiltin(typeof(object));
		for (int i = 0; i < keys.Length; i++)
		{
			MyItems.instance().AddItem(fortress.Global.INT32(keys[i]), fortress.Global.INT32(chestCounts[(string)keys[i]]));
		}
	}

	public override void DrawBackground()
	{
	}

	public override void OnPop()
	{
		// Hides any on-screen keyboard still open from the text fields when the form is popped.
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
	}

	public override void DefaultBack(object parram)
	{
		m_parent.PopSubMenu();
	}

	public virtual void OnSelectCountry(SelectCountry.CountryInfo param)
	{
		PlayerSetting playerSetting = m_parent as PlayerSetting;
		selectCountryInfo = param;
		// A null selection clears the shown country, which in turn keeps the create button grey.
		if (selectCountryInfo != null)
		{
			selectCountryTF.txt = selectCountryInfo.name;
		}
		else
		{
			selectCountryTF.txt = string.Empty;
		}
	}
}
