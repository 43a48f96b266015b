/*
 * Campaign map screen that hosts one chapter view inside a navigator, plus a chat strip that can
 * be collapsed. Init wires the buttons, tiles the paper background and starts with the chat strip
 * collapsed. OnPush then takes the chapter, refreshes alliance boss data for the chapter's
 * campaign type, fills the chapter view, starts campaign music and expands the chat strip. Update
 * forwards to the navigator and about once a second refreshes the two chat lines through the main
 * chrome. Backing out returns to the campaign menu, and popping clears the chapter view and
 * restores scene music.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PVEMapMenu : ComposedMenu
{
	public ChapterSub chapterSub;
	private NavigatorController controller;
	public int curChapterID;
	
	
	public Button btnShowHideChat;
	public Button btnChat;
	
	public Label text;
	public Label text1;
	public Label text2;
	
	public Label icon1;
	public Label icon2;
	
	public Texture2D chatUp;
	public Texture2D chatDown;
	
	public bool updateChat = true;
	
	private int campaignType = 0;
	
	private float timer = 0f;
	
	public override void Init()
	{
		base.Init();
		
		menuHead.setTitle(fortress.Data.getArString("ModalTitle.Campaign"));
		menuHead.setBackBtnVisible(false);
		
		
		chapterSub.Init();
		
		controller = new NavigatorController();
		controller.push(chapterSub);

        menuHead.btn_back.OnClick = handleBack;
        Texture2D middle = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/ui_paper_bottom");
        bgMiddleBodyPic.spt = SELSARENSprite.CreatSprite(middle, null);
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";
   		
        // Number of background tiles needed to cover the menu height, rounded up: with a tile
        // height of 300, a height of 900 gives (899/300 + 1) = 3 and a height of 901 gives
        // (900/300 + 1) = 4.
        repeatTimes = (int)((rect.height-1)/bgMiddleBodyPic.rect.height + 1);
		
		btnChat.OnClick = OpenChat;
		btnShowHideChat.OnClick = clickShowHideChat;
		btnShowHideChat.mystyle.normal.background = chatUp;
		
		text1.txt = String.Empty;
		text2.txt = String.Empty;
		icon1.mystyle.normal.background = null;
		icon2.mystyle.normal.background = null;
		
		// The toggle was just set to chatUp, and this hides the strip only if it is visible,
		// moving the toggle down by the label height.
		HideChatBar();
		
		// Makes the first timed chat refresh in Update pass true; every refresh after that passes
		// false.
		updateChat = true;
	}
	

	public override void OnPush(object param)
    {
		// The parameter must be a PVEChapter; any other value leaves _chapter null and the next
		// line throws.
		PVEChapter _chapter = param as PVEChapter;
		this.curChapterID = _chapter.Id;
		campaignType = _chapter.CampaignType;
		HashObject seed = GameMain.instance().getSeed();
		
		HashObject apLevel = null;
		// apLevel stays null when the seed lacks the matching key, or when the type is neither
		// Normal nor Elite.
		if (campaignType==PVEManager.PVEType.Normal && seed["activeApLevel"]!=null)
			apLevel = seed["activeApLevel"];
		else if (campaignType==PVEManager.PVEType.Elite && seed["activeApEliteLevel"]!=null)
			apLevel = seed["activeApEliteLevel"];
		
		PVEManager.instance().UpdateAllianceBoss(apLevel,campaignType);//联盟boss
		
		this.chapterSub.SetData(_chapter);
		
		//chatbox
		SoundMgr.instance().PlayPVEMusic();
		// InitChat always shows the strip and moves the toggle up by the label height. This
		// matches the downward move made when Init hid the strip.
		InitChat();
    }
	
	//基本功能
	public virtual int GetCurChapterId() {
		return this.curChapterID;
	}
	
	public virtual void LockMenu()
	{
		this.chapterSub.btnBack.SetDisabled(true);
		this.menuHead.btn_back.SetDisabled(true);
	}
	
	public virtual void UnLockMenu()
	{
		this.chapterSub.btnBack.SetDisabled(false);
		this.menuHead.btn_back.SetDisabled(false);
	}
	
	public override void Update() 
	{
		if(menuHead!=null)
			menuHead.Update();
		controller.u_Update();
		
		// Time builds up each frame; once past one second it resets to zero, dropping the excess,
		// and the chat lines are refreshed.
		this.timer += Time.deltaTime;
		if(this.timer>1)
		{
			this.timer= 0;
			MenuMgr.getInstance().MainChrom.UpdateChatText(this.text1,this.text2,this.icon1,this.icon2,false,updateChat);
			updateChat = false;
		}
		
	}
		
		
	public override void FixedUpdate()
	{
		controller.u_FixedUpdate();
	}
		
	public override void DrawBackground()
	{
		if(menuHead!=null)
			menuHead.Draw();
		DrawMiddleBg();
	}
	
	public override void DrawItem()
	{
		controller.DrawItems();
		text.Draw();
		text1.Draw();
		text2.Draw();
		
		icon1.Draw();
		icon2.Draw();
		
		btnChat.Draw();
		btnShowHideChat.Draw();
	}
	
	public virtual void refreshPVEMapViewLater() {
		// Invoke finds the target method by its name string, so renaming refreshPVEMapView stops
		// this delayed refresh.
		this.Invoke("refreshPVEMapView",0.5f);
	}
    public virtual void refreshPVEMapView()
    {
		chapterSub.UpdateData();
    }
		
	public override void handleNotification(string type, object body)
	{
		switch(type)
		{
			// Only the march-completed notification reloads the chapter data; other types are
			// ignored.
			case NotificationName.onMarchOK:
				chapterSub.UpdateData();
                break;
		}
	}	
	//event call back
	public virtual void handleBack()
    {
		// If the campaign menu is open, its sub menu is popped. Otherwise this menu is popped and
		// CampaignMenu is pushed with 1 for Elite and 0 for any other type.
		CampaignMenu menu = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (menu != null)
			menu.popSubMenu(true);
		else {
			MenuMgr.instance.PopMenu("PVEMapMenu");
			int type = (campaignType==PVEManager.PVEType.Elite)? 1: 0;
			MenuMgr.instance.PushMenu("CampaignMenu", type, "trans_immediate");
		}
    }
    public override void OnPopOver()
    {
        // The navigator and chapter view are cleared before the base pop-over runs. Scene music
        // then replaces the PVE music started in OnPush.
        controller.clear();
		chapterSub.Clear();
        base.OnPopOver();

		GameMain.instance().PlaySceneMusic();
		
    }
	
	//chat function
	private void HideChatBar()
	{
		bool hide = true;
		// This toggles only when the chat button is visible, so on an already hidden strip it does
		// nothing.
		if(btnChat.IsVisible()== hide)
			clickShowHideChat();
	}
	
	/// <summary>
	/// The toggle moves by the label height so it stays at the strip's edge. With y = 500 and a
	/// label height of 40, hiding moves it to 540 and showing moves it back to 500.
	/// </summary>
	private void clickShowHideChat()
	{
		bool visible;
		if(btnChat.IsVisible()){
			visible = false;
			btnShowHideChat.mystyle.normal.background = chatUp;
			btnShowHideChat.rect.y = btnShowHideChat.rect.y + text.rect.height;
		}
		else{
			visible = true;
			btnShowHideChat.mystyle.normal.background = chatDown;
			btnShowHideChat.rect.y = btnShowHideChat.rect.y - text.rect.height;
		}
		
		btnChat.SetVisible(visible);
		text.SetVisible(visible);
		text2.SetVisible(visible);
		text1.SetVisible(visible);
		icon1.SetVisible(visible);
		icon2.SetVisible(visible);
	}
	
	private void InitChat()
	{	
		bool visible = true;
		btnShowHideChat.mystyle.normal.background = chatDown;
		
		btnShowHideChat.rect.y = btnShowHideChat.rect.y - text.rect.height;
		btnChat.SetVisible(visible);
		text.SetVisible(visible);
		text2.SetVisible(visible);
		text1.SetVisible(visible);
		icon1.SetVisible(visible);
		icon2.SetVisible(visible);
	}
	
	private void OpenChat()
	{
		MenuMgr.instance.PushMenu("ChatMenu",null);
	}
}
