/*
 * Runs the academy menu. It has a header, a toolbar whose tabs depend on tutorial state, the
 * moon-rune unlock and GeneralSkillManager.SysOpen, and a body that shows one of four views:
 * building details, a technology list and detail pair held by a NavigatorController, the moon-rune
 * view, or the skill library tab. Init builds the sub-views, OnPush picks the starting tab and
 * loads building and technology data, and OnPopOver destroys the sub-views. Each DrawTitle copies
 * the toolbar selection into selectedIndex and calls updateShow, which pushes or pops the detail
 * view according to t_index. DrawItem then draws the body for that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AcademyBuilding : Menu, IEventHandler
{
	[NonSerialized]
	public static string TAB_BUILD = "build";

	[NonSerialized]
	public static string TAB_TECHNOLOGY = "technology";

	public MenuHead menuHead;

	public MenuHead clone_menuHead;

	public ToolBar toolBar;

	public StandardBuildingContent clone_content;

	protected StandardBuildingContent buildingContent;

	public TechnologyList technologyList;

	public TechnologyContent technologyContent;

	public MoonRuneTab moonRuneContent;

	public NGUITabContainer knightSkillLibTab;

	public Label libraryNew;

	/// <summary>
	/// Not read or written anywhere in this class.
	/// </summary>
	private bool isKSkillTabInited;

	/// <summary>
	/// When true, DrawTitle draws only during Repaint events. OnPush resets it to false.
	/// </summary>
	public bool disableTilte;

	protected UIObject _curShowObject;

	private Building.BuildingInfo buildInfo;

	private UnityScript.Lang.Array tch_list;

	/// <summary>
	/// The tab index last returned by toolBar.Draw. DrawItem and updateShow both switch on it.
	/// </summary>
	protected int selectedIndex;

	/// <summary>
	/// Selects the page inside the technology tab: 0 is the list and 1 is the detail view.
	/// updateShow maps it onto pushes and pops of nc.
	/// </summary>
	protected int t_index;

	protected NavigatorController nc;

	private System.Threading.Thread updateTListThread;

	/// <summary>
	/// Re-entrancy guard for updateTList.
	/// </summary>
	private bool isUpdateTList;

	/// <summary>
	/// Set through SetOpenReserch. When true, OnPush opens the technology tab instead of the
	/// details or moon tab.
	/// </summary>
	private bool bOpenResearch;

	/// <summary>
	/// Makes moonRuneContent.OnEnter run once per push. OnPush clears it, and it is set whenever
	/// OnEnter is called.
	/// </summary>
	private bool bEnterMoon;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Init()
	{
		AcademyBuilding academyBuilding = this;
		base.Init();
		// The building content is cloned from the serialized template. The technology list and
		// detail views come from prefabs loaded by path.
		this.buildingContent = (StandardBuildingContent)UnityEngine.Object.Instantiate(this.clone_content);
		UnityEngine.GameObject gameObject = TextureMgr.instance().LoadPrefab("menu/academy/TechnologyContent") as UnityEngine.GameObject;
		this.technologyContent = (TechnologyContent)gameObject.GetComponent("TechnologyContent");
		gameObject = (TextureMgr.instance().LoadPrefab("menu/academy/TechnologyList") as UnityEngine.GameObject);
		this.technologyList = (TechnologyList)gameObject.GetComponent("TechnologyList");
		this.menuHead = (MenuHead)UnityEngine.Object.Instantiate(this.clone_menuHead);
		this.menuHead.Init();
		this.libraryNew.rect.x = 560;
		this.libraryNew.SetVisible(false);
		// While the tutorial manager exists and is unfinished, the moon tab is shown and the
		// library tab is not. IsMoonTabShow also returns true in that state, so tab 2 is moon-rune
		// throughout the tutorial.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(ServiceLocator.GetFteMgr(), null) && !ServiceLocator.GetFteMgr().isFinished)
		{
			this.toolBar.toolbarStrings = new string[]{
				fortress.Data.getArString("Common.Details"),
				fortress.Data.getArString("Common.Technology"),
				fortress.Data.getArString("Common.MoonRune")
			};
		}
		else if (this.IsMoonTabShow())
		{
			// With the moon tab present, the library is the fourth tab (index 3). This matches the
			// index that ShouldOpenKSkillTab checks.
			if (GeneralSkillManager.SysOpen)
			{
				// The "new" badge stays visible until the library tab has been selected once, as
				// recorded in HaveEnterLibrary.
				this.libraryNew.SetVisible(!this.HaveEnterLibrary);
				this.toolBar.toolbarStrings = new string[]{
					fortress.Data.getArString("Common.Details"),
					fortress.Data.getArString("Common.Technology"),
					fortress.Data.getArString("Common.MoonRune"),
					fortress.Data.getArString("KSkill.Library")
				};
			}
			else
			{
				this.toolBar.toolbarStrings = new string[]{
					fortress.Data.getArString("Common.Details"),
					fortress.Data.getArString("Common.Technology"),
					fortress.Data.getArString("Common.MoonRune")
				};
			}
		}
		else if (GeneralSkillManager.SysOpen)
		{
			// Without the moon tab, the library moves to index 2. ShouldOpenKSkillTab accounts for
			// this shift.
			this.libraryNew.SetVisible(!this.HaveEnterLibrary);
			this.toolBar.toolbarStrings = new string[]{
				fortress.Data.getArString("Common.Details"),
				fortress.Data.getArString("Common.Technology"),
				fortress.Data.getArString("KSkill.Library")
			};
		}
		else
		{
			this.toolBar.toolbarStrings = new string[]{
				fortress.Data.getArString("Common.Details"),
				fortress.Data.getArString("Common.Technology")
			};
		}
		// Makes this menu the item delegate, so list items reach handleItemAction with
		// "open_tech_content".
		this.technologyList.scroll.itemDelegate = this;
		this.technologyContent.f_click_callBack = new CompilerGenerated.VoidCallable(academyBuilding.showTechnologyList);
		this.moonRuneContent.Init();
		this.buildingContent.Init();
		this.technologyContent.Init();
		this.technologyContent.uiName = "TECHNOLOGYCONTENT";
		this.technologyList.Init();
		this.nc = new NavigatorController();
		// Each push on the navigator advances the tutorial to its research-click step, and each
		// pop returns to the technology list.
		this.nc.pushedFunc = new CompilerGenerated.NavigatorControllerCallable(academyBuilding.pushedFunc);
		// The technology list is the navigator's root. The detail view is later pushed on top of
		// it.
		this.nc.push(this.technologyList);
		this.isUpdateTList = false;
		int curCityId = GameMain.instance().getCurCityId();
		this.tch_list = Research.instance().getTechnologyList(curCityId);
		this.nc.popedFunc = new CompilerGenerated.NavigatorControllerCallable(academyBuilding.popedFunc);
	}

	public virtual void SetOpenReserch(bool bReserch)
	{
		this.bOpenResearch = bReserch;
	}

	public virtual void SetSelectedIndex(int index)
	{
		this.toolBar.selectedIndex = index;
		this.ShouldOpenKSkillTab();
	}

	public virtual void InvokeBtnResearchClick()
	{
		this.technologyContent.btn_research.Click();
	}

	protected virtual void popedFunc(NavigatorController nc)
	{
		this.showTechnologyList();
	}

	public override void DrawItem()
	{
		this.knightSkillLibTab.Draw();
		// Index 3, and index 2 when the moon tab is hidden, draw nothing here; the library is
		// drawn by knightSkillLibTab above, which ShouldOpenKSkillTab selects.
		int tabIndex = this.selectedIndex;
		if (tabIndex == 0)
		{
			this.buildingContent.Draw();
		}
		else if (tabIndex == 1)
		{
			this.nc.DrawItems();
		}
		else if (tabIndex == 2 && this.IsMoonTabShow())
		{
			this.moonRuneContent.DrawItems();
		}
	}

	public override void DrawTitle()
	{
		AcademyBuilding academyBuilding = this;
		// When the title is disabled, layout and input events are skipped and only repaints draw
		// it.
		if (academyBuilding.disableTilte && UnityEngine.Event.current.type != UnityEngine.EventType.Repaint)
		{
			return;
		}
		this.menuHead.Draw();
		// The toolbar result drives the body. updateShow then switches the shown view in the same
		// frame.
		this.selectedIndex = this.toolBar.Draw();
		this.libraryNew.Draw();
		academyBuilding.updateShow();
	}

	public override void FixedUpdate()
	{
		this.nc.u_FixedUpdate();
	}

	public override void Update()
	{
		this.menuHead.Update();
		this.nc.u_Update();
		this.buildingContent.Update();
		// The moon-rune state ticks only while that system is unlocked.
		if (!MoonDataPhase1.instance().SystemLock)
		{
			this.moonRuneContent.UpdateState();
		}
	}

	public virtual void UpdateMoonUI()
	{
		this.moonRuneContent.UpdateData();
	}

	/// <summary>
	/// Runs on each toolbar change, once OnPush has registered it. The first time the moon tab is
	/// opened in a push, the moon view is entered and given this menu as its parent.
	/// </summary>
	private void indexChange(int selectIndex)
	{
		if (this.toolBar.selectedIndex == 2 && this.IsMoonTabShow() && !this.bEnterMoon)
		{
			this.moonRuneContent.OnEnter();
			this.moonRuneContent.parentMenu = this;
			this.bEnterMoon = true;
		}
		this.ShouldOpenKSkillTab();
	}

	public override void OnPush(object param)
	{
		// Compared with bOpenResearch below, so that branch runs exactly when bOpenResearch is
		// true.
		bool flag = true;
		AcademyBuilding academyBuilding = this;
		base.OnPush(param);
		this.disableTilte = false;
		this.bEnterMoon = false;
		// The parameter is either a HashObject or a plain Building.BuildingInfo. In the HashObject
		// case the building info sits under "infor", and the moon tab opens, or the library when
		// ShowSkillLib is true and ShowMoonRune is not.
		HashObject hashObject = param as HashObject;
		this.buildInfo = (param as Building.BuildingInfo);
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject, null))
		{
			this.buildInfo = (hashObject["infor"].Value as Building.BuildingInfo);
			this.toolBar.selectedIndex = 2;
			if (!this.bEnterMoon)
			{
				this.moonRuneContent.OnEnter();
				this.moonRuneContent.parentMenu = this;
				this.bEnterMoon = true;
			}
			// A ShowMoonRune value of true also starts the moon reward flow through
			// moonRuneContent.Begin.
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject["ShowMoonRune"], null) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject["ShowMoonRune"].Value, true))
			{
				this.ShowMoonReward();
			}
			else if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject["ShowSkillLib"], null) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject["ShowSkillLib"].Value, true))
			{
				this.toolBar.selectedIndex = 3;
			}
		}
		else if (flag == this.bOpenResearch)
		{
			this.toolBar.selectedIndex = 1;
		}
		else
		{
			// With no parameter flags, a moon process in state 2 opens the moon tab, provided the
			// tutorial is finished and the system is unlocked. CalcRemainingTime sets state 2 when
			// a running process in state 1 reaches its end time.
			int inProc = MoonDataPhase1.instance().InProc;
			if (inProc == 2 && ServiceLocator.GetFteMgr().isFinished && !MoonDataPhase1.instance().SystemLock)
			{
				this.toolBar.selectedIndex = 2;
				if (!this.bEnterMoon)
				{
					this.moonRuneContent.OnEnter();
					this.moonRuneContent.parentMenu = this;
					this.bEnterMoon = true;
				}
			}
			else
			{
				this.toolBar.selectedIndex = 0;
			}
		}
		// The change handler is attached only after the starting tab is chosen.
		// ShouldOpenKSkillTab is then called directly to sync the library tab with that choice.
		this.toolBar.indexChangedFunc = new CompilerGenerated.IntCallable(this.indexChange);
		this.ShouldOpenKSkillTab();
		this.menuHead.rect.height = 150;
		((UIObject)academyBuilding.menuHead.btn_back).OnClick = new CompilerGenerated.VoidCallable(academyBuilding.close);
		// The back button calls close(), which turns off the moon camera before popping the menu.
		academyBuilding.menuHead.btn_back.action = string.Empty;
		this.menuHead.updateGold();
		// Places the details body directly under the 150-unit header.
		this.buildingContent.rect.y = this.menuHead.rect.height;
		this.t_index = 0;
		// Every push starts on the technology list, both in the navigator and in t_index.
		this.nc.pop2Root();
		academyBuilding.updateShow();
		// tch_list can be null here if Research returned null in Init, or after OnPopOver cleared
		// it. It is replaced by an empty array so updateData always gets a list.
		if (this.tch_list == null)
		{
			this.tch_list = new UnityScript.Lang.Array();
		}
		this.technologyList.updateData(this.tch_list);
		this.UpdateData(this.buildInfo);
	}

	public virtual void ShowMoonReward()
	{
		this.moonRuneContent.Begin();
	}

	public override void handleNotification(string type, object body)
	{
		// Only these four notification types are handled; any other type returns without effect.
		string a = type;
		if (a == "research_start")
		{
			this.close();
			return;
		}
		if (a == "research_complte")
		{
			// Passing null to both refresh calls keeps the current technology and building info,
			// and UpdateData still reloads the technology list.
			this.technologyContent.updateData(null);
			this.UpdateData(null);
			return;
		}
		if (a == "building_progress_complete")
		{
			this.handleComplete(body as BuildingQueueMgr.QueueElement);
			return;
		}
		if (!(a == "top_menu_change"))
		{
			return;
		}
		// A top_menu_change body is an array whose first element is the menu and whose last
		// element is the action. A pop of this menu, with more than two elements, switches the
		// moon camera off.
		UnityScript.Lang.Array bodyItems = body as UnityScript.Lang.Array;
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(bodyItems, null) && bodyItems.length > 2)
		{
			Menu menu = bodyItems[0] as Menu;
			if (bodyItems[bodyItems.length - 1].ToString() == "pop" && menu != null && menu.menuName == "AcademyBuilding")
			{
				this.moonRuneContent.DisableMoonCamera();
			}
		}
	}

	public override void handleItemAction(string action, object param)
	{
		if (action == "open_tech_content")
		{
			this.showTechnologyContentWithVO(param as TechVO);
		}
	}

	protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
	{
		if (null == this.buildInfo || null == qItem)
		{
			return;
		}
		// A completed queue item with level 0 in this building's slot closes the menu. Any other
		// completion reloads this building's info by its slot and type.
		if (qItem.level == 0 && qItem.slotId == this.buildInfo.slotId)
		{
			this.close();
		}
		else
		{
			this.UpdateData(Building.instance().buildingInfo(this.buildInfo.slotId, this.buildInfo.typeId));
		}
	}

	protected virtual void updateTList()
	{
		// Prevents a nested call from refetching the list while a refetch is already running.
		if (this.isUpdateTList)
		{
			return;
		}
		this.isUpdateTList = true;
		int curCityId = GameMain.instance().getCurCityId();
		this.tch_list = Research.instance().getTechnologyList(curCityId);
		Research.instance().updateAllTVO();
		this.isUpdateTList = false;
		this.technologyList.updateData(this.tch_list);
		// The detail view is refreshed only when it is the navigator's top view; its uiName is set
		// to "TECHNOLOGYCONTENT" in Init for this comparison.
		if (this.nc.topUI.uiName == this.technologyContent.uiName)
		{
			this.technologyContent.updateData(null);
		}
	}

	public override void UpdateData()
	{
		// Requires buildInfo to be set, which OnPush or UpdateData(object) does.
		this.UpdateData(Building.instance().buildingInfo(this.buildInfo.slotId, this.buildInfo.typeId));
	}

	public virtual void UpdateData(object param)
	{
		// A falsy parameter, such as null, skips the header and details refresh, but the
		// technology list is still reloaded below.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(param))
		{
			AcademyBuilding academyBuilding = this;
			object buildInfoValue = param;
			if (!(param is Building.BuildingInfo))
			{
				buildInfoValue = Boo.Lang.Runtime.RuntimeServices.Coerce(buildInfoValue, typeof(Building.BuildingInfo));
			}
			academyBuilding.buildInfo = (Building.BuildingInfo)buildInfoValue;
			// The header shows a level and prestige looked up from the building type and its
			// current level, not the raw level.
			HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(this.buildInfo.typeId, this.buildInfo.curLevel);
			this.menuHead.setTitle(this.buildInfo.buildName, Boo.Lang.Runtime.RuntimeServices.UnboxInt32(prestigeDataFromRealLv["level"].Value), Boo.Lang.Runtime.RuntimeServices.UnboxInt32(prestigeDataFromRealLv["prestige"].Value));
			this.buildingContent.UpdateData(param);
		}
		this.updateTList();
	}

	public virtual void showTechnologyContent(int tid)
	{
		// Linear search of the cached list. The first TechVO whose tid matches is shown; if none
		// matches, nothing changes.
		IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.tch_list);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			object techValue = current;
			if (!(current is TechVO))
			{
				techValue = Boo.Lang.Runtime.RuntimeServices.Coerce(techValue, typeof(TechVO));
			}
			TechVO techVO = (TechVO)techValue;
			if (techVO.tid == tid)
			{
				this.showTechnologyContentWithVO(techVO);
				UnityScript.Lang.UnityRuntimeServices.Update(enumerator, techVO);
				break;
			}
		}
	}

	public virtual void showTechnologyContentWithVO(TechVO vo)
	{
		AcademyBuilding academyBuilding = this;
		// The detail page is selected and filled before updateShow pushes it onto the navigator.
		this.t_index = 1;
		this.technologyContent.updateData(vo);
		academyBuilding.updateShow();
	}

	public virtual void showTechnologyList()
	{
		AcademyBuilding academyBuilding = this;
		this.t_index = 0;
		academyBuilding.updateShow();
	}

	protected virtual void buttonHandler(string clickParam)
	{
		AcademyBuilding academyBuilding = this;
		string a = clickParam;
		// Only the build and technology keys change the tab. Any other value leaves selectedIndex
		// as it is and only refreshes the view.
		if (a == AcademyBuilding.TAB_BUILD)
		{
			this.selectedIndex = 0;
		}
		else if (a == AcademyBuilding.TAB_TECHNOLOGY)
		{
			this.selectedIndex = 1;
		}
		academyBuilding.updateShow();
	}

	private void updateShow()
	{
		int tabIndex = this.selectedIndex;
		// For tabs other than 0 and 1, curShowObject keeps its previous value.
		if (tabIndex == 0)
		{
			this.curShowObject = this.buildingContent;
			return;
		}
		if (tabIndex == 1)
		{
			int techPage = this.t_index;
			if (techPage == 0)
			{
				this.curShowObject = this.technologyList;
				this.nc.pop(this.technologyContent);
				return;
			}
			if (techPage != 1)
			{
				return;
			}
			this.curShowObject = this.technologyContent;
			this.nc.push(this.technologyContent);
		}
	}

	public override void close()
	{
		this.moonRuneContent.DisableMoonCamera();
		MenuMgr.instance.PopMenu(this.menuName);
	}

	protected virtual UIObject curShowObject
	{
		get
		{
			return this._curShowObject;
		}
		set
		{
			this._curShowObject = value;
		}
	}

	protected virtual void pushedFunc(NavigatorController nc)
	{
		ServiceLocator.GetFteMgr().showFTENext(FTEConstant.Step.UP_TECH_CLICK_RESEARCH);
	}

	public override void DrawBackground()
	{
		base.DrawBackground();
		// The top frame strip is drawn at y 146 only when it has a sprite.
		if (this.frameTop.spt != null)
		{
			this.frameTop.rect = new Rect(0f, 146f, this.frameTop.rect.width, this.frameTop.rect.height);
			this.frameTop.Draw(true);
		}
	}

	public override INavigatorController getmyNavigator()
	{
		return this.nc;
	}

	public virtual bool IsMoonTabShow()
	{
		// Shown when the moon system is unlocked, or while the tutorial is unfinished even if it
		// is locked.
		bool isShown = !MoonDataPhase1.instance().SystemLock;
		if (!isShown)
		{
			isShown = !ServiceLocator.GetFteMgr().isFinished;
		}
		return isShown;
	}

	public virtual void ShouldOpenKSkillTab()
	{
		bool moonTabShown = this.IsMoonTabShow();
		NGUITabContainer ngUITabContainer = this.knightSkillLibTab;
		// The library tab is index 3 when the moon tab is shown and index 2 when it is not. This
		// matches the toolbar layouts built in Init.
		bool libTabSelected = moonTabShown;
		if (moonTabShown)
		{
			libTabSelected = (this.toolBar.selectedIndex == 3);
		}
		if (!libTabSelected)
		{
			libTabSelected = (!moonTabShown && this.toolBar.selectedIndex == 2);
		}
		ngUITabContainer.IsTabSelected = libTabSelected;
		if (this.knightSkillLibTab.IsTabSelected)
		{
			// Selecting the library once clears the "new" badge state for good.
			this.HaveEnterLibrary = true;
		}
	}

	public virtual bool HaveEnterLibrary
	{
		get
		{
			// Stored per world, with a default of 1 meaning "not yet entered". Setting true writes
			// 0, so the getter returns true once the value is 0 or below.
			return UnityEngine.PlayerPrefs.GetInt("KnightSKillLibNewNote" + global::Datas.instance().worldid(), 1) <= 0;
		}
		set
		{
			UnityEngine.PlayerPrefs.SetInt("KnightSKillLibNewNote" + global::Datas.instance().worldid(), (!value) ? 1 : 0);
		}
	}

	public override void OnPopOver()
	{
		// Destroys the sub-views and nulls the fields. Init is the only place in this class that
		// assigns them again, so it must run before this menu is pushed again.
		this.tch_list.Clear();
		this.technologyList.Clear();
		UIObject.TryDestroy(this.technologyList);
		this.technologyList = null;
		this.technologyContent.Clear();
		UIObject.TryDestroy(this.technologyContent);
		this.technologyContent = null;
		this.buildingContent.Clear();
		UIObject.TryDestroy(this.buildingContent);
		this.buildingContent = null;
		this.nc.clear();
		UIObject.TryDestroy(this.menuHead);
		this.moonRuneContent.OnPopOver();
		this.knightSkillLibTab.OnClear();
		this.menuHead = null;
	}

	public override void OnPop()
	{
		this.libraryNew.SetVisible(false);
		base.OnPop();
	}
}
