/*
 * Runs a gear-equipment tab in which arms are moved between a scrolling list and the current
 * knight's slots, and the player swipes between knights. Init wires the subcomponents and
 * registers them with GestureManager, Update and Draw pass each frame on to them, and OnPopOver
 * undoes the registrations. OnGesture sends each gesture to item, list, window and occupied-area
 * handlers. A long press creates mDragedItem, moves follow the pointer, and a release starts a
 * line animation whose finish callbacks call GearManager's PutArm or RemoveArm and then save
 * through GearNet. Knight switching runs through KnightTransition and GearData's current-knight
 * listener, and the drag state is shared across handlers through mDragedItem, isAnimated, canItem
 * and eventTime.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using fortress;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GearEquipment : TabContentUIObject
    , ITouchable, GestureReceiver
{
	public Label[] armDrawLabels;
    public KnightPanel panel;
	public Label photoFrame;
	public Label flowerLeftBottom;
	public Label flowerRightTop;
	private Rotate m_rotate;
    public Label scrollBackground;
    public Label scrollUpTiao;
    public InfoTipsBar cannotEquipTips;
    public Label bottomleftEdge;
    public Label bottomrightEdge;
    public Label maskForRenderTex;

    public Label rareTxt;
    /// <summary>
    /// Per-category tile sizes, indexed by Category - 1, which set the width and height of the slot
    /// rect that a put animation flies to.
    /// </summary>
    public Vector2[] TileRects;
    /// <summary>
    /// Per-category held sizes, indexed by Category - 1, used only when a drag starts from a knight
    /// slot; drags from the list use 140 by 140.
    /// </summary>
    public Vector2[] OnHoldTileRects;
    /// <summary>
    /// OnSpeed and OnAcc go into the put animation started by OnLongRelease; OffSpeed and OffAcc go
    /// into the one started by OnOnlyWindowRelease.
    /// </summary>
    public float OnSpeed = 4;
    public float OnAcc = 5;
    public float OffSpeed = 5;
    public float OffAcc = 6;
    /// <summary>
    /// List item whose icon is hidden while its arm is dragged, so the cancel paths can show the
    /// icon again.
    /// </summary>
    private GearScrollViewItem curChoosenItem;
    /// <summary>
    /// Blocks OnOpenCatagory while true; here it is only ever set to false, in Init.
    /// </summary>
    private bool isPlayingCategoryAnim;
	/// <summary>
	/// Passed to ShowCantEquipTips to pick the text key; CANNOT_MOUNT has no case there, so it
	/// keeps the default key set before the switch.
	/// </summary>
	[System.Serializable]
	public enum CantEquipCondition
	{
		KNIGHT_OUTSIDE = 0,
		KNIGHT_LV_NOT_MET = 1,
		CANNOT_MOUNT = 2,
	}
	/// <summary>
	/// Handed to the panel in InitPanel.
	/// </summary>
	public Rect[] KnightArmDestinations;
	/// <summary>
	/// Fires OnTime every Constant.Gear.NetInterval. It only advances through UpdateNet, so it runs
	/// only while Update is being called.
	/// </summary>
	GearTimer netTimer;
	public GearInformationTip tip;
	GearArmTip gearTip;
    /// <summary>
    /// tipItem is the highlighted item for the open tip and stays set after hiding; showItem is
    /// cleared by HideTip and lets OnShortPressed tell a repeat tap from a new one.
    /// </summary>
    GearScrollViewItem tipItem;
    GearArmSelect armSelect;

    public ArcSelectControl arcSelectControl;
    public Label CurrentItem;
    public ScrollList weaponsView;
	System.Collections.Generic.List<Arm> arms;
	/// <summary>
	/// Touch area above the scroll background; slide gestures on it drive knight swipes through
	/// OnOcupied.
	/// </summary>
	OcupiedTouchable ocupied;
    GearScrollViewItem showItem;
    public Button sequenceButton;
    public Button sortButton;
    GearArmSort armSort;
    public Button forwardButton;
    public Button backwardButton;

	/// <summary>
	/// The order matters: InitSequenceButton creates armSort before InitArcControl reads
	/// armSort.SortFunction, and InitOcupied must run before ocupied is registered below.
	/// </summary>
	public override void Init()
	{
        putLineAnimation = null;
        removeLineAnimation = null;
        InitSequenceButton();
		InitButton();
		InitWeaponsView();
		InitArcControl();
		InitPanel();
		InitTip();
		InitAbsoluteRect();
		InitData();
		InitTransition();
		InitNet();
        InitFlash();
        InitSkillButton();
        InitPhotoFrames();
		InitOcupied();
		// The touchables and the receiver registered here are the ones that OnPopOver removes.
		GestureManager.Instance().RegistTouchable(arcSelectControl);
		GestureManager.Instance().RegistReceiver(this);
		GestureManager.Instance().RegistTouchable(this);
		GestureManager.Instance().RegistTouchable(weaponsView);
		GestureManager.Instance().RegistTouchable(ocupied);
		isAnimated = false;
        isPlayingCategoryAnim = false;
		InitTest();
	}
    void InitScrollBackground()
    {
        scrollBackground.useTile = true;
        scrollBackground.tile.spt = TextureMgr.instance().BackgroundSpt();
        scrollBackground.tile.name = "tool bar_bottom";
        scrollBackground.Init();
    }
	void InitPanel()
	{
		panel.Init();
		panel.KnightArmDestinations = KnightArmDestinations;
	}
	/// <summary>
	/// Only the top-right flower gets a Rotate effect; DrawPhotoFrames draws it through
	/// m_rotate.drawItems instead of flowerRightTop.Draw.
	/// </summary>
	void InitPhotoFrames()
	{
		photoFrame.Init();
		photoFrame.setBackground("double_deck", TextureType.PORTRAIT_BACKGROUND);
		flowerLeftBottom.Init();
		flowerLeftBottom.setBackground("corner_pattern", TextureType.PORTRAIT_BACKGROUND);
		flowerRightTop.Init();
		flowerRightTop.setBackground("corner_pattern", TextureType.PORTRAIT_BACKGROUND);
		m_rotate=new Rotate();
		m_rotate.init(flowerRightTop,2,0,0,180);
		m_rotate.playEffect();
	}
	void InitTest()
	{
	}
	void InitButton()
	{
        // The arrows run a full knight swipe at once through BackwardClick and ForwardClick.
        panel.leftArrow.OnClick = new Action(BackwardClick);
        panel.rightArrow.OnClick = new Action(ForwardClick);
        panel.leftArrow.alphaEnable = true;
        panel.rightArrow.alphaEnable = true;
	}

	void InitNet()
	{
		netTimer = new GearTimer();
		netTimer.Init();
		netTimer.OnTime = new CallableAction(OnTime);
		netTimer.Begin(Constant.Gear.NetInterval, null);
	}
	/// <summary>
	/// On each timer tick, queues the current knight and saves it.
	/// </summary>
	void OnTime()
	{
        Save(GearData.Instance().CurrentKnight);
	}
	void UpdateNet()
	{
		netTimer.Update();
	}
	/// <summary>
	/// Runs each frame. When the information tip is not visible, this tab and the GearMenu tab
	/// clicks are enabled again, which undoes what ShowTip disabled.
	/// </summary>
	public override void Update()
	{
        UpdateArcSelect();
        weaponsView.Update();
        UpdateTransition();
		UpdateNet();
        UpdateFlash();
        UpdateSkillButton();
        panel.Update();
        UpdateEventTime();
        cannotEquipTips.Update();
		if (mDragedItem != null)
            mDragedItem.Update();
        gearTip.Update();
        if (!tip.isVisible())
        {
            SetDisabled(false);
            var curMenu = MenuMgr.getInstance().GetCurMenu() as GearMenu;
            if (curMenu != null)
                curMenu.SetEnableTabClick(true);
        }
    }
	void InitTip()
	{
		gearTip = new GearArmTip();
		// Closing the information tip runs the same restore path as HideTip.
		tip.CloseFinish = new DelegateCallable(HideTip);
		gearTip.tip = tip;
		// Before the tip's Init, which hands it to the wear button.
		tip.PutOnGear = new DelegateCallable(EquipNow);
		gearTip.Init();
        tipItem = null;
        cannotEquipTips.Init();
        cannotEquipTips.setInfoContent(Data.getArString("Gear.KnightsOutside"));
    }
	void DrawTip()
	{
		gearTip.Draw();
        cannotEquipTips.Draw();
	}
	/// <summary>
	/// Does nothing while an FTE is running. It blocks this tab, menu tabs, panel detail clicks and
	/// arc touches, then shows the arm with comparison and highlights the tapped item; HideTip
	/// reverses these steps.
	/// </summary>
	void ShowTip(GearScrollViewItem item)
	{
        if (ServiceLocator.GetNewFteMgr().IsDoingFte)
            return;
        SetDisabled(true);
        var curMenu = MenuMgr.getInstance().GetCurMenu() as GearMenu;
        if (curMenu != null)
            curMenu.SetEnableTabClick(false);
        panel.CanClickDetail = false;
        arcSelectControl.DisableTouch = true;
        gearTip.SetIsShowCompare(true);
        gearTip.ShowTip(item.TheArm);
        tipItem = item;
        tipItem.Hilighten();
        showItem = item;
	}

    /// <summary>
    /// Switches an open tip to another item without disabling input again, and darkens the old item
    /// if it differs. Both paths return false.
    /// </summary>
    private bool ChangeTip(GearScrollViewItem item)
	{
        if (item == null)
        {
            return false;
        }
        if (tipItem != null && tipItem != item)
            tipItem.Darken();
        gearTip.SetIsShowCompare(true);
		gearTip.ChangeTip(item.TheArm);
        tipItem = item;
        tipItem.Hilighten();
        showItem = item;
		return false;
	}
	/// <summary>
	/// Input controls are restored whether or not anything was open. Returns true if it closed
	/// either the gear tip or the cannot-equip bar, and false if neither was showing.
	/// </summary>
	bool HideTip()
	{
        SetDisabled(false);
        var curMenu = MenuMgr.getInstance().GetCurMenu() as GearMenu;
        if (curMenu != null)
            curMenu.SetEnableTabClick(true);

        panel.CanClickDetail = true;
        arcSelectControl.DisableTouch = false;
		int ret;
		if( gearTip.IsShowTip() )
		{
			gearTip.CloseTip(); 
            if (tipItem != null)
                tipItem.Darken();
            showItem = null;
			ret = 1;
		}
        else if (cannotEquipTips.IsShow())
        {
            cannotEquipTips.Hide();
            ret = 1;
        }
        else
			ret = 0;
		return 0 != ret;
	}	
	/// <summary>
	/// While disabled, only Repaint events reach the body, so it still paints but its controls get
	/// no input events. DrawTip runs on every event so the tip stays usable. The dragged item is
	/// drawn last so it sits on top.
	/// </summary>
	public override int Draw ()
	{
        if( this.disabled == false || (this.disabled == true && Event.current.type == EventType.Repaint) )
        {
            DrawPhotoFrames();
            scrollBackground.Draw();
            panel.Draw();
            weaponsView.Draw();
            DrawInterface();
            DrawTransition();
            DrawSkillButton();
            DrawOcupied();
            scrollUpTiao.Draw();
            DrawArcSelect();
            bottomleftEdge.Draw();
            bottomrightEdge.Draw();
            maskForRenderTex.Draw();
            DrawSequenceButton();
            DrawFlash();
            DrawDragedItem();
        }
        DrawTip();
		return 0;
	}
	/// <summary>
	/// Starts the arc selector in the NotArmed state with the list and sort function attached;
	/// armSort must already exist.
	/// </summary>
	void InitArcControl()
	{
        armSelect = new GearArmSelect();
        armSelect.arcSelectControl = arcSelectControl;
        armSelect.weaponsView = this.weaponsView;
        armSelect.sortFunction = armSort.SortFunction;
        armSelect.OnSelect = OnArmSelect;
        armSelect.ArmsType = GearArmSelect.ArmsState.NotArmed;
        armSelect.ShowRedRect = true;
        arcSelectControl.sequenceButton = sequenceButton;
        arcSelectControl.CurrentItem = CurrentItem;
        armSelect.Init();
        armSelect.SetShowJewl(true);
	}
    /// <summary>
    /// The index is ignored; any selection makes armSelect rebuild its current list.
    /// </summary>
    void OnArmSelect(int index)
    {
        if (armSelect != null)
        {
            armSelect.Reset = true;
            armSelect.UpdateCurrent();
        }
    }
	void UpdateArcSelect()
	{
        if (armSelect != null)
            armSelect.Update();
	}
	void DrawArcSelect()
	{
        armSelect.Draw();
	}
	void InitData()
	{
		GearData.Instance().AddKnightListener(this);
	}
    /// <summary>
    /// Each push of the tab runs OnSelect again, which refreshes the list and the knight view.
    /// </summary>
    public override void OnPush(object param)
    {
        base.OnPush(param);
        OnSelect();
    }
	/// <summary>
	/// Returns false always.
	/// </summary>
	bool SetCurrentIndex(int index)
	{
		GearData.Instance().SetCurrentIndex(index);
		return false;
	}
    public override void OnInActive()
    {
        armSelect.Stop();
    }
    /// <summary>
    /// Listener callback registered in InitData. The outgoing knight is saved only when it is
    /// non-null and differs from the new one. Then the title, the swipe arrows and the list follow
    /// the new current knight.
    /// </summary>
    public virtual void OnCurrentKnightChanged(Knight o, Knight n)
    {
        if (o != null && o != n)
            Save(o);
		if( n != null )
            panel.TheKnight = n;
		SetMenuTitle();
		TransitionOnKnightChanged();
		ScrollOnCurrentKnightChanged(n);
    }
	/// <summary>
	/// Does nothing for a null knight.
	/// </summary>
	void ScrollOnCurrentKnightChanged(Knight knight)
	{
		if( knight == null ) return;
        armSelect.UpdateCurrent();
	}
	Knight CurrentKnight
	{
		get{
			return GearData.Instance().CurrentKnight;
		}
	}
	/// <summary>
	/// Passes one argument, a display name built from the knight's name and its city's order.
	/// </summary>
	void SetMenuTitle()
	{
		if( OnSetTitle != null )
        {
			OnSetTitle.Call(new object[] { GeneralHelper.getKnightShowName(this.CurrentKnight.Name, 
                GameMain.instance().getCityOrderWithCityId(CurrentKnight.CityID)) });
        }
	}
	/// <summary>
	/// Removes every registration made in Init and clears the callbacks wired between armSelect,
	/// arcSelectControl and this tab. It also destroys any drag in progress and stops listening for
	/// knight changes.
	/// </summary>
	public override void OnPopOver()
	{		
        tip.OnClear();
		flash.mystyle.normal.background = null;
		GestureManager.Instance().RemoveTouchable(arcSelectControl);
		GestureManager.Instance().RemoveReceiver(this);
		GestureManager.Instance().RemoveTouchable(this);
		GestureManager.Instance().RemoveTouchable(weaponsView);
		GestureManager.Instance().RemoveTouchable(ocupied);
		GestureManager.Instance().RemoveTouchable(ocupied);
        if (armSelect != null)
        {
            armSelect.OnPopOver();
            armSelect.arcSelectControl = null;
            armSelect.weaponsView = null;
            armSelect.sortFunction = null;
            armSelect.OnSelect = null;
        }
        if (arcSelectControl)
        {
            arcSelectControl.sequenceButton = null;
            arcSelectControl.CurrentItem = null;
        }
		transition.OnPopOver();
        gearTip.OnPopOver();
		weaponsView.Clear();
        if (mDragedItem != null)
            DestroyDragedItem();
        GearData.Instance().RemoveKnightListener(this);
    }
	/// <summary>
	/// Tags the shared template item as Scroll so the list's items start as list entries, and
	/// allows long presses again.
	/// </summary>
	void InitWeaponsView()
	{
		this.weaponsView.SetZOrder(1);
		GearScrollViewItem.Tag tag = new GearScrollViewItem.Tag();
		tag.type = GearScrollViewItem.ItemType.Scroll;
		GearItems.Instance().item.tagItem = tag;
		GearItems.Instance().item.Init();
		this.weaponsView.Init(GearItems.Instance().item);
		canItem = true;
	}
	/// <summary>
	/// Add and Remove both just rebuild armSelect's current list.
	/// </summary>
	void Add()
	{
		Refresh();
	}
	void Remove()
	{
		Refresh();
	}
	void Refresh()
	{
        armSelect.UpdateCurrent();
	}
	void Clear()
	{
		this.weaponsView.Clear();
	}
	/// <summary>
	/// Sort button handler: changes the sort order, rebuilds the list from the start, and hides the
	/// flash 0.3 seconds later by calling Darken by name through Invoke.
	/// </summary>
	void OnDirectSequence()
	{
		armSort.OnSequenceClick();
        if (armSelect != null)
        {
            armSelect.Reset = true;
            armSelect.UpdateCurrent();
        }
        Invoke("Darken", 0.3f);
	}
	/// <summary>
	/// Sequence button handler: plays the arc category animation unless isPlayingCategoryAnim is
	/// set.
	/// </summary>
	void OnOpenCatagory()
	{
		if (isPlayingCategoryAnim)
            return;
		this.arcSelectControl.StartAnim();
	}
	/// <summary>
	/// Only a long release counts here; it is handled as a drop on the window.
	/// </summary>
	void OnSequence(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		if (GestureManager.GestureEventType.LongRelease == type)
        {
            OnOnlyWindowRelease();
        }
	}
	/// <summary>
	/// Slide events drive the knight swipe. Long move and long release only matter while an item is
	/// being dragged.
	/// </summary>
	void OnArc(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		if (GestureManager.GestureEventType.SlideMove == type)
			InputCurrent();
		else if (GestureManager.GestureEventType.SlideOver == type)
			Finish();
		if (mDragedItem == null)
			return;
		if (GestureManager.GestureEventType.LongMove == type)
			OnLongMove();
		else if (GestureManager.GestureEventType.LongRelease == type)
			OnOnlyWindowRelease();
	}
	/// <summary>
	/// Covers the tab's full width and its height minus the scroll background. For example, a 640
	/// by 960 tab with a 200-high background gives (0, 0, 640, 760).
	/// </summary>
	private void InitOcupied()
	{
		ocupied = new OcupiedTouchable();
		ocupied.rect = new Rect(0, 0, 
		                        this.rect.width, 
		                        this.rect.height - scrollBackground.rect.height);
		ocupied.SetZOrder(1);
		ocupied.SetName("ocupied");
	}
	void DrawOcupied()
	{
		ocupied.Draw();
	}
	/// <summary>
	/// Reacts only to the touchable named "ocupied": a slide press starts a knight swipe, a slide
	/// move feeds it and a slide over ends it.
	/// </summary>
	void OnOcupied(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		OcupiedTouchable ocupied = null;
		ocupied = item as OcupiedTouchable;
		if (ocupied == null)
			return;
		if (ocupied.GetName() != "ocupied")
			return;
		if (type == GestureManager.GestureEventType.SlidePress)
			Begin();
		else if (type == GestureManager.GestureEventType.SlideMove)
			InputCurrent();
		else if (type == GestureManager.GestureEventType.SlideOver)
			Finish();
	}
	/// <summary>
	/// While the FTE forbids menu events, only items whose arm has belongFteId above 0 respond. A
	/// long release also lets the list update again, and long moves are left to the window and list
	/// handlers.
	/// </summary>
	void OnItem(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		GearScrollViewItem done = null;
        done = (item as GearScrollViewItem);
		if (done == null)
			return;
        if (ServiceLocator.GetNewFteMgr().IsForbidMenuEvent && done.TheArm.belongFteId <= 0)
            return;
		if (type == GestureManager.GestureEventType.LongPress)
			OnLongPress(done);
		else if (type == GestureManager.GestureEventType.LongRelease) {
			OnLongRelease(done);
            weaponsView.updateable = true;
		}
		else if (type == GestureManager.GestureEventType.LongMove)
			return;
		else if (type == GestureManager.GestureEventType.Clicked)
			OnShortPressed(done);
		else if (type == GestureManager.GestureEventType.DoubleClicked)
			OnDoubleClick(done);
	}
	/// <summary>
	/// Sliding the list clears canItem so a long press during a scroll cannot start a drag;
	/// SlideOver allows it again. On a long release, OnScrollRelease runs first; if it keeps the
	/// drag, OnOnlyWindowRelease then animates it.
	/// </summary>
	void OnScroll(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		ScrollList slist = null;
		slist = item as ScrollList;
		if (slist == null)
			return;
		if (type == GestureManager.GestureEventType.LongRelease)
		{
			OnScrollRelease();
			OnOnlyWindowRelease();
		}
		else if (type == GestureManager.GestureEventType.LongMove)
		{
			OnLongMove();
		}
		else if (type == GestureManager.GestureEventType.SlidePress)
			canItem = false;
		else if (type == GestureManager.GestureEventType.SlideMove)
			canItem = false;
		else if (type == GestureManager.GestureEventType.SlideOver)
		{
			canItem = true;
			weaponsView.updateable = true;
		}
	}
	/// <summary>
	/// Ignored while any tip is open. Long press and long move call handlers that do nothing.
	/// </summary>
	void OnOnlyWindow(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		GearEquipment g = null;
		g = item as GearEquipment;
		if (g == null)
			return;
		if (gearTip.IsShowTip() || cannotEquipTips.IsShow())
			return;
		if (type == GestureManager.GestureEventType.LongPress)
			OnOnlyWindowLongPress();
		else if ( type == GestureManager.GestureEventType.LongRelease )
			OnOnlyWindowRelease();
		else if ( type == GestureManager.GestureEventType.LongMove )
			OnOnlyWindowMove();
	}
	/// <summary>
	/// A long release over the window goes to OnWindowRelease, a long move drags the item, and
	/// slide events drive the knight swipe.
	/// </summary>
	void OnWindow(GestureManager.GestureEventType type, ITouchable item, System.Object time)
	{
		GearEquipment g = null;
		g = item as GearEquipment;
		if (g == null)
			return;
		if (type == GestureManager.GestureEventType.LongPress)
			return;
		else if (type == GestureManager.GestureEventType.LongRelease)
			OnWindowRelease();
		else if (type == GestureManager.GestureEventType.LongMove)
			OnLongMove();
		else if ( type == GestureManager.GestureEventType.Clicked )
			return;
		else if ( type == GestureManager.GestureEventType.DoubleClicked )
			return;
		else if ( type == GestureManager.GestureEventType.SlideMove )
			InputCurrent();
		else if ( type == GestureManager.GestureEventType.SlideOver )
			Finish();
	}

    /// <summary>
    /// Gestures are refused while the flash label is missing or visible, that is during the
    /// highlight after a sort change or a category switch.
    /// </summary>
    private bool IsGestureValid()
    {
        if (flash == null || flash.isVisible())
            return false;
        return true;
    }

    /// <summary>
    /// Only handled while GearMenu is the top menu. eventTime is reset before the validity check. A
    /// KnightInformationPopMenu anywhere in the list stops everything. The "seq" touchable and the
    /// arc control are handled alone and return before OnAction. OnItem gets only the first
    /// touchable that reaches it. OnOnlyWindow runs only for one touchable, or two where one is
    /// "ocupied". Each touchable goes to the window, list and occupied handlers, which ignore what
    /// they don't match.
    /// </summary>
    public virtual void OnGesture(GestureManager.GestureEventType type, System.Collections.Generic.List<ITouchable> touchables, 
        System.Object time)
	{
        if(MenuMgr.instance.Top()==null)
            return;
        if (MenuMgr.instance.Top().GetMenuName() != "GearMenu")
            return;
        eventTime = 0;
		if (!IsGestureValid())
			return;
        if (touchables == null)
            return;
        if (touchables.Count <= 0)
            return;
        bool setitem = true;
		ArcSelectControl arc = null;
        foreach (ITouchable item in touchables)
		{
			KnightInformationPopMenu tb = null;
			tb = item as KnightInformationPopMenu;
			if (tb != null)
				return;
			if (item.GetName() == "seq")
			{
				OnSequence(type, item, time);
				return;
			}
			arc = item as ArcSelectControl;
			if (null != arc)
			{
				OnArc(type, item, time);
				return;
			} 
			if (setitem)
			{
				OnItem(type, item, time);
				setitem = false;
			}
			if ((touchables.Count == 1))
			{
				OnOnlyWindow (type, item, time);
			}else if ((touchables.Count == 2))
			{
				if ((touchables [0].GetName () == "ocupied") || (touchables [1].GetName () == "ocupied")) {
					OnOnlyWindow (type, item, time);
				}
			}
			OnWindow(type, item, time);
			OnScroll(type, item, time);
			OnOcupied(type, item, time);
		}
        OnAction(type, time);
    }
    /// <summary>
    /// Runs once per gesture after the loop. SlideOver also allows long presses and list updates
    /// again.
    /// </summary>
    public virtual void OnAction(GestureManager.GestureEventType type, System.Object time)
    {
        if (GestureManager.GestureEventType.SlideOver == type)
        {
            Finish();
            canItem = true;
            weaponsView.updateable = true;
        }
        else if (GestureManager.GestureEventType.SlideMove == type)
            InputCurrent();
    }
    /// <summary>
    /// Holds the delegate wrapped by a DelegateCallable, or null when Activated is not one;
    /// DrawInterface calls it with this tab on each draw.
    /// </summary>
    MulticastDelegate receiverActivated;
    public virtual void SetReceiverActiveFunction(ICallable Activated)
    {
        receiverActivated = (Activated as DelegateCallable)?.Target;
    }
    /// <summary>
    /// If at least one second has passed since the last gesture and no line animation is running,
    /// the drag is dropped and the list rebuilt. When there is no drag, isAnimated is reset.
    /// </summary>
    void DrawDragedItem()
    {
        if (mDragedItem != null)
        {
            float alpha = GUI.color.a;
            mDragedItem.Draw();
            if (eventTime >= 1 && !isAnimated)
            {
                DestroyDragedItem();
                Refresh();
            }
        }
        else
            isAnimated = false;
    }
    /// <summary>
    /// Does nothing when no drag exists; otherwise it releases the item and clears the reference.
    /// </summary>
    void DestroyDragedItem()
    {
        if (mDragedItem == null)
            return;
        mDragedItem.OnPopOver();
        mDragedItem = null;
    }
    /// <summary>
    /// canItem gates long presses during list scrolling; lastr keeps the dragged rect from the
    /// first put stage so it can be restored later; isAnimated is true from LineAnimate until a
    /// finish handler clears it, and blocks new presses, moves and releases.
    /// </summary>
    bool canItem = true;
    LineGUIAnimation putLineAnimation;
    LineGUIAnimation putScaleLineAnimation;
    LineGUIAnimation removeLineAnimation;
    GearScrollViewItem mDragedItem;
    Rect lastr;
    Rect stabler;
    bool isAnimated;
    /// <summary>
    /// Returns null and starts nothing if there is no drag, no arm, or the category is not valid;
    /// the lineAnimation argument is only overwritten. The three move components are passed to
    /// Start. Callers use x = 0 and either the configured speed and acceleration pairs or fixed
    /// values such as 4 and 2.4.
    /// </summary>
    LineGUIAnimation LineAnimate(LineGUIAnimation lineAnimation, Rect to, ICallable
        OnLineFinish, Vector3 move)
    {
        if (mDragedItem == null)
            return null;
        if (mDragedItem.TheArm == null)
            return null;
        if (!mDragedItem.TheArm.IsValidCategory())
            return null;

        var temp1 = move.x;
        var temp2 = move.y;
        var temp3 = move.z;
        var form = new Rect(mDragedItem.rect);
        var temp = mDragedItem;
        lineAnimation = GUIAnimationManager.Instance().CreateLineAnimation(
            OnLineFinish, form, to, temp);
        lineAnimation.SetDefault(true);
        lineAnimation.From = form;
        lineAnimation.To = to;
        lineAnimation.TheObject = temp;
        GUIAnimationManager.Instance().Start(lineAnimation, temp1, temp2, temp3);
        isAnimated = true;
        return lineAnimation;
    }
	/// <summary>
	/// First put stage done: shrinks the item to a zero-size rect at its own centre. For example,
	/// (100, 200, 80, 60) becomes (140, 230, 0, 0). It chains to OnLinePutFinish2 and moves the
	/// panel's slot animation on.
	/// </summary>
	void OnLinePutFinish()
	{
		if (mDragedItem == null)
			return;
		if (CurrentKnight == null)
			return;
		lastr = mDragedItem.rect;
        Rect r = new Rect();
        r.x = lastr.x + lastr.width / 2;
        r.y = lastr.y + lastr.height / 2;
        r.width = 0;
        r.height = 0;
        putLineAnimation = LineAnimate(putLineAnimation, r, new ActionCallable(OnLinePutFinish2), new Vector3(0, 6, 4));
        panel.Step2NextSlotAnim();
	}
	void OnLinePutFinish2()
	{
		if (mDragedItem == null)
			return;
		if (CurrentKnight == null)
			return;
        // Category is 1-based here, like TileRects. The slot's centre is computed as a zero-size
        // rect.
        Rect r = panel.Destinations[mDragedItem.TheArm.Category - 1];
        r.x = r.x + r.width / 2;
        r.y = r.y + r.height / 2;
        r.width = 0;
        r.height = 0;
        stabler = r;
        panel.Step3NextSlotAnim(mDragedItem);
        // Waits 1.5 times the panel's flashTimeScaleW before committing the change in stage three,
        // called by name.
        Invoke("OnLinePutFinish3", panel.flashTimeScaleW * 1.5f);
	}
	/// <summary>
	/// Commits the equip: removes any arm already in that category, puts the dragged arm on the
	/// knight and rebuilds the list. A displaced arm gets a new move item at lastr, which
	/// OnLineRemoveAfterPutFinish saves, traces as a Move drop and destroys at once, with no
	/// animation.
	/// </summary>
	void OnLinePutFinish3()
	{
		if (mDragedItem == null)
			return;
		if (CurrentKnight == null)
			return;
		Save(CurrentKnight);
		isAnimated = false;
        panel.FlashShow = false;
		Arm previousArm = CurrentKnight.GetArm(mDragedItem.TheArm.Category);
		if (previousArm != null)
			GearManager.Instance().RemoveArm(previousArm, CurrentKnight.KnightID);
		GearManager.Instance().PutArm(mDragedItem.TheArm, CurrentKnight.KnightID);
		Remove();
		mDragedItem.rect = lastr;
        ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, GearScrollViewItem.ItemType.Knight);
        Rect rect = lastr;
        DestroyDragedItem();
        if (previousArm != null)
        {
            mDragedItem = GearItems.Instance().CreateMoveArmItem(previousArm);
            mDragedItem.rect = rect;
            OnLineRemoveAfterPutFinish();
            if (curChoosenItem != null)
                curChoosenItem.ShowIcon = true;
        }
    }
    
	/// <summary>
	/// Called from the tip's wear button with an Arm. The arm in the same category is removed
	/// first. The new arm is put on unless the removed one has the same PlayerID, so wearing an arm
	/// that is already worn takes it off. Afterwards every list item is darkened.
	/// </summary>
	public virtual void EquipNow(System.Object param)
	{
		Arm theArm = param as Arm;
		Arm arm0 = CurrentKnight.GetArm(theArm.Category);
		if (arm0 != null)
			GearManager.Instance().RemoveArm(arm0, CurrentKnight.KnightID);
		if (arm0 == null 
		    || (arm0 != null && arm0.PlayerID != theArm.PlayerID))
			GearManager.Instance().PutArm(theArm, CurrentKnight.KnightID);
		Remove();
        gearTip.UpdateTip(theArm);
        HideTip();
        MenuMgr.instance.sendNotification("UpdateKnightInfo", null);
		UnityScript.Lang.Array weaponItems = this.weaponsView.Items;
        
        if (weaponItems != null && weaponItems.length > 0)
		{
			GearScrollViewItem item = null;
			for( int i=0;i<weaponItems.length;++i){
				item = weaponItems[i] as GearScrollViewItem;
				if( item == null ) {
					continue;
				}
				item.Darken();
			}
        }
    }
	/// <summary>
	/// Ends a return-to-list animation: saves, traces a drop onto the list and rebuilds it. If the
	/// arm's category is not the one shown, the selector switches to it and flashes.
	/// </summary>
	void OnLineRemoveFinish()
	{
        if (mDragedItem == null)
            return;
        if (CurrentKnight == null)
            return;
        Save(CurrentKnight);
		isAnimated = false;
		priv_doAdd(GearScrollViewItem.ItemType.Scroll);
        if( mDragedItem.TheArm.Category != armSelect.CurrentType )
		{
			armSelect.SetArmType(mDragedItem.TheArm.Category);
			Hilighten();
		}
		DestroyDragedItem();
	}
    /// <summary>
    /// Reports the drop target to the FTE manager, then rebuilds the list.
    /// </summary>
    void priv_doAdd(GearScrollViewItem.ItemType tgtPosition)
    {
        GearItems gi = GearItems.Instance();
        ServiceLocator.GetNewFteMgr().OnTraceDragDropDone(mDragedItem, tgtPosition);
        Add();
    }
	void OnLineRemoveAfterPutFinish()
	{
		if (mDragedItem == null)
			return;
		if (CurrentKnight == null)
			return;
		Save(CurrentKnight);
		isAnimated = false;
        priv_doAdd(GearScrollViewItem.ItemType.Move);
		DestroyDragedItem();
	}
	/// <summary>
	/// Starts a drag. The knight must have general status 1, or the outside tip shows, and
	/// CanPutArm must pass, or the level tip shows; both checks apply even when dragging off a
	/// knight. An arm from a knight slot is removed at once; a list item hides its icon and lights
	/// its target slot.
	/// </summary>
	void OnLongPress(GearScrollViewItem item)
	{
        if (!canItem)
            return;
		if (item == null)
			return;
		if (item.tagItem == null)
			return;
		if (item.tagItem.type == GearScrollViewItem.ItemType.Blank)
			return;
		if (isAnimated)
			return;
		if (transition.IsTransiting)
			return;
		if (gearTip.IsShowTip() || cannotEquipTips.IsShow())
			return;
		Vector2 onHoldRect = new Vector2();
		float sx = 0.6f;
		if (General.instance().getGeneralStatus(
		        GearData.Instance().CurrentKnight.CityID, 
		        GearData.Instance().CurrentKnight.KnightID) != 1)
		{
			ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
			return;
		}
		if (!GearManager.Instance().CanPutArm(item.TheArm, GearData.Instance().CurrentKnight))
		{
			ShowCantEquipTips(CantEquipCondition.KNIGHT_LV_NOT_MET);
			return;
		}
		if (item.tagItem.type == GearScrollViewItem.ItemType.Knight)
		{
			GearManager.Instance().RemoveArm(item.TheArm, CurrentKnight.KnightID);
			sx = 1;
			onHoldRect = OnHoldTileRects[(item.TheArm.Category - 1)];
		}
		else if (item.tagItem.type == GearScrollViewItem.ItemType.Scroll)
		{
			ShowHilightSlotAnim(item);
			Remove();
			sx = 0.6f;
			onHoldRect = new Vector2(140, 140);
			item.ShowIcon = false;
            curChoosenItem = item;
		}
        // Freezes list scrolling, then builds the move item 10 pixels higher with the held size.
        // It records where the drag came from and marks the item as Move before snapping it to the
        // pointer.
        this.weaponsView.updateable = false;
		mDragedItem = GearItems.Instance().CreateMoveArmItem(item.TheArm);
        mDragedItem.SetRect(new Rect(mDragedItem.rect.x, mDragedItem.rect.y - 10, onHoldRect.x, onHoldRect.y));
		mDragedItem.tagItem.sourceType = item.tagItem.type;
		mDragedItem.tagItem.type = GearScrollViewItem.ItemType.Move;
		OnLongMove();
	}

    void ShowHilightSlotAnim(GearScrollViewItem item)
    {
        panel.ShowHilightSlotAnim(item);
    }

    /// <summary>
    /// Release over another item. A knight's arm dropped on a different arm is removed and flown
    /// off toward (300, 1000). A list arm dropped on a blank or knight slot flies to its slot, and
    /// one dropped on a list item cancels. A knight arm released on itself does nothing here.
    /// </summary>
    void OnLongRelease(GearScrollViewItem item)
    {
        if (mDragedItem == null)
            return;
        if (item == null)
            return;
        if (mDragedItem.tagItem == null)
            return;
        if (mDragedItem == item)
            return;
        if (isAnimated)
            return;
        if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Knight
            && item.TheArm != mDragedItem.TheArm)
        {
            if (General.instance().getGeneralStatus(
            GearData.Instance().CurrentKnight.CityID,
            GearData.Instance().CurrentKnight.KnightID) != 1)
            {
                ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
                GearManager.Instance().RemoveArm(mDragedItem.TheArm, this.CurrentKnight.KnightID);
                DestroyDragedItem();
                return;
            }
            mDragedItem.GroupAlpha = true;
            GearManager.Instance().RemoveArm(mDragedItem.TheArm, this.CurrentKnight.KnightID);
            removeLineAnimation = LineAnimate(removeLineAnimation, new Rect(300, 1000, 10, 10), new ActionCallable(OnLineRemoveFinish),
                new Vector3(0, 4, 2.4f));
        }
        else
        {
            if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Scroll)
            {
                if (item.tagItem.type == GearScrollViewItem.ItemType.Blank
                    || item.tagItem.type == GearScrollViewItem.ItemType.Knight)
                {
                    if (General.instance().getGeneralStatus(
                    GearData.Instance().CurrentKnight.CityID,
                    GearData.Instance().CurrentKnight.KnightID) != 1)
                    {
                        ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
                        priv_doAdd(GearScrollViewItem.ItemType.Blank);
                        DestroyDragedItem();
                        return;
                    }
                    if (GearManager.Instance().CanPutArm(mDragedItem.TheArm, GearData.Instance().CurrentKnight))
                    {
                        // Centres a tile-sized rect on the slot in screen space. For example, slot
                        // (20, 30, 100, 100), panel at (10, 50) and tile 80 by 60 give (40, 100,
                        // 80, 60).
                        Rect r = panel.Destinations[mDragedItem.TheArm.Category - 1];
                        r.x = r.x + panel.rect.x;
                        r.y = r.y + panel.rect.y;
                        float w = TileRects[mDragedItem.TheArm.Category - 1].x;
                        float h = TileRects[mDragedItem.TheArm.Category - 1].y;
                        r.x = r.x + r.width / 2 - w / 2;
                        r.y = r.y + r.height / 2 - h / 2;
                        r.width = w;
                        r.height = h;
                        mDragedItem.GroupAlpha = true;
                        putLineAnimation = LineAnimate(putLineAnimation, r, new ActionCallable(OnLinePutFinish),
                            new Vector3(0, OnSpeed, OnAcc));
                    }
                    else
                    {
                        ShowCantEquipTips(CantEquipCondition.KNIGHT_LV_NOT_MET);
                    }
                    return;
                }
                else if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Scroll
                    && item.tagItem.type == GearScrollViewItem.ItemType.Scroll)
                {
                    panel.HalfAlphaKnightGearImage(mDragedItem, false);
                    priv_doAdd(GearScrollViewItem.ItemType.Blank);
                    DestroyDragedItem();
                    panel.DisapearHoldSlotAnim();
                    if (curChoosenItem != null)
                        curChoosenItem.ShowIcon = true;
                }
            }
        }
    }

	/// <summary>
	/// Treats the mapped pointer position as the item's centre, converts it to a top-left position,
	/// then lifts the item by half its height.
	/// </summary>
	void OnLongMove()
    {
        if (mDragedItem == null)
            return;
        if (isAnimated)
            return;
		Vector2 touchscreeninput;
		touchscreeninput = Input.mousePosition;

		touchscreeninput = UtilityTools.TransCoordFromScrren( touchscreeninput );
		Rect r = new Rect(mDragedItem.rect);
        r.x = touchscreeninput.x;
        r.y = touchscreeninput.y;
        mDragedItem.rect = fortress.Global.CalculateLeftTopFromCenter(r);
		mDragedItem.rect.y -= mDragedItem.rect.height / 2; 
	}
	/// <summary>
	/// A tap with no tip open shows the tip for a new item. With a tip open, tapping the same item
	/// hides it, another list item switches to it, and knight-slot items are ignored.
	/// </summary>
	void OnShortPressed(GearScrollViewItem item)
	{
		if (item == null)
			return;
		if (item.tagItem.type == GearScrollViewItem.ItemType.Blank)
			return;
		if (transition.IsTransiting)
			return;
        if (isAnimated)
            return;
		if (gearTip.IsShowTip() || cannotEquipTips.IsShow())
		{
			if (item.tagItem.type == GearScrollViewItem.ItemType.Knight)
				return;
			if (item == showItem)
				HideTip();
			else ChangeTip(item);
		}
		else if (item != showItem)
			ShowTip(item);
	}
    /// <summary>
    /// Only drags whose source is neither Scroll nor Knight are destroyed here; those two sources
    /// are settled by the other release handlers.
    /// </summary>
    void OnWindowRelease()
    {
        if (mDragedItem == null)
            return;
        mDragedItem.ShowIcon = true;
        if (mDragedItem.tagItem.sourceType != GearScrollViewItem.ItemType.Scroll
            && mDragedItem.tagItem.sourceType != GearScrollViewItem.ItemType.Knight)
            DestroyDragedItem();
		weaponsView.updateable = true;
    }

    /// <summary>
    /// A list drag dropped back on the list is cancelled. A knight drag whose knight is away is put
    /// back on the knight through the Knight overload of PutArm. Otherwise the list is rebuilt and
    /// the drag is kept for OnOnlyWindowRelease.
    /// </summary>
    void OnScrollRelease()
    {
        if (mDragedItem == null)
            return;
        if (mDragedItem.tagItem == null)
            return;
        weaponsView.updateable = true;
        mDragedItem.ShowIcon = true;
        if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Knight)
        {
            if (General.instance().getGeneralStatus(
                    GearData.Instance().CurrentKnight.CityID,
                    GearData.Instance().CurrentKnight.KnightID) != 1)
            {
                ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
                GearManager.Instance().PutArm(mDragedItem.TheArm, GearData.Instance().CurrentKnight);
                DestroyDragedItem();
                return;
            }
        }
        else
        {
            DestroyDragedItem();
            panel.DisapearHoldSlotAnim();
            if (curChoosenItem != null)
                curChoosenItem.ShowIcon = true;
            return;
        }
        priv_doAdd(GearScrollViewItem.ItemType.Scroll);
    }
	/// <summary>
	/// Main drop handler. A knight's arm animates toward (136, 836, 60, 60) and ends in
	/// OnLineRemoveFinish. A list arm flies to its slot using OffSpeed and OffAcc. Drags from any
	/// other source are left alone.
	/// </summary>
	void OnOnlyWindowRelease()
	{
        if (mDragedItem == null)
            return;
        if (mDragedItem.tagItem == null)
            return;
        mDragedItem.ShowIcon = true;
        if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Knight)
		{
            if (General.instance().getGeneralStatus(
                    GearData.Instance().CurrentKnight.CityID, 
                    GearData.Instance().CurrentKnight.KnightID) != 1)
			{
                ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
                GearManager.Instance().PutArm(mDragedItem.TheArm, GearData.Instance().CurrentKnight);
                DestroyDragedItem();
                return;
            }
            removeLineAnimation = LineAnimate(removeLineAnimation, new Rect(136, 836, 60, 60), new ActionCallable(OnLineRemoveFinish),
                new Vector3(0, 4, 2.4f));
            return;
        }
        else if (mDragedItem.tagItem.sourceType == GearScrollViewItem.ItemType.Scroll)
        {
            if (General.instance().getGeneralStatus(
                    GearData.Instance().CurrentKnight.CityID, 
                    GearData.Instance().CurrentKnight.KnightID) != 1)
            {
                ShowCantEquipTips(CantEquipCondition.KNIGHT_OUTSIDE);
                priv_doAdd(GearScrollViewItem.ItemType.Blank);
                DestroyDragedItem();
                return;
            }
            if (GearManager.Instance().CanPutArm(mDragedItem.TheArm, GearData.Instance().CurrentKnight))
            {
                Rect r = panel.Destinations[mDragedItem.TheArm.Category - 1];
                r.x = r.x + panel.rect.x;
                r.y = r.y + panel.rect.y;
                float w = TileRects[mDragedItem.TheArm.Category - 1].x;
                float h = TileRects[mDragedItem.TheArm.Category - 1].y;
                r.x = r.x + r.width / 2 - w / 2;
                r.y = r.y + r.height / 2 - h / 2;
                r.width = w;
                r.height = h;
                mDragedItem.GroupAlpha = true;
                putLineAnimation = LineAnimate(putLineAnimation, r, new ActionCallable(OnLinePutFinish),
                    new Vector3(0, OffSpeed, OffAcc));
            }
            else
            {
                ShowCantEquipTips(CantEquipCondition.KNIGHT_LV_NOT_MET);
            }
            return;
        }
    }
	void OnOnlyWindowMove()
	{
	}
	void OnOnlyWindowLongPress()
	{
	}
	/// <summary>
	/// Runs a long press, a move and a drop in one step. If OnLongPress refuses, the later calls do
	/// nothing because no drag exists.
	/// </summary>
	public virtual void OnDoubleClick(GearScrollViewItem item)
	{
		if (gearTip.IsShowTip() || cannotEquipTips.IsShow())
			return;
		if (mDragedItem != null)
			return;
		OnLongPress(item);
		OnLongMove();
		OnOnlyWindowRelease();
	}
    /// <summary>
    /// Shows the bar for 1.5 seconds with the text chosen by the condition.
    /// </summary>
    void ShowCantEquipTips(CantEquipCondition condition)
    {
        string tips = "Gear.KnightsOutside";
        switch (condition)
        {
            case CantEquipCondition.KNIGHT_OUTSIDE:
                tips = "Gear.KnightsOutside";
                break;
            case CantEquipCondition.KNIGHT_LV_NOT_MET:
                tips = "Gear.KnightsLvNotMet";
                break;
        }
        cannotEquipTips.StopTime = 1.5f;
        cannotEquipTips.setInfoContent(Data.getArString(tips));
        cannotEquipTips.Show();
    }
    /// <summary>
    /// Must run before InitArcControl, which reads armSort's sort function.
    /// </summary>
    void InitSequenceButton()
    {
        armSort = new GearArmSort();
        sequenceButton.OnClick = new Action(OnOpenCatagory);
        sortButton.OnClick = new Action(OnDirectSequence);
        armSort.sequenceButton = sequenceButton;
        armSort.sortButton = sortButton;
        armSort.OnSortChanged = new DelegateCallable(OnSortChanged);
        armSort.Init();
        rareTxt.txt = Data.getArString("Gear.Rares");
    }
    /// <summary>
    /// Binds the new sort function and flashes; OnFlashFinish then rebuilds the list.
    /// </summary>
    void OnSortChanged()
    {
        armSelect.sortFunction = armSort.SortFunction;        
        Hilighten();
    }
    void DrawSequenceButton()
    {
        armSort.Draw();
        rareTxt.Draw();
        CurrentItem.Draw();
    }
    /// <summary>
    /// Fixed 640 by 960 rect that GetAbsoluteRect returns as this tab's touch area.
    /// </summary>
    Rect mAbsoluteRect;
    void InitAbsoluteRect()
    {
        mAbsoluteRect = new Rect(0, 0, 640, 960);
    }
	/// <summary>
	/// An empty name, so the "seq" and "ocupied" checks in OnGesture never match this object.
	/// </summary>
	public override string GetName ()
	{
		return string.Empty;
	}
	public override bool IsVisible ()
	{
		return visible;
	}
	public override Rect GetAbsoluteRect ()
	{
		return mAbsoluteRect;
	}
	/// <summary>
	/// Z order 0, below the list and the occupied area, which are both set to 1.
	/// </summary>
	public override int GetZOrder ()
	{
		return 0;
	}
	ICallable mActivated = null;
	public override void SetTouchableActiveFunction(MulticastDelegate Activated)
	{
		mActivated = Activated == null ? null : new DelegateCallable(Activated);
	}
	/// <summary>
	/// Calls both activation callbacks with this tab on every drawn pass.
	/// </summary>
	void DrawInterface()
	{
		if (mActivated != null)
			mActivated.Call(new object[] { this });
        if (receiverActivated != null)
            receiverActivated.DynamicInvoke(this);
	}
	/// <summary>
	/// OnFinish receives the side the swipe ended on; the panel starts visible.
	/// </summary>
	void InitTransition()
    {
        transition = new KnightTransition();
        transition.OnTransitionFinish = OnFinish;
        panel.SetVisible(true);
        panel.hand.SetVisible(true);
        transition.Init();
    }
	/// <summary>
	/// Does nothing during FTE menu locks, an open tip, a drag, or a swipe already running. It
	/// hides the panel while the transition draws the previous, current and next knights.
	/// </summary>
	void Begin()
	{
        if (ServiceLocator.GetNewFteMgr().IsForbidMenuEvent)
            return;
		if (gearTip.IsShowTip())
			return;
		if (mDragedItem != null)
			return;
		if (transition.IsTransiting)
			return;
		Knight previous = GearData.Instance().PreviousKnight;
		Knight next = GearData.Instance().NextKnight;
		Knight last = GearData.Instance().CurrentKnight;
		if (!transition.IsTransiting)
		{
			panel.SetVisible(false);
			panel.hand.SetVisible(false);
		}
		transition.Begin(panel, previous, last, next);
    }
	void Finish()
	{
        transition.Finish();
    }
	/// <summary>
	/// ForwardClick passes 1 and BackwardClick passes -1.
	/// </summary>
	void Finish(double destination)
    {
		transition.Finish(destination);
    }
	KnightTransition transition;
	/// <summary>
	/// Disables swiping and dims an arrow toward a missing neighbour. When both neighbours are
	/// null, the later branch sets the final values.
	/// </summary>
	void TransitionOnKnightChanged()
	{
		transition.MTouchDir = KnightTransition.TouchDir.all;
		panel.SetArrowAlpha(1, 1);
		if (GearData.Instance().NextKnight == null)
		{
			transition.MTouchDir = KnightTransition.TouchDir.disableRight;
			panel.SetArrowAlpha(1, 0.2f);
		}
		if (GearData.Instance().PreviousKnight == null)
		{
			transition.MTouchDir = KnightTransition.TouchDir.disableLeft;
			panel.SetArrowAlpha(0.2f, 1);
		}
	}
    void ForwardClick()
    {
        if (GearData.Instance().NextKnight == null)
            return;
        if (mDragedItem != null)
            return;
        Begin();
        Finish(1);
    }
    void BackwardClick()
    {
        if (GearData.Instance().PreviousKnight == null)
            return;
        if (mDragedItem != null)
            return;
        Begin();
        Finish(-1);
    }
    /// <summary>
    /// Skips locked knights in the given direction. For example, with knights A, B locked and C
    /// current, side -1 moves to B, then to A, and stops there. If the end is reached while the
    /// current knight is locked, it recurses the other way and returns.
    /// </summary>
    void OnFinish(int side)
    {
        panel.SetVisible(false);
        panel.hand.SetVisible(false);
        Knight knight = null;
        while (side == -1)
        {
            if (!GearData.Instance().ShiftPreviousKnight())
            {
                knight = GearData.Instance().CurrentKnight;
                if (knight.IsLocked())
                    OnFinish(1);
                return;
            }
            knight = GearData.Instance().CurrentKnight;
            if (!knight.IsLocked())
                break;
        }
        while (side == 1)
        {
            if (!GearData.Instance().ShiftNextKnight())
            {
                knight = GearData.Instance().CurrentKnight;
                if (knight.IsLocked())
                    OnFinish(-1);
                return;
            }
            knight = GearData.Instance().CurrentKnight;
            if (!knight.IsLocked())
                break;
        }
        panel.SetVisible(true);
        panel.hand.SetVisible(true);
    }
	void UpdateTransition()
	{
		transition.Update();
	}
	void DrawTransition()
	{
		transition.Draw();
	}
    /// <summary>
    /// While dragging, a slide move ends the transition instead of feeding it.
    /// </summary>
    void InputCurrent()
    {
        if (mDragedItem != null)
            Finish();
        else
            transition.InputCurrent();
    }
    public override void OnPop()
    {
        Save(CurrentKnight);
    }
    
	/// <summary>
	/// Queues the knight and then saves at once.
	/// </summary>
	void Save(Knight knight)
	{
		GearNet.Instance().EnKnightQueue(knight);
		GearNet.Instance().SaveNow();
	}
	/// <summary>
	/// Reapplies the sort and the current category, rebuilds the list, and replays the knight
	/// change with a null old knight so nothing is saved.
	/// </summary>
	public override void OnSelect()
	{
		if (null != armSelect)
		{
			if (null != armSort)
				armSelect.sortFunction = armSort.SortFunction;
			armSelect.SetArmType(armSelect.CurrentType);
			armSelect.UpdateCurrent();
		}
        OnCurrentKnightChanged(null, GearData.Instance().CurrentKnight);
        tip.CompareRequire = true;
    }
	public FlashLabel flash;
	/// <summary>
	/// Flashes once between alpha 0.2 and 0.8 and starts hidden; while it is visible,
	/// IsGestureValid refuses gestures.
	/// </summary>
	void InitFlash()
	{
		if (flash == null)
			return;
		flash.Init();
		flash.From = 0.2f;
		flash.To = 0.8f;
		flash.Times = 1;
		flash.Screenplay.OnPlayFinish = OnFlashFinish;
        flash.mystyle.normal.background = TextureMgr.instance().LoadTexture("bottombar-light-frame"
            , TexturePath.GEAR);
		Darken();
	}
	public virtual void Hilighten()
	{
		if (flash == null)
			return;
		flash.SetVisible(true);
		flash.Begin();
	}
	public virtual void Darken()
	{
		if (flash == null)
			return;
		flash.SetVisible(false);
	}
	/// <summary>
	/// At the end of the flash, the list is rebuilt from the start and the flash is hidden again.
	/// </summary>
	void OnFlashFinish()
	{
        if (armSelect != null)
        {
            armSelect.Reset = true;
            armSelect.UpdateCurrent();
        }
		Darken();
	}
	void UpdateFlash()
	{
		if (flash == null)
			return;
		flash.Update();
	}
	void DrawFlash()
	{
		if (flash == null)
			return;
		flash.Draw();
	}
	public Button skillButton;
	private void InitSkillButton()
	{
		skillButton.Init();
		skillButton.OnClick = new Action(OnSkillButtonClick);
	}
	/// <summary>
	/// Opens the knight skill menu unless a tip is showing.
	/// </summary>
	void OnSkillButtonClick()
	{
        if (gearTip.IsShowTip() || cannotEquipTips.IsShow())
            return;
		MenuMgr.instance.PushMenu("SkillInformationMenu",
			SkillInformationMenu.MenuType.Knight, "trans_horiz");
	}
	private void UpdateSkillButton()
	{
		skillButton.Update();
	}
	private void DrawSkillButton()
	{
		skillButton.Draw();
	}

	private void DrawPhotoFrames()
	{
		photoFrame.Draw();
		flowerLeftBottom.Draw();
		m_rotate.drawItems();
	}
    /// <summary>
    /// Seconds since the last gesture that reached OnGesture while GearMenu was on top;
    /// DrawDragedItem reads it.
    /// </summary>
    double eventTime;
    void UpdateEventTime()
    {
        eventTime += Time.deltaTime;
    }

    /// <summary>
    /// Adapts an Action to ICallable for line animation callbacks; it ignores its arguments and
    /// returns null.
    /// </summary>
    class ActionCallable : ICallable
    {
        readonly Action action;
        public ActionCallable(Action action)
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
