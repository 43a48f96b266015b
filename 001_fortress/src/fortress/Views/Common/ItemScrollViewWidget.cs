/*
 * Wraps an NGUIScrollView whose rows are ItemSelectScrollViewItem and tracks two independent
 * states: the selected row, toggled by a row's button, and the focused icon, toggled by a row's
 * sprite. AddItem links each row's click callbacks to this widget, and the property setters fire
 * the EventDelegate lists whenever either state changes. UpdateItem, RemoveItem and
 * FindItemByUniqueId look for a row by scanning all rows and stop at the first match.
 * ClearSelectionInUpdate and ClearIconFocusInUpdate only raise a flag, and the clear with its
 * events happens in the next Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class ItemScrollViewWidget : MonoBehaviour
    {
        [SerializeField]
        protected NGUIScrollView scrollView;

        /// <summary>
        /// 当前被选中的Item，框选、按压状态
        /// </summary>
        private ItemSelectScrollViewItem _currentSelection;

        /// <summary>
        /// 大图标被按压状态
        /// </summary>
        private ItemSelectScrollViewItem _currentTouchedIcon;

        /// <summary>
        /// Raised by ClearSelectionInUpdate and consumed in Update.
        /// </summary>
        private bool clearSelectionInUpdate;

        /// <summary>
        /// Raised by ClearIconFocusInUpdate and consumed in Update.
        /// </summary>
        private bool clearIconFocusInUpdate;

        public delegate void OnItemAdded(ItemSelectScrollViewItem obj);

        public delegate void OnItemUpdated(ItemSelectScrollViewItem obj);

        #region event

        public List<EventDelegate> onSelectionSet = new List<EventDelegate>();
        public List<EventDelegate> onSelectionClear = new List<EventDelegate>();
        public List<EventDelegate> onSelectionWillBeCanceled = new List<EventDelegate>();
        public List<EventDelegate> onIconFocused = new List<EventDelegate>();
        public List<EventDelegate> onIconFocusCleared = new List<EventDelegate>();
        public List<EventDelegate> onIconWillLoseFocus = new List<EventDelegate>();
        public List<EventDelegate> onSelectionItemUpdated = new List<EventDelegate>();

        #endregion

        /// <summary>
        /// Assigning the same value fires nothing; a non-null value fires onSelectionSet, null
        /// fires onSelectionClear. Moving straight from one row to another fires only
        /// onSelectionSet.
        /// </summary>
        public ItemSelectScrollViewItem currentSelection
        {
            get { return _currentSelection; }
            private set
            {
                if (value == _currentSelection)
                {
                    return;
                }
                _currentSelection = value;
                if (_currentSelection != null)
                {
                    OnCurrentSelectionSet();
                }
                else
                {
                    OnCurrentSelectionClear();
                }
            }
        }

        /// <summary>
        /// Event order on change: onIconWillLoseFocus if an icon was focused, then
        /// onIconFocusCleared if the new value is null (still before the field changes), then the
        /// assignment, then onIconFocused if the new value is not null.
        /// </summary>
        public ItemSelectScrollViewItem currentTouchedIcon
        {
            get { return _currentTouchedIcon; }
            private set
            {
                if (value == _currentTouchedIcon)
                {
                    return;
                }
                if (_currentTouchedIcon != null)
                {
                    OnIconWillLoseFocus();
                }
                if (value == null)
                {
                    OnIconFocusCleared();
                }
                _currentTouchedIcon = value;
                if (value != null)
                {
                    OnIconFocused();
                }
            }
        }

        public object currentSelectViewObject
        {
            // Returns the selected row's itemData, or null when nothing is selected.
            get { return currentSelection != null ? currentSelection.itemData : null; }
        }

        public OnItemAdded onItemAdded { get; set; }

        public OnItemUpdated onItemUpdated { get; set; }

        /// <summary>
        /// Adds every element, then repositions the scroll view once at the end.
        /// </summary>
        public void InitItems(IEnumerable itemList)
        {
            foreach (object item in itemList)
            {
                AddItem(item);
            }
            scrollView.Reposition();
        }

        /// <summary>
        /// Returns null when the scroll view creates no GameObject for the data; otherwise the
        /// row's click callbacks point to this widget before onItemAdded runs.
        /// </summary>
        public ItemSelectScrollViewItem AddItem(object data)
        {
            GameObject itemGo = scrollView.AddItem(data);
            if (itemGo != null)
            {
                ItemSelectScrollViewItem itemObj = itemGo.GetComponent<ItemSelectScrollViewItem>();
                itemObj.onButtonClicked = OnScrollViewItemButton;
                itemObj.onSpriteClicked = OnScrollViewItemIcon;
                if (onItemAdded != null)
                {
                    onItemAdded(itemObj);
                }
                return itemObj;
            }
            return null;
        }

        /// <summary>
        /// Only the first row whose data matches is updated. onSelectionItemUpdated fires before
        /// the new data is applied, so its handlers see the row in its old state.
        /// </summary>
        public ItemSelectScrollViewItem UpdateItem(object data)
        {
            ItemSelectScrollViewItem foundItem = null;
            BetterList<Transform> children = scrollView.GetAllItems();

            foreach (Transform child in children)
            {
                ItemSelectScrollViewItem item = child.GetComponent<ItemSelectScrollViewItem>();
                if (item.IsItemDataEqual(data))
                {
                    if (currentSelection == item)
                    {
                        EventDelegate.Execute(onSelectionItemUpdated);
                    }
                    scrollView.UpdateItem(data, item);
                    item.RefreshView();
                    foundItem = item;
                    if (onItemUpdated != null)
                    {
                        onItemUpdated(item);
                    }
                    break;
                }
            }
            return foundItem;
        }

        /// <summary>
        /// Clearing the selection before removal fires onSelectionClear while the row is still in
        /// the view; onSelectionWillBeCanceled is not fired on this path.
        /// </summary>
        public bool RemoveItem(object data)
        {
            bool removed = false;
            BetterList<Transform> children = scrollView.GetAllItems();

            foreach (Transform child in children)
            {
                ItemSelectScrollViewItem item = child.GetComponent<ItemSelectScrollViewItem>();
                if (item.IsItemDataEqual(data))
                {
                    if (currentSelection == item)
                    {
                        currentSelection = null;
                    }
                    scrollView.RemoveItem(item);
                    removed = true;
                    break;
                }
            }
            return removed;
        }

        /// <summary>
        /// Returns the first row whose GetUniqueId equals id, or null.
        /// </summary>
        public ItemSelectScrollViewItem FindItemByUniqueId(int id)
        {
            ItemSelectScrollViewItem foundItem = null;
            BetterList<Transform> children = scrollView.GetAllItems();

            foreach (Transform child in children)
            {
                ItemSelectScrollViewItem item = child.GetComponent<ItemSelectScrollViewItem>();
                if (item.GetUniqueId() == id)
                {
                    foundItem = item;
                    break;
                }
            }
            return foundItem;
        }

        public bool HasAnyItem()
        {
            return scrollView.GetAllItems().size > 0;
        }

        /// <summary>
        /// Fires only while a selection exists.
        /// </summary>
        private void OnCurrentSelectionWillBeCanceled()
        {
            if (currentSelection != null)
            {
                EventDelegate.Execute(onSelectionWillBeCanceled);
            }
        }

        private void OnCurrentSelectionSet()
        {
            EventDelegate.Execute(onSelectionSet);
        }

        private void OnCurrentSelectionClear()
        {
            EventDelegate.Execute(onSelectionClear);
        }

        private void OnIconFocusCleared()
        {
            if (onIconFocusCleared != null)
            {
                EventDelegate.Execute(onIconFocusCleared);
            }
        }

        private void OnIconFocused()
        {
            if (onIconFocused != null)
            {
                EventDelegate.Execute(onIconFocused);
            }
        }

        private void OnIconWillLoseFocus()
        {
            if (onIconFocusCleared != null)
            {
                EventDelegate.Execute(onIconWillLoseFocus);
            }
        }

        /// <summary>
        /// Deferred so the clear and its events happen in the next Update rather than inside the
        /// caller.
        /// </summary>
        public void ClearSelectionInUpdate()
        {
            clearSelectionInUpdate = true;
        }

        public void ClearIconFocusInUpdate()
        {
            clearIconFocusInUpdate = true;
        }

        public void EnableItemHighlight(ItemSelectScrollViewItem item)
        {
            if (item != null)
            {
                item.SetHighlightActive(true);
            }
        }

        public void DisableItemHighlight(ItemSelectScrollViewItem item)
        {
            if (item != null)
            {
                item.SetHighlightActive(false);
            }
        }

        public void EnableItemDetailHighlight(ItemSelectScrollViewItem item)
        {
            if (item != null)
            {
                item.SetDetailHighlightActive(true);
            }
        }

        public void DisableItemDetailHighlight(ItemSelectScrollViewItem item)
        {
            if (item != null)
            {
                item.SetDetailHighlightActive(false);
            }
        }

        /// <summary>
        /// Clicking the focused icon again removes focus; clicking any other icon moves focus to
        /// it.
        /// </summary>
        private void OnScrollViewItemIcon(ItemSelectScrollViewItem item)
        {
            if (currentTouchedIcon == item)
            {
                currentTouchedIcon = null;
            }
            else
            {
                currentTouchedIcon = item;
            }
        }

        /// <summary>
        /// onSelectionWillBeCanceled fires before any change while a row is selected, then the
        /// click either selects the row or, when it is already selected, clears the selection.
        /// </summary>
        private void OnScrollViewItemButton(ItemSelectScrollViewItem item)
        {
            if (currentSelection != null)
            {
                OnCurrentSelectionWillBeCanceled();
            }
            if (currentSelection != item)
            {
                currentSelection = item;
            }
            else
            {
                currentSelection = null;
            }
        }

        /// <summary>
        /// The selection clear runs before the icon clear when both flags are set in the same
        /// frame; each flag is reset after its clear.
        /// </summary>
        private void Update()
        {
            if (clearSelectionInUpdate)
            {
                OnCurrentSelectionWillBeCanceled();
                currentSelection = null;
                clearSelectionInUpdate = false;
            }
            if (clearIconFocusInUpdate)
            {
                currentTouchedIcon = null;
                clearIconFocusInUpdate = false;
            }
        }
    }
}
