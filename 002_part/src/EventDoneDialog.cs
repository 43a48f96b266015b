/*
 * Popup shown through the menu system; its message, buttons, icons, decorative lines, countdown
 * and text input are set for each showing from a Hashtable passed to OnPush. Init loads fallback
 * textures, places the glow icon around the main icon and sets restart texts with no click
 * handler. Callers place each element with the set...Layout methods, which share one rule: a width
 * of 0 fills the dialog less the left margin on both sides. The dialog closes itself when a
 * building or research completion notification arrives while it is the current menu, and OnPopOver
 * resets extraLabe before the next use.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using Object = System.Object;
using BooString = Boo.Lang.Runtime.RuntimeServices;
using Datas = GameDataMgr;
using fortress;

[System.Serializable]
public class EventDoneDialog : PopMenu
{
	public Label MainMsg;
	public Label extraLabe;
	public Label extraLabe2;
	public Label extraLabe3;
	public Label extraLabe4;
	public Label extraLabe5;
	public Label extraLabe6;
	public Label timeRemaining;
	
	public Button btnConfirm;
	
	public Label icon;
	public Label lighticon;
    
    public SimpleLabel line1;
    public SimpleLabel line2;
    	
	public bool isLineShown;
	public bool timeRemainingShown;
	/// <summary>
	/// Action run by the back button; the confirm button uses the btnHandler delegate instead.
	/// </summary>
	public ICallable  _callBack;    
	
	/// <summary>
	/// Unix time in seconds that the countdown counts to, taken from the "timeRemaning" entry.
	/// </summary>
	private long endtime;
	public InputText inputTextLabel;

	public override void Init()
	{
		base.Init();
        // Loaded only when no background is assigned, so a texture set on the component is kept.
        if(lighticon.mystyle.normal.background==null)
		lighticon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/light_box");
		// The glow is 1.6 times the icon and offset by 0.3 and 0.2 of its size: a 110x110 icon at
		// (100,50) gives (67,28,176,176), centred across and reaching 22 above and 44 below.
		lighticon.rect = icon.rect;
		lighticon.rect.x = lighticon.rect.x - 0.3f*icon.rect.width;
		lighticon.rect.y = lighticon.rect.y - 0.2f*icon.rect.height;
		lighticon.rect.width = 1.6f*icon.rect.width;
        lighticon.rect.height = 1.6f*icon.rect.height;
		MainMsg.txt = Data.getArString("AdditionalCity.RestartNotif");
		
		btnConfirm.txt = Data.getArString("AdditionalCity.Restart");
	
		// There is no handler until OnPush supplies one through btnHandler.
		btnConfirm.OnClick = null;
		
		frameLabel.rect.x = 0;
		frameLabel.rect.y = 0;
		frameLabel.rect.width = rect.width+2;
		frameLabel.rect.height = rect.height+5;
		if (frameLabel.mystyle.normal.background == null)
			frameLabel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/popup1_transparent");
		
		//bodypic
		Texture2D bottomTile = TextureMgr.instance().LoadTexture("ui_paper_bottom",TextureType.POPMENU);	
		// The paper-bottom tile keeps its own height but is stretched to the dialog width.
		bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(bottomTile,null);
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		float wid = rect.width;
		Rect bodyRect = bgMiddleBodyPic.rect;
		bodyRect.width = wid;
		bgMiddleBodyPic.rect = bodyRect;
		this.btnClose.SetVisible(false);
	}

	public override void DrawItem()
	{
		// Recomputed on every draw while visible, so the countdown follows the clock without a
		// timer.
		if(timeRemaining.isVisible())
			this.updateTime();
		MainMsg.Draw();

		// These are kept 45 and 35 pixels above the confirm button every frame, so they follow it
		// after setLayout moves it.
		extraLabe2.rect.y = btnConfirm.rect.y - 45;
		extraLabe6.rect.y = btnConfirm.rect.y - 35;

		btnConfirm.Draw();
        line1.Draw();
        line2.Draw();
		extraLabe.Draw();
		extraLabe2.Draw();
		extraLabe3.Draw();
		extraLabe4.Draw();
		extraLabe5.Draw();
		extraLabe6.Draw();
		timeRemaining.Draw();
		// The glow is drawn before the icon so the icon sits on top.
		lighticon.Draw();
		icon.Draw();
		inputTextLabel.Draw();

	}
	
	public virtual void DisableLabels()
	{
		this.extraLabe2.SetVisible(false);
		this.extraLabe3.SetVisible(false);
		this.extraLabe4.SetVisible(false);
		this.extraLabe5.SetVisible(false);
		this.extraLabe6.SetVisible(false);
		this.extraLabe.SetVisible(false);
	}
	
	private void updateTime()
	{
		long time = GameMain.unixtime();
		// Beyond six hours (21600 s) the text is a fixed localized string; e.g. 7200 s left shows
		// the short formatted time.
		if(this.endtime  - time > 6*3600)
		{

			this.timeRemaining.txt = Data.getArString("Common.LimitedTime");
		}
		else
		{
			this.timeRemaining.txt = Global.timeFormatShortStr(this.endtime  - time,true);
		}
	}
	
	public override void OnPush( System.Object param )
	{	
		base.OnPush (param);

		this.icon.SetVisible(false);
		lighticon.SetVisible(false);
		// Keys read, spelled as used: isShowCloseButton, btnTxt, btnHandler, Msg, MainIcon,
		// MainIconPath, DecrateIcon, isLineShown, timeRemainingShown, timeRemaning,
		// isShowInputText. Both icons start hidden, so a showing without icon keys shows neither.
		Hashtable infoHash = param as Hashtable;
		this.btnClose.SetVisible(BooString.UnboxBoolean(infoHash["isShowCloseButton"]));
		// The button is shown only when btnTxt is truthy. The handler is assigned in either case
		// and is null if btnHandler is absent or not a delegate.
		if(BooString.ToBool(infoHash["btnTxt"]) == true)
		{
			this.btnConfirm.txt = infoHash["btnTxt"] as string;
			btnConfirm.SetVisible(true);
		}
		else
			btnConfirm.SetVisible(false);
		this.btnConfirm.OnClick = infoHash["btnHandler"] as MulticastDelegate;
		this.MainMsg.txt = infoHash["Msg"] as string;
		// A sprite name uses the atlas tile. MainIconPath, checked after it, loads a Resources
		// texture and turns tile use off, so it wins when both are given. Either one sets the icon
		// to 110x110.
		if(BooString.ToBool(infoHash["MainIcon"]) == true)
		{
			this.icon.SetVisible(true);
			this.icon.TileName = infoHash["MainIcon"] as string;
			this.icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(infoHash["MainIcon"] as string);
			this.icon.useTile = true;
		    this.icon.rect.width = 110;
			this.icon.rect.height = 110;
		}
		if(BooString.ToBool(infoHash["MainIconPath"]) == true)
		{
			this.icon.SetVisible(true);
			this.icon.useTile = false;
			this.icon.rect.width = 110;
			this.icon.rect.height = 110;
			this.icon.mystyle.normal.background = (Texture2D)Resources.Load(infoHash["MainIconPath"] as string);
		}
		
		if(BooString.ToBool(infoHash["DecrateIcon"]) == true)
		{

			lighticon.SetVisible(true);
			lighticon.mystyle.normal.background = (Texture2D)Resources.Load(infoHash["DecrateIcon"] as string);
			// Recomputed from the icon's current rect, which is 110x110 when a main icon was set
			// above.
			lighticon.rect = icon.rect;
			lighticon.rect.x = lighticon.rect.x - 0.3f*icon.rect.width;
			lighticon.rect.y = lighticon.rect.y - 0.2f*icon.rect.height;
			lighticon.rect.width = 1.6f*icon.rect.width;
			lighticon.rect.height = 1.6f*icon.rect.height;

			// This one decoration gets a fixed rect instead of the icon-relative one.
			if(Object.Equals(infoHash["DecrateIcon"], "Textures/UI/decoration/Pve_CoolDown"))
            lighticon.rect = new Rect( 232,168,100,157 );

		}
		if(BooString.ToBool(infoHash["isLineShown"]) == true)
		{
			this.line1.SetVisible(true);
			this.line2.SetVisible(true);
		}
		else
		{
			this.line1.SetVisible(false);
			this.line2.SetVisible(false);
		}
		// Without this key the countdown is hidden. endtime keeps its previous value when
		// timeRemaning is absent.
		if(infoHash["timeRemainingShown"] != null)
				this.timeRemaining.SetVisible(BooString.UnboxBoolean(infoHash["timeRemainingShown"]));
		else
			this.timeRemaining.SetVisible(false);
		if(infoHash["timeRemaning"] != null)
				this.endtime = BooString.UnboxInt64(infoHash["timeRemaning"]);
		if(BooString.ToBool(infoHash["isShowInputText"]) == true)
			this.inputTextLabel.SetVisible(true);
		else
			this.inputTextLabel.SetVisible(false);	
	}
	
	
	public virtual void setLayout( int wid, int hgt )
	{
		if(wid <= 0)
			wid = (int)rect.width;
		rect.width = wid;
		rect.height = hgt;
		rect.x = (640  - rect.width) / 2;
		rect.y = (960 - rect.height)/2; 
		layout();
		resetLayout();
	}

	protected virtual void layout()
	{
		// The button is switched to blue on every layout. The close button sits flush with the
		// right edge, and the frame is 2 wider and 5 taller than the dialog.
		btnConfirm.changeToBlue();
		btnClose.rect.x = rect.width - btnClose.rect.width;
		
		int startX = (int)((rect.width - btnConfirm.rect.width*1.5));
		
		frameLabel.rect.x = 0;
		frameLabel.rect.y = 0;
		frameLabel.rect.width = rect.width+2;
		frameLabel.rect.height = rect.height+5;
	}
	public virtual void setMsgLayout( int x, int y, int w, int h )
	{
		MainMsg.rect.x = x;
		this.MainMsg.rect.y = y;
		// Example: in a 500-wide dialog, x 40 with w 0 gives width 420. The other set...Layout
		// methods follow the same rule.
		if(w == 0)
			w = (int)(rect.width - 2*x);
		MainMsg.rect.width = w;
		MainMsg.rect.height = h;
	}
	
	public virtual void setLine1Layout( int x, int y, int w, int h )
	{
		line1.rect.x = x;
		line1.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		line1.rect.width = w;
		line1.rect.height = h;
	}
	
	public virtual void setLine2Layout( int x, int y, int w, int h )
	{
		line2.rect.x = x;
		line2.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		line2.rect.width = w;
		line2.rect.height = h;
	}
	
	public virtual void setextraLabeLayout( int x, int y, int w, int  h )
	{	
		extraLabe.rect.x = x;
		extraLabe.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe.rect.width = w;
		extraLabe.rect.height = h;		
	}
	public virtual void setextraLabe2Layout( int x, int y, int w, int  h )
	{	
		extraLabe2.rect.x = x;
		extraLabe2.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe2.rect.width = w;
		extraLabe2.rect.height = h;		
	}
	public virtual void setextraLabe3Layout( int x, int y, int w, int  h )
	{	
		extraLabe3.rect.x = x;
		extraLabe3.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe3.rect.width = w;
		extraLabe3.rect.height = h;		
	}
	public virtual void setextraLabe4Layout( int x, int y, int w, int  h )
	{	
		extraLabe4.rect.x = x;
		extraLabe4.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe4.rect.width = w;
		extraLabe4.rect.height = h;		
	}
	
	public virtual void setextraLabe6Layout( int x, int y, int w, int  h )
	{	
		extraLabe6.rect.x = x;
		extraLabe6.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe6.rect.width = w;
		extraLabe6.rect.height = h;		
	}
	public virtual void setextraLabe5Layout( int x, int y, int w, int  h )
	{	
		extraLabe5.rect.x = x;
		extraLabe5.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		extraLabe5.rect.width = w;
		extraLabe5.rect.height = h;		
	}
	public virtual void settimeRemainingLayout( int x, int y, int w, int  h )
	{	
		timeRemaining.rect.x = x;
		timeRemaining.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		timeRemaining.rect.width = w;
		timeRemaining.rect.height = h;		
	}	
	public virtual void setIconLayout( int x, int y, int w, int  h )
	{	
		// Only the icon moves; lighticon keeps the rect set in Init or OnPush.
		icon.rect.x = x;
		icon.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		icon.rect.width = w;
		icon.rect.height = h;		
	}

	public virtual void setInputBoxLayour( int x, int y, int w, int h )
	{	
		
		inputTextLabel.rect.x = x;
		inputTextLabel.rect.y = y;
		if(w == 0)
			w = (int)(rect.width - 2*x);
		inputTextLabel.rect.width = w;
		inputTextLabel.rect.height = h;		
	}
	public override void OnPopOver()
	{
		extraLabe.image = null;
		// Resets extraLabe so the next showing starts with no image and text colour (0.6, 0.4,
		// 0.2).
		extraLabe.mystyle.normal.textColor = new Color(0.6f,0.4f,0.2f,1.0f);
	}
	
	public override  void handleNotification(string type , Object body)
	{
		switch(type)
		{
			case "building_progress_complete":		
				// Pops only when this dialog is the top menu; otherwise the menu stack is left
				// unchanged.
				if(MenuMgr.getInstance().GetCurMenu() == this)
				MenuMgr.instance.PopMenu(string.Empty);
				break;
			case "research_complte":
				if(MenuMgr.getInstance().GetCurMenu() == this)
				MenuMgr.instance.PopMenu(string.Empty);
				break;
		} 	
	}
	
	public override bool OnBackButton() 
	{
		int temp;
			// Runs the callback and reports the back press as handled only when a callback is set;
			// otherwise it returns false.
			if(!Object.ReferenceEquals(_callBack, null))
			{			
				_callBack.Call(new object[0]);
				temp = 1;
			}
			else 
			{	
				temp = 0;
			}
		return (temp != 0) ? true : false;
	}
	
}
