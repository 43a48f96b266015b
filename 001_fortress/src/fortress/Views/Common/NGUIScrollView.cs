/*
 * Manages a list of NGUIScrollViewItem rows cloned from itemPrefab under a UIGrid or UITable,
 * keeping their Transforms in allItems. Adds and removes only request a layout by setting
 * needReposition. Update consumes the flag once per frame: it calls the OnUpdate hook, asks the
 * container to reposition, and a frame later resets the scroll position. Awake registers
 * CompareFunc as the container's custom sort, so row order comes from
 * NGUIScrollViewItem.CompareTo, optionally reversed. Every container reposition calls RefreshView
 * on all tracked rows.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ft = fortress;
using fortress;

namespace fortress.Views.Common
{
	public class NGUIScrollView : MonoBehaviour {
		[SerializeField]
		protected NGUIScrollViewItem itemPrefab;
		[SerializeField]
		protected UIScrollView uiScrollView;
		[SerializeField]
		protected UIWidgetContainer widgetContainer;

        /// <summary>
        /// Swaps the operands in CompareFunc, reversing the order from the next container sort
        /// onward.
        /// </summary>
        public bool reverseSort { get; set; }

		/// <summary>
		/// Holds only rows added through the Add methods; GetChildList reads the container's
		/// children instead, which may include other objects.
		/// </summary>
		protected BetterList<Transform> allItems = new BetterList<Transform>();

		/// <summary>
		/// A missing container falls back to the first UIGrid among the children, so a UITable is
		/// used only when assigned in the inspector; callbacks are registered only when a container
		/// is found.
		/// </summary>
		void Awake() {
			if (widgetContainer == null) {
				widgetContainer = gameObject.GetComponentInChildren<UIGrid>();
			}
			if (widgetContainer != null) {
				RegisterCallback();
			}
			if (uiScrollView == null) {
				uiScrollView = GetComponent<UIScrollView>();
			}
		}

		public GameObject AddItem(object data) {
			GameObject itemGo = NGUITools.AddChild(widgetContainer.gameObject, itemPrefab.gameObject);
			// Setting itemData calls the row's OnDataChanged right after it is instantiated.
			itemGo.GetComponent<NGUIScrollViewItem>().itemData = data;
			allItems.Add(itemGo.transform);
			Reposition();
			return itemGo;
		}

		public GameObject AddAndReset(object data)
        {
			GameObject itemGo = NGUITools.AddChild(widgetContainer.gameObject, itemPrefab.gameObject);
			itemGo.GetComponent<NGUIScrollViewItem>().itemData = data;
			allItems.Add(itemGo.transform);
		    // Sets repositionNow directly, skipping the OnUpdate hook and the delayed
		    // scroll-position reset that Reposition leads to.
		    SetWidgetContainerReposition(true);
			return itemGo;
		}

       

		/// <summary>
		/// Requests no layout; after a batch of these the caller needs Reposition or
		/// RepositionImmediatly.
		/// </summary>
		public GameObject AddItemImmediate(object data) {
			GameObject itemGo = NGUITools.AddChild(widgetContainer.gameObject, itemPrefab.gameObject);
			itemGo.GetComponent<NGUIScrollViewItem>().itemData = data;
			allItems.Add(itemGo.transform);
			return itemGo;
		}

		public void UpdateItem(object data, NGUIScrollViewItem target) {
			target.itemData = data;
		}

		public void RemoveItem(NGUIScrollViewItem target) {
			if (target != null) {
				GameObject go = target.gameObject;
				allItems.Remove(go.transform);
				// Destroy takes effect at the end of the frame, so the object stays a child of the
				// container until then.
				GameObject.Destroy(go);
				Reposition();
			}
		}

		public void RemoveItem(Transform trans) {
			if (trans != null) {
				allItems.Remove(trans);
				GameObject.Destroy(trans.gameObject);
				Reposition();
			}
		}

		public BetterList<Transform> GetAllItems() {
			// Returns the live list, so callers that modify it change this view's bookkeeping.
			return allItems;
		}

		public int GetItemCount() {
			return allItems.size;
		}

		public void Clear() {
			// Walks backwards because each pass removes an entry; no reposition is requested
			// afterwards.
			for (int i = allItems.size - 1; i >= 0; --i) {
				Transform trans = allItems[i];
				GameObject go = trans.gameObject;
				allItems.Remove(go.transform);
				GameObject.Destroy(go);
			}
		}

        private bool needReposition = false;

        [ContextMenu("Reset Clipping Position")]
        public void Reposition()
        {
            // Calls made in the same frame collapse into a single pass in Update.
            needReposition = true;
        }

        [ContextMenu("Reposition Immediately")]
        public void RepositionImmediatly()
        {
            // Runs the container layout at once, without OnUpdate or a scroll reset.
            if (widgetContainer as UIGrid != null)
            {
                (widgetContainer as UIGrid).Reposition();
            }
            else if (widgetContainer as UITable != null)
            {
                (widgetContainer as UITable).Reposition();
            }
        }

        /// <summary>
        /// Hook run in Update before the container is told to reposition; NGUIScrollViewWithEmpty
        /// fills placeholder rows here.
        /// </summary>
        protected virtual void OnUpdate()
        {
        }

		protected List<Transform> GetChildList() {
			if (widgetContainer as UIGrid != null) {
				return (widgetContainer as UIGrid).GetChildList();
			} else if (widgetContainer as UITable != null) {
				return (widgetContainer as UITable).GetChildList();
			}
			// Null when the container is neither a UIGrid nor a UITable.
			return null;
		}

		private void SetWidgetContainerReposition(bool value)
		{
			if (widgetContainer as UIGrid != null) {
				(widgetContainer as UIGrid).repositionNow = value;
			} else if (widgetContainer as UITable != null) {
				(widgetContainer as UITable).repositionNow = value;
			}
		}

		void Update() {
			if (needReposition) {
                needReposition = false;
                OnUpdate();
                SetWidgetContainerReposition(true);
                StartCoroutine(RepositionPanel());
			}
		}

		IEnumerator RepositionPanel() {
			// Waits one frame so the container can act on repositionNow before the scroll position
			// is reset.
			yield return null;
			if (uiScrollView == null) {
				yield break;
			}
			// NGUIScrollViewExt.ResetPosition hides rather than overrides the base method, so the
			// cast is needed to reach the extended version.
			var extScrollView = uiScrollView as NGUIScrollViewExt;
			if (extScrollView != null) {
				extScrollView.ResetPosition();
			} else {
				uiScrollView.ResetPosition();
			}
		}

		void OnGridReposition() {
			foreach (var core in GetAllItems()) {
				var item = core.GetComponent<NGUIScrollViewItem>();
				if (item != null) {
					item.RefreshView();
				}
			}
		}

		private void RegisterCallback() {
			if (widgetContainer as UIGrid != null) {
				(widgetContainer as UIGrid).onCustomSort = CompareFunc;
				(widgetContainer as UIGrid).onReposition += OnGridReposition;
			} else if (widgetContainer as UITable != null) {
				(widgetContainer as UITable).onCustomSort = CompareFunc;
				(widgetContainer as UITable).onReposition += OnGridReposition;
			}
		}
			
		/// <summary>
		/// Rows lacking an NGUIScrollViewItem compare as equal (0).
		/// </summary>
		int CompareFunc(Transform left, Transform right) {
			NGUIScrollViewItem leftScrollView = left.gameObject.GetComponent<NGUIScrollViewItem>();
			NGUIScrollViewItem rightScrollView = right.gameObject.GetComponent<NGUIScrollViewItem>();
			if (leftScrollView == null || rightScrollView == null) {
				return 0;
			}
            if (reverseSort)
            {
                return rightScrollView.CompareTo(leftScrollView);
            }
            else
            {
                return leftScrollView.CompareTo(rightScrollView);
            }
		}
	}
}
