/*
 * NGUIScrollView variant that pads the list with placeholder rows from emptyPrefab until the real
 * rows plus placeholders reach maxEmptyNumber. The padding runs in the OnUpdate hook, once per
 * pending reposition and before the container lays out. It counts placeholders among the
 * container's children and adds or destroys them to match the shortfall.
 */
using System;
using fortress;
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
	public class NGUIScrollViewWithEmpty: NGUIScrollView {
		[SerializeField]
		protected EmptyScrollViewItem emptyPrefab;
		[SerializeField]
		protected int maxEmptyNumber;

		protected override void OnUpdate() {
			base.OnUpdate();
			FillInEmptySlots();
		}

		private void FillInEmptySlots() {
			if (emptyPrefab != null) {
				// Example: maxEmptyNumber 8 and 5 real rows give delta 3; with one placeholder
				// present two are added, and with four present one is destroyed from the end.
				int delta = maxEmptyNumber - allItems.size;
				if (delta > 0) {
					EmptyScrollViewItem emptyItem = null;
					int emptyNumber = 0;
					List<Transform> items = GetChildList();
					foreach (var item in items) {
						var script = item.GetComponent<EmptyScrollViewItem>();
						if (script != null) {
							emptyNumber ++;
							emptyItem = script;
						}
					}
					// Any surplus of empty slots is destroyed.
					if (emptyNumber > delta) {
						int surplus = emptyNumber - delta;
						for (int i = items.Count - 1; i >= 0 && surplus > 0; i--) {
							emptyItem = items[i].GetComponent<EmptyScrollViewItem>();
							if (emptyItem != null) {
								GameObject.Destroy(emptyItem.gameObject);
								surplus--;
							}
						}
					} else if (emptyNumber < delta) {
						for (int i = 0; i < delta - emptyNumber; ++i) {
							// Placeholders are not added to allItems, so GetItemCount and
							// RefreshView never see them.
							GameObject emptyItemGo = NGUITools.AddChild(widgetContainer.gameObject, emptyPrefab.gameObject);
						}
					}
				} else if (delta <= 0){
					// When real rows fill or exceed maxEmptyNumber, every placeholder is
					// destroyed.
					EmptyScrollViewItem emptyItem = null;
					List<Transform> items = GetChildList();
					for (int i = items.Count - 1; i >= 0; i--) {
						emptyItem = items[i].GetComponent<EmptyScrollViewItem>();
						if (emptyItem != null) {
							GameObject.Destroy(emptyItem.gameObject);
						}
					}
				}
			}
		}
	}
}
