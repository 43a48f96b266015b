/*
 * Runs the gear upgrade tab, where the player feeds other arms to the arm shown in ArmPanel. Init
 * wires the sub-widgets in a set order: InitTip creates gearTip before InitArmPanel hands it to
 * the panel, and InitSequenceButton creates armSort before InitArcControl reads its sort function.
 * GestureManager calls OnGesture, which routes each touched object to a handler; a long press
 * creates a floating copy (mDragedItem), moves drag it, and a release drops it and refreshes the
 * list. Server callbacks (OnUnLockOK) build a composed screenplay that animates experience level
 * by level, flashes skill slots and opens the result page. Update and Draw run every frame and
 * share the drag, animation and tip flags.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;
using fortress;

[Serializable]
public class GearArmLevelUpgrade : TabContentUIObject, ITouchable, GestureReceiver 
{

	public Label bottomleftEdge;
	public Label bottomrightEdge;
	/// <summary>
	/// Kept hidden from Init until a level-up reaches ShowResultPage.
	/// </summary>
	public UpgradeResultPage resultPage;

	[Serializable]
	public enum ShowState : int {
		Fold,Expand,FoldStill,ExpandStill,
	}
	ShowState mShowState = ShowState.FoldStill;
	IScreenplay ItemInScreenplay;
	IScreenplay ItemOutScreenplay;
	/// <summary>
	/// Ramped between about 0 and 1 by UpdateAlpha at animAlphaSpeed per second.
	/// </summary>
	float totalAlpha =0;
	public float animAlphaSpeed;
	public Rect scrollBasePos;
	public Vector2 edgeBasePos;
	public Vector2 sortBtnBasePos;
	/// <summary>
	/// Largest distance the list moves up when fully expanded; ZoomMyself scales it by a 0..1
	/// factor.
	/// </summary>
	public float OffsetY;
	/// <summary>
	/// Seconds between ShowResultPage and the start of the result page animation.
	/// </summary>
	public float resultdelay;

	/// <summary>
	/// 是否允许滚动条触摸
	/// </summary>
    public bool enableScrollTouch;

	// Menu Item
	private GearScrollViewItem mDragedItem = null;
	/// <summary>
	/// Called with this page on every DrawInterface pass, next to mActivated.
	/// </summary>
	private Boo.Lang.ICallable receiverActivated;
	/// <summary>
	/// Cleared while the list is being slid (SlidePress to SlideOver), so a long press during a
	/// scroll never starts a drag.
	/// </summary>
	private bool canItem = true;
	#region Ocupied the touch event for scrollview and editbox
	/// <summary>
	/// Touchable covering the page above the scroll background; OnGesture treats a hit on it plus
	/// one other object like a hit on the bare window.
	/// </summary>
	private OcupiedTouchable ocupied = null;
	/// <summary>
	/// Item whose tip is open; OnShortPressed will not reopen the tip for it, and HideTip resets it
	/// to null.
	/// </summary>
	private GearScrollViewItem showItem = null;
	private Rect mAbsoluteRect; 
	private MulticastDelegate mActivated; 
	#endregion 
	
	/// <summary>
	/// Runs before any Update or Draw. The call order matters: later Init steps read objects
	/// created by earlier ones (gearTip, armSort, armPanel.skills).
	/// </summary>
	public override void Init()
	{
		InitTip();
		InitArmPanel();
		InitScreenplay();
		InitSequenceButton();
		InitWeaponsView();
		InitArcControl();
		InitAbsoluteRect();
		InitFlash();
		InitFlashMain();
		InitFloating();
		InitFlashHilight();
		InitSkillButton();
		InitBonus();
		InitOcupied();
		InitTimer();
		InitHelp();
		cannotEquipTips.Init();
		cannotEquipTips.setInfoContent(Data.getArString("Gear.KnightsOutside"));
		// Plain assignment, so these replace any handlers another page set on the shared GearNet
		// instance.
		GearNet.Instance().OnUnLockOK = new DelegateCallable(OnUnLockOK);
		GearNet.Instance().OnUnLockNotOK = new DelegateCallable(OnUnLockNotOK);
		SetCanEat(true);


		isAnimated = false;
		isPlayingCategoryAnim = false;
		canTime = 0;

		resultPage.SetVisible(false);
		resultPage.Init(this);
        
		enableScrollTouch = true;
	}

	/// <summary>
	/// Negative when the list has moved up. Example: with OffsetY 100, ZoomMyself(1) puts
	/// weaponsView at scrollBasePos.y - 100, so this returns -100.
	/// </summary>
	public virtual float CurrentOffset ()
	{
		return weaponsView.rect.y - scrollBasePos.y;
	}

	void InitScreenplay()
	{
		// Both are the same screenplay type; Expand and Fold start them with different arguments.
		ItemInScreenplay = new ArcInScreenplay();
		ItemOutScreenplay = new ArcInScreenplay();
		ItemInScreenplay.OnFinish = OnInFinish;
		ItemOutScreenplay.OnFinish = OnOutFinish;
	}

	void OnInFinish()
	{
		// Static field shared by every GearScrollViewItem: 1 while expanded, 0 while folded.
		GearScrollViewItem.CurShowState = 1;
		SetShowState(ShowState.ExpandStill);
	}
	void SetShowState(ShowState state)
	{
		mShowState = state;
	}
	void OnOutFinish()
	{
		GearScrollViewItem.CurShowState = 0;
		SetShowState(ShowState.FoldStill);
	}

	/// <summary>
	/// Cancels a running fold and snaps straight to the folded layout without animating.
	/// </summary>
	public virtual void Stop()
	{
		ItemOutScreenplay.Stop();
		OnOutFinish();
		ZoomMyself(0);
	}
	public virtual void Expand()
	{
		SetShowState(ShowState.Expand);
		GearScrollViewItem.CurShowState = 1;
		ItemInScreenplay.Begin(0,1.2f,2.0f);
	}

	public virtual void Fold()
	{
		SetShowState(ShowState.Fold);
		ItemOutScreenplay.Begin(0,1.5f,2.0f);
	}

	/// <summary>
	/// The limit is checked before the step, so the value can pass 1 or 0 by one frame's step.
	/// Example: 0.99 with speed 2 and deltaTime 0.016 becomes 1.022, and the next frame leaves it
	/// there.
	/// </summary>
	void UpdateAlpha(int dir)
	{
		if(dir == 1)
		{
			if(totalAlpha<=1)
				totalAlpha+= animAlphaSpeed*Time.deltaTime;
		}
		else
		{
			if(totalAlpha>=0)
				totalAlpha-= animAlphaSpeed*Time.deltaTime;
		}
	}
	/// <summary>
	/// Called from Update. While expanding, the zoom follows the screenplay value S; while folding
	/// it uses 1 - S, so the same kind of screenplay drives the list the other way.
	/// </summary>
	void UpdateShowState()
	{
		if(mShowState == ShowState.Expand)
		{
			ItemInScreenplay.Update();
			ZoomMyself(ItemInScreenplay.data.S);
			UpdateAlpha(1);
		}
		else if (mShowState == ShowState.Fold)
		{
			ItemOutScreenplay.Update();
			ZoomMyself(1.0f-ItemOutScreenplay.data.S);
			UpdateAlpha(-1);
		}
		else if(mShowState == ShowState.FoldStill)
		{
			UpdateAlpha(-1);
		}
		else if(mShowState == ShowState.ExpandStill)
		{
			UpdateAlpha(1);
		}
	}
	/// <summary>
	/// The list moves up by scale*OffsetY and grows by the same amount, so its bottom edge stays
	/// put. Example: OffsetY 120, scale 0.5 gives y = base.y - 60, height = base.height + 60,
	/// bottom = base.y + base.height. The background stays 20 px taller than the list.
	/// </summary>
	void ZoomMyself(double scale)
	{
		maskForRenderTex.rect.y = sequenceButton.rect.y= scrollBackground.rect.y= weaponsView.rect.y = (float)(scrollBasePos.y-scale*OffsetY);	
		weaponsView.rect.height = (float)(scrollBasePos.height+scale*OffsetY);
		bottomrightEdge.rect.y = bottomleftEdge.rect.y = (float)(edgeBasePos.y - scale*OffsetY);
		sortButton.rect.y =(float)(sortBtnBasePos.y-scale*OffsetY);
		scrollBackground.rect.height = (float)(scrollBasePos.height+20+scale*OffsetY);
	}


	/// <summary>
	/// Handles the object named "seq". Clicks and double clicks both step the sort order; long
	/// moves and releases continue or end a drag.
	/// </summary>
	void OnSequence(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		if (type == GestureManager.GestureEventType.LongMove) {
			OnArcMove ();
			OnLongMove ();
		} 
		else if (type == GestureManager.GestureEventType.Clicked) 
		{
			armSort.OnSequenceClick ();
		} 
		else if (type == GestureManager.GestureEventType.DoubleClicked) 
		{
			armSort.OnSequenceClick ();
		} 
		else if(type == GestureManager.GestureEventType.LongRelease)
		{
			OnOnlyWindowRelease ();
		}
	}
	/// <summary>
	/// OnGesture only calls this with an ArcSelectControl, so the type check is a guard. A drag
	/// passing over the arc still moves and can be dropped.
	/// </summary>
	void OnArc(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		if (item is ArcSelectControl) { 
		} else {
			return;
		}
		
		if (type == GestureManager.GestureEventType.LongMove) {
			OnArcMove ();
			OnLongMove ();
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			OnOnlyWindowRelease ();
        }
    }

    /// <summary>
    /// Always returns true, so the checks in OnItem and OnDoubleClick never block.
    /// </summary>
    private bool IsCanOpItemByFte(GearScrollViewItem item)
    {
        return true;
    }
	/// <summary>
	/// Ignores anything that is not a list item. Long press starts a drag, long release drops it, a
	/// click toggles the tip, and a double click starts a drag at once.
	/// </summary>
	void OnItem(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearScrollViewItem grid = item as GearScrollViewItem;
		if (grid == null) { 
			return;
		}
		
		if (type == GestureManager.GestureEventType.LongPress)
		{
            if (!IsCanOpItemByFte(grid))
            {
                return;
            }
                   
			OnLongPress(grid);
		}
		else if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnLongRelease(grid);
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{

		}
		else if (type == GestureManager.GestureEventType.Clicked)
		{
            
			OnShortPressed(grid);
            
		}
		else if (type == GestureManager.GestureEventType.DoubleClicked)
		{
			OnDoubleClick(grid);
		}
	}
	/// <summary>
	/// SlidePress blocks new drags until SlideOver. SlideMove turns list updates back on, which
	/// OnTime can turn off.
	/// </summary>
	void OnScroll(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		ScrollList scroll = item as ScrollList;
		if (scroll == null) { 
			return;
		}
		
		if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnScrollRelease();
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{
			OnLongMove();
		}
		else if (type == GestureManager.GestureEventType.SlidePress)
		{
			canItem = false;
		}
		else if (type == GestureManager.GestureEventType.SlideMove)
		{	
			weaponsView.updateable = true;
		}
		else if (type == GestureManager.GestureEventType.SlideOver)
		{
			canItem = true;
		}
	}

	/// <summary>
	/// Clicks open the skill tip. A release drops any dragged arm back into the list.
	/// </summary>
	void OnArmSkillButton(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		ArmSkillButton button = item as ArmSkillButton;
		if (button == null) { 
			return;
		}
		
		if (type == GestureManager.GestureEventType.Clicked)
		{
			OnButtonClicked (button);
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{
			OnButtonMove (button);
		}
		else if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnButtonRelease (button);
		}
	}
	/// <summary>
	/// Reached only when the page itself is the touched item. OnGesture calls it only when nothing
	/// else, or only the ocupied area, was hit as well.
	/// </summary>
	void OnOnlyWindow(GestureManager.GestureEventType type, ITouchable item,object time)
	{
		GearArmLevelUpgrade page = item as GearArmLevelUpgrade;
		if (page == null) { 
			return;
		}
		
		if (type == GestureManager.GestureEventType.LongPress)
		{
			OnOnlyWindowPress();
		}
		else if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnOnlyWindowRelease();
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{
			OnOnlyWindowMove();
		}
		else if (type == GestureManager.GestureEventType.Clicked)
		{
			
		}
	}
	/// <summary>
	/// Runs for any gesture on the page itself. A long press is ignored, a long move keeps
	/// dragging, and a release only clears the bonus preview flag.
	/// </summary>
	void OnWindow(GestureManager.GestureEventType type, ITouchable item,object time)
	{
		GearArmLevelUpgrade page = item as GearArmLevelUpgrade;
		if (page == null) { 
			return;
		}
		
		if (type == GestureManager.GestureEventType.LongPress)
		{
			return;
		}
		else if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnWindowRelease();
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{
			OnLongMove();
		}
		else if (type == GestureManager.GestureEventType.Clicked)
		{
			
		}
	}

	#region Ocupied the touch event for scrollview and editbox
	void InitOcupied()
	{
		ocupied = new OcupiedTouchable();
		// Covers from the top down to the scroll background. Example: a 960 px page with a 300 px
		// background gives a 660 px tall area.
		ocupied.rect = new Rect(0,0,rect.width,rect.height - scrollBackground.rect.height);
		ocupied.SetZOrder(1);
		ocupied.SetName("ocupied");
	}
	void DrawOcupied()
	{
		ocupied.Draw();
	}
	void OnOcupied(GestureManager.GestureEventType type, ITouchable item,object time)
	{
		OcupiedTouchable ocupied = item as OcupiedTouchable;
		if (ocupied == null) {
			return;
		}
	}
	#endregion

	/// <summary>
	/// 判断是否可以处理触摸输入
	/// </summary>
	/// <returns><c>true</c>可以处理触摸输入; otherwise, <c>false</c>.</returns>
	bool IsGestureValid()
	{
		// Gestures are refused while the highlight frame is flashing, and also whenever
		// flashhilight is not assigned.
		if(flashhilight == null || flashhilight.isVisible())
			return false;
		return true;
	}

	/// <summary>
	/// Acts only while "ArmMenu" is the top menu. Each touchable is checked in turn: the skill
	/// menu, the "skillbutton" and "seq" objects, and the arc control each end handling at once and
	/// skip OnAction. Any other object is passed to every remaining handler, and each handler
	/// ignores objects of the wrong type.
	/// </summary>
	public virtual void OnGesture (GestureManager.GestureEventType type, List<ITouchable> touchables, object time)
	{
		if(MenuMgr.instance.Top() == null) return ;
		if(MenuMgr.instance.Top().GetMenuName()!="ArmMenu") return ;
		// Any gesture resets the idle clock; DrawDragedItem drops a dragged arm after 1 s with no
		// gestures.
		eventTime = 0;
		if(!IsGestureValid()) return;
		if (touchables == null)
		    return;
		if (touchables.Count <= 0)
		    return ;

        ArcSelectControl castArcSelectControl = null;
        ITouchable _touch;
		foreach (ITouchable touch in touchables) {
            _touch = touch;
		    SkillInformationMenu menu = null;
		    menu = _touch as SkillInformationMenu;
		    if (menu != null) {
                return;
		    }
		    if (_touch.GetName () == "skillbutton") {
				OnSkillButton(type, _touch, time);
                return;
		    }
		    if (_touch.GetName ()== "seq") {
				OnSequence(type, _touch, time);
                return;
		    }
		    castArcSelectControl = _touch as ArcSelectControl;
		    if(castArcSelectControl != null)
		    {
				OnArc(type, _touch, time);
                return;
		    }
					
			OnItem(type, _touch, time);

		    // One hit, or two where one is the ocupied area, counts as touching the bare window.
		    if(touchables.Count == 1)
		    {
				OnOnlyWindow(type, _touch, time);
		    }
		    else if(touchables.Count == 2)
		    {
		        if(touchables[0].GetName() == "ocupied" || touchables[1].GetName() == "ocupied")
		        {
					OnOnlyWindow(type, _touch, time);
		        }
		    }
		    OnWindow(type, _touch, time);
			OnScroll(type, _touch, time);
			OnArmSkillButton(type, _touch, time);
			OnOcupied(type, _touch, time);
       
		}
				
		// Empty virtual hook that subclasses can override; it runs once after the loop.
		OnAction (type, time);
	}
	public virtual void OnAction (GestureManager.GestureEventType type, object time)
	{
	}	

	void OnArcMove()
	{
	}

	/// <summary>
	/// Blank slots, knights and presses during the fly-to-centre animation start no drag. The copy
	/// takes the pressed item's size, and dragging from the list starts the experience preview
	/// flash when the panel can accept more.
	/// </summary>
	void OnLongPress(GearScrollViewItem item)
	{
		if(!canItem) return;
		if (item == null)
			return;
		
		if (item.tagItem == null) {
			return;
		}
		
		if (item.tagItem.type == GearScrollViewItem.ItemType.Blank)
			return;
		
		if (isAnimated) {
			return ;
		}
		if(item.tagItem.type == GearScrollViewItem.ItemType.Knight) return ;
		
		mDragedItem = GearItems.Instance().CreateMoveArmItem(item.TheArm);
		mDragedItem.SetRect(new Rect(mDragedItem.rect.x,mDragedItem.rect.y, item.rect.width,item.rect.height));
		// sourceType records where the drag started; release handlers use it to decide whether to
		// refresh the list.
		mDragedItem.tagItem.sourceType = item.tagItem.type;
		if(item.tagItem.type == GearScrollViewItem.ItemType.Scroll && armPanel.CanEat())
			BeginMainFlash();
	}
	void OnLongRelease(GearScrollViewItem item)
	{
		if(mDragedItem == null)return;
		if(item == null)return ;
		if (mDragedItem.tagItem == null) return;
		// Releasing over the dragged copy itself changes nothing, so the drag stays active.
		if (mDragedItem == item) return;
		if (isAnimated) return;

		isBonusTip = false;
		// Dropping a list item on another list item only refreshes the list; no arm is consumed.
		if(mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Scroll && item.tagItem.type == GearScrollViewItem.ItemType.Scroll)
			Add();
        
		DestroyDragedItem();
	}

	void OnWindowRelease()
	{
		isBonusTip = false;

	}
		
	/// <summary>
	/// Places the copy at the pointer, converted from screen to GUI coordinates. After the helper's
	/// conversion the rect is raised by a further half of its height; for example, a 100 px tall
	/// item moves 50 px up.
	/// </summary>
	void OnLongMove()
	{
		if(mDragedItem == null)
			return ;

		if(isAnimated) return ;
		
		Vector2 result = new Vector2();
		result = Input.mousePosition;
		result = UtilityTools.TransCoordFromScrren(result);
		Rect target = new Rect(mDragedItem.rect);
		target.x = result.x;
		target.y = result.y;
		mDragedItem.rect = fortress.Global.CalculateLeftTopFromCenter(target);
		mDragedItem.rect.y = mDragedItem.rect.y - (mDragedItem.rect.height)/2;
	}
		
	/// <summary>
	/// A tap first closes any open tip and is then used up. It opens a new tip only when nothing
	/// was closed, the item differs from showItem and the skill tip is hidden.
	/// </summary>
	void OnShortPressed(GearScrollViewItem item)
	{
		if (item == null)
			return ;

		if(item.tagItem.type == GearScrollViewItem.ItemType.Blank)
				return ;
		if(HideTip())	 return ;
		if(item != showItem && !armPanel.tip.IsShow())
			ShowTip(item);

	}
	/// <summary>
	/// Dropping onto empty window space discards the copy and refreshes the list.
	/// </summary>
	void OnOnlyWindowRelease()
	{
		isBonusTip = false;
		if(mDragedItem!=null)
		{
			DestroyDragedItem();
			Add();
		}
	}	
	void OnOnlyWindowMove()
	{

	}
	void OnOnlyWindowPress()
	{
	}		

	/// <summary>
	/// A drag that started in the list and ends on the list refreshes it. In every case the copy is
	/// destroyed.
	/// </summary>
	void OnScrollRelease()
	{
		if(mDragedItem == null)
			return ;
		if(mDragedItem.tagItem == null)
			DestroyDragedItem();
		else 
		{
			if(mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Scroll)
				Add();
			DestroyDragedItem();
		}
	}	
	#region GearArmAction
	public virtual void OnButtonMove(ArmSkillButton button)
	{

	}
	
	public virtual void OnButtonRelease(ArmSkillButton button)
	{
		if(mDragedItem!=null)
		{
			DestroyDragedItem();
			Add();
		}
	}
	
	/// <summary>
	/// Empty skill slots (NullSkillID) show nothing. A click that closes some tip does not open
	/// another.
	/// </summary>
	public virtual void OnButtonClicked(ArmSkillButton button)
	{
		if (button == null)
			return ;
		if (button.Skill == null)
			return ;

		if (button.Skill.ID == Constant.Gear.NullSkillID)
			return ;
		if(HideTip())	 return ;
		if(!armPanel.armtip.IsShowTip())
			ShowArmPanelTip(button,GearData.Instance().CurrentArm,button.Skill);
	}

	#endregion
	public virtual void SetReceiverActiveFunction (Boo.Lang.ICallable Activated)
	{
		receiverActivated = Activated;
	}
	public override string GetName()
	{
		return string.Empty;
	}

	public override bool IsVisible ()
	{
		return visible;
	}
	void InitAbsoluteRect()
	{
		// A fixed 640x960 rect is reported as the page's absolute area, whatever its own rect is.
		mAbsoluteRect = new Rect(0,0,640,960);
	}
	public override Rect GetAbsoluteRect()
	{
		return mAbsoluteRect;
	}
	public override int GetZOrder()
	{
		return 0;
	}
	public override void SetTouchableActiveFunction (MulticastDelegate Activated)
	{
		mActivated = Activated;
	}

	/// <summary>
	/// Invoked at the start of each full Draw with this page as the only argument.
	/// </summary>
	void DrawInterface()
	{
		if (mActivated != null)
			mActivated.DynamicInvoke (this);
		if (!(receiverActivated == null))
			receiverActivated.Call(new object[] { this });
	}
	#region Manipulate Arms Panel
	public ArmPanel armPanel;
	void InitArmPanel()
	{
		// Needs gearTip, which InitTip creates, so InitTip must run first.
		armPanel.armtip = gearTip;
		armPanel.Init(this);
	}
	#endregion
	
	#region Manipulate ArcSelect
	GearArmSelect armSelect = null;
	/// <summary>
	/// The list shows unlocked, unequipped arms and takes its order from armSort, so
	/// InitSequenceButton must run first. The arc control is registered here and removed in
	/// OnPopOver.
	/// </summary>
	void InitArcControl()
	{
		armSelect = new GearArmSelect();
		armSelect.arcSelectControl = arcSelectControl;
		armSelect.weaponsView = weaponsView;
		armSelect.sortFunction = armSort.SortFunction;
		armSelect.OnSelect = OnArmSelect;
		armSelect.ArmsType = GearArmSelect.ArmsState.UnlockedNotArmedNotSelectArm;
		armSelect.ShowRedRect = false;
		armSelect.Init();
		armSelect.SetShowJewl(false);
		GestureManager.Instance().RegistTouchable (arcSelectControl);
	}

	/// <summary>
	/// Forces the list to rebuild for the new category and closes any tip.
	/// </summary>
	void OnArmSelect(int index)
	{
		if(armSelect != null){
			armSelect.Reset = true;
			armSelect.UpdateCurrent(false);
		}
		HideTip();
	}
		
	void UpdateArcSelect()
	{
		armSelect.Update();
	}
	/// <summary>
	/// Touch on the arc is turned off while an arm is being dragged, so a drag crossing it is not
	/// taken as a category swipe.
	/// </summary>
	void DrawArcSelect()
	{
		if (mDragedItem != null)
		{
			arcSelectControl.DisableTouch = true;
		}
		else
		{
			arcSelectControl.DisableTouch = false;
		}
		
		armSelect.Draw();
	}

	public virtual GearArmSelect ArmSelect {
		get {
			return armSelect;
		}
	}
	#endregion

	#region Sequence Control
	public ArcSelectControl arcSelectControl;
	public Button sequenceButton;
	public Button sortButton;
	GearArmSort armSort;
	public Label CurrentItem;
	bool isPlayingCategoryAnim;

	void InitSequenceButton()
	{
		armSort = new GearArmSort();
		sequenceButton.OnClick = new System.Action(OnOpenCatagory);
		sortButton.OnClick = new System.Action(OnDirectSequence);
		armSort.sequenceButton = sequenceButton;
		armSort.sortButton = sortButton;
		armSort.OnSortChanged = new DelegateCallable(OnSortChanged);
		arcSelectControl.CurrentItem = CurrentItem;
		arcSelectControl.sequenceButton = sequenceButton;
		armSort.Init();
		sortButton.txt = Data.getArString("Gear.Rares");
	}

	/// <summary>
	/// Picks up the new sort function and flashes the frame around the list.
	/// </summary>
	void OnSortChanged()
	{
		armSelect.sortFunction = armSort.SortFunction;
		Hilighten();
	}

	void OnDirectSequence()
	{
		armSort.OnSequenceClick();
		if(armSelect != null){
			armSelect.Reset = true;
			armSelect.UpdateCurrent(false);
		}
		// Unity's string-based Invoke; the frame flash is switched off 0.3 s later.
		this.Invoke("Darken", 0.3f);
	}
		
	void OnOpenCatagory()
	{
		if(isPlayingCategoryAnim)
			return ;
		arcSelectControl.StartAnim();
	}
	#endregion
	
	#region Manipulate ArmsView
	public ScrollList weaponsView;
	public Label viewBg;
	public Label maskForRenderTex;

	/// <summary>
	/// Every list cell comes from the shared GearItems template, tagged Scroll, so items dragged
	/// from the list carry sourceType Scroll.
	/// </summary>
	void InitWeaponsView()
	{
		weaponsView.SetZOrder(1);
		GearItems.Instance().item.tagItem = new GearScrollViewItem.Tag();
		GearItems.Instance().item.tagItem.type = GearScrollViewItem.ItemType.Scroll;
		GearItems.Instance().item.Init();
		weaponsView.Init(GearItems.Instance().item);
		GestureManager.Instance().RegistTouchable (weaponsView);
		canItem = true;
	}
	/// <summary>
	/// Add and Remove both just rebuild the current list from data; the name only says which action
	/// caused it.
	/// </summary>
	void Add()
	{
		armSelect.UpdateCurrent();
	}
	void Remove()
	{
		armSelect.UpdateCurrent();
	}

	void Clear()
	{
		weaponsView.Clear();
	}
	#endregion
	
	#region Manipulate Tip
	public GearInformationTip tip;
	GearArmTip gearTip;
	GearScrollViewItem tipItem;
	public InfoTipsBar singleTip;
	ArmSkillButton currentButton;

	void InitTip()
	{
		gearTip = new GearArmTip();
		// Closing the tip box runs the full HideTip cleanup.
		tip.CloseFinish = new DelegateCallable(HideTip);
		gearTip.tip = tip;
		
		gearTip.Init();
		tipItem = null;
		singleTip.Init();
		singleTip.StopTime = 2f;
		currentButton = null;
		tip.CompareRequire = false;
	}
	void DrawTip()
	{
		gearTip.Draw();
		singleTip.Draw();
	}

	/// <summary>
	/// Moves the highlight from the old tip item to the new one and updates the open tip in place.
	/// It always returns false.
	/// </summary>
	bool ChangeTip(GearScrollViewItem item)
	{
		if (tipItem != item)
			tipItem.Darken();
		gearTip.SetIsShowCompare(false);
		gearTip.ChangeTip(item.TheArm);
		tipItem = item;
		tipItem.Hilighten();
		showItem = item;
		
		return false;
	}

	public virtual bool IsShowTip ()
	{
		return gearTip.IsShowTip();
	}

	/// <summary>
	/// Toggle: opens a tip when none is shown, closes it when the same item is passed, and
	/// otherwise moves it to the new item.
	/// </summary>
	public virtual void CheckShowTip (GearScrollViewItem _item )
	{

		if (_item == null)
			return ;
		else if(!gearTip.IsShowTip()){
			ShowTip(_item);
		}
		else if(_item == tipItem)
			HideTip();
		else ChangeTip(_item);
	}

	/// <summary>
	/// Tab clicks on ArmMenu are blocked while a tip is open; HideTip allows them again.
	/// </summary>
	void ShowTip(GearScrollViewItem item)
	{
		tip.CompareRequire = false;
		ArmMenu armMenu = MenuMgr.getInstance ().GetCurMenu () as ArmMenu;
		
		if (armMenu != null)
			armMenu.SetEnableTabClick (false);
		
		gearTip.SetIsShowCompare(false);
		gearTip.ShowTip(item.TheArm);
		tipItem = item;
		tipItem.Hilighten();
		showItem = item;
	}
	void ShowArmPanelTip(ArmSkillButton button,Arm arm,ArmSkill skill)
	{
		if (button == null)
			return ;

		if (arm == null)
			return ;

		if (skill == null)
			return ;

		armPanel.tip.TheArm = arm;
		armPanel.tip.Skill = skill;
		currentButton = button;
		currentButton.Hilighten();

		armPanel.tip.Show();
	}
	/// <summary>
	/// Returns true when any tip was closed, and tap handlers use that to treat the tap as handled.
	/// It always darkens the current skill button and re-enables ArmMenu tabs. Closing
	/// cannotEquipTips returns at once, after the other tips have already been handled.
	/// </summary>
	bool HideTip()
	{
		bool ret = false;
		if(currentButton != null)
			currentButton.Darken();

		ArmMenu armMenu = MenuMgr.getInstance ().GetCurMenu () as ArmMenu;
        
		if(armMenu != null)
			armMenu.SetEnableTabClick (true);
		if(gearTip.IsShowTip())
		{
			gearTip.CloseTip();
			if(tipItem != null)
				tipItem.Darken();
			showItem = null;
			ret = true;
		}
		if(armPanel.tip.IsShow())
		{
			armPanel.tip.Hide();
			ret = true;
		}
		if(singleTip.IsShow())
			{
			singleTip.Hide();
			ret = true;
		}
		if(cannotEquipTips.IsShow() ){
			cannotEquipTips.Hide();
			return true;
		}

        return ret;
	}

	/// <summary>
	/// The page is disabled first, so Draw gives only the result page its input events until it is
	/// enabled again.
	/// </summary>
	void ShowResultPage(Arm _arm,int _beginIndex,int _endIndex,int _might)
	{
		resultPage.SetVisible(false);
		SetDisabled(true);
		resultPage.SetData(_arm,_beginIndex,_endIndex,_might);
		this.Invoke("StartResultPageAnim",resultdelay);
	}

	void StartResultPageAnim()
	{
        // The result page cannot be closed until it has opened (0.8 s) and stayed for 2 s.
        resultPage.rect = new Rect(0,80f,640,800);
        resultPage.CouldClose = false;
		resultPage.SetVisible(true);
		BothwayExtendAnim.StartAnim(resultPage,BothwayExtendAnim.ExtendStyle.UpDown,0.8f,new CallableAction(()=>
			TimeStayAnimation.StartAnim(resultPage,2f,new CallableAction(()=>
				resultPage.CouldClose = true))));
	}
	#endregion
	
	#region Frame Code
	/// <summary>
	/// The list is not updated while an arm is being dragged or while enableScrollTouch is off.
	/// </summary>
	public override void Update()
	{	
		UpdateArcSelect();   
		if(mDragedItem == null && enableScrollTouch)weaponsView.Update ();
       
		UpdateShowState();
		armPanel.Update();
		UpdateFlash();
		UpdateFlashMain();
		UpdateFloating();
		UpdateFlashHilight();
		UpdateSkillButton();
		UpdateBonus();
		singleTip.Update();
		UpdateEventTime();
		cannotEquipTips.Update();
		UpdateCanTime();
		UpdateTimer();
		UpdateHelp();

		gearTip.Update ();
		resultPage.Update();
	}
	
	/// <summary>
	/// Unity IMGUI paints later calls over earlier ones, so this order sets layering: the dragged
	/// copy, floating text, tips and the result page end up on top.
	/// </summary>
	override public int Draw()
    {
        // While disabled, only repaint events draw the full page; input events go to the result
        // page alone.
        if (disabled&&UnityEngine.Event.current.type!=EventType.Repaint)
		{
			resultPage.Draw();
            return 0;
		}
		 
		DrawInterface();
		armPanel.Draw();
        scrollBackground.Draw();
		bottomleftEdge.Draw();
		bottomrightEdge.Draw();
		weaponsView.Draw();
		maskForRenderTex.Draw();
		armSort.Draw();
		CurrentItem.Draw();
		DrawSkillButton();
		DrawArcSelect();
		DrawFlash();
		DrawFlashMain();
		DrawFlashHilight();
		DrawBonus();
		DrawOcupied();
		DrawDragedItem();
		DrawFloating();
		DrawTip();
		DrawHelp();
		cannotEquipTips.Draw();
		resultPage.Draw();
	    return 0;
	}
	/// <summary>
	/// Undoes the gesture registrations made during Init, destroys the per-slot flash labels,
	/// empties the list and resets the shared item state to folded.
	/// </summary>
	public override void OnPopOver()
	{

		HideTip();
		armPanel.OnPopOver();
		GestureManager.Instance().RemoveTouchable(this);
		GestureManager.Instance().RemoveTouchable(weaponsView);
		GestureManager.Instance().RemoveReceiver(this);
		GestureManager.Instance().RemoveTouchable (arcSelectControl);
		GearData.Instance().RemoveArmListener(this);
		OnPopOverFlash();
		flashMain.OnPopOver();

		weaponsView.Clear();
		GearScrollViewItem.CurShowState = 0;
	}

	/// <summary>
	/// Expects a Hashtable. If it holds "armItem", that arm is selected; otherwise the current arm
	/// is.
	/// </summary>
	public override void OnPush(object param)
	{
		Hashtable table = param as Hashtable;
		if(table["armItem"] != null){
			OnSelect(table["armItem"] as Arm);
			
		}
		else{
			OnSelect(GearData.Instance().CurrentArm);
		}
	}
	public override void OnInActive ()
	{
		HideTip();
		armSelect.Stop();
	}
	#endregion
	
	#region Manipulate force eat arm timer
	GearTimer timer;
	/// <summary>
	/// OnTime responds only to a positive tick: it freezes list updates and stops the timer.
	/// </summary>
	void InitTimer()
	{
		timer = new GearTimer();
		timer.Init();
		timer.OnTime= new DelegateCallable(OnTime);
	}
	void OnTime(int t,object p)
	{
		if(t <= 0)
			return ;
		weaponsView.updateable = false;
		timer.Stop();
		
	}

	void UpdateTimer()
	{
		timer.Update();
	}
	#endregion
	#region Manipulate Line Animation
	LineGUIAnimation lineAnimation;
	public Rect Destination;
	
	/// <summary>
	/// Overwrites the public Destination with a fixed zero-size point at (319,403), the target used
	/// by LineAnimate.
	/// </summary>
	Rect CalculateDestination()
	{
		Destination.x = 319;
		Destination.y = 403;
		Destination.width = 0;
		Destination.height = 0;
		return Destination;
	}
	
	/// <summary>
	/// Flies the dragged copy to the destination over 1.8 s. isAnimated blocks new drags and the
	/// idle timeout until OnLineFinish clears it.
	/// </summary>
	void LineAnimate()
	{
		if(mDragedItem == null)
			return ;
		
		Rect origin = new Rect(mDragedItem.rect);
		Rect target = new Rect(CalculateDestination());
		UIObject obj = mDragedItem;
		double delay = 0;
		double duration = 1.8f;
		double overshoot = -1.35f;
		
		lineAnimation = GUIAnimationManager.Instance().CreateLineAnimation(new CallableAction(OnLineFinish),origin, target, obj);
		lineAnimation.SetDefault(true);
		lineAnimation.From = origin;
		lineAnimation.To = target;
		lineAnimation.TheObject = obj;
		GUIAnimationManager.Instance().Start(lineAnimation, delay, duration, overshoot);
		isAnimated = true;
	}

	void OnLineFinish()
	{
		isAnimated = false;

		if(mDragedItem == null)
			return ;
		
		// Once the flight ends the list is rebuilt without the eaten arm and the copy is
		// destroyed.
		Remove();
		DestroyDragedItem();
	}
	#endregion
	/// <summary>
	/// Starts a drag and moves the copy to the pointer at once, with no long press needed.
	/// </summary>
	public virtual void OnDoubleClick(GearScrollViewItem item)
	{
	    if (!IsCanOpItemByFte(item))
	    {
	        return;
	    }
		OnLongPress(item);
		OnLongMove();
	}
	#region Manipulate Can Eat Arm
	/// <summary>
	/// saveid and backDrag hold the arm picked for eating and its dragged copy while the
	/// confirmation dialog is open.
	/// </summary>
	int saveid;
	GearScrollViewItem backDrag;
	bool canEat;
	double canTime;

	/// <summary>
	/// Turning eating off restarts the 15 s clock in UpdateCanTime.
	/// </summary>
	void SetCanEat(bool c)
	{
		canEat = c;
		if(!canEat)
			canTime = 0;
	}
	/// <summary>
	/// Time builds up only while eating is blocked. After 15 s eating is allowed again, even if no
	/// callback re-enabled it.
	/// </summary>
	void UpdateCanTime()
	{
		if(!canEat)
		{
			canTime += Time.deltaTime;
			if(canTime > 15)
			{
				canEat = true;
			}
		}
	}
	/// <summary>
	/// Needs a current arm. The drag copy is kept in backDrag because DestroyDragedItem clears
	/// mDragedItem. High-star or rare arms need confirmation; others go straight to RareOK.
	/// </summary>
	void Save(int id)
	{
		if(GearData.Instance().CurrentArm == null){
			return ;
		}
		SetCanEat(false);
		backDrag = null;
		saveid = id;
		backDrag = mDragedItem;
		DestroyDragedItem();
		Arm arm = GearManager.Instance().GearWeaponry.GetArm (id);
		if (WillReConsider(arm))
		{
			OpenRareDialog();
		}
		else
		{
			RareOK();
		}
	}
	void SwallowArm()
	{
		if(!canEat)
		{
			if(mDragedItem != null)
			{
				Add ();
				DestroyDragedItem();
			}
		}
		else if(armPanel.CanEat()) 
			Save (mDragedItem.TheArm.PlayerID);
		else if (mDragedItem != null) 
		{
			Add ();
			DestroyDragedItem();
			singleTip.setInfoContent(Data.getArString("Gear.EquipmentNoAttributPopDesc"));
			singleTip.Show();
		}

	}
	/// <summary>
	/// True when the arm's star level reaches LevelTip or its total rarity reaches RareTotal; false
	/// for a null arm.
	/// </summary>
	bool WillReConsider(Arm arm)
	{
		return arm != null && (arm.StarLevel >= GearManager.Instance ().LevelTip
            || GearManager.Instance().GetTotalArmRare(arm)>= GearManager.Instance().RareTotal);
	}
	/// <summary>
	/// Lifts the eating block and rebuilds the list so the kept arm shows again.
	/// </summary>
	void RareCancel()
	{
		SetCanEat(true);
		armSelect.UpdateCurrent();
	}
	/// <summary>
	/// Does nothing if the current arm no longer exists or is the arm chosen for eating. Otherwise
	/// it restores the copy, flies it to the centre and removes the eaten arm from both weaponry
	/// and GearData.
	/// </summary>
	void RareOK()
	{
		SetCanEat(true);
		int id = armPanel.TheArm.PlayerID;

		if(GearManager.Instance().GearWeaponry.GetArm(id) == null) return ;
		if(id == saveid) return;

		mDragedItem = backDrag;
		backDrag = null;
		LineAnimate();		
		Remove();

		Arm arm = GearManager.Instance().GearWeaponry.GetArm(saveid);
		GearManager.Instance().GearWeaponry.RemoveArm(arm);
		GearData.Instance().RemoveArm(arm);
		

	}
		
#endregion

	
	public virtual void OnCurrentArmChanged (Arm o, Arm n)
	{

	}
	
	public virtual void OnExperenceChanged (int o, int n)
	{

	}
	

	/// <summary>
	/// Restarts the help text, resets the arc list for the current category, shows the arm and its
	/// experience. It then caches the background and active icon of the first four skill slots for
	/// DrawFlash, so the panel needs at least four slots.
	/// </summary>
	public virtual void OnSelect(Arm arm)
	{
		tipHelp.Begin();
		tipHelp2.Begin();

		if(armSelect != null){
			armSelect.Reset = true;
			armSelect.SetArmType(armSelect.CurrentType);
			armSelect.UpdateCurrent();
		}
		

		
		armPanel.TheArm = arm;
		if(armSelect != null)armSelect.UpdateCurrent();

		
		armPanel.OnExperenceChanged(arm.Experence);

		for (int i = 0; i < activePosState.Length; i++) {
			flashTexs[i] = armPanel.skillBgs[i].mystyle.normal.background;
			string path = armPanel.skills[i].back.GetActiveTexName();
			flashSkillTexs[i] = TextureMgr.instance().LoadTexture(path,TexturePath.GEAR);
		}
	}
	

	#region Manipulate Flash
	public Label scrollBackground;
	public FlashLabel flash;
	FlashLabel[] flashes;
	FlashLabel flashMain;
	bool isLevelupTip;
	public ParamExtendsMono AnimParam;

	void InitFlash()
	{
		if (mat != null) 
		{			
			// A separate material, so setting _MyFloat each frame does not change the shared
			// asset.
			matClone = new Material (mat);
		} 

		flashes = new FlashLabel[armPanel.skills.Length];
		// One flash label per skill slot, inset 15 px on every side and moved into page
		// coordinates. Example: slot (10,20,100,100) on a panel at (50,60) becomes (75,95,70,70).
		for(int i=0;i<armPanel.skills.Length;++i){
			flashes[i] = Instantiate(flash) as FlashLabel;
			flashes[i].Init();
			flashes[i].rect = new Rect(armPanel.skills[i].rect);
			flashes[i].rect.width-=30;
			flashes[i].rect.height-=30;
			flashes[i].rect.x+=armPanel.rect.x+15;
			flashes[i].rect.y+=armPanel.rect.y+15;
			flashes[i].useTile = true;
			flashes[i].tile.name = "city_background2";
			flashes[i].tile.spt = TextureMgr.instance().ElseIconSpt();
			flashes[i].mystyle.normal.textColor = new Color(14.0f / 255, 227.0f / 255, 16.0f / 255, 1f);
			flashes[i].SetVisible(false);
			flashes[i].From = 0.5f;
			flashes[i].To = 0.8f;
			flashes[i].Times = 3;
			flashes[i].Screenplay.OnBegin = OnBeginFlash;
			flashes[i].Screenplay.OnPlayFinish = FlashFinish;
			// "flash" and "index" let OnBeginFlash and FlashFinish find their label and slot.
			flashes[i].Screenplay.SetValue("flash",flashes[i]);
			flashes[i].Screenplay.SetValue("index",i);
		}
		// Filled by OnUnLockOK with experience bar segments and slot flashes, then played in
		// order.
		progressScreenplay = new IComposedScreenplay();
		progressScreenplay.Init();
		progressScreenplay.OnBegin = OnComposedBegin;
		progressScreenplay.OnPlayFinish = OnComposedFinish;
		Darken();
	}
	/// <summary>
	/// "flashindex" equals the slot index only when the drag preview started this flash; then the
	/// slot shows the might it would gain. Otherwise the flash comes from a real level-up, which
	/// plays a sound and lets DrawBonus show.
	/// </summary>
	void OnBeginFlash(IScreenplay screenplay)
	{
		FlashLabel l = screenplay.GetValue("flash") as FlashLabel;
		int index = Global.INT32(screenplay.GetValue("index"));
		int realIndex = Global.INT32(screenplay.GetValue("flashindex"));
		if(l == null)
			return ;
		
		l.SetVisible(true);
		l.txt =string.Empty;
		bonus.Begin();
		Arm arm = armPanel.TheArm;
		if(isBonusTip &&realIndex == index)
		{
			l.txt = Data.getArString("Gear.EquipmentMight")+"+"+GearManager.Instance().GetArmMight(arm.GDSID,index+1);
			l.mystyle.normal.textColor = new Color(14.0f / 255, 227.0f / 255, 16.0f / 255, 1f);
			l.mystyle.alignment = TextAnchor.MiddleCenter;
		}
		else {
			isLevelupTip = true;
			SoundMgr.instance().PlayRelativeToGear(Constant.GearSoundName.OnlockGear);
		}
	}

	/// <summary>
	/// A preview flash starts again for as long as the preview lasts. A level-up flash is hidden,
	/// its count goes back to 3 and its preview mark is cleared.
	/// </summary>
	void FlashFinish(IScreenplay screenplay)
	{
		FlashLabel l = screenplay.GetValue("flash") as FlashLabel;
		int index = Global.INT32(screenplay.GetValue("index"));
		int realIndex = Global.INT32(screenplay.GetValue("flashindex"));

		if(l == null)
			return ;
		isLevelupTip = false;

		if(isBonusTip &&realIndex == index)
			l.Begin();
		else 
		{
			l.Times = 3;
			l.SetVisible(false);
			screenplay.SetValue("flashindex",-1);
		}
	}
	
	void UpdateFlash()
	{
		for(int i=0;i<armPanel.skills.Length;++i)
			flashes[i].Update();
		progressScreenplay.Update();
		UpdateProgress();
	}
	/// <summary>
	/// Glows the slots in activePosState (newly unlocked ones) or all slots under TestSwitch. The
	/// shader strength follows AnimParam.hilightRate, and the skill icon gets a third of it.
	/// </summary>
	void DrawFlash()
	{
		if (matClone == null)
			return;

		for (int i = 0; i < activePosState.Length; ++i ) {

			if (flashTexs[i] == null){
				continue;
			}
			if (flashSkillTexs[i] == null) {
				continue;
			}
			if(activePosState[i]||TestSwitch)
			{
				matClone.SetFloat ("_MyFloat", AnimParam.hilightRate);
				Graphics.DrawTexture(new Rect(flashPos[i].x,flashPos[i].y,92f,92f),flashTexs[i],matClone);

				matClone.SetFloat("_MyFloat",AnimParam.hilightRate*0.33f);
				Graphics.DrawTexture(new Rect(flashSkillPos[i].x,flashSkillPos[i].y,72f,88f),flashSkillTexs[i],matClone);
			}
		}
	}

	void OnPopOverFlash()
	{
		for(int i=0;i<armPanel.skills.Length;++i){
			flashes[i].OnPopOver();			
			UIObject.TryDestroy(flashes[i]);
		}
	}

	#endregion

	#region Manipulate FlashMain
	void InitFlashMain()
	{
		if(flashMain!=null)
		{
			flashMain.OnPopOver();
			flashMain = null;
		}
		flashMain = Instantiate(flash) as FlashLabel;
		flashMain.Init();
		// Sits over the panel's central arm image with the same 15 px inset as the slot flashes.
		flashMain.rect = new Rect(armPanel.centerFore.rect);
		flashMain.rect.width-=30;
		flashMain.rect.height-=30;
		flashMain.rect.x+=armPanel.rect.x+15;
		flashMain.rect.y+=armPanel.rect.y+15;
		flashMain.useTile = true;
		flashMain.tile.name = "city_background2";
		flashMain.tile.spt = TextureMgr.instance().ElseIconSpt();
		flashMain.mystyle.normal.textColor = new Color(14.0f / 255, 227.0f / 255, 16.0f / 255, 1f);
		flashMain.SetVisible(false);
		flashMain.From = 0.5f;
		flashMain.To = 0.8f;
		flashMain.Times = 3;
		flashMain.Screenplay.OnBegin = OnBeginMainFlash;
		flashMain.Screenplay.OnPlayFinish = MainFlashFinish;
		flashMain.Screenplay.SetValue("flash",flashMain);
	}
	void BeginMainFlash()
	{
		flashMain.Begin();
	}
	/// <summary>
	/// Preview for a dragged arm: shows the experience it would add and flashes once each slot that
	/// GetLevelUpIndex reports would unlock between the current experience and that total.
	/// </summary>
	void OnBeginMainFlash(IScreenplay screenplay)
	{
		if(screenplay == null) return ;
		FlashLabel flash = screenplay.GetValue("flash") as FlashLabel;
		if(flash == null)
			return ;
        
		flash.SetVisible(true);
		if(mDragedItem == null)
			return ;
		if(mDragedItem.TheArm == null){
			return ;
		}

		isBonusTip = true;
		flash.txt = Data.getArString("Gear.EquipmentEXP")+"+"+mDragedItem.TheArm.ToExperence;
		flash.mystyle.normal.textColor = new Color(14.0f / 255, 227.0f / 255, 16.0f / 255, 1f);
		flash.mystyle.alignment = TextAnchor.MiddleCenter;

		var listIndex = armPanel.GetLevelUpIndex(armPanel.Experence,armPanel.Experence + mDragedItem.TheArm.ToExperence);
		int numIndex = listIndex.Count;
		if(numIndex <=0) { return;}

		for(int i=0;i< numIndex ;++i)
		{
			int index = listIndex[i];
			flashes[index].Screenplay.SetValue("flashindex",index);
			flashes[index].Times = 1;
			flashes[index].Begin();
		}
	}


	/// <summary>
	/// Runs again while an arm is still dragged, and OnBeginMainFlash then sets isBonusTip again;
	/// it hides once the drag ends.
	/// </summary>
	void MainFlashFinish(IScreenplay screenplay)
	{
		isBonusTip = false;
		if(screenplay == null) return ;
		FlashLabel flash = screenplay.GetValue("flash") as FlashLabel;
		if(flash == null)
			return ;

		if(mDragedItem == null)
			flash.SetVisible(false);
		else{
			BeginMainFlash();			

		}
		
	}
	/// <summary>
	/// Hides the preview at once when no arm is dragged, without waiting for the flash to finish.
	/// </summary>
	void UpdateFlashMain()
	{
		if(mDragedItem == null)
			flashMain.SetVisible(false);
		flashMain.Update();
	}
	void DrawFlashMain()
	{
		flashMain.Draw();
	}
	#endregion

	/// <summary>
	/// Fixed at four entries, matched to skill slots by index in OnSelect, DrawFlash and
	/// OnUnLockOK.
	/// </summary>
	bool[] activePosState = new bool[4];
	Texture[] flashTexs = new Texture[4];
	Texture[] flashSkillTexs = new Texture[4];
	public Vector2[] flashPos;
	public Vector2[] flashSkillPos;
	public Material mat;
	Material matClone;
	public bool TestSwitch;
	public float Testinit;
	public float flashTime;
	IComposedScreenplay progressScreenplay;

	/// <summary>
	/// Only bar segments carry "isCircle". Experience moves linearly inside a segment. Example:
	/// from 100 to 200 at S 0.25 shows 125.
	/// </summary>
	void UpdateProgress()
	{
		object isCircle = progressScreenplay.GetCurrentValue("isCircle");
		if(isCircle != null){
			double from = Global.DOULBE64(progressScreenplay.GetCurrentValue("from"));
			double to = Global.DOULBE64(progressScreenplay.GetCurrentValue("to"));
			armPanel.OnExperenceChanged((int)(progressScreenplay.data.S*(to-from)+from));
		}

	}

	#region Manipulate Floating
	public FloatingLabel floating;
	public FloatingLabel floatingSmall;
	bool isComposedAnimated;
	void InitFloating()
	{
		floating.Init();
		floatingSmall.Init();
		isComposedAnimated = false;
	}
	void DrawFloating()
	{
		floating.Draw();
		// The small label is held back while a bonus preview is flagged but the main flash is not
		// showing.
		if( !flashMain.isVisible()&& isBonusTip) return ;
		floatingSmall.Draw();
	}
	void UpdateFloating()
	{
		floating.Update();
		floatingSmall.Update();
	}
	#endregion
	
	void OnUnLockNotOK(string msg, string errorCode)
	{
		// Builds the message key from the server error code and passes it to the error queue.
		string strMsg = Data.getArString("Error.err_" + errorCode);
		ErrorMgr.instance().PushError("", strMsg);
	}
	/// <summary>
	/// Server success for eating arms. For each level threshold above the old experience it queues
	/// a bar segment, plus the slot flash when the threshold is passed. Example: levels
	/// [0,100,250,500], old 80, new 300 gives segments 80→100 (flash 0), 100→250 (flash 1) and
	/// 250→300, then stops.
	/// </summary>
	void OnUnLockOK(int id, int old, int experence, int curCount, int oldLv)
	{
		try{
			// Read before anything changes, so newly unlocked slots can be counted afterwards.
			int oldCurrentSKillCount = armPanel.GetCurSkillCount();
			// Ids of the arms selected to be eaten, removed at the end.
			UnityScript.Lang.Array data  = armPanel.selectionGroup.GetUpgradeIDs();

			SetCanEat(true);
			floating.txt = Data.getArString("Gear.EquipmentEXP")+"+"+(experence - old);
			floating.mystyle.normal.textColor = new Color(14.0f / 255, 227.0f / 255, 16.0f / 255, 1f);
			if(armPanel != null && armPanel.centerArm != null)
				floating.BackRect = new Rect(armPanel.centerArm.rect.x,armPanel.centerArm.rect.y+armPanel.centerArm.rect.height/2,armPanel.centerArm.rect.width,20);
			DestroyDragedItem();
		
			int[] levels = armPanel.LevelExperence;
			if(levels == null) return ;
			// Without an experience gain it exits before any animation or item removal.
			if(old >= experence) return ;
			progressScreenplay.Clear();
			progressScreenplay.SetValue("experence",experence);
			for(int i=1;i<levels.Length;++i)
			{
				if(old < levels[i])
				{
					// A level whose slot holds no skill gets no segment, flash or star change.
					if (armPanel.TheArm.Skills [i - 1].ID == Constant.Gear.NullSkillID) {
						continue;
					}
					ArcOutScreenplay s = new ArcOutScreenplay();
					s.Init();
					double from = Mathf.Max(levels[i-1],old);
					// Only the presence of "isCircle" matters to UpdateProgress; the value stored
					// is the screenplay itself.
					s.SetValue("isCircle",s);
					s.SetValue("from",from);
					s.OnPlayFinish = OnPlayFinish;
					s.Stop();
					progressScreenplay.Add(s);
					if(experence >= levels[i])
					{
						double to = levels[i];
						s.SetValue("to",to);
						flashes[i-1].Screenplay.Stop();
						progressScreenplay.Add(flashes[i-1].Screenplay);
						if(armPanel.TheArm != null)
							armPanel.TheArm.StarLevel = i;
						int might = GearManager.Instance().GetArmMight(armPanel.TheArm.GDSID,i);
						// The might of each new level is added to the player's running total.
						might = might + (int)(KBNPlayer.Instance().getMight());
						KBNPlayer.Instance().setMight(might);
					}
					else if(experence < levels[i])
					{
						s.SetValue("to",experence);
						break;
					}
				}
			}
			int curMight = 0;
			for(int i=0;i<activePosState.Length;++i)
				activePosState[i] = false;
			// Marks the newly unlocked slots and sums their might. Example: old count 1, new count
			// 3 sets slots 1 and 2 active and adds the might of levels 2 and 3.
			for(int i=oldCurrentSKillCount +1;i<=curCount;++i)
			{
				curMight+=GearManager.Instance().GetArmMight(armPanel.TheArm.GDSID,i);
				activePosState[i-1] = true;
			}
			
			if(curCount > oldCurrentSKillCount)
			{
				ShowResultPage(armPanel.TheArm,oldCurrentSKillCount,curCount,curMight);

                if(AnimParam!=null)
                {
                    AnimParam.hilightRate = Testinit;
                    // Ramps the glow from Testinit to 7 over flashTime, back to 1 over
                    // 0.4*flashTime, then clears the active slots so DrawFlash stops drawing them.
                    HOTween.To(AnimParam, flashTime, new TweenParms().Prop("hilightRate", 7f).Ease(EaseType.EaseInSine)
                        .OnComplete(()=>HOTween.To(AnimParam, flashTime*0.4f, new TweenParms().Prop("hilightRate", 1f).Ease(EaseType.EaseInSine)
                            .OnComplete(()=>{
                                for(int i=0;i<activePosState.Length;++i)
                                    activePosState[i] = false;
                            }))));
                }
            }

			// At full star level the selection group folds as well as deselecting.
			if(armPanel.TheArm.StarLevel >= armPanel.TheArm.SkillCount)
				RemoveEatenItems(data,true);
			else RemoveEatenItems(data,false);

			progressScreenplay.Begin(0,0,Mathf.PI*2);
			
			Remove();
        }
        catch (Exception ex)
        {
            // Errors are logged and sent to the server with a fixed marker, so a failure here does
            // not reach the caller.
            Global.Log(ex.Message);
            UnityNet.reportErrorToServer("CLIENT_EXCEPTION", null, null, ex.Message + " 1111111111 OnUnLockOK", true);
        }
	}

	void OnPlayFinish(IScreenplay screenplay)
	{
	}

	/// <summary>
	/// Eating is blocked while the experience animation plays.
	/// </summary>
	void OnComposedBegin(IScreenplay screenplay)
	{
		SetCanEat(false);
		isComposedAnimated = true;
		SoundMgr.instance().PlayRelativeToGear(Constant.GearSoundName.IncreaseGearEXP);
	}

	/// <summary>
	/// Sets the final experience, restores the normal finish handler on every slot flash and floats
	/// the "+experience" label.
	/// </summary>
	void OnComposedFinish(IScreenplay screenplay)
	{
		SetCanEat(true);
		isComposedAnimated = false;
		progressScreenplay.Clear();
		int experence = Global.INT32(progressScreenplay.GetValue("experence"));
		armPanel.OnExperenceChanged(experence);
		for(int i=0;i<armPanel.skills.Length;++i)
			flashes[i].Screenplay.OnPlayFinish = FlashFinish;

		floating.Begin();
	}
		

	
	#region Manipulate FlashHilighr
	public FlashLabel flashhilight;

	/// <summary>
	/// A frame matching the scroll background with 8 px nine-slice borders. It flashes once and
	/// then hides through OnFlashFinish.
	/// </summary>
	void InitFlashHilight()
	{
		if(flashhilight == null) return;
		flashhilight.Init();
		flashhilight.From = 0.2f;
		flashhilight.To = 0.8f;
		flashhilight.Times = 1;
		flashhilight.Screenplay.OnPlayFinish = OnFlashFinish;
		GearManager.Instance().SetImageNull(flashhilight);
		flashhilight.mystyle.normal.background = TextureMgr.instance().LoadTexture("kuang",TextureType.BACKGROUND);
		flashhilight.rect = new Rect(scrollBackground.rect);
		flashhilight.mystyle.border.left = 8;
		flashhilight.mystyle.border.right = 8;
		flashhilight.mystyle.border.top = 8;
		flashhilight.mystyle.border.bottom = 8;
		Darken();
	}
	public virtual void Hilighten()
	{
		if(flashhilight == null) return;
		flashhilight.SetVisible(true);
		flashhilight.Begin();
		
	}
	public virtual void Darken()
	{
		if(flashhilight == null) return;
		flashhilight.SetVisible(false);
		
	}
	void OnFlashFinish()
	{
		Darken();
	}
	void UpdateFlashHilight()
	{
		if(flashhilight == null) return;
		flashhilight.Update();
	}
	void DrawFlashHilight()
	{
		if(flashhilight == null) return;
		flashhilight.Draw();

	}
	#endregion
	
	void OpenRareDialog()
	{
		OpenDialog( Data.getArString("Gear.UseGearPopDesc"),
		           new CallableAction(RareOK), new CallableAction(RareCancel));
	}

	/// <summary>
	/// Uses the shared confirm dialog and hides the top menu's close button, so only OK or Cancel
	/// closes it.
	/// </summary>
	void OpenDialog(string content, Boo.Lang.ICallable okFunc,Boo.Lang.ICallable cancelFunc)
	{
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
		dialog.setLayout(600, 380);
		dialog.setTitleY(60);
		dialog.setContentRect(70, 140, 0, 100);
		
		MenuMgr.getInstance().PushConfirmDialog(content, string.Empty, okFunc, cancelFunc,true);
		Menu menu = MenuMgr.getInstance().Top() as Menu;
		if(menu)
			menu.btnClose.SetVisible(false);
	}

	public Button skillButton;

	void InitSkillButton()
	{
		skillButton.Init();
		skillButton.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_i",TextureType.BACKGROUND);
		skillButton.SetName("skillbutton");
		skillButton.SetZOrder(1000);
		// Touch area grows 15 px on each side; a 40x40 button gets a 70x70 target. The name and
		// high z order let OnGesture find it first.
		skillButton.TouchRect = new Rect(skillButton.rect.x-15,skillButton.rect.y-15,skillButton.rect.width+30,skillButton.rect.height+30);
		GestureManager.Instance().RegistTouchable(skillButton);
	}
	void OnSkillButton(GestureManager.GestureEventType type, ITouchable item,object time)
	{
		if (type == GestureManager.GestureEventType.Clicked) {
			OnSkillButtonClick();
		}
		else if(type == GestureManager.GestureEventType.LongMove){
			OnLongMove ();
		}
		else if (type==GestureManager.GestureEventType.LongRelease) {
			OnOnlyWindowRelease ();
		}
	}
	void OnSkillButtonClick()
	{
		// While this menu is touched, OnGesture returns before any other handling.
		MenuMgr.instance.PushMenu("SkillInformationMenu", SkillInformationMenu.MenuType.Grade, "trans_horiz");
	}
	void UpdateSkillButton()
	{
		skillButton.Update();
		// Keeps the category label 55 px below the sequence button, so it follows ZoomMyself.
		CurrentItem.rect.y = sequenceButton.rect.y+55;
	}
	void DrawSkillButton()
	{
		skillButton.Draw();
	}

	public FlashLabel bonus;
	bool isBonusTip;

	void InitBonus()
	{
		bonus.Init();
		bonus.From = 0.2f;
		bonus.To = 0.8f;
		bonus.Times = 3;
		bonus.mystyle.normal.background = TextureMgr.instance().LoadTexture("payment_light",TextureType.BACKGROUND);
		// Placed over the panel's star, in page coordinates, 10 px higher.
		Rect rect = new Rect(armPanel.star.rect);
		rect.x+=armPanel.rect.x;
		rect.y+=(armPanel.rect.y-10);
		
		bonus.rect = rect;
		bonus.SetVisible(false);
		bonus.Screenplay.OnPlayFinish = BonusFlashFinish;
		bonus.Screenplay.OnBegin = BonusFlashBegin;
	}
	void UpdateBonus()
	{
		bonus.Update();
	}
	void BonusFlashBegin(IScreenplay screenplay)
	{
		bonus.SetVisible(true);
	}
	void BonusFlashFinish(IScreenplay screenplay)
	{
		bonus.SetVisible(false);
	}
	void DrawBonus()
	{
		// Shown only during a level-up flash or a drag preview.
		if(!isLevelupTip && !isBonusTip) return ;
		bonus.Draw();		
	}

	public InfoTipsBar cannotEquipTips;
	bool isAnimated;
	double eventTime;

	void ShowCantEquipTips(GearEquipment.CantEquipCondition condition) {
		// Conditions not listed here keep the knights-outside text. The tip stays for 1 s.
		string condition_key = "Gear.KnightsOutside";
		switch (condition) { //using switch not if-oterwise for extensibility
		case GearEquipment.CantEquipCondition.KNIGHT_OUTSIDE:
			condition_key = "Gear.KnightsOutside";
			break;
		case GearEquipment.CantEquipCondition.KNIGHT_LV_NOT_MET:
			condition_key = "Gear.KnightsLvNotMet";
			break;
		}

		cannotEquipTips.StopTime = 1f;
		cannotEquipTips.setInfoContent(Data.getArString(condition_key));
		cannotEquipTips.Show();
	}
	void DrawDragedItem()
	{
		if(mDragedItem != null)
		{
			mDragedItem.Draw();
			// A copy left with no gesture for 1 s and not flying is dropped and the list rebuilt.
			// With no copy, the animation flag is reset.
			if(eventTime >= 1f && !isAnimated)
			{
				DestroyDragedItem();
				armSelect.UpdateCurrent();
			}
		}
		else isAnimated = false;
	}
	void RemoveEatenItems(UnityScript.Lang.Array _data,bool isMax)
	{
		// Clears the preview counts and selection, then deletes each id from both weaponry and
		// GearData.
		armPanel.ResetPreviewNum();
		if(!isMax)
			armPanel.selectionGroup.DeSelectAll();
		else 
			armPanel.selectionGroup.FoldAndDeselect();
		Arm arm = null;
		for(int i=0;i<_data.length;++i)
		{
		    arm = GearManager.Instance().GearWeaponry.GetArm (Convert.ToInt32(_data[i]));
			GearManager.Instance().GearWeaponry.RemoveArm(arm);
			GearData.Instance().RemoveArm(arm);
		}
	}

	void DestroyDragedItem()
	{
		if(mDragedItem == null) return ;
		// Unloads the copy's icon texture, except when the copy has the same GDSID as the panel's
		// arm.
		if(mDragedItem.lblIcon != null && mDragedItem.TheArm.GDSID !=armPanel.TheArm.GDSID)
			Resources.UnloadAsset(mDragedItem.lblIcon.mystyle.normal.background);
		mDragedItem.OnPopOver();
		mDragedItem = null;
	}
	void UpdateEventTime()
	{
		eventTime +=Time.deltaTime;
	}

	public virtual void UpdateSelectItems(Arm _item)
	{
		armPanel.UpdateSelectItems(_item);
	}
	
	#region Manipulate Help
	public FlashLabel tipHelp;
	public FlashLabel tipHelp2;

	void InitHelp()
	{
		tipHelp.Init();
		tipHelp.From = 0f;
		tipHelp.To = 1f;
		tipHelp.Times = 1;
		// tipHelp fades in once from 0 to 1. tipHelp2 runs from 1 to 0 with Times set to 0; both
		// step by π/16.
		tipHelp.Accelerate = Mathf.PI / 16;
		tipHelp.txt = Data.getArString("Gear.HelpStrengthen");
		tipHelp.alphaEnable = true;
		tipHelp.alpha = 0;

		tipHelp2.Init();
		tipHelp2.From = 1f;
		tipHelp2.To = 0f;
		tipHelp2.Times = 0;
		tipHelp2.Accelerate = Mathf.PI / 16;
		tipHelp2.alphaEnable = true;
		tipHelp2.alpha = 0;
		tipHelp2.txt = Data.getArString("Gear.StrenthenTip");
	}
	void UpdateHelp()
	{
		tipHelp.Update();
		tipHelp2.Update();
	}
	void DrawHelp()
	{

	}

	#endregion

	/// <summary>
	/// Wraps a System.Action as a Boo callable; Call ignores its arguments and returns null.
	/// </summary>
	class CallableAction : Boo.Lang.ICallable
	{
		private readonly System.Action action;

		public CallableAction(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
