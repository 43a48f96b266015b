/*
 * Abstract base for scroll-list rows. Assigning itemData always calls OnDataChanged, even when the
 * same object is assigned again. Subclasses must define CompareTo, which NGUIScrollView uses to
 * sort rows.
 */
using System;
using UnityEngine;

namespace fortress.Views.Common
{
	public abstract class NGUIScrollViewItem : MonoBehaviour, IComparable<NGUIScrollViewItem> {
		private object _itemData;

		public object itemData {
			get { return _itemData; }
			set {
				_itemData = value;
				OnDataChanged();
			}
		}

		public virtual bool IsItemDataEqual(object newItemData)
		{
			// The default compares references.
			return itemData == newItemData;
		}

		public virtual int GetUniqueId()
		{
			return gameObject.GetInstanceID();
		}

		public virtual void RefreshView() {}

		protected abstract void OnDataChanged();
		public abstract int CompareTo(NGUIScrollViewItem other);
	}
}
