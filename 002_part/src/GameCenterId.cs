/*
 * Shows the player's game-services account page. On iPhone it compares the Game Center player id
 * the device is signed in with (auth) against the id recorded as bound (bind); on Android it
 * checks the Google game services sign-in instead. Init styles the bind button and icon per
 * platform and wires the four buttons. OnPush greys the leaderboard, achievement and challenge
 * buttons and then lets initUIViewAndTexts decide which ones turn blue and what the bind button
 * says. bindGameCenter binds or switches the iPhone account through GameMain, or signs out of or
 * into Google game services, and then either redraws the view or leaves the menu.
 */
using System;
using UnityEngine;

[Serializable]
public class GameCenterId : SubMenu
{
	public Label labelTitle;

	public Label username;

	public Label message;

	public Button btnBind;

	public Button btnShowLeaderboard;

	public Button btnShowAchievement;

	public Button btnShowChallenge;

	public Label lblAchievement;

	public Label lblLeaderboard;

	public Label lblBack;

	public Label line;

	public Label gamecenterIdBind;

	public Label privetorId;

	public Label lbIcon1;

	public Label lblGameCenterMsg;

	public Label divideLine;

	/// <summary>
	/// Holds the leaderboard, achievement and challenge buttons in that order; the Android branch
	/// relies on index 2 being the challenge button.
	/// </summary>
	private Button[] uis;

	/// <summary>
	/// bind and auth are assigned only in the iPhone branch of initUIViewAndTexts and are read
	/// again by bindGameCenter.
	/// </summary>
	private string bind;

	private string auth;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		btnBind.OnClick = bindGameCenter;
		btnShowLeaderboard.OnClick = showLeaderboard;
		btnShowAchievement.OnClick = showAchievement;
		btnShowChallenge.OnClick = showChallenge;
		// iPhone gets a grey button with 35-pixel side borders, 85 high, with no label offset;
		// other platforms get the Google-style texture with a 70-pixel left border, 68 high, with
		// the label shifted 17 right and 7.78 up.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			btnBind.txt = fortress.Data.getArString("GameCenter.LinkGameCenterBtn");
			btnBind.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal");
			btnBind.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_down");
			btnBind.mystyle.border.left = 35;
			btnBind.mystyle.border.right = 35;
			btnBind.mystyle.border.top = 0;
			btnBind.mystyle.border.bottom = 0;
			btnBind.rect.x = 150f;
			btnBind.rect.y = 385f;
			btnBind.rect.width = 300f;
			btnBind.rect.height = 85f;
			// contentOffset is a struct, so it is copied, changed and assigned back; changing the
			// property's copy in place would not reach the style.
			Vector2 contentOffset = btnBind.mystyle.contentOffset;
			contentOffset.x = 0f;
			btnBind.mystyle.contentOffset = contentOffset;
			contentOffset = btnBind.mystyle.contentOffset;
			contentOffset.y = 0f;
			btnBind.mystyle.contentOffset = contentOffset;
		}
		else
		{
			btnBind.txt = fortress.Data.getArString("GameCenter.LinkGameCenterBtn_android");
			btnBind.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/btn_g+base");
			btnBind.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/btn_g+press");
			btnBind.mystyle.border.left = 70;
			btnBind.mystyle.border.right = 10;
			btnBind.mystyle.border.top = 1;
			btnBind.mystyle.border.bottom = 1;
			btnBind.rect.x = 150f;
			btnBind.rect.y = 385f;
			btnBind.rect.width = 300f;
			btnBind.rect.height = 68f;
			Vector2 contentOffset = btnBind.mystyle.contentOffset;
			contentOffset.x = 17f;
			btnBind.mystyle.contentOffset = contentOffset;
			contentOffset = btnBind.mystyle.contentOffset;
			contentOffset.y = -7.78f;
			btnBind.mystyle.contentOffset = contentOffset;
		}
		uis = new Button[3] { btnShowLeaderboard, btnShowAchievement, btnShowChallenge };
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			lbIcon1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/gamecenterios");
		}
		else
		{
			// Off iPhone the icon is hidden, though the Google icon texture is still loaded into
			// it.
			lbIcon1.SetVisible(false);
			lbIcon1.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/GoogleGameCenterIcon");
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			lblGameCenterMsg.txt = fortress.Data.getArString("GameCenter.Description_android");
		}
		else
		{
			lblGameCenterMsg.txt = fortress.Data.getArString("GameCenter.Description");
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			labelTitle.txt = fortress.Data.getArString("GameCenter.Title_android");
		}
		else
		{
			labelTitle.txt = fortress.Data.getArString("GameCenter.Title");
		}
		// Both labels start hidden; only the Android signed-in case shows them.
		lblAchievement.SetVisible(false);
		lblLeaderboard.SetVisible(false);
	}

	public override void DrawItem()
	{
		labelTitle.Draw();
		lblBack.Draw();
		username.Draw();
		btnBack.Draw();
		message.Draw();
		btnBind.Draw();
		btnShowLeaderboard.Draw();
		btnShowAchievement.Draw();
		gamecenterIdBind.Draw();
		privetorId.Draw();
		line.Draw();
		divideLine.Draw();
		Button[] buttons = uis;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].Draw();
		}
		lbIcon1.Draw();
		lblGameCenterMsg.Draw();
		lblAchievement.Draw();
		lblLeaderboard.Draw();
	}

	public override void OnPush(object param)
	{
		// Everything starts grey, so only the cases in initUIViewAndTexts that call changeToBlue
		// enable a button.
		Button[] buttons = uis;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].changeToGrey();
		}
		initUIViewAndTexts();
	}

	public virtual void initUIViewAndTexts()
	{
		if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			auth = Datas.instance().GetGameCenterPlayerId();
			bind = Datas.instance().GetGameCenterPlayerId_Binded();
			// An empty auth means the device is not signed in to Game Center.
			if (string.IsNullOrEmpty(auth))
			{
				message.txt = fortress.Data.getArString("GameCenter.NotLoggedIn");
			}
			else
			{
				message.txt = fortress.Data.getArString("GameCenter.SignedInAs") + "\r\n" + Datas.instance().GetGameCenterAlias();
			}
			gamecenterIdBind.txt = string.Format("{0}:{1}", fortress.Data.getArString("Common.GameCenterID"), Datas.instance().GetGameCenterAlias_Binded());
			privetorId.txt = string.Format("{0}:{1}", fortress.Data.getArString("Settings.PrivetorID"), Datas.instance().getEmail());
			username.txt = SELSARENPlayer.CurrentPlayer.Name;
			btnBind.txt = fortress.Data.getArString("GameCenter.LinkGameCenterBtn");
			btnBind.changeToGrey();
			// Three outcomes: not signed in keeps everything grey; signed in as a player other
			// than the bound one enables the bind button, labelled switch when some id is already
			// bound and link when none is; signed in as the bound player enables all three feature
			// buttons instead.
			if (!string.IsNullOrEmpty(auth))
			{
				if (auth != bind)
				{
					if (!string.IsNullOrEmpty(bind))
					{
						btnBind.txt = fortress.Data.getArString("GameCenter.SwitchAccountBtn");
					}
					else
					{
						btnBind.txt = fortress.Data.getArString("GameCenter.LinkGameCenterBtn");
					}
					btnBind.changeToBlue();
				}
				else
				{
					Button[] buttons = uis;
					foreach (Button button in buttons)
					{
						button.SetVisible(true);
						button.changeToBlue();
					}
				}
			}
			fortress.Data.DeviceInfo deviceInfo = Datas.instance().getDeviceInfo();
			// The challenge button stays hidden when device info is missing or reports no support.
			if (deviceInfo == null || !deviceInfo.IsSupportGameCenterV6())
			{
				btnShowChallenge.SetVisible(false);
			}
		}
		else if (RuntimePlatform.Android == Application.platform)
		{
			gamecenterIdBind.txt = string.Format("{0}:{1}", fortress.Data.getArString("Common.GameCenterID_android"), NativeCaller.getInstance().GetGoogleAccountName());
			privetorId.txt = string.Format("{0}:{1}", fortress.Data.getArString("Settings.PrivetorID"), Datas.instance().getEmail());
			username.txt = SELSARENPlayer.CurrentPlayer.Name;
			message.txt = string.Empty;
			// auth is assigned only in the iPhone branch, so on Android it stays null and this
			// test is true.
			if (string.IsNullOrEmpty(auth))
			{
				if (NativeCaller.getInstance().IsSignInGameServices())
				{
					// When signed in, the bind button is hidden and the first uis.Length - 1
					// buttons, leaderboard and achievement, turn blue with their labels shown; the
					// challenge button stays hidden.
					btnBind.SetVisible(false);
					btnBind.txt = fortress.Data.getArString("GameCenter.SwitchAccountBtn");
					for (int i = 0; i < uis.Length - 1; i++)
					{
						uis[i].SetVisible(true);
						uis[i].changeToBlue();
					}
					lblAchievement.SetVisible(true);
					lblLeaderboard.SetVisible(true);
					uis[2].SetVisible(false);
				}
				else
				{
					// When signed out, every feature button and label is hidden and only the link
					// button shows.
					message.txt = fortress.Data.getArString("GameCenter.NotLoggedIn_android") + "\r\n" + Datas.instance().GetGameCenterAlias();
					for (int j = 0; j < uis.Length; j++)
					{
						uis[j].SetVisible(false);
					}
					lblAchievement.SetVisible(false);
					lblLeaderboard.SetVisible(false);
					btnBind.SetVisible(true);
					btnBind.txt = fortress.Data.getArString("GameCenter.LinkGameCenterBtn_android");
				}
			}
		}
		// Button captions are set again on every push, on every platform.
		btnShowLeaderboard.txt = fortress.Data.getArString("GameCenter.Leaderboards");
		btnShowAchievement.txt = fortress.Data.getArString("GameCenter.Achievements");
		btnShowChallenge.txt = fortress.Data.getArString("GameCenter.Challenges");
	}

	protected virtual void bindGameCenter(object clickParam)
	{
		if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			string alias = Datas.instance().GetGameCenterAlias();
			// Binding runs only when signed in as a player other than the bound one, the same case
			// in which initUIViewAndTexts turns the button blue.
			if (!string.IsNullOrEmpty(auth) && auth != bind)
			{
				// The callback gets whether the game restarts: on true the menu steps back,
				// otherwise the view is rebuilt from the new bound id.
				Action<bool> callable = delegate(bool restart)
				{
					if (restart)
					{
						DefaultBack(null);
					}
					else
					{
						initUIViewAndTexts();
					}
				};
				GameMain.instance().CheckGameCenterIdForBind(new DelegateCallable(callable), auth, alias);
			}
		}
		else
		{
			if (RuntimePlatform.Android != Application.platform)
			{
				return;
			}
			// On Android the button toggles: if signed in, it signs out and redraws; if not, it
			// starts sign-in and leaves the menu.
			if (NativeCaller.getInstance().IsSignInGameServices())
			{
				NativeCaller.getInstance().LogoutGameServices();
				initUIViewAndTexts();
			}
			else
			{
				NativeCaller.getInstance().AuthehticatLocalUser();
				DefaultBack(null);
			}
		}
	}

	protected virtual void showLeaderboard(object clickParam)
	{
		if (RuntimePlatform.Android == Application.platform)
		{
			NativeCaller.getInstance().ShowLeaderboard();
		}
		else if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			GameCenterHelper.ShowLeaderboardUI();
		}
	}

	protected virtual void showAchievement(object clickParam)
	{
		if (RuntimePlatform.Android == Application.platform)
		{
			NativeCaller.getInstance().ShowAchievements();
		}
		else if (RuntimePlatform.IPhonePlayer == Application.platform)
		{
			GameCenterHelper.ShowAchievementsUI();
		}
	}

	protected virtual void showChallenge(object clickParam)
	{
		// Only on iPhone is the native challenges screen opened; other platforms do nothing.
		if (RuntimePlatform.Android != Application.platform && RuntimePlatform.IPhonePlayer == Application.platform)
		{
			NativeCaller.getInstance().ShowGameCenterChallenges();
		}
	}
}
