/*
 * Shows a data list of any length in an NGUI scroll view while keeping only a window of pooled
 * item objects around the view's center. Init runs InitSelf once, then InitContent lays items out
 * from data index 0 in itemSize steps, rightward when horizontal and downward when vertical. After
 * that, every panel clip move calls WrapContent, which recycles items from either end of mChildren
 * once they are too far from the center and spawns neighbours with the next or previous data
 * index. The caller's OnInitializeItem callback fills each spawned or refreshed item. Scroll bars
 * are worked out every frame from the data count and itemSize, not from the spawned widgets.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common{
	/// <summary>
	/// This must be placed on the same GameObject that has the UIScrollView component.
	/// </summary>
	/// <code>
	/// |ScrollView(UIPanel,UIScrollView,UIScrollBar)
	///   |---ListParent
	///   |---ScrollbarGrop(optional)
	///      |---ScrollViewHorizontalBar(optional)
	///      |---ScrollViewVerticalBar(optional)
	/// </code>
	public class NGUIEndLessScrollView : MonoBehaviour {

		/// <summary>
		/// Fills an item with the data at dataIndex. It is called whenever an item is spawned, and
		/// by UpdateItemData, UpdateAllItemData, AddItem and RemoveItem to refresh items that are
		/// already shown.
		/// </summary>
		public delegate void OnInitializeItem( NGUIEndLessScrollView self, ItemNGUIEndLessScroll item, int dataIndex );

		/// <summary>
		/// The max item number that all should show on ScrollView .
		/// </summary>
		private int mMaxItemNum = 30;
		/// <summary>
		/// Item pool. Store the useless items.
		/// Always use SpawnItemFromPool or RecycleItemToPool to add or remove.
		/// </summary>
		private LinkedList<ItemNGUIEndLessScroll> mItemPool= new LinkedList<ItemNGUIEndLessScroll>();
		/// <summary>
		/// Item list display on ScrollView.
		/// Front 的 0 index 小 后面 大.
		/// Always use SpawnItemFromPool or RecycleItemToPool to add or remove.
		/// </summary>
		private LinkedList<ItemNGUIEndLessScroll> mChildren = new LinkedList<ItemNGUIEndLessScroll>();
		
		#region Protected properties & methods
		
		[SerializeField] private UIPanel scrollViewPanel;
		/// <summary>
		/// The moved content. MoveRelative shifts its transform, RestrictWithinBounds measures its
		/// bounds, and the item pool is created under its parent.
		/// </summary>
		[SerializeField] private NGUIScrollViewExt scrollExt;
		[SerializeField] private Transform listParentTf;
		[SerializeField] private GameObject itemListPrefab;
		[SerializeField] private UIProgressBar horizontalScrollBar;
		[SerializeField] private UIProgressBar verticalScrollBar;
		/// <summary>
		/// Spacing between consecutive items along the scroll axis, in list-parent units. Item
		/// positions, the window size, the scrolling tests and the scroll bar sizes are all derived
		/// from it.
		/// </summary>
		[SerializeField] private int itemSize = 100;
		[SerializeField] private UIScrollView.ShowCondition showScrollBars = UIScrollView.ShowCondition.OnlyIfNeeded;
		
		/// <summary>
		/// Are we able to move horizontally?
		/// </summary>
		public virtual bool shouldMoveHorizontally
		{
			get
			{
				// Estimates the full content length from the data count. For example, 12 entries
				// of 100 give 1200, and a soft clip softness of 20 adds 40, so the result is
				// compared against the panel width as 1240.
				float size = itemSize * mDataSourceCnt;
				
				if (scrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
					size += scrollViewPanel.clipSoftness.x * 2f;
				
				return Mathf.RoundToInt(size - scrollViewPanel.width) > 0;
			}
		}
		
		
		/// <summary>
		/// Are we able to move vertically?
		/// </summary>
		public virtual bool shouldMoveVertically
		{
			get
			{
				float size = itemSize * mDataSourceCnt;
				
				if (scrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
					size += scrollViewPanel.clipSoftness.y * 2f;
				
				return Mathf.RoundToInt(size - scrollViewPanel.height) > 0;
			}
		}
		
		/// <summary>
		/// Set from scrollExt.movement in InitSelf. Any movement other than Horizontal leaves this
		/// false, so the list is laid out vertically.
		/// </summary>
		private bool mHorizontal = false;
		private int mDataSourceCnt;
		/// <summary>
		/// Makes InitSelf run its setup once, so repeated Init calls only rebuild the content.
		/// </summary>
		private bool mSelfInited = false;
		/// <summary>
		/// OnEnable skips restricting until Start has run.
		/// </summary>
		private bool mStarted = false;
		private OnInitializeItem mItemInitAction;
		private Transform mItemPoolTf;
		/// <summary>
		/// Distances from an item's pivot to the min and max edges of its widget bounds along the
		/// scroll axis. UpdateScrollbars adds them to the first and last item pivots.
		/// </summary>
		private float mMinBoundOffset = 0;
		private float mMaxBoundOffset = 0;
		private bool mIgnoreCallbacks = false;
		
		/// <summary>
		/// Update the scroll bars.
		/// </summary>
		protected void UpdateScrollbars (UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
		{
			// With no bar assigned there is nothing to update.
			if (slider == null) return;
			
			mIgnoreCallbacks = true;
			
			float total;
			// contentMin and contentMax are how far the content extends past each side of the
			// view. Example: contentSize 1000, overhangs 150 and 450 give 0.15 and 0.45, total
			// 0.6, value 0.25, barSize 0.4.
			if (viewSize < contentSize)
			{
				// Making sure that contentMin and contentMax are always positive
				contentMin = Mathf.Clamp01 (contentMin / contentSize);
				contentMax = Mathf.Clamp01 (contentMax / contentSize);
				total = contentMin + contentMax;
				// inverted flips the direction of value. When nothing overhangs, value falls back
				// to 0 if inverted and to 1 otherwise.
				slider.value = inverted ? (total > 0.001f ? 1f - contentMin / total : 0f) : (total > 0.001f ? contentMin / total : 1f);
			}
			else
			{
				// Making sure that contentMin and contentMax are always negative
				contentMin = Mathf.Clamp01 (-contentMin / contentSize);
				contentMax = Mathf.Clamp01 (-contentMax / contentSize);
				total = contentMin + contentMax;
				slider.value = inverted ? (total > 0.001f ? 1f - contentMin / total : 0f) : (total > 0.001f ? contentMin / total : 1f);
				
				if (contentSize > 0f)
				{
					contentMin = Mathf.Clamp01 (contentMin / contentSize);
					contentMax = Mathf.Clamp01 (contentMax / contentSize);
					total = contentMin + contentMax;
				}
			}
			// Only a UIScrollBar has a thumb size. A plain UIProgressBar gets just its value.
			UIScrollBar bar = slider as UIScrollBar;
			
			// Update the scroll bar's background
			if (bar != null)
				bar.barSize = 1f - total;
			
			mIgnoreCallbacks = false;
		}
		#endregion
		
		#region Public API properties & methods
		
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="dataCount">Data count.</param>
		public void Init(int dataCount, OnInitializeItem itemInitAction)
		{
			// Later calls reuse the references, pool and bound offsets found on the first call.
			InitSelf();
			// InitContent reads both the count and the callback. With a null callback it only
			// recycles existing items and leaves the list empty.
			mDataSourceCnt = dataCount;
			mItemInitAction = itemInitAction;
			InitContent();
			// Scroll bar visibility depends on the new count.
			UpScrollbarsShowCondition ();
		}
		
		public void UpdateItemData(int dataIndex)
		{
			// Reads First and Last, so at least one item must be shown.
			int first = mChildren.First.Value.GetDataIndex();
			int end = mChildren.Last.Value.GetDataIndex();
			
			// mChildren is kept in ascending data-index order. The swap just normalizes first and
			// end either way.
			if(first > end)
			{
				int tmp = first;
				first = end;
				end = tmp;
			}
			
			// Indices outside the shown range are skipped. WrapContent fills them when they scroll
			// into the window.
			if(dataIndex >= first && dataIndex <= end)
			{
				foreach(ItemNGUIEndLessScroll t in mChildren)
				{
					if( t.GetDataIndex() == dataIndex)
					{
						if(mItemInitAction != null) mItemInitAction(this, t, dataIndex);
						break;
					}
				}
			}
		}
		
		public void UpdateAllItemData()
		{
			if(mChildren == null)
				return;
			
			// Refills every shown item with its own data index, for data that changed while the
			// count stayed the same.
			foreach( ItemNGUIEndLessScroll t in mChildren)
			{
				if(mItemInitAction != null && t != null)
					mItemInitAction(this, t, t.GetDataIndex());
			}
		}
		
		public void AddItem(int dataIndex)
		{
			// The count grows first, then shown items at or after dataIndex are refilled with
			// their unchanged indices, which now point at shifted data. Example: inserting at 3
			// into 10 entries makes the count 11 and refreshes the shown items 3 and up.
			mDataSourceCnt += 1;
			
			foreach(ItemNGUIEndLessScroll t in mChildren)
			{
				if( t.GetDataIndex() >= dataIndex)
				{
					if(mItemInitAction != null) mItemInitAction(this, t, t.GetDataIndex());
				}
			}
			
			// A new tail child is appended only when the last shown child was the previous last
			// data index (count - 2 after the increment). Otherwise the new entry lies outside the
			// shown range, and WrapContent spawns it when scrolled to. An empty mChildren also
			// gets the new child.
			if(mChildren.Last == null || mChildren.Last.Value.GetDataIndex() == (mDataSourceCnt -2))
			{
				// Example: with 11 entries and itemSize 100, the new tail item gets index 10 and
				// sits at x 1000 or y -1000.
				ItemNGUIEndLessScroll newItem = SpawnItemFromPool(mDataSourceCnt-1);
				mItemInitAction(this,newItem , (mDataSourceCnt-1));
				mChildren.AddLast(newItem);
				
				if(mHorizontal)
				{
					newItem.transform.localPosition = new Vector3(itemSize * (mDataSourceCnt - 1) , 0, 0);
				}
				else
				{
					newItem.transform.localPosition = new Vector3(0,  - itemSize * (mDataSourceCnt - 1), 0);
				}
			}
			
			// WrapContent trims or extends the window around the current center.
			// RestrictWithinBounds then pulls the content back if it now overhangs.
			WrapContent();
			
			RestrictWithinBounds();
			
			UpScrollbarsShowCondition ();
		}
		
		public void RemoveItem(int dataIndex)
		{
			// Mirrors AddItem. Shown items from dataIndex up are refilled, except one whose index
			// now equals or exceeds the count.
			mDataSourceCnt -= 1;
			
			bool needRemoveLastChild = false;
			
			foreach(ItemNGUIEndLessScroll t in mChildren)
			{
				if( t.GetDataIndex() >= dataIndex)
				{
					if(t.GetDataIndex() >= mDataSourceCnt)
					{
						needRemoveLastChild = true;
					}
					else if(mItemInitAction != null)
						mItemInitAction(this, t, t.GetDataIndex());
				}
			}
			
			// With unique indices, only the item holding the old last index can reach the new
			// count, and it is the tail of mChildren.
			if(needRemoveLastChild)
			{
				ItemNGUIEndLessScroll tc = mChildren.Last.Value;
				RecycleItemToPool(tc);
				mChildren.RemoveLast();
			}
			
			WrapContent();
			
			RestrictWithinBounds();
			
			UpScrollbarsShowCondition ();
		}
		
		// 获取显示的item
		public void GetShowingItemDataIndex(out int firstIndex, out int endIndex)
		{
			// Both outputs stay -1 when no item is shown.
			firstIndex = -1; 
			endIndex = -1;
			
			if(mChildren.Count <= 0) return;
			
			// An item counts as showing when its pivot lies within half the clip width or height
			// of the panel center. Example: clip height 400 and center y -300 accept items with y
			// between -500 and -100.
			Vector3[] corners = GetPanelLocalCorners();
			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			Vector4 finalClippingRegion = scrollViewPanel.finalClipRegion;
			float minBounds = 0;
			
			if(mHorizontal)
			{
				minBounds = finalClippingRegion.z / 2;
			}
			else
			{
				minBounds = finalClippingRegion.w / 2;
			}
			
			// The first matching item replaces MaxValue. If no item passes, firstIndex stays
			// int.MaxValue and endIndex stays -1.
			firstIndex = int.MaxValue;
			
			foreach(ItemNGUIEndLessScroll t in mChildren)
			{
				if(mHorizontal)
				{
					if(Mathf.Abs(t.transform.localPosition.x - center.x) < minBounds)
					{
						if(t.GetDataIndex() < firstIndex) {
							firstIndex = t.GetDataIndex();
						}
						if(t.GetDataIndex() > endIndex)
							endIndex = t.GetDataIndex();
					}
				}
				else
				{
					if(Mathf.Abs( center.y - t.transform.localPosition.y ) < minBounds)
					{
						if(t.GetDataIndex() < firstIndex) {
							firstIndex = t.GetDataIndex();
						}
						if(t.GetDataIndex() > endIndex)
						{
							endIndex = t.GetDataIndex();
						}
					}
				}
			}
		}
		
		// 通过数据索引获取item
		public ItemNGUIEndLessScroll GetItemComByDataIndex(int dataIndex)
		{
			// Uses the same range check as UpdateItemData. Returns null for indices that are not
			// spawned, and needs a non-empty mChildren.
			ItemNGUIEndLessScroll rtn = null;
			
			int first = mChildren.First.Value.GetDataIndex();
			int end = mChildren.Last.Value.GetDataIndex();
			
			if(first > end)
			{
				int tmp = first;
				first = end;
				end = tmp;
			}
			
			if(dataIndex >= first && dataIndex <= end)
			{
				foreach( ItemNGUIEndLessScroll t in mChildren)
				{
					if( t.GetDataIndex() == dataIndex)
					{
						rtn = t;
						break;
					}
				}
			}
			
			return rtn;
		}
		
		// 取得列表中所有的item链表
		public List<ItemNGUIEndLessScroll> GetAllItemsInList()
		{
			// A new list is returned, so later spawns and recycles do not alter it.
			var rtn = new List<ItemNGUIEndLessScroll>();
			foreach(ItemNGUIEndLessScroll t in mChildren)
			{
				rtn.Add(t);
			}
			return rtn;
		}

		public virtual void MoveRelative (Vector3 relative)
		{
			// The clip offset moves by the opposite amount. The visible window therefore stays put
			// while the content slides under it.
			scrollExt.transform.localPosition += relative;
			Vector2 co = scrollViewPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			scrollViewPanel.clipOffset = co;
		}
		
		/// <summary>
		/// Restrict the scroll view's contents to be within the scroll view's bounds.
		/// This will only take affect if movement restriction is enabled.
		/// </summary>
		
		public bool RestrictWithinBounds (bool instant, bool horizontal, bool vertical)
		{
			// Bounds of every widget under scrollExt in its own space. The panel turns them into
			// the offset needed to bring them inside its clip region.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(scrollExt.transform, scrollExt.transform, true);
			Vector3 constraint = scrollViewPanel.CalculateConstrainOffset((Vector2)b.min, (Vector2)b.max);
			
			// Axes that are not requested are zeroed, so only allowed directions move.
			if (!horizontal) constraint.x = 0f;
			if (!vertical) constraint.y = 0f;
			
			// Spring back into place
			if (constraint.sqrMagnitude > 0.1f)
			{
				// Offsets with a squared length of 0.1 or less, about 0.32 units, are ignored.
				MoveRelative(constraint);
				return true;
			}
			return true;
		}
		
		public bool RestrictWithinBounds (bool instant)
		{
			return RestrictWithinBounds(instant, true, true);
		}
		
		/// <summary>
		/// Restrict the scroll view's contents to be within the scroll view's bounds.
		/// </summary>
		
		[ContextMenu("Restrict Within Bounds")]
		public void RestrictWithinBounds ()
		{
			// Bounds are invalidated first so they include items spawned or recycled just before.
			scrollExt.InvalidateBounds();
			RestrictWithinBounds(true);
			// When the content is shorter than the view along the axis, ResetPosition is used.
			// Horizontal lists compare with finalClipRegion, vertical ones with baseClipRegion.
			if (mHorizontal)
			{
				if(scrollExt.bounds.size.x < scrollViewPanel.finalClipRegion.z)
					scrollExt.ResetPosition();
			}
			else 
			{
				if(scrollExt.bounds.size.y < scrollViewPanel.baseClipRegion.w)
					scrollExt.ResetPosition();
			}
		}
		
		#region USelf Events
		
		private void Update ()
		{
			// Recomputes bar values every frame from the current positions.
			UpdateScrollbars ();
		}
		
		private void Start ()
		{
			mStarted = true;
		}
		
		private void OnEnable()
		{
			// Restricting happens on later re-enables only, after Start has run once.
			if (!mStarted) return;
			
			RestrictWithinBounds ();
		}
		
		private void OnDestroy()
		{
			// Only the bookkeeping lists are emptied here.
			mChildren.Clear();
			mItemPool.Clear();
		}
		#endregion
		
		#endregion
		
		#region Protected & Local Methods
		
		/// <summary>
		/// 初始化
		/// </summary>
		private void InitSelf()
		{
			// Guard behind the one-time setup.
			if(mSelfInited) return;
			
			mSelfInited = true;
			
			#region Set variables
			
			// Deduce the illegal parameters
			if(scrollExt == null)
			{
				// References left unset are searched for among the children. The list parent
				// defaults to the first child of scrollExt.
				scrollExt = GetComponentInChildren<NGUIScrollViewExt>();
			}
			
			if(scrollViewPanel== null)
			{
				scrollViewPanel = GetComponentInChildren<UIPanel>();
			}
			
			if(listParentTf == null)
			{
				listParentTf = scrollExt.transform.GetChild(0);
			}
			
			// Exception
			if(listParentTf == null)
			{
				Debug.LogError("Scroll view must have a GameObject as item list parent!");
			}
			
			// Unit scale keeps itemSize in list-parent units the same as scrollExt units.
			listParentTf.localScale = Vector3.one;
			
			#endregion
			
			#region InitVar
			
			if(scrollExt != null)
			{
				if(scrollExt.movement == UIScrollView.Movement.Horizontal)
				{
					mHorizontal = true;
				}
				else if(scrollExt.movement == UIScrollView.Movement.Vertical)
				{
					mHorizontal = false;
				}
				
				//初始化最大item数量
				InitMaxItemNum();
			}
			#endregion
			
			#region Init Prefab
			//Item Prefab init
			if(itemListPrefab == null)
			{
				Debug.LogError("ItemListPrefab is null!!!");
			}
			
			if(itemListPrefab.GetComponent<ItemNGUIEndLessScroll>() == null)
			{
				Debug.LogError("Item component must inherit from ItemNGUIEndLessScroll!!!");
			}
			#endregion
			
			//wrap content
			WrapContent();
			
			// Every clip move now runs WrapContent. The assignment replaces any handler set
			// earlier.
			if(scrollExt != null)
				scrollExt.GetComponent<UIPanel>().onClipMove = OnScrollViewMove;
			
			//初始化Item 边界与item 边缘的偏移量
			InitItemBoundOffset();
		}

		/// <summary>
		/// Spawns a temporary item with index 0 only to measure its widget bounds, then recycles it
		/// into the pool. Example: a centered item 80 tall gives offsets of 40 and 40.
		/// </summary>
		private void InitItemBoundOffset()
		{
			ItemNGUIEndLessScroll tp = SpawnItemFromPool(0);
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tp.transform, tp.transform, true);
			if(mHorizontal)
			{
				mMinBoundOffset = Mathf.Abs(b.min.x);
				mMaxBoundOffset = Mathf.Abs(b.max.x);
			}
			else
			{
				mMinBoundOffset = Mathf.Abs(b.min.y);
				mMaxBoundOffset = Mathf.Abs(b.max.y);
			}
			RecycleItemToPool(tp);
		}
		
		private void InitMaxItemNum()
		{
			// Same corner conversion as GetPanelLocalCorners.
			Vector3[] tCorners = scrollViewPanel.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = tCorners[j];
				v = listParentTf.InverseTransformPoint(v);
				tCorners[j] = v;
			}
			
			if(mHorizontal)
			{
				// The window holds twice the view length in items, rounded up. Example: a view 400
				// tall with itemSize 100 gives 8, so itemDelta is 400 and items stay within 400 of
				// the center, 200 past each visible edge.
				mMaxItemNum = Mathf.CeilToInt( ( tCorners[2].x - tCorners[0].x ) * 2 / itemSize);
			}
			else
			{
				mMaxItemNum = Mathf.CeilToInt(( tCorners[2].y - tCorners[0].y ) * 2 / itemSize);
			}
		}
		
		/// <summary>
		/// Get the corners of the view in the list parent's local space.
		/// </summary>
		
		private Vector3[] GetPanelLocalCorners ()
		{
			// Corners 0 and 2 are opposite corners, so callers take their midpoint as the view
			// center in list-parent space.
			Vector3[] tCorners = scrollViewPanel.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = tCorners[j];
				v = listParentTf.InverseTransformPoint(v);
				tCorners[j] = v;
			}
			return tCorners;
		}
		
		/// <summary>
		/// 初始化列表
		/// </summary>
		private void InitContent()
		{
			// Existing items go back to the pool first, so a repeat Init reuses them.
			RecycleAllItemToPool();
			
			if(mItemInitAction == null) return;
			
			Vector3[] corners = GetPanelLocalCorners();
			
			float itemDelta = itemSize * mMaxItemNum * 0.5f;
			
			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			
			int i = 0;
			// Stops after the first item beyond itemDelta from the center, or when data runs out.
			// Example: center y -200, itemDelta 400 and itemSize 100 place items 0 to 7, down to y
			// -700.
			for(; i < mDataSourceCnt; )
			{
				ItemNGUIEndLessScroll tempItem = SpawnItemFromPool(i);
				mItemInitAction( this, tempItem, i );
				mChildren.AddLast( tempItem );
				
				i = i + 1;
				
				if(mHorizontal)
				{
					tempItem.transform.localPosition = new Vector3(itemSize * (i-1) , 0, 0);
					if((tempItem.transform.localPosition.x - center.x) > itemDelta)
						break;
				}
				else
				{
					tempItem.transform.localPosition = new Vector3(0,  - itemSize * (i-1), 0);
					if(  (center.y - tempItem.transform.localPosition.y) > itemDelta)
						break;
				}
			}
			
			if(mHorizontal)
			{
				// When the laid-out items (i times itemSize) are shorter than the view,
				// NGUIScrollViewContentRestrict.RestrictContent is applied to scrollExt.
				if(( itemSize * i ) < ( corners[2].x - corners[0].x))
				{
					NGUIScrollViewContentRestrict.RestrictContent(scrollExt);
				}
			}
			else
			{
				if(( itemSize * i ) < ( corners[2].y - corners[0].y))
				{
					NGUIScrollViewContentRestrict.RestrictContent(scrollExt);
				}
			}
		}
		
		private void OnScrollViewMove(UIPanel panel)
		{
			WrapContent();
		}
		
		// 大小不变的话，可以直接进行wrapcontent
		private void WrapContent()
		{
			UseEndLessWrapContent();
		}
		
		// 无限循环滚动方式
		private void UseEndLessWrapContent()
		{
			// Uses the same half-window as InitContent. Each end of mChildren is trimmed or
			// extended against it.
			float itemDelta = itemSize * mMaxItemNum * 0.5f;
			Vector3[] corners = GetPanelLocalCorners();
			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			float bigDelta =  itemDelta * 2;
			
			if(mHorizontal)
			{
				if(mChildren.First != null)
				{
					ItemNGUIEndLessScroll tFirstItem = mChildren.First.Value;
					float dis = center.x - tFirstItem.transform.localPosition.x;
					// Removes one front item per itemSize of excess, measured from the original
					// first item. Example: dis 650, itemDelta 400 and itemSize 100 remove 3 items.
					if(dis > itemDelta)
					{
						for(int i = 0; (dis - i * itemSize) > itemDelta && mChildren.First != null; i++)
						{
							ItemNGUIEndLessScroll tc = mChildren.First.Value;
							RecycleItemToPool(tc);
							mChildren.RemoveFirst();
						}
					}
					else
					{
						// Prepends lower indices one itemSize further out each time while they
						// stay within itemDelta, stopping below index 0. Example: dis 150 adds 2
						// items.
						int add = 1;
						int index = 0;
						for(; (dis + add * itemSize) <= itemDelta; add++)
						{
							index = tFirstItem.GetDataIndex() - add;
							if(index < 0) break;
							
							ItemNGUIEndLessScroll newItem = SpawnItemFromPool(index);
							mItemInitAction(this, newItem, index);
							mChildren.AddFirst(newItem);
							newItem.transform.localPosition
								= tFirstItem.transform.localPosition + new Vector3(- add * itemSize, 0, 0);
						}
					}
				}
				
				if(mChildren.Last != null)
				{
					var tLastItem = mChildren.Last.Value;
					// Mirrors the front, measured to the right of the center.
					float dis = tLastItem.transform.localPosition.x - center.x;
					if(dis > itemDelta)
					{
						for(int i = 0; (dis - i * itemSize) > itemDelta && mChildren.Last != null; i++)
						{
							ItemNGUIEndLessScroll tc = mChildren.Last.Value;
							RecycleItemToPool(tc);
							mChildren.RemoveLast();
						}
					}
					else
					{
						int add = 1;
						int index = 0;
						for(; (dis + add * itemSize) <= itemDelta; add++)
						{
							index = tLastItem.GetDataIndex() + add;
							// Appending stops at the last data index.
							if(index >= mDataSourceCnt) break;
							ItemNGUIEndLessScroll newItem = SpawnItemFromPool(index);
							mItemInitAction(this, newItem, index);
							mChildren.AddLast(newItem);
							newItem.transform.localPosition
								= tLastItem.transform.localPosition + new Vector3(add * itemSize, 0, 0);
						}
					}
				}
			}
			else
			{
				if(mChildren.First != null)
				{
					ItemNGUIEndLessScroll tFirstItem = mChildren.First.Value as ItemNGUIEndLessScroll;
					// Vertical lists run downward, so the first item is the top one and its
					// distance is measured upward.
					float dis = tFirstItem.transform.localPosition.y - center.y;
					if(dis > itemDelta)
					{
						for(int i = 0; (dis - i * itemSize) > itemDelta && mChildren.First != null; i++)
						{
							ItemNGUIEndLessScroll tc = mChildren.First.Value;
							RecycleItemToPool(tc);
							mChildren.RemoveFirst();
						}
					}
					else
					{
						int add = 1;
						int index = 0;
						for(; (dis + add * itemSize) <= itemDelta; add++)
						{
							index = tFirstItem.GetDataIndex() - add;
							if(index < 0){ break; }
							ItemNGUIEndLessScroll newItem = SpawnItemFromPool(index);
							mItemInitAction(this, newItem, index);
							mChildren.AddFirst(newItem);
							// Prepended items go above the first item (+y). Appended items go
							// below the last.
							newItem.transform.localPosition
								= tFirstItem.transform.localPosition + new Vector3(0, add * itemSize, 0);
						}
					}
				}
				
				if(mChildren.Last != null)
				{
					var tLastItem = mChildren.Last.Value;
					// Measured downward from the center to the last item.
					float dis = center.y - tLastItem.transform.localPosition.y;
					if(dis > itemDelta)
					{
						for(int i = 0; (dis - i * itemSize) > itemDelta && mChildren.Last != null; i++)
						{
							ItemNGUIEndLessScroll tc = mChildren.Last.Value;
							RecycleItemToPool(tc);
							mChildren.RemoveLast();
						}
					}
					else
					{
						int add = 1;
						int index = 0;
						for(; (dis + add * itemSize) <= itemDelta; add++)
						{
							index = tLastItem.GetDataIndex() + add;
							if(index >= mDataSourceCnt) break;
							ItemNGUIEndLessScroll newItem = SpawnItemFromPool(index);
							mItemInitAction(this, newItem, index);
							mChildren.AddLast(newItem);
							newItem.transform.localPosition
								= tLastItem.transform.localPosition - new Vector3(0, add * itemSize, 0);
						}
					}
				}
			}
		}
		
		//回收Item
		private void RecycleItemToPool(ItemNGUIEndLessScroll item)
		{
			if(mItemPoolTf == null)
			{
				// The pool container is created lazily as a sibling of scrollExt, outside the
				// content whose bounds are measured.
				GameObject emptyGo = new GameObject("ItemPool");
				mItemPoolTf = emptyGo.transform;
				mItemPoolTf.parent = scrollExt.transform.parent;
				mItemPoolTf.localPosition = Vector3.zero;
				mItemPoolTf.localScale = Vector3.one;
			}
			item.transform.parent = mItemPoolTf;
			mItemPoolTf.localPosition = Vector3.zero;
			mItemPoolTf.localScale = Vector3.one;
			// Pooled items are deactivated and queued at the back. SpawnItemFromPool takes from
			// the front.
			NGUITools.SetActive(item.gameObject, false);
			mItemPool.AddLast(item);
		}
		
		private void RecycleAllItemToPool()
		{
			// Recycles from the tail until no shown item remains.
			while(mChildren.Count > 0)
			{
				ItemNGUIEndLessScroll tc = mChildren.Last.Value;
				RecycleItemToPool(tc);
				mChildren.RemoveLast();
			}
		}
		
		private ItemNGUIEndLessScroll SpawnItemFromPool(int dataIndex)
		{
			ItemNGUIEndLessScroll item = null;
			
			// Reuses the oldest pooled item, or instantiates the prefab. Either way the item is
			// parented under listParentTf with zero position and unit scale, and callers set its
			// position afterwards.
			if(mItemPool.Count > 0)
			{
				item = mItemPool.First.Value as ItemNGUIEndLessScroll;
				
				item.transform.parent = listParentTf as Transform;
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;
				mItemPool.RemoveFirst();
			}
			else
			{
				var newItem = (GameObject) Instantiate(itemListPrefab);
				item = newItem.GetComponent<ItemNGUIEndLessScroll>();
				newItem.transform.parent = listParentTf as Transform;
				newItem.transform.localPosition = Vector3.zero;
				newItem.transform.localScale = Vector3.one;
			}
			
			// The item is configured with its data index before it is activated.
			item.InitConfig(dataIndex);
			NGUITools.SetActive(item.gameObject, true);
			return item;
		}
		
		public virtual void UpdateScrollbars ()
		{
			// The bars describe the whole data list, from index 0 at the list origin to count - 1
			// at count - 1 times itemSize, not just the spawned items.
			Vector3[] corners = GetPanelLocalCorners();
			Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
			
			Vector4 finalClippingRegion = scrollViewPanel.finalClipRegion;
			
			if(mHorizontal && horizontalScrollBar != null)
			{
				// The view size is rounded to an even integer so its half is whole, e.g. 401 gives
				// 400 and a half of 200. Soft clip softness is then taken off.
				int intViewSize = Mathf.RoundToInt(finalClippingRegion.z);
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				if (scrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					halfViewSize -= scrollViewPanel.clipSoftness.x;
				}
				
				float contentTotalSize = mDataSourceCnt * itemSize;
				float viewWidth = halfViewSize * 2;
				
				// Both edges are expressed in scrollExt space and extended by the item bound
				// offsets.
				float leftBound = scrollExt.transform.InverseTransformPoint(listParentTf.TransformPoint(Vector3.zero)).x - mMinBoundOffset;
				float rightBound = scrollExt.transform.InverseTransformPoint(listParentTf.TransformPoint(new Vector3((mDataSourceCnt - 1) * itemSize + mMaxBoundOffset, 0, 0))).x;
				float contentMin = finalClippingRegion.x - halfViewSize;
				float contentMax = finalClippingRegion.x + halfViewSize;
				
				// These become overhangs. Example: content 0 to 1200 with the view at 300 plus or
				// minus 200 gives a left overhang of 100 and a right one of 700.
				leftBound = contentMin - leftBound;
				rightBound -= contentMax;
				
				UpdateScrollbars(horizontalScrollBar, leftBound, rightBound, contentTotalSize, viewWidth, false);
			}
			else if(!mHorizontal && verticalScrollBar != null)
			{
				int intViewSize = Mathf.RoundToInt(finalClippingRegion.w);
				if ((intViewSize & 1) != 0) intViewSize -= 1;
				float halfViewSize = intViewSize * 0.5f;
				halfViewSize = Mathf.Round(halfViewSize);
				if (scrollViewPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					halfViewSize -= scrollViewPanel.clipSoftness.y;
				}
				
				float contentTotalSize = mDataSourceCnt * itemSize;
				float viewHeight = halfViewSize * 2;
				
				float topBound = scrollExt.transform.InverseTransformPoint(listParentTf.TransformPoint(Vector3.zero)).y + mMaxBoundOffset;
				float bottomBound = scrollExt.transform.InverseTransformPoint(listParentTf.TransformPoint(new Vector3( 0, - itemSize * (mDataSourceCnt - 1) - mMinBoundOffset, 0)) ).y;
				float contentMin = finalClippingRegion.y - halfViewSize;
				float contentMax = finalClippingRegion.y + halfViewSize;
				
				// 这里缩小了顶部和底部第一个和最后一个元素为0时的bar的大小 做bar的拖动范围= 元素范围
				bottomBound = contentMin - bottomBound;
				topBound -= contentMax;
				
				// Inverted, so value is 0 when the top overhang is 0, that is, with the view at
				// the top.
				UpdateScrollbars(verticalScrollBar, bottomBound, topBound, contentTotalSize , viewHeight, true);
			}
		}
		private void UpScrollbarsShowCondition ()
		{
			// Only in play mode. A bar is shown when the condition is Always, or when the content
			// exceeds the panel along that axis. Any other condition hides a bar that isn't
			// needed.
			if ( Application.isPlaying ) {
				if ( horizontalScrollBar != null ) {
					horizontalScrollBar.alpha = ( showScrollBars == UIScrollView.ShowCondition.Always || shouldMoveHorizontally ) ? 1 : 0;
				}
				if ( verticalScrollBar != null ) {
					verticalScrollBar.alpha = ( showScrollBars == UIScrollView.ShowCondition.Always || shouldMoveVertically ) ? 1 : 0;
				}
			}
		}
		
		#endregion
	}
}
