using System;
using UnityEngine;
using fortress;

/// <summary>
/// The title bar at the top of a full-screen menu: the back button (btn_back) at the left, the
/// title, and the player's gems with the button to buy more. The back button calls leftHandler
/// when one is set, else it closes the menu. The gem count follows the player's gems.
/// </summary>
[Serializable]
public class MenuHead : UIObject
{
	public Button btn_back;
	public Button btn_getmore;
	public Label l_title;
	public Label l_gem;
	/// <summary>
	/// A building's prestige stars, shown after its title when it has any.
	/// </summary>
	public Label l_prestige;
	public GemsAnimation gemsAnimation;
	public Action leftHandler;
	/// <summary>
	/// Back shows the back arrow on btn_back; otherwise it shows the home button.
	/// </summary>
	public Constant.MenuHead_ButtonType backButtonType;

	protected bool gemsAnimationVisible = true;
	protected float lastGoldUpdate;

	public override void Init()
	{
		btn_back.OnClick = new Action<object>(OnBack);
		btn_getmore.OnClick = new Action<object>(OnGetMore);
		btn_getmore.txt = Data.getArString("Common.GetMore");
		l_prestige.SetVisible(false);
		setBackButtonTexture();
		updateGold();
	}

	protected virtual void OnBack(object param)
	{
		if (leftHandler != null)
			leftHandler();
		else
			MenuMgr.instance.PopMenu(string.Empty);
	}

	protected virtual void OnGetMore(object param)
	{
		MenuMgr.instance.PushPaymentMenu();
	}

	public virtual void setBackButtonTexture()
	{
		string name = backButtonType == Constant.MenuHead_ButtonType.Back ? "button_back2" : "button_home";
		btn_back.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/" + name + "_normal") as Texture2D;
		btn_back.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/button/" + name + "_down") as Texture2D;
	}

	public virtual void setBackBtnVisible(bool visible)
	{
		btn_back.SetVisible(visible);
	}

	public virtual void setTitle(string title)
	{
		l_title.txt = title;
		l_prestige.SetVisible(false);
	}

	/// <summary>
	/// A building's title: its name and level, "Name (Lv 5)", and from prestige 1 its stars (the
	/// art has up to three).
	/// </summary>
	public virtual void setTitle(string name, int level, int prestige)
	{
		l_title.txt = name + " (" + Data.getArString("Common.Lv") + level + ")";
		l_prestige.SetVisible(prestige >= 1);
		if (prestige >= 1)
			l_prestige.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/Level/Star" + Mathf.Min(prestige, 3)) as Texture2D;
	}

	public virtual void updateGold()
	{
		l_gem.txt = Payment.instance().DisplayGems + string.Empty;
		lastGoldUpdate = Time.time;
	}

	public virtual void SetGemsAnimationVisible(bool visible)
	{
		gemsAnimationVisible = visible;
	}

	/// <summary>
	/// The gem count is read again once a second.
	/// </summary>
	public override void Update()
	{
		if (Time.time - lastGoldUpdate >= 1f)
			updateGold();
		if (gemsAnimation != null && gemsAnimationVisible)
			gemsAnimation.Update();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		l_title.Draw();
		l_prestige.Draw();
		l_gem.Draw();
		btn_getmore.Draw();
		if (gemsAnimation != null && gemsAnimationVisible)
			gemsAnimation.Draw();
		btn_back.Draw();
		GUI.EndGroup();
		return -1;
	}
}
