/*
 * A tutorial step that asks the player to drag the traced menu object onto a named target. Begin
 * resolves the target, creates a highlight border for it, shows a drag arrow and subscribes to the
 * tutorial manager's drag-begin and drag-done events. A drop that passes the type and identity
 * checks calls Done, which unsubscribes, removes the target and highlight, stops and hides the
 * arrow, and then finishes the step. The arrow moves from the dragged object's screen centre to
 * the target's centre once base begin work completes, and it is hidden while a drag is in
 * progress.
 */
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class GuideDragDropped : GUIStepAction
{
	#region Member Variables
	
	/// <summary>
	/// Set from traceObj in Begin; each IsMatch check compares the dropped object against it.
	/// </summary>
	private UIObject draggingObj; 		// 拖拽对象
	private UIObject dropTargetObj 		// 拖拽目标对象
		= null;
	private UIObject targetHighlightBorder
		= null;
	private NewFteDragIndicator dragIndicator; // 拖拽箭头
	
	#endregion // Member Variables
	
	#region Methods

	// 构造 (客户端调用一切的基础)
	public GuideDragDropped(NewFteDisplayData data) : base(data) { }
	
	// 显示控件
	public override void Begin(int fteID, NewFteStep fteStep)
	{
		base.Begin(fteID, fteStep);
		// A missing target name stops the step with an exception before anything is created or any
		// event is registered.
		if(string.IsNullOrEmpty(displayData.dragDroppedTargetName))
		{
			throw new System.ArgumentNullException("A wrong or null dropped target object name!!!");
		}
		
		// 获取目标菜单控件
		draggingObj = traceObj;
		// The as cast yields null for a member that is not a UIObject, and the check below rejects
		// that case the same way as a name that is not found.
		dropTargetObj = NewFteMgr.GetMenuMemberObject(displayData.dragDroppedTargetName) as UIObject;
		if(null == dropTargetObj)
		{
			throw new System.NullReferenceException("Hi, do you write a wrong dropped target Name: " 
				+ displayData.dragDroppedTargetName);
		}
		
		// 创建目标高亮框
		targetHighlightBorder = NewFteDisplayMgr.Instance().CreateHighLightBorder(dropTargetObj);
		
		// 显示拖拽箭头
		dragIndicator = NewFteDisplayMgr.Instance().ShowDragIndicator(true);
		dragIndicator.Data = displayData;
		
		// 委托拖拽开始事件
		ServiceLocator.GetNewFteMgr().RegisterDragDropBegin(new DelegateCallable(OnDragDroppedBegin));
		// 委托拖拽结束事件
		ServiceLocator.GetNewFteMgr().RegisterDragDropDone(OnDragDroppedDone);
	}

	protected override void OnBeginDone()
	{
		base.OnBeginDone();
		// The arrow animation starts here, after the base begin work, and it needs draggingObj,
		// dropTargetObj and dragIndicator to be set.
		BeginIndicatorAnim();
	}
	
	// 屏蔽控件
	protected override void Done()
	{
		// 注销拖拽开始事件
		ServiceLocator.GetNewFteMgr().UnregisterDragDropBegin(new DelegateCallable(OnDragDroppedBegin));
		// 注销拖拽结束事件
		ServiceLocator.GetNewFteMgr().UnregisterDragDropDone(OnDragDroppedDone);
		
		// 移除拖拽目标栈
		if(null != dropTargetObj)
		{
			NewFteDisplayMgr.Instance().RemoveTraceUIObject(dropTargetObj);
			dropTargetObj = null;
		}
		
		// 销毁目标高亮框
		if(null != targetHighlightBorder)
		{
			NewFteDisplayMgr.Instance().DeleteHighLightBorder(targetHighlightBorder);
			targetHighlightBorder = null;
		}
		
		// The animation is stopped before the arrow is hidden, and both happen before base.Done
		// ends the step.
		StopIndicatorAnim();
		NewFteDisplayMgr.Instance().ShowDragIndicator(false);
		base.Done();
	}
	
	// 激活
	public override void Active(bool active)
	{
		base.Active(active);
		// 激活目标对象
		if(null != dropTargetObj) dropTargetObj.SetVisible(active);
		if(null != targetHighlightBorder) targetHighlightBorder.SetVisible(active);
		if(null != dragIndicator) dragIndicator.SetVisible(active);
	}
	
	#endregion // Methods
	
	#region Messages
	
	// 拖拽开始
	private void OnDragDroppedBegin(string dragObjMemName,object parent)
	{
		// parent owns the dragged member: reflection looks up the field named dragObjMemName on
		// it, whether static or instance and whether public or not, and stores the field together
		// with its owner as the display manager's top pair. GetField returns null when no field
		// has that name, and that null is stored as it is.
		if(null!=parent)
		{
			//重新添加stack顶部信息
			UnityScript.Lang.Array pairInfo = new UnityScript.Lang.Array();
			pairInfo[0] = parent.GetType().GetField(dragObjMemName,
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static
				| System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			pairInfo[1] = parent;
			NewFteDisplayMgr.Instance().TopObjPairInfo = pairInfo;
		}
		// The arrow stays hidden for the duration of the drag.
		NewFteDisplayMgr.Instance().ShowDragIndicator(false);
	}
	
	// 拖拽取消
	private void OnDragDroppedCanceled(UIObject dragObj)
	{
		// 拖拽箭头重现
		dragIndicator = NewFteDisplayMgr.Instance().ShowDragIndicator(true);
		BeginIndicatorAnim();
	}

	// 拖拽完成
	private void OnDragDroppedDone(UIObject dragObj, string srcType)
	{
		// 记录当前信息
		NewFteDisplayMgr.Instance().TopObjPairInfo = null;
		
		// The top pair is cleared on every drop, including one that is then rejected. When
		// dragTraceTargetType is set, a drop reported with a different srcType returns here and
		// the step stays open.
		if(!string.IsNullOrEmpty(displayData.dragTraceTargetType)
			&& srcType != displayData.dragTraceTargetType)
		{
			return;
		}

		// 匹配GearScrollViewItem条件
		if(IsMatchGearScrollViewItem(dragObj))
		{
			// For gear items, a non-empty dragTraceSourceType must equal the item tag's source
			// type as text. For example, with the setting filled in, dropping an item that has
			// another source type returns without calling Done.
			if(!string.IsNullOrEmpty(displayData.dragTraceSourceType))
			{
				GearScrollViewItem gsv = dragObj as GearScrollViewItem;
				if(null != gsv
					&& gsv.tagItem.sourceType.ToString() != displayData.dragTraceSourceType)
				{
					return;
				}
			}
			Done();
		}
		// 匹配石头条件
		else if(IsMatchStoneItem(dragObj))
		{
			// Stones get the same optional source-type check as gear items.
			if(!string.IsNullOrEmpty(displayData.dragTraceSourceType))
			{
				StoneItem stoneItem = dragObj as StoneItem;
				if(null != stoneItem
					&& stoneItem.tagItem.sourceType.ToString() != displayData.dragTraceSourceType)
				{
					return;
				}
			}
			Done();
		}
		else if(IsMatchStrengthenItem(dragObj))
		{
			// Hammer items are accepted without any source-type check.
			Done();
		}
	}

	// 匹配GearScrollViewItem装备条件
	private bool IsMatchGearScrollViewItem(UIObject dragObj)
	{
		// The if tests the cast result directly, so it fails whenever dragObj is not a
		// GearScrollViewItem and the method returns false.
		if(dragObj as GearScrollViewItem)
		{
			GearScrollViewItem gsvi_dragging = draggingObj as GearScrollViewItem;
			GearScrollViewItem gsvi_over = dragObj as GearScrollViewItem;
			// The drop is accepted if the dragged object is not a gear item or if either item has
			// no arm. Otherwise the two arms' PlayerID values must be equal.
			if(null == gsvi_dragging
				|| null == gsvi_dragging.TheArm
				|| null == gsvi_over.TheArm)
			{
				return true;
			}
			// 判断内容一致
			if( gsvi_dragging.TheArm.PlayerID == gsvi_over.TheArm.PlayerID)
			{
				return true;
			}
		}
		return false;
	}

	// 匹配石头条件
	private bool IsMatchStoneItem(UIObject dragObj)
	{
		if(dragObj as StoneItem)
		{
			StoneItem stoneItem_dragging = draggingObj as StoneItem;
			StoneItem stoneItem_over = dragObj as StoneItem;
			// Stones match when either side is not a stone or when both share the same Id.
			if(null == stoneItem_dragging || null == stoneItem_over)
			{
				return true;
			}
			if(stoneItem_dragging.Id == stoneItem_over.Id)
			{
				return true;
			}
		}
		return false;
	}
	
	// 匹配锤子条件
	private bool IsMatchStrengthenItem(UIObject dragObj)
	{
		if(dragObj as StrengthenItem)
		{
			StrengthenItem dragging = draggingObj as StrengthenItem;
			StrengthenItem over = dragObj as StrengthenItem;
			// If the dragging object is not a StrengthenItem, the drop is still accepted.
			if(null == dragging)
			{
				return true;
			}
			// Hammers match when both items report the same GetHammerId value.
			int itemIdDragging = dragging.GetHammerId();
			int itemIdOver = over.GetHammerId();
			if(itemIdDragging == itemIdOver)
			{
				return true;
			}
		}
		return false;
	}

	#endregion // Messages

	#region Indicator Anim
	private void BeginIndicatorAnim()
	{
		// If any of the three objects is missing, nothing happens and the arrow does not move.
		if(null != draggingObj 
			&& null != dropTargetObj
			&& null != dragIndicator)
		{
			PositionAnimation.StartAnim(dragIndicator, 
			   draggingObj.ScreenRect.center, 
				dropTargetObj.ScreenRect.center, null);
		}
	}
	
	private void StopIndicatorAnim()
	{
		if(null != dragIndicator)
		{
			PositionAnimation.StopAnim(dragIndicator, true);
		}
	}
	#endregion
}
