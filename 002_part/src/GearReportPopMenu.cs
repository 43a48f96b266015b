/*
 * Builds the gear battle-report menu from three parts: a header cloned from a template with a back
 * action, a four-tab control with its own tab textures, and a paper background. Before any of
 * these, Init hands the serialized gear widgets to the GearItems singleton and initializes it.
 * Update and DrawItem pass through to the header and the tabs. OnPush forwards its argument to the
 * tab control. OnPopOver destroys the header clone and releases the tab and GearItems resources.
 */
using System;
using fortress;
using UnityEngine;

[Serializable]
public class GearReportPopMenu : Menu
{
	public MenuHead baseMenuHead;
	/// <summary>
	/// Per-menu clone of baseMenuHead, created in InitMenuHead and destroyed in OnPopOver.
	/// </summary>
	private MenuHead mMenuHead;

	public KnightPhoto selfPhoto;
	public KnightPhoto enemyPhoto;
	
	
	public GearScrollViewItem item;
	public Button backgroundButton;
	public Label weaponImage;
	public StarLevel star;
	public StoneItem stoneItem;
	public Label number;
	public FlashLabel flash;

	public TabControl tabControl ;  
	override	 public void Init()
	{
		base.Init();
		
		InitGearItems();
		
		// SetTitle writes into mMenuHead, so the header must be created before the title is set.
		InitMenuHead();
		
		SetTitle(Data.getArString("Gear.BattleReportMenuTitle"));
		//bottombackground
		InitBackground();
		
		//init tab
		InitTabControl();
		// The toolbar needs at least four styles, one for each name set in InitTabControl. Every
		// tab gets the same normal and selected textures.
		tabControl.toolBar.styles[0].normal.background = TextureMgr.instance().LoadTexture("tab_normal",TexturePath.BUTTON); 
		tabControl.toolBar.styles[1].normal.background = TextureMgr.instance().LoadTexture("tab_normal",TexturePath.BUTTON);
		tabControl.toolBar.styles[0].onNormal.background = TextureMgr.instance().LoadTexture("tab_selected",TexturePath.BUTTON);
		tabControl.toolBar.styles[1].onNormal.background = TextureMgr.instance().LoadTexture("tab_selected",TexturePath.BUTTON);
		tabControl.toolBar.styles[2].normal.background = TextureMgr.instance().LoadTexture("tab_normal",TexturePath.BUTTON);
		tabControl.toolBar.styles[2].onNormal.background = TextureMgr.instance().LoadTexture("tab_selected",TexturePath.BUTTON);
		tabControl.toolBar.styles[3].normal.background = TextureMgr.instance().LoadTexture("tab_normal",TexturePath.BUTTON);
		tabControl.toolBar.styles[3].onNormal.background = TextureMgr.instance().LoadTexture("tab_selected",TexturePath.BUTTON);
	}
	
	private void InitMenuHead()
	{
		// Instantiate clones the template, so the height and handler set below do not change
		// baseMenuHead.
		mMenuHead = MonoBehaviour.Instantiate(baseMenuHead) as MenuHead;
		mMenuHead.Init();
		mMenuHead.rect.height = 90;
		mMenuHead.leftHandler = new Action(menuLeftHandler);
	}
	
	virtual public void SetTitle(string title)
	{
		mMenuHead.l_title.txt = title;
	}
	
	private void menuLeftHandler()
	{
		// The header's left button pops this menu off the menu stack.
		MenuMgr.instance.PopMenu("");
	}
	
	private void InitGearItems()
	{
		GearItems.Instance().item = item;
		GearItems.Instance().backgroundButton = backgroundButton;
		GearItems.Instance().weaponImage = weaponImage;
		GearItems.Instance().stoneItem = stoneItem;
		GearItems.Instance().star = star;
		GearItems.Instance().number = number;
		GearItems.Instance().flash = flash;
		GearItems.Instance().Init();
	}
	
	private void InitBackground()
	{
		bgMiddleBodyPic.spt = TextureMgr.instance().BackgroundSpt();
		bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
		bgMiddleBodyPic.name = "ui_paper_bottom";
	}
	
	private void InitTabControl()
	{
		tabControl.Init();
	string[] tabToolBarNames = new string[4];
	tabToolBarNames[0] = Data.getArString("Gear.BattleReportOurGeneral");
	tabToolBarNames[1] = Data.getArString("Gear.BattleReportEnemyGeneral");
	tabToolBarNames[2] = Data.getArString("Gear.BattleReportBuff");
	tabToolBarNames[3] = Data.getArString("Gear.BattleReportSkill");
	tabControl.ToolBarNames = tabToolBarNames;
	}
	
	override public void DrawBackground()
	{
		base.DrawBackground();
	}
	
	override public void Update()
	{
		base.Update();
		mMenuHead.Update();
		tabControl.Update();
	}

	override public int Draw()
	{
		base.Draw();
		
		return 0;
	}

	override public void DrawItem()
	{
		base.DrawItem();
		mMenuHead.Draw();
		tabControl.Draw();
	}

	override public void OnPush(object hash)
	{
		// The push argument reaches the tab control unchanged, and the knights are read from
		// GearReport rather than from the argument.
		tabControl.OnPush(hash);
		Knight self	= GearReport.Instance().Self;
		Knight enemy = GearReport.Instance().Enemy;
		if(self==null)
			return;
		if(enemy==null)
			return;
	}

	override public void OnPopOver()
	{
		// Releases what Init set up: the header clone, the tab resources and the shared GearItems
		// state.
		TryDestroy(mMenuHead);
		tabControl.OnPopOver();
		GearItems.Instance().OnPopOver();
	}
	
	public override void OnPop ()
	{
		// OnPop only forwards to the tab control, and the header clone stays until OnPopOver.
		tabControl.OnPop();
	}

}
