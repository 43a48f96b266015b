using System;
using Boo.Lang;
using UnityEngine;
using fortress;

[System.Serializable]
public class GearGeneralsInfoPanel : TabContentUIObject, ITouchable, GestureReceiver
{
	/// <summary>
	/// Child knight detail menu; this panel forwards Init, Update, Draw, OnClear and OnPopOver to
	/// it, and it is drawn only while canShowPanel is true.
	/// </summary>
	public GearKnightInfoMenu prefabKnightInfo;
	
	// Listener
	private MulticastDelegate receiverActivated;

	// Variables
	private readonly float DragDisThreshold;
	private GearKnightInfoMenu dragUIObj;

	// UI
	public Button forwardButton;   
	public Button backwardButton;
	
	// ==============================
	// Transition
	private KnightTransition transition;
	private bool canShowPanel;
	private bool reversingFinish;
	// ==============================
	// Input
	private Rect mAbsoluteRect;
	/// <summary>
	/// Wraps the delegate from SetTouchableActiveFunction; DrawInterface calls it last inside the
	/// GUI group, passing this panel.
	/// </summary>
	private ICallable mActivated;
	
	public GearGeneralsInfoPanel()
	{
		DragDisThreshold = 8f;
	}

	/// <summary>
	/// The child menu is set up before this panel registers for gestures. The GearData knight
	/// listener is added last, once the transition exists, because OnCurrentKnightChanged
	/// dereferences transition.
	/// </summary>
	public override void Init()
	{
		base.Init();
		prefabKnightInfo.Init();
		prefabKnightInfo.RegisterGesture();

		RegisterGUIEvents();
		RegisterGesture();
		InitVariables();
		InitAbsoluteRect();
		// =========================
		// transition
		InitTransition();
		// Init knight info panel
		GearData.Instance().AddKnightListener(this);
	}
	
	private void RegisterGUIEvents()
	{

	}
	
	private void RegisterGesture()
	{
		GestureManager.Instance().RegistReceiver(this);
		GestureManager.Instance().RegistTouchable(this);
	}
	
	private void UnregisterGesture()
	{
		GestureManager.Instance().RemoveReceiver(this);
	}
	
	private void InitVariables()
	{
	
	}
	
	/// <summary>
	/// Always returns 0. Inside the group, the draw order is buttons, then the knight menu, then
	/// the transition on top, then the touchable callback.
	/// </summary>
	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		
		UpdateGestures();
		GUI.BeginGroup(rect);

		// This is equal to !disabled || repaint. When disabled, the buttons are drawn only on
		// repaint events, so they stay visible but get no input events to react to.
		if (!disabled || (disabled && Event.current.type == EventType.repaint))
		{
			forwardButton.Draw();
			backwardButton.Draw();
		}

		if (canShowPanel)
			prefabKnightInfo.Draw();
			
		DrawTransition();
		DrawInterface();
		GUI.EndGroup();
		return 0;
	}

	/// <summary>
	/// The panel's disabled state copies the child menu's state every frame.
	/// </summary>
	public override void Update()
	{
		prefabKnightInfo.Update();
		UpdateTransition();
		
		// Update disabled
		SetDisabled(prefabKnightInfo.GetDisabled());
	}

	/// <summary>
	/// Undoes Init by clearing the child menu, removing the gesture receiver and dropping the
	/// knight listener.
	/// </summary>
	public override void OnClear()
	{
		prefabKnightInfo.OnClear();
		UnregisterGesture();
		GearData.Instance().RemoveKnightListener(this);
	}
	
	public override void OnPopOver()
	{
		prefabKnightInfo.OnPopOver();
	}
	
	public virtual void UpdateKnightInfo()
	{
		prefabKnightInfo.Data = GearData.Instance().CurrentKnight;
	}
	
	/// <summary>
	/// Refreshes the level from the game seed, e.g. CityID 3 and KnightID 12 read
	/// seed["knights"]["city3"]["knt12"]["knightLevel"]. The level is kept as is when that entry is
	/// null, and the knight is then pushed to the menu.
	/// </summary>
	public virtual void UpdateKnightBaseInfo()
	{
		if (GearData.Instance().CurrentKnight == null)
			return;
		HashObject seed = GameMain.instance().getSeed();
		int cityID = GearData.Instance().CurrentKnight.CityID;
		int knightID = GearData.Instance().CurrentKnight.KnightID;
		// Update level while knight building info changed.
		HashObject knightObj = seed["knights"]["city" + cityID]["knt" + knightID];
		if (knightObj != null)
			GearData.Instance().CurrentKnight.Level = fortress.Global.INT32(knightObj["knightLevel"]);
		
		prefabKnightInfo.SetKnightInfo(GearData.Instance().CurrentKnight);
	}
	
	/// <summary>
	/// Only a DelegateCallable supplies a Target; any other ICallable, or null, leaves
	/// receiverActivated null, so UpdateGestures does nothing.
	/// </summary>
	public virtual void SetReceiverActiveFunction( ICallable activated) { receiverActivated = (activated as DelegateCallable)?.Target; }
	private void UpdateGestures()
	{
		if (receiverActivated != null)
			receiverActivated.DynamicInvoke(this);
	}
	
	/// <summary>
	/// Gestures are ignored unless the current menu is a GearMenu. For each touchable that is a
	/// GearGeneralsInfoPanel, a slide press starts a transition unless the menu shows a tip, a
	/// slide move feeds input and a slide over finishes it. Long-press events do nothing.
	/// </summary>
	public virtual void OnGesture(GestureManager.GestureEventType type, System.Collections.Generic.List<ITouchable> touchables, System.Object time)
	{
		if (touchables == null)
			return;
		
		if (touchables.Count == 0)
			return;

		GearMenu menu = MenuMgr.getInstance().GetCurMenu() as GearMenu;
		if (menu == null)
			return;

		for (int i = 0; i < touchables.Count; ++ i)
		{
			if (touchables[i] == null)
			{
				continue;
			}
			
			var itemUI = touchables[i] as GearGeneralsInfoPanel;
			
			if (itemUI != null)
			{
				switch (type)
				{
				case GestureManager.GestureEventType.LongPress:
				{
					break;
				}
					
				case GestureManager.GestureEventType.LongRelease:
				{
					break;
				}
					
				case GestureManager.GestureEventType.LongMove:
				{
					break;
				}
				
				case GestureManager.GestureEventType.SlidePress:
					if (!prefabKnightInfo.CheckIsShowTip())
						Begin();
					break;
					
				case GestureManager.GestureEventType.SlideMove:
					InputCurrent();
					break;
					
				case GestureManager.GestureEventType.SlideOver:
					Finish();
					break;
				}
			}
		}
	}

	private void OnDragDropEvent()
	{
		
	}
	
	public override void OnSelect()
	{
		SetVisible(true);
		prefabKnightInfo.Data = GearData.Instance().CurrentKnight;
	}
	
	/// <summary>
	/// OnFinish is hooked before transition.Init. Both buttons start at full alpha, and
	/// TransitionOnKnightChanged dims them later at the list ends.
	/// </summary>
	private void InitTransition()
	{
		transition = new KnightTransition();
		transition.OnTransitionFinish = OnFinish;
		canShowPanel = true; 
		transition.Init();
		forwardButton.OnClick = new Action(ForwardClick);
		backwardButton.OnClick = new Action(BackwardClick);
		forwardButton.alphaEnable = true;
		backwardButton.alphaEnable = true;
		forwardButton.alpha = 1;
		backwardButton.alpha = 1;
	}
	
	/// <summary>
	/// The knights go in as previous, current and next, and an end of the list gives null there.
	/// The panel is hidden only when no transition is already running.
	/// </summary>
	private void Begin()
	{
		var forward = GearData.Instance().PreviousKnight;
		var backward = GearData.Instance().NextKnight;
		var knight = GearData.Instance().CurrentKnight;
		if (!transition.IsTransiting)
			canShowPanel = false;
		transition.Begin(prefabKnightInfo, new Knight[] { forward, knight, backward });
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
	/// A click completes a transition without dragging. Finish(+1) leads to OnFinish(+1), which
	/// moves to the next knight.
	/// </summary>
	private void ForwardClick()
	{
		if (GearData.Instance().NextKnight == null)
			return;
		
		Begin();
		Finish(+1);
	}
	
	private void BackwardClick()
	{
		if (GearData.Instance().PreviousKnight == null)
			return;
		
		Begin();
		Finish(-1);
	}
	
	/// <summary>
	/// At an end of the list, the matching touch direction is disabled and the button is dimmed to
	/// 0.2 alpha.
	/// </summary>
	private void TransitionOnKnightChanged()
	{
		transition.MTouchDir = KnightTransition.TouchDir.all;
		if (GearData.Instance().NextKnight == null)
		{
			transition.MTouchDir = KnightTransition.TouchDir.disableRight;
			forwardButton.alpha = 0.2f;
		}
		else
		{
			forwardButton.alpha = 1;
		}
		
		if (GearData.Instance().PreviousKnight == null)
		{
			transition.MTouchDir = KnightTransition.TouchDir.disableLeft;
			backwardButton.alpha = 0.2f;
			
		}
		else
		{
			backwardButton.alpha = 1;
		}
	}
	
	/// <summary>
	/// Side -1 steps back and +1 steps forward, skipping locked knights; any other side just shows
	/// the panel again. If the end of the list is hit on a locked knight, the walk reverses once,
	/// and reversingFinish stops further recursion. Example: with A, B locked and C locked, going
	/// +1 from A ends on C, reverses, passes B and stops on A.
	/// </summary>
	private void OnFinish(int side)
	{
		canShowPanel = false;
		Knight knight = null;
		if (side == -1)     // To forword
		{
			while (true)
			{
				if (!GearData.Instance().ShiftPreviousKnight())
				{
					knight = GearData.Instance().CurrentKnight;
					if (knight.IsLocked() && !reversingFinish)
					{
						reversingFinish = true;
						OnFinish(1);
						reversingFinish = false;
					}
					else
						canShowPanel = true;
					return;
				}
				knight = GearData.Instance().CurrentKnight;
				if (!knight.IsLocked())
				{
					break;
				}
			}
		}
		else if (side == +1)    // To backword
		{
			while (true)
			{
				if (!GearData.Instance().ShiftNextKnight())
				{
					knight = GearData.Instance().CurrentKnight;
					if (knight.IsLocked() && !reversingFinish)
					{
						reversingFinish = true;
						OnFinish(-1);
						reversingFinish = false;
					}
					else
						canShowPanel = true;
					return;
				}
				knight = GearData.Instance().CurrentKnight;
				if (!knight.IsLocked())
				{
					break;
				}
			}
		}

		canShowPanel = true;
	}
	
	private void UpdateTransition()
	{
		transition.Update();
	}
	
	private void DrawTransition()
	{
		transition.Draw();
	}

	private void InputCurrent()
	{
		transition.InputCurrent();
	}
	// =============================
	// Input
	private void InitAbsoluteRect()
	{
		// Fixed 640x960 touch area at the origin, returned by GetAbsoluteRect whatever rect is.
		mAbsoluteRect = new Rect(0, 0, 640, 960);
	}
	
	public override Rect GetAbsoluteRect()
	{
		return mAbsoluteRect;
	}
	
	public override String GetName()
	{
		return String.Empty;
	}
	
	public override bool IsVisible()
	{
		return visible;
	}

	public override int GetZOrder()
	{
		return 0;
	}
	
	public override void SetTouchableActiveFunction( MulticastDelegate Activated ) { mActivated = Activated == null ? null : new DelegateCallable(Activated); }
	
	
	private void DrawInterface()
	{
		if( mActivated != null )
			mActivated.Call(new object[] { this });
	}

	/// <summary>
	/// A null new knight keeps the menu's old data, but the buttons and touch directions are still
	/// refreshed.
	/// </summary>
	public virtual void OnCurrentKnightChanged(Knight o, Knight n)
	{
		if (n != null)
			prefabKnightInfo.Data = n;
		TransitionOnKnightChanged();
	}
	
}
