/*
 * Builds and draws the About settings sub-menu. Init fills the labels from localized strings,
 * wires the two link buttons, and sets up a language-specific title background and two tiled
 * logos. DrawItem then renders the text and buttons each frame. The two click handlers read a URL
 * from the server seed under staticUrl and pass it to Application.OpenURL. Init has to run before
 * DrawItem, because label text and styles are set only there.
 */
using System;
using UnityEngine;

[Serializable]
public class About:SubMenu 
{	
	public Label gameTitle;
	public Label version;	
	
	public Button btnPolicy;
	
	public Button btnService;
	
	public Label logo;
	public Label logoWb;
	
	public Label copyRight; 
	
		
	public Button IGP1;
	
	public Button IGP2;
	
	public Label backLabel2;
	
	
	public About(){
		
	}
	
	public override void Init(ComposedMenu parent){
		base.Init(parent);
		title.txt = fortress.Data.getArString("Settings.About");
		version.txt = fortress.Data.getArString("Settings.Version")+" "+fortress.BuildSetting.CLIENT_VERSION;		
		btnPolicy.txt = fortress.Data.getArString("Settings.PrivacyPolicy");
		btnService.txt = fortress.Data.getArString("Settings.Service");
		copyRight.txt = fortress.Data.getArString("Settings.Copyright")+" "+fortress.Data.getArString("Settings.CopyrightYear");
		
		btnPolicy.OnClick = new Action<object>(OpenPrivacyPolicy);
		btnService.OnClick = new Action<object>(OpenServiceTerms);
		gameTitle.useTile = false;
		
		// Only ko, zt, zs, pt and ru have their own title background; every other language code
		// falls back to the en texture, so for example "fr" loads loading_background_en.
		string langStr = Datas.instance().getGameLanguageAb();
		
		switch(langStr)
		{
			case "ko":
			case "zt":
			case "zs":
			case "pt":
			case "ru":{
				gameTitle.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/LOAD/loading_background_"+langStr);
				break;
			}
			default:
			{
				gameTitle.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/LOAD/loading_background_en");
				break;
			}
		}
		
		logo.useTile = true;
		logo.drawTileByGraphics = true;
		// Both logos draw a named tile from the shared background sprite, not a texture set on the
		// style.
		logo.tile.spt = TextureMgr.instance().BackgroundSpt();
		logo.tile.name = "about_privetor-logo";
		
		logoWb.useTile = true;
		logoWb.drawTileByGraphics = true;
		logoWb.tile.spt = TextureMgr.instance().BackgroundSpt();
		logoWb.tile.name = "about_WB-logo";
	}
	
	public override void DrawItem(){
		this.title.Draw();
		this.btnBack.Draw();

		backLabel2.Draw();
		this.btnBack.Draw();
		this.gameTitle.Draw();
		this.version.Draw();
		this.btnPolicy.Draw();
		this.btnService.Draw();
		this.copyRight.Draw();
		
	}
	
	public override void OnPush(object param){}
	
	public override void DrawBackground(){}
	
	internal void OpenPrivacyPolicy(object param)
	{
		// The URL comes from the seed at staticUrl.privacyPolicy; the click parameter is ignored.
		string urlstr = GameMain.instance().getSeed()["staticUrl"]["privacyPolicy"].Value as string;
		Application.OpenURL(urlstr);
	}
	
	internal void OpenServiceTerms(object param)
	{
		string urlstr = GameMain.instance().getSeed()["staticUrl"]["servicTerms"].Value as string;
		Application.OpenURL(urlstr);
	}
	
}
