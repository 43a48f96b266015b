/*
 * Screen that links to more games, with the address taken from the game seed's serverSetting.
 * OnPush hides the back button when its parameter converts to true, ClickUrl opens the seed's
 * link, and the static ShowMore reports whether the entry is present and enabled.
 */
using System;

using UnityEngine;
using fortress;

[System.Serializable]
public class MoreGames :SubMenu{
	public Label l_bg;	
	public Label n;
	public Button btn_url;
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		btn_url.OnClick = new Action(ClickUrl);
		btn_url.txt = Data.getArString("Settings.MorePrivetorGamesLink");
		n.txt = Data.getArString("Settings.MorePrivetorGames");
	}
	
	public override void DrawItem(){
		btnBack.Draw();
		l_bg.Draw();
		n.Draw();
		btn_url.Draw();
	}
	
	public override void OnPush(object param){
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(param))
			btnBack.SetVisible(false);
		else
			btnBack.SetVisible(true);
	}

	public override void DefaultBack(object parram){
		// Back pops this submenu from the parent.
		m_parent.PopSubMenu();
	}
	
	public virtual void ClickUrl()
	{
		HashObject seed =GameMain.instance().getSeed();		
		// The link is read from the seed at click time, so it follows whatever seed is current
		// then.
		string link = seed["serverSetting"]["more_free_privetor_games"]["link"].Value as string;
		Application.OpenURL(link);
	}
	
	/// <summary>
	/// Returns false if the "more_free_privetor_games" entry is missing. If it is present, "status"
	/// must hold a boolean, or the unbox fails.
	/// </summary>
	public static bool ShowMore()
	{
		HashObject seed =GameMain.instance().getSeed();
		HashObject more = seed["serverSetting"]["more_free_privetor_games"];
		return (more != null) && Boo.Lang.Runtime.RuntimeServices.UnboxBoolean(more["status"].Value);
	}
}
