/*
 * Runs a tab screen where stones from a scrollable inventory list are dragged onto the skill
 * panels of the current arm, and where the shown arm can be switched by sliding or by the forward
 * and backward buttons. Init wires the helpers (sort button, arc selector, mount panels,
 * transition, timers, flash and tips) and registers this window, the list, the arc control and a
 * touchable named "ocupied" with GestureManager; Update and Draw then pump them every frame.
 * OnGesture filters gestures by the top menu and the flash state, then routes each touched object
 * to handlers that share canItem, mDragedItem and stonesView.updateable. A long press on a list
 * item creates a drag copy in mDragedItem, either taking one scroll stone out of inventory or
 * dropping a mounted one. Releasing the copy either mounts it on a StonePanel and queues a save
 * through GearNet, or adds it back to inventory. Slides outside the list feed KnightTransition,
 * whose finish shifts GearData's current arm.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class GearSkillEnhancement : TabContentUIObject, ITouchable, GestureReceiver
{
	
	/// <summary>
	/// Skill slots of the current arm; shared with mount in InitMount and scanned during a
	/// scroll-stone press to mark which slots accept the stone.
	/// </summary>
	public StonePanel[] panels;
	/// <summary>
	/// Created in InitArcControl, which reads stoneSort.SortFunction, so InitSequenceButton has to
	/// run before it.
	/// </summary>
	private GearStoneSelect stoneSelect;
	public ArcSelectControl arcSelectControl;
	public StoneItem stoneItem;
	public ScrollList stonesView;
	public Button sequenceButton;
	private StoneSort stoneSort;
	/// <summary>
	/// Called with this window on every Draw through DrawInterface; set by
	/// SetReceiverActiveFunction.
	/// </summary>
	private Boo.Lang.ICallable receiverActivated;
	/// <summary>
	/// Gate for OnItem: cleared while a slide is in progress, so presses and clicks on list items
	/// are ignored during scrolling or swiping; set again on SlideOver.
	/// </summary>
	private bool canItem;
	/// <summary>
	/// Full-width touchable named "ocupied" that takes the slide gestures used to switch arms.
	/// </summary>
	private OcupiedTouchable ocupied;
	
	public GearSkillEnhancement()
	{
		canItem = true;
	}
	
	/// <summary>
	/// The call order matters: the sort helper has to exist before the arc selector reads its sort
	/// function, and scrollBackground has to exist before InitFlash and InitOcupied copy its rect.
	/// </summary>
	public override void Init()
	{
		GearSkillEnhancement self_ = this;
		self_.InitSequenceButton();
		self_.InitWeaponsView();
		self_.InitArcControl();
		self_.InitAbsoluteRect();
		InitMount();
		self_.InitTransition();
		self_.InitNet();
		self_.InitScrollBackground();
		tip.Init();
		cannotEquipTips.Init();
		// Default text for the cannot-equip bar; ShowCantEquipTips replaces it before each
		// showing.
		cannotEquipTips.setInfoContent(fortress.Data.getArString("Gear.KnightsOutside"));
		self_.InitFlash();
		self_.InitOcupied();
		self_.InitTimer();
		self_.InitHelp();
		// Registered as both receiver and touchable, so this window itself appears in the
		// touchables lists and reaches OnOnlyWindow and OnWindow.
		GestureManager.Instance().RegistReceiver(this);
		GestureManager.Instance().RegistTouchable(this);
		GearData.Instance().AddArmListener(this);
	}
	
	public override void Update()
	{
		GearSkillEnhancement self_ = this;
		UpdateMount();
		// The list is frozen while a stone is dragged so it does not scroll under the drag.
		if (null == mDragedItem) {
			stonesView.Update();
		}
		stoneSelect.Update();
		self_.UpdateTransition();
		self_.UpdateNet();
		self_.UpdateFlash();
		cannotEquipTips.Update();
		self_.UpdateTimer();
		self_.UpdateHelp();		
	}
	
	/// <summary>
	/// Calls run back to front: background, activation callbacks, mount panels, transition, sort
	/// button, list, arc selector, then the dragged copy above the list, followed by flash, tips,
	/// the ocupied area and help. Always returns 0.
	/// </summary>
	public override int Draw()
	{
		GearSkillEnhancement self_ = this;
		scrollBackground.Draw();
		self_.DrawInterface();
		DrawMount();
		self_.DrawTransition();
		self_.DrawSequenceButton();
		stonesView.Draw();
		stoneSelect.Draw();
		if (null != mDragedItem) {
			mDragedItem.Draw();
		}
		self_.DrawFlash();
		tip.Draw();
		self_.DrawOcupied();
		cannotEquipTips.Draw();
		self_.DrawHelp();
		return 0;
	}
	
	private void InitArcControl()
	{
		stoneSelect = new GearStoneSelect();
		stoneSelect.arcSelectControl = arcSelectControl;
		stoneSelect.stonesView = stonesView;
		stoneSelect.sortFunction = stoneSort.SortFunction;
		stoneSelect.OnSelect = new DelegateCallable(OnArmSelect);
		stoneSelect.Init();
		GestureManager.Instance().RegistTouchable(arcSelectControl);
	}
	
	/// <summary>
	/// The index is ignored; selecting starts the highlight flash, and OnFlashFinish then refreshes
	/// the selector.
	/// </summary>
	private void OnArmSelect(int index)
	{
		Hilighten();
	}
	
	private void UpdateArcSelect()
	{
		stoneSelect.Update();
	}
	
	/// <summary>
	/// Input to the selector is turned off while a stone is being dragged.
	/// </summary>
	private void DrawArcSelect()
	{
		if (null != mDragedItem) {
			stoneSelect.DisableInput = true;
		} else {
			stoneSelect.DisableInput = false;
		}
		stoneSelect.Draw();
	}
	
	public virtual GearStoneSelect StoneSelect
	{
		get {
			return stoneSelect;
		}
	}
	
	private void InitWeaponsView()
	{
		canItem = true;
		stonesView.SetZOrder(1);
		stonesView.Init(stoneItem);
		GestureManager.Instance().RegistTouchable(stonesView);
	}
	
	/// <summary>
	/// The argument is ignored; after any inventory change the selector reloads its current stone
	/// set.
	/// </summary>
	private void Add(StoneItem i)
	{
		stoneSelect.UpdateCurrent();
	}
	
	private void Remove(StoneItem i)
	{
		stoneSelect.UpdateCurrent();
	}
	
	/// <summary>
	/// Changes GearManager's inventory first, then refreshes the selector so the list shows the new
	/// count.
	/// </summary>
	private void Add(int id, int count)
	{
		GearSkillEnhancement self_ = this;
		GearManager.Instance().AddItem(id, count);
		self_.Add(null);
	}
	
	private void Remove(int id, int count)
	{
		GearSkillEnhancement self_ = this;
		GearManager.Instance().SubstractItem(id, count);
		self_.Remove(null);
	}
	
	private void Clear()
	{
		stonesView.Clear();
	}
	
	private void InitSequenceButton()
	{
		stoneSort = new StoneSort();
		stoneSort.sequenceButton = sequenceButton;
		stoneSort.OnSortChanged = new DelegateCallable(OnSortChanged);
		stoneSort.Init();
	}
	
	/// <summary>
	/// Passes the new sort order to the selector and flashes the list.
	/// </summary>
	private void OnSortChanged()
	{
		stoneSelect.sortFunction = stoneSort.SortFunction;
		Hilighten();
	}
	
	private void DrawSequenceButton()
	{
		stoneSort.Draw();
	}
	
	/// <summary>
	/// Runs after most gestures routed by OnGesture; the end of any slide re-enables item handling.
	/// </summary>
	private void OnAction(GestureManager.GestureEventType type, object time)
	{
		if (type == GestureManager.GestureEventType.SlideOver) {
			canItem = true;
		}
	}
	
	/// <summary>
	/// Acts only on Clicked: the touchable's tag is read as a StonePanel, and OnPanelClick ignores
	/// a tag that is not one.
	/// </summary>
	private void OnOcupiedTouchable(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		OcupiedTouchable touchable;
		touchable = null;
		touchable = item as OcupiedTouchable;
		if (RuntimeServices.EqualityOperator(touchable, null)) {
			return;
		}
		if (type == GestureManager.GestureEventType.LongPress) {
		} else if (type == GestureManager.GestureEventType.LongRelease) {
		} else if (type == GestureManager.GestureEventType.LongMove) {
		} else if (type == GestureManager.GestureEventType.Clicked) {
			self_.OnPanelClick((touchable.tag as StonePanel));
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
		}
	}
	
	/// <summary>
	/// Handles the touchable named "seq". Clicks and double clicks cycle the sort order. Long moves
	/// and releases keep driving an active drag. Slides switch arms and block list items until
	/// SlideOver.
	/// </summary>
	private void OnSequence(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		self_.HideTip();
		if (type == GestureManager.GestureEventType.LongPress) {
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnLongMove();
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnOnlyWindowRelease();
		} else if (type == GestureManager.GestureEventType.Clicked) {
			stoneSort.OnSequenceClick();
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
			stoneSort.OnSequenceClick();
		} else if (type == GestureManager.GestureEventType.SlideMove) {
			self_.InputCurrent();
			canItem = false;
		} else if (type == GestureManager.GestureEventType.SlideOver) {
			self_.Finish();
			canItem = true;
			stonesView.updateable = true;
		}
		
	}
	
	/// <summary>
	/// Same routing as OnSequence without the click cases, used when the touch lands on the arc
	/// selector.
	/// </summary>
	private void OnArc(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		self_.HideTip();
		if (type == GestureManager.GestureEventType.LongPress) {
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnLongMove();
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnOnlyWindowRelease();
		} else if (type == GestureManager.GestureEventType.SlideMove) {
			self_.InputCurrent();
			canItem = false;
		} else if (type == GestureManager.GestureEventType.SlideOver) {
			self_.Finish();
			canItem = true;
			stonesView.updateable = true;
		}
	}
	
	private bool IsCanOpItemByFte(StoneItem item)
	{
		return true;
	}
	
	/// <summary>
	/// Skips everything while canItem is false or the touchable is not a StoneItem.
	/// </summary>
	private void OnItem(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		if (!canItem) {
			return;
		}
		StoneItem stoneItem;
		stoneItem = null;
		stoneItem = item as StoneItem;
		if (null == stoneItem) {
			return;
		}
		// Starts a drag and freezes the list so it does not scroll under the finger.
		if (type == GestureManager.GestureEventType.LongPress) {
			if ( !self_.IsCanOpItemByFte(stoneItem) ) return;
			self_.OnLongPress(stoneItem);
			stonesView.updateable = false;
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnLongRelease(stoneItem);
			stonesView.updateable = true;
		} else if (type == GestureManager.GestureEventType.LongMove) {
			stonesView.updateable = false;
		} else if (type == GestureManager.GestureEventType.Clicked) {
			self_.HideTip();
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
			self_.OnDoubleClick(stoneItem);
			self_.HideTip();
		}
		
	}
	
	/// <summary>
	/// The local cast only checks that the touchable is the list; the field is set through
	/// this.stonesView.
	/// </summary>
	private void OnScroll(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		ScrollList stonesView;
		stonesView = null;
		stonesView = item as ScrollList;
		if (null == stonesView) {
			return;
		}
		self_.HideTip();
		// OnScrollRelease returns the stone and clears mDragedItem, so the OnOnlyWindowRelease
		// that follows finds no drag and does nothing.
		if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnScrollRelease();
			self_.OnOnlyWindowRelease();
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnLongMove();
		} else if (type == GestureManager.GestureEventType.SlidePress) {
			// A slide that starts on the list blocks item gestures until SlideOver.
			canItem = false;
			this.stonesView.updateable = true;
		} else if (type == GestureManager.GestureEventType.SlideMove) {
			canItem = false;
		} else if (type == GestureManager.GestureEventType.SlideOver) {
			canItem = true;
		} else if (type == GestureManager.GestureEventType.Clicked) {
			self_.HideTip();
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
			self_.HideTip();
		}
		
	}
	
	/// <summary>
	/// Acts only when the touchable is this window; the press and move hooks it calls have empty
	/// bodies.
	/// </summary>
	private void OnOnlyWindow(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		GearSkillEnhancement window;
		window = null;
		window = item as GearSkillEnhancement;
		if (null == window) {
			return;
		}
		self_.HideTip();
		if (type == GestureManager.GestureEventType.LongPress) {
			self_.OnOnlyWindowPress();
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnOnlyWindowRelease();
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnOnlyWindowMove();
		} else if (type == GestureManager.GestureEventType.Clicked) {
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
		}
	}
	
	/// <summary>
	/// Release over the bare window discards the drag copy through OnWindowRelease; slides drive
	/// the arm transition.
	/// </summary>
	private void OnWindow(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		GearSkillEnhancement window;
		window = null;
		window = item as GearSkillEnhancement;
		if (null == window) {
			return;
		}
		if (type == GestureManager.GestureEventType.LongPress) {
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnWindowRelease();
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnLongMove();
		} else if (type == GestureManager.GestureEventType.Clicked) {
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
		} else if (type == GestureManager.GestureEventType.SlideMove) {
			self_.InputCurrent();
		} else if (type == GestureManager.GestureEventType.SlideOver) {
			self_.Finish();
		}
	}
	
	/// <summary>
	/// A long release over a panel tries to mount the dragged stone there.
	/// </summary>
	private void OnStonePanel(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		StonePanel panel;
		panel = null;
		panel = item as StonePanel;
		if (null == panel) {
			return;
		}
		if (type == GestureManager.GestureEventType.LongPress) {
			self_.OnPanelLongPress(panel);
		} else if (type == GestureManager.GestureEventType.LongRelease) {
			self_.OnPanelRelease(panel);
			self_.OnPanelReleaseTran(panel);
		} else if (type == GestureManager.GestureEventType.LongMove) {
			self_.OnPanelMove(panel);
		} else if (type == GestureManager.GestureEventType.Clicked) {
			self_.HideTip();
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
		}
	}
	
	/// <summary>
	/// Only a long press on the arm information item reaches a handler, OnArmItemLongPress, which
	/// has an empty body.
	/// </summary>
	private void OnArmItem(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		KnightInfoEquipItem equipItem;
		equipItem = null;
		equipItem = item as KnightInfoEquipItem;
		if (null == equipItem) {
			return;
		}
		self_.HideTip();
		if (type == GestureManager.GestureEventType.LongPress) {
			self_.OnArmItemLongPress();
		} else if (type == GestureManager.GestureEventType.LongRelease) {
		} else if (type == GestureManager.GestureEventType.LongMove) {
		} else if (type == GestureManager.GestureEventType.Clicked) {
		} else if (type == GestureManager.GestureEventType.DoubleClicked) {
		}
	}
	
	/// <summary>
	/// Returns false when flash is null or visible, so every gesture is ignored while the highlight
	/// flash plays.
	/// </summary>
	private bool IsGestureValid()
	{
		return (null != flash? ! flash.isVisible(): false);
	}
	
	/// <summary>
	/// Gestures pass only while the top menu is "ArmMenu" and no flash is playing. A touchable
	/// named "seq" is handled alone and returns before OnAction. The arc selector ends the loop but
	/// still reaches OnAction.
	/// </summary>
	public virtual void OnGesture(GestureManager.GestureEventType type, List<ITouchable> touchables, object time)
	{
		GearSkillEnhancement self_ = this;
		if (RuntimeServices.EqualityOperator(MenuMgr.instance.Top(), null)) {
			return;
		} 
		if (MenuMgr.instance.Top().GetMenuName() != "ArmMenu") {
			return;
		}
		if( ! this.IsGestureValid() ) {
			return;
		}
		if (RuntimeServices.EqualityOperator(touchables, null)) {
			return;
		}
		if (touchables.Count <= 0) {
			return;
		}
		ArcSelectControl selectControl;
		selectControl = null;
		foreach (ITouchable touchable in touchables) {
			if (touchable.GetName() == "seq") {
				self_.OnSequence(type, touchable, time);
				return;
			}
			selectControl = (touchable as ArcSelectControl);
			if (null != selectControl) {
				self_.OnArc(type, touchable, time);
				break;
			}
			// Every other touchable goes to all handlers below, and each handler ignores types it
			// does not handle.
			self_.OnItem(type, touchable, time);
			// OnOnlyWindow runs when the window is the only touchable, or when the only other one
			// is "ocupied". For example, with [ocupied, window] both entries are passed, and only
			// the window entry passes OnOnlyWindow's cast.
			if (touchables.Count == 1) {
				self_.OnOnlyWindow(type, touchable, time);
			} else if (touchables.Count == 2) {
				if (touchables[0].GetName() == "ocupied" || touchables[1].GetName() == "ocupied") {
					self_.OnOnlyWindow(type, touchable, time);
				}
			}
			self_.OnWindow(type, touchable, time);
			self_.OnScroll(type, touchable, time);
			self_.OnStonePanel(type, touchable, time);
			self_.OnArmItem(type, touchable, time);
			self_.OnOcupiedTouchable(type, touchable, time);
			self_.OnOcupied(type, touchable, time);
		}
		self_.OnAction(type, time);
	}
	
	public virtual void SetReceiverActiveFunction(Boo.Lang.ICallable Activated)
	{
		receiverActivated = Activated;
	}
	
	/// <summary>
	/// Covers the window except the bottom bar height; it reads scrollBackground.rect, so
	/// scrollBackground has to be set.
	/// </summary>
	private void InitOcupied()
	{
		ocupied = new OcupiedTouchable();
		ocupied.rect = new Rect(0, 0, this.rect.width, this.rect.height - scrollBackground.rect.height);
		ocupied.SetZOrder(1);
		ocupied.SetName("ocupied");
		GestureManager.Instance().RegistTouchable(this.ocupied);
	}
	
	private void DrawOcupied()
	{
		this.ocupied.Draw();
	}
	
	/// <summary>
	/// Slides on the area drive the arm transition: press begins it, move feeds input and release
	/// finishes it.
	/// </summary>
	private void OnOcupied(GestureManager.GestureEventType type, ITouchable item, object time)
	{
		GearSkillEnhancement self_ = this;
		OcupiedTouchable touchable;
		touchable = null;
		touchable = item as OcupiedTouchable;
		if (RuntimeServices.EqualityOperator(touchable, null)) {
			return;
		}
		if (touchable.GetName() != "ocupied") {
			return;
		}
		if (type == GestureManager.GestureEventType.SlidePress) {
			self_.Begin();
		} else if (type == GestureManager.GestureEventType.SlideMove) {
			self_.InputCurrent();
		} else if (type == GestureManager.GestureEventType.SlideOver) {
			self_.Finish();
		}
	}
	
	public override string GetName()
	{
		return (string.Empty);
	}
	
	public override bool IsVisible()
	{
		return visible;
	}

	private Rect mAbsoluteRect;
	
	/// <summary>
	/// Fixed 640 by 960 rect returned as this window's absolute rect.
	/// </summary>
	private void InitAbsoluteRect()
	{
		mAbsoluteRect = new Rect(0, 0, 640, 960);
	}
	
	public override Rect GetAbsoluteRect()
	{
		return mAbsoluteRect;
	}
	
	public override int GetZOrder()
	{
		return 0;
	}

	private System.MulticastDelegate mActivated;
	
	public override void SetTouchableActiveFunction(System.MulticastDelegate Activated)
	{
		mActivated = Activated;
	}
	
	/// <summary>
	/// Invokes both activation callbacks with this window every frame, skipping either one that is
	/// not set.
	/// </summary>
	private void DrawInterface()
	{
		if (mActivated != null) {
			mActivated.DynamicInvoke(new object[]{
				this
			});
		}
		if (!RuntimeServices.EqualityOperator(receiverActivated, null)) {
			receiverActivated.Call(new object[]{
				this
			});
		}
	}
	
	LineGUIAnimation lineAnimation;

	/// <summary>
	/// Drag copy of the pressed stone. While it is non-null a drag is in progress, which blocks
	/// Begin and list updates and turns the transition input into Finish.
	/// </summary>
	StoneItem mDragedItem;

	/// <summary>
	/// Calls OnPopOver on the copy before clearing the field; a null field is a no-op.
	/// </summary>
	private void DestroyDragedItem()
	{
		if (null == this.mDragedItem) {
			return;
		}
		mDragedItem.OnPopOver();	
		this.mDragedItem = null;
	}
	
	/// <summary>
	/// Ignores a press on a drag copy (Move type), a press during a transition, and a press when
	/// the current arm's knight has a general status other than 1. In that last case the
	/// cannot-equip bar is shown instead.
	/// </summary>
	private void OnLongPress(StoneItem item)
	{
		if (null == item) {
			return;
		}
		if (RuntimeServices.EqualityOperator(item.tagItem, null)) {
			return;
		}
		if (StoneItem.ItemType.Move == item.tagItem.type) {
			return;
		}
		if ( transition.IsTransiting) return;
		
		int id = item.Id;
		
		// arm knight check
		int knightid = GearData.Instance().CurrentArm.KnightID;
		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightid);
		if( ! RuntimeServices.EqualityOperator( knight, null ) )
		{
			if( General.instance().getGeneralStatus(knight.CityID, knight.KnightID) != 1 ) 
			{
				this.ShowCantEquipTips( GearEquipment.CantEquipCondition.KNIGHT_OUTSIDE );
				return;
			}
		}
		
		// A mounted stone is taken off its panel and the arm is saved at once, so the drag starts
		// from inventory-free state.
		if (StoneItem.ItemType.Mount == item.tagItem.type) {
			if (null == item.tagItem.mountPanel) {
				return;
			}
			item.tagItem.mountPanel.Drop();
			Save();
		} else if (StoneItem.ItemType.Scroll == item.tagItem.type) {
			Remove(id, 1);
			Arm arm;
			arm = GearData.Instance().CurrentArm;
			if (!RuntimeServices.EqualityOperator(panels, null) && !RuntimeServices.EqualityOperator(arm, null)) {
				for (int index = 0; (index < panels.get_length()); index++) {
					panels[index].SkillActive = GearManager.Instance().CanMount(arm, panels[index].Skill, id);
					if (panels[index].SkillActive) {
						panels[index].addition.SetVisible(true);
						panels[index].addition.txt = GearManager.Instance().GetCompareSkillData(arm, panels[index].Skill, id);
						panels[index].addition.mystyle.normal.textColor = new Color(0.05490196f, 0.8901961f, 0.0627451f, 1f);
						panels[index].ShowCircle();
					}
				}
			}
		}
		// The copy always holds count 1; its sourceType records where the drag began.
		this.mDragedItem = GearItems.Instance().CreateMoveStoneItem(id, 1);
		this.mDragedItem.tagItem.sourceType = item.tagItem.type;
		ServiceLocator.GetNewFteMgr().OnTraceDragDropBegin("mDragedItem", this);
	}
	
	/// <summary>
	/// On release over the list the stone returns to inventory, whatever item is under the release.
	/// The drag copy is then discarded.
	/// </summary>
	private void OnLongRelease(StoneItem item)
	{
		GearSkillEnhancement self_ = this;
		if (null == item) {
			return;
		}
		if (null == this.mDragedItem) {
			return;
		}
		
		if (StoneItem.ItemType.Scroll == item.tagItem.type) { //SCROLL
			ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, StoneItem.ItemType.Scroll);
			self_.Add(mDragedItem.Id, 1);
				
		} else {
			self_.Add(mDragedItem.Id, 1);
		}
		self_.DestroyDragedItem();
	}
	
	/// <summary>
	/// Converts the mouse position to UI coordinates and centres the copy's rect on it.
	/// </summary>
	private void OnLongMove()
	{
		if (null != this.mDragedItem) {
			Vector2 touchpoint = Vector2.zero;
			touchpoint = Input.mousePosition;
			touchpoint = UtilityTools.TransCoordFromScrren(touchpoint);
			Rect rect = new Rect(this.mDragedItem.rect);
			rect.x = touchpoint.x; 
			rect.y = touchpoint.y;
			
			this.mDragedItem.rect =  fortress.Global.CalculateLeftTopFromCenter(rect);
		}
	}
	
	/// <summary>
	/// Unfreezes the list, discards the drag copy without calling Add, and clears the panel marks.
	/// </summary>
	private void OnWindowRelease()
	{
		GearSkillEnhancement self_ = this;		
		stonesView.updateable = true;
		self_.DestroyDragedItem();
		self_.ResetPanelState();
	}	
	
	/// <summary>
	/// Clears panel marks even with no drag; with a drag, returns one stone to inventory and
	/// discards the copy.
	/// </summary>
	private void OnScrollRelease()
	{
		GearSkillEnhancement self_ = this;
		stonesView.updateable = true;
		self_.ResetPanelState();
		if (null == this.mDragedItem) {
			return;
		}
		ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, GearScrollViewItem.ItemType.Scroll);
		self_.Add(mDragedItem.Id, 1);
		self_.DestroyDragedItem();
	}
	
	private void OnOnlyWindowPress()
	{
		
	}
	
	private void OnOnlyWindowMove()
	{
		
	}

	/// <summary>
	/// Returns the copy's Count, which is 1 as created in OnLongPress, to inventory.
	/// </summary>
	private void OnOnlyWindowRelease()
	{
		GearSkillEnhancement self_ = this;		
		
		if (null == this.mDragedItem) {
			return;
		}
		ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, GearScrollViewItem.ItemType.Scroll);
		self_.Add(mDragedItem.Id, mDragedItem.Count);	
		self_.DestroyDragedItem();
	}

	/// <summary>
	/// A double click on a mounted stone runs press, move and release in one step. The stone is
	/// dropped from its panel, saved, and added back to inventory. If OnLongPress refuses, no copy
	/// exists and the release does nothing.
	/// </summary>
	private void OnDoubleClick(StoneItem item)
	{
		GearSkillEnhancement self_ = this;
		if (StoneItem.ItemType.Mount == item.tagItem.type) {
			self_.OnLongPress(item);
			self_.OnLongMove();
			self_.OnOnlyWindowRelease();
		}
	}
	
	private void OnPanelLongPress(StonePanel pan)
	{
		
	}

	/// <summary>
	/// Needs a drag, a panel and a panel skill. If the arm cannot mount the stone there, the tip is
	/// shown and the stone goes back to inventory.
	/// </summary>
	private void OnPanelRelease(StonePanel pan)
	{
		GearSkillEnhancement self_ = this;
		if (null == this.mDragedItem) {
			return;
		}
		if (null == pan) {
			return;
		}
		if (RuntimeServices.EqualityOperator(pan.Skill, null)) {
			return;
		}
		if( ! GearManager.Instance().CanMount(GearData.Instance().CurrentArm, pan.Skill, mDragedItem.Id ) )
		{
			ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, StoneItem.ItemType.Scroll);
			self_.ShowCantEquipTips( GearEquipment.CantEquipCondition.CANNOT_MOUNT );
			self_.Add(mDragedItem.Id, 1);	
			self_.DestroyDragedItem();
		}
		else
		{
			ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, StoneItem.ItemType.Mount);
			// Drop returns the id of the stone it removed, or -1 when the slot was empty; a
			// removed stone returns to inventory before the new one is mounted and saved.
			int replacedId = pan.Drop();
			if (-1 != replacedId) {
				self_.Add(replacedId, 1);
			}
			pan.Mount(mDragedItem.Id, mDragedItem.Count);
			self_.Save();
			self_.DestroyDragedItem();
		}
	}
	
	private void OnPanelReleaseTran(StonePanel pan)
	{
		
	}
	
	private void OnPanelMove(StonePanel pan)
	{
		
	}

	/// <summary>
	/// HideTip returns true when it closed a tip, so clicks toggle: the first click opens the skill
	/// tip, the next one closes it.
	/// </summary>
	private void OnPanelClick(StonePanel pan)
	{
		GearSkillEnhancement self_ = this;
		if (null == pan) {
			return;
		}
		if (RuntimeServices.EqualityOperator(pan.Skill, null)) {
			return;
		}
		if (!self_.HideTip()) {
			tip.TheArm = GearData.Instance().CurrentArm;
			tip.Skill = pan.Skill;
			self_.ShowTip(pan);
		}
	}

	private void OnArmItemLongPress()
	{
	}
	
	/// <summary>
	/// Refreshes the screen as on selection, then registers the arm information item for gestures.
	/// </summary>
	public override void OnPush(object param)
	{
		base.OnPush(param);
		OnSelect();
		GestureManager.Instance().RegistTouchable(this.armInformationItem);
	}
	
	public override void OnInActive()
	{
		GearSkillEnhancement self_ = this;
		self_.HideTip();
		stoneSelect.Stop();
	}
	
	/// <summary>
	/// Unregisters the touchables added in Init and InitArcControl, detaches from GearData and
	/// clears the list.
	/// </summary>
	public override void OnPopOver()
	{
		transition.OnPopOver();
		GestureManager.Instance().RemoveTouchable(this);
		GestureManager.Instance().RemoveTouchable(stonesView);
		GestureManager.Instance().RemoveTouchable(arcSelectControl);
		GearData.Instance().RemoveArmListener(this);
		stonesView.Clear();
		transition.OnPopOver();
		mount.OnPopOver();
	}

	public ArmSkillTip tip;
	
	public KnightInfoEquipItem armInformationItem;
	
	public Button forwardButton;
	public Button backwardButton;
	private KnightTransition transition;
	/// <summary>
	/// False from Begin until the transition finishes; DrawMount hides the skill panels meanwhile.
	/// </summary>
	private bool canShowPanel;
	
	private void InitTransition()
	{
		transition = new KnightTransition();
		transition.OnTransitionFinish = OnFinish;
		canShowPanel = true;
		transition.Init();
		forwardButton.OnClick = ForwardClick;
		backwardButton.OnClick = BackwardClick;
		forwardButton.alphaEnable = true;
		backwardButton.alphaEnable = true;
		forwardButton.alpha = 1.0f;
		backwardButton.alpha = 1.0f;
	}
	
	/// <summary>
	/// Refuses while a stone is dragged or a transition runs. Builds UIData for the previous,
	/// current and next arms, using null where an arm is missing.
	/// </summary>
	private void Begin()
	{
		// 指引时，禁屏
		if(ServiceLocator.GetNewFteMgr().IsForbidMenuEvent) return;
		
		if (null != this.mDragedItem) {
			return;
		}
		if (transition.IsTransiting) {
			return;
		}
		Arm previousArm = GearData.Instance().PreviousArm;
		Arm nextArm = GearData.Instance().NextArm;
		Arm currentArm = GearData.Instance().CurrentArm;
		if (!transition.IsTransiting) {
			canShowPanel = false;
		}
		
		KnightInfoEquipItem.UIData previousData = null;
		if (!RuntimeServices.EqualityOperator(previousArm, null)) {
			previousData = new KnightInfoEquipItem.UIData(previousArm, KnightInfoEquipItem.VisitSourceType.Mount);
		}

		KnightInfoEquipItem.UIData currentData = null;
		if (!RuntimeServices.EqualityOperator(currentArm, null)) {
			currentData = new KnightInfoEquipItem.UIData(currentArm, KnightInfoEquipItem.VisitSourceType.Mount);
		}

		KnightInfoEquipItem.UIData nextData = null;
		if (!RuntimeServices.EqualityOperator(nextArm, null)) {
			nextData = new KnightInfoEquipItem.UIData(nextArm, KnightInfoEquipItem.VisitSourceType.Mount);
		}

		transition.Begin(mount, previousData, currentData, nextData);
	}
	
	private void Finish()
	{
		transition.Finish();
	}
	
	private void Finish(double destination)
	{
		transition.Finish(destination);
	}
	
	
	/// <summary>
	/// Does nothing when there is no next arm; otherwise starts a transition and finishes it toward
	/// destination 1, while BackwardClick uses -1.
	/// </summary>
	private void ForwardClick()
	{
		GearSkillEnhancement self_ = this;
		if (RuntimeServices.EqualityOperator(GearData.Instance().NextArm, null)) {
			return;
		}
		self_.Begin();
		self_.Finish(1f);
	}
	
	private void BackwardClick()
	{
		GearSkillEnhancement self_ = this;
		if (RuntimeServices.EqualityOperator(GearData.Instance().PreviousArm, null)) {
			return;
		}
		self_.Begin();
		self_.Finish(-1f);
	}
	
	/// <summary>
	/// Dims a button to alpha 0.2 when no arm lies in its direction, and reloads the panels for the
	/// current arm.
	/// </summary>
	private void TransitionOnArmChanged()
	{
		if (RuntimeServices.EqualityOperator(GearData.Instance().NextArm, null)) {
			forwardButton.alpha = 0.2f;
		} else {
			forwardButton.alpha = 1.0f;
		}
		if (RuntimeServices.EqualityOperator(GearData.Instance().PreviousArm, null)) {
			backwardButton.alpha = 0.2f;
		} else {
			backwardButton.alpha = 1.0f;
		}
		mount.SetPanels(GearData.Instance().CurrentArm);
	}

	/// <summary>
	/// Side -1 shifts to the previous arm and side 1 to the next one; any other value keeps the
	/// arm. Panels are shown again and the info item is refreshed either way.
	/// </summary>
	private void OnFinish(int side)
	{
		canShowPanel = true;
		if (-1 == side) {
			GearData.Instance().ShiftPreviousArm();
		}
		if (1 == side) {
			GearData.Instance().ShiftNextArm();
		}
		armInformationItem.VisitSource = KnightInfoEquipItem.VisitSourceType.Mount;
		armInformationItem.Data = GearData.Instance().CurrentArm;
	}
	
	private void UpdateTransition()
	{
		transition.Update();
	}
	
	private void DrawTransition()
	{
		transition.Draw();
		forwardButton.Draw();
		backwardButton.Draw();
	}
	
	/// <summary>
	/// During a drag the slide input only finishes the transition, so the arm cannot change under
	/// the dragged stone.
	/// </summary>
	private void InputCurrent()
	{
		GearSkillEnhancement self_ = this;
		if (null != this.mDragedItem) {
			self_.Finish();
			return;
		}
		transition.InputCurrent();
	}

	GearTimer netTimer;
	
	/// <summary>
	/// Periodic timer started with Constant.Gear.NetInterval; it is advanced in UpdateNet and
	/// stopped in OnPop.
	/// </summary>
	private void InitNet()
	{
		netTimer = new GearTimer();
		netTimer.Init();
		netTimer.OnTime = new CallableAction(OnTime);
		netTimer.Begin(Constant.Gear.NetInterval, null);
	}
	
	private void OnTime()
	{
	}

	private void UpdateNet()
	{
		netTimer.Update();
	}
	
	public override void OnPop()
	{
		netTimer.Stop();
	}
	
	/// <summary>
	/// Queues the current arm's mounted stones for sending through GearNet.
	/// </summary>
	private void Save()
	{
		GearNet.Instance().EnMountQueue(GearData.Instance().CurrentArm);
	}
	
	/// <summary>
	/// Reloads panels, the info item and the button alphas for the new arm. The title key is
	/// "gearName.g" followed by the new arm's GDSID, so n has to be non-null.
	/// </summary>
	public virtual void OnCurrentArmChanged(Arm o, Arm n)
	{
		GearSkillEnhancement self_ = this;
		mount.SetPanels(n);
		if (null != armInformationItem) {
			armInformationItem.VisitSource = KnightInfoEquipItem.VisitSourceType.Mount;
			armInformationItem.Data = GearData.Instance().CurrentArm;
		}
		self_.TransitionOnArmChanged();
		OnSetTitle.Call(new object[]{ fortress.Data.getArString("gearName.g" + n.GDSID) });
	}
	
	public virtual void OnExperenceChanged(int o, int n)
	{
		
	}

	public Label scrollBackground;
	
	private void InitScrollBackground()
	{
		if (null == scrollBackground) {
			return;
		}
		scrollBackground.useTile = true;
		scrollBackground.tile.spt = TextureMgr.instance().BackgroundSpt();
		scrollBackground.tile.name = "tool bar_bottom";
		scrollBackground.Init();		
	}
	
	/// <summary>
	/// With no current arm nothing is refreshed. Otherwise the help fade restarts, the mount panels
	/// are pushed and the selector reloads its current stone type.
	/// </summary>
	public override void OnSelect()
	{
		if (RuntimeServices.EqualityOperator(GearData.Instance().CurrentArm, null)) {
			return;
		}
		tipHelp.Begin();
		mount.OnPush(null);
		if (!RuntimeServices.EqualityOperator(stoneSelect, null)) {
			stoneSelect.SetStoneType(stoneSelect.CurrentType);
			stoneSelect.UpdateCurrent();
		}
		if (null != armInformationItem) {
			armInformationItem.VisitSource = KnightInfoEquipItem.VisitSourceType.Mount;
			armInformationItem.Data = GearData.Instance().CurrentArm;
		}
	}

	/// <summary>
	/// Fills min(skill count, panel count) panels; with 3 skills and 4 panels, panels 0 to 2 get a
	/// skill and panel 3 is left as it was.
	/// </summary>
	private void SetSkills(Arm arm)
	{
		if (RuntimeServices.EqualityOperator(arm, null)) {
			return;
		}
		int len;
		len = Mathf.Min(arm.Skills.Count, panels.get_length());
		for (int index = 0; (index < len); index++) {
			panels[index].Skill = arm.Skills[index];
			panels[index].Active = GearManager.Instance().IsReadyForMount(arm, arm.Skills[index]);
		}
	}
	
	public virtual void InitMount()
	{
		mount.item = armInformationItem;
		mount.panels = panels;
		mount.Init();
	}
	
	public MountPanel mount;
	
	public virtual void UpdateMount()
	{
		mount.Update();
	}
	
	public virtual void DrawMount()
	{
		if (canShowPanel) {
			mount.Draw();
		}
	}
	
	/// <summary>
	/// Undoes the marks set during a scroll-stone press: clears SkillActive and the compare text,
	/// hides the circle, then lets StonePanel rebuild its addition text.
	/// </summary>
	private void ResetPanelState()
	{
		Arm arm;
		arm = GearData.Instance().CurrentArm;
		if (!RuntimeServices.EqualityOperator(panels, null) && !RuntimeServices.EqualityOperator(arm, null)) {
			for (int index = 0; (index < panels.get_length()); index++) {
				panels[index].SkillActive = false;
				panels[index].addition.txt = string.Empty;
				panels[index].HideCircle();
				StonePanel.SetAdditionText(panels[index]);
			}
		}
	}

	public FlashLabel flash;
	
	/// <summary>
	/// Fades between 0.2 and 0.8 once over the bottom bar's rect using the 8-pixel bordered "kuang"
	/// texture, and starts hidden.
	/// </summary>
	private void InitFlash()
	{
		if (null == flash) {
			return;
		}
		flash.Init();
		flash.From = 0.2f;
		flash.To = 0.8f;
		flash.Times = 1;
		flash.Screenplay.OnPlayFinish = OnFlashFinish;
		flash.mystyle.normal.background = TextureMgr.instance().LoadTexture("kuang", TexturePath.GEAR);
		flash.rect = new Rect(scrollBackground.rect);
		flash.mystyle.border.left = 8;
		flash.mystyle.border.right = 8;
		flash.mystyle.border.top = 8;
		flash.mystyle.border.bottom = 8;
		Darken();
	}
	
	public virtual void Hilighten()
	{
		if (null == flash) {
			return;
		}
		flash.SetVisible(true);
		flash.Begin();
	}
	
	public virtual void Darken()
	{
		if (null == flash) {
			return;
		}
		flash.SetVisible(false);
	}
	
	/// <summary>
	/// When the flash ends the selector is reset and reloaded, and hiding the flash lets gestures
	/// through IsGestureValid again.
	/// </summary>
	private void OnFlashFinish()
	{
		if (!RuntimeServices.EqualityOperator(stoneSelect, null)) {
			stoneSelect.Reset = true;
			stoneSelect.UpdateCurrent();
		}
		Darken();
	}
	
	private void UpdateFlash()
	{
		if (null == flash) {
			return;
		}
		flash.Update();
	}
	
	private void DrawFlash()
	{
		if (null == flash) {
			return;
		}
		flash.Draw();
	}
	
	public InfoTipsBar cannotEquipTips;

	private StonePanel currentPanel;
	
	/// <summary>
	/// Not shown while IsDoingFte is set; remembers and highlights the panel so HideTip can darken
	/// it.
	/// </summary>
	private void ShowTip(StonePanel panel)
	{
		if ( ServiceLocator.GetNewFteMgr().IsDoingFte ) return;
		if (null == tip) {
			return;
		}
		tip.Show();
		if (null != panel) {
			currentPanel = panel;
			currentPanel.Hilighten();
		}
	}
	
	/// <summary>
	/// Always darkens and forgets the current panel. It closes the skill tip if open, otherwise the
	/// cannot-equip bar, and reports whether anything closed. With no tip it returns false without
	/// checking the bar.
	/// </summary>
	private bool HideTip()
	{
		if (null != currentPanel) {
			currentPanel.Darken();
		}
		currentPanel = null;
		if (null == tip) {
			return false;
		}
		if (tip.IsShow()) {
			tip.Hide();
			return true;
		}
		if (cannotEquipTips.IsShow()) {
			cannotEquipTips.Hide();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the condition to a text key, falling back to the knights-outside text, and shows the
	/// bar with StopTime 1.
	/// </summary>
	private void ShowCantEquipTips( GearEquipment.CantEquipCondition condition )
	{
		string textKey = "Gear.KnightsOutside";
		switch( condition )
		{
		case GearEquipment.CantEquipCondition.KNIGHT_OUTSIDE: textKey = "Gear.KnightsOutside"; break;
		case GearEquipment.CantEquipCondition.KNIGHT_LV_NOT_MET: textKey = "Gear.KnightsLvNotMet"; break;
		case GearEquipment.CantEquipCondition.CANNOT_MOUNT: textKey = "Gear.EquipmentInactiveDesc"; break;
		}
		cannotEquipTips.StopTime = 1f;
		cannotEquipTips.setInfoContent(fortress.Data.getArString(textKey));
		cannotEquipTips.Show();
	}
	
	GearTimer timer;
	
	private void InitTimer()
	{
		timer = new GearTimer();
		timer.Init();
		timer.OnTime = new DelegateCallable(new Action<int, object>(OnTime));
	}

	/// <summary>
	/// Ignores non-positive ticks; the first positive one freezes the list and stops the timer.
	/// </summary>
	private void OnTime(int t, object p)
	{
		if (t <= 0) {
			return;
		}
		stonesView.updateable = false;
		timer.Stop();
	}

	private void UpdateTimer()
	{
		timer.Update();
	}
	
	public FlashLabel tipHelp;
	
	/// <summary>
	/// Fades alpha from 0 to 1 once with the shown Accelerate value; it starts invisible until
	/// OnSelect calls Begin.
	/// </summary>
	private void InitHelp()
	{
		tipHelp.Init();
		tipHelp.From = 0;
		tipHelp.To = 1;
		tipHelp.Times = 1;
		tipHelp.Accelerate = 0.19634955f;
		tipHelp.txt = fortress.Data.getArString("Gear.EmbedTip");
		tipHelp.alphaEnable = true;
		tipHelp.alpha = 0;
	}
	
	private void UpdateHelp()
	{
		tipHelp.Update();
	}
	
	private void DrawHelp()
	{
		tipHelp.Draw();
	}
	
}
