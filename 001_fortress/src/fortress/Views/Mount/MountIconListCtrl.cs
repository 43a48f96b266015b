/*
 * Builds a rarity-tabbed set of small mount icon lists with one tab and one endless scroll per
 * rarity level, up to the maximum MountManager reports, and tracks a single highlighted mount
 * across them. Init creates the tabs and scrolls by cloning the prototypes. InitListsData then
 * loads each rarity's MountItem list and binds it to its scroll, so it must come after Init. Index
 * i of every per-rarity array stands for rarity i+1. A click moves the highlight, redraws the
 * affected cells and passes the mount uid to the owner's callback.
 */
using fortress.Controllers.Mount;
using fortress.DataClasses.Mount;
using fortress.Views.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Mount
{
	public class MountIconListCtrl : MonoBehaviour
	{
		/// <summary>
		/// Holds the highlighted mount's uid, rarity and row within that rarity's list; -1 marks a
		/// part that is not known.
		/// </summary>
		private class CurSelectItem
		{
			public int mountUid = -1;

			public int rare = -1;

			public int dataIndex = -1;

			public bool IsValid()
			{
				// Only a full set (positive uid and rarity, non-negative row) lets a click redraw
				// just the previous cell.
				return this.mountUid > 0 && this.rare > 0 && this.dataIndex >= 0;
			}
		}

		[SerializeField]
		private UIGrid tabBtnGrid;

		[SerializeField]
		private TabViewBtnCtrl rareTabBtnProtype;

		[SerializeField]
		private NGUIEndLessScrollView scrollListProtype;

		private Action<int> mOnClickMountItem;

		private int mListNum = 1;

		private TabViewBtnCtrl[] mRareTabBtns = new TabViewBtnCtrl[0];

		private NGUIEndLessScrollView[] mEndLessScrolls = new NGUIEndLessScrollView[0];

		private List<MountItem>[] mLists = new List<MountItem>[0];

		private MountIconListCtrl.CurSelectItem mCurSelectItem = new MountIconListCtrl.CurSelectItem();

		public void Init(Action<int> onClickMountItem)
		{
			this.mOnClickMountItem = onClickMountItem;
			this.mListNum = SingletonMonoBehaviour<MountManager>.Instance.GetGDSMaxRareLv();
			this.InitTabBtns();
			this.InitScrollLists();
		}

		/// <summary>
		/// Rarity is reset to -1, which makes the selection invalid. The next click then refreshes
		/// all scrolls, and any cell whose uid matches is drawn highlighted.
		/// </summary>
		public void SetSelectMountUid(int mountUid)
		{
			this.mCurSelectItem.mountUid = mountUid;
			this.mCurSelectItem.rare = -1;
		}

		public void InitListsData()
		{
			this.InitScrollListsData();
		}

		/// <summary>
		/// rareLv is 1-based: rareLv 3 clicks mRareTabBtns[2], which runs that tab's click handler.
		/// </summary>
		public void ForceClickRareTab(int rareLv)
		{
			if (this.mRareTabBtns.Length > 0 && rareLv <= this.mRareTabBtns.Length)
			{
				this.mRareTabBtns[rareLv - 1].ForceClick();
			}
		}

		/// <summary>
		/// The row is removed from the data list only if it exists, but the scroll is always told
		/// to drop it.
		/// </summary>
		public void DeleteMountItem(int rareLv, int dataIndex)
		{
			if (rareLv <= this.mEndLessScrolls.Length)
			{
				if (dataIndex < this.mLists[rareLv - 1].Count)
				{
					this.mLists[rareLv - 1].RemoveAt(dataIndex);
				}
				this.mEndLessScrolls[rareLv - 1].RemoveItem(dataIndex);
			}
		}

		/// <summary>
		/// Returns -1 when either the rarity or the row is out of range.
		/// </summary>
		public int GetMountUidByDataIndex(int rareLv, int dataIndex)
		{
			int result = -1;
			if (rareLv <= 0 || rareLv > this.mLists.Length)
			{
				return result;
			}
			if (dataIndex < this.mLists[rareLv - 1].Count && dataIndex >= 0)
			{
				result = this.mLists[rareLv - 1][dataIndex].uniqueId;
			}
			return result;
		}

		/// <summary>
		/// Both outputs stay -1 when rareLv exceeds the number of scrolls.
		/// </summary>
		public void GetShowingItemDataIndex(int rareLv, out int firstDataIndex, out int endDataIndex)
		{
			firstDataIndex = -1;
			endDataIndex = -1;
			if (rareLv <= this.mEndLessScrolls.Length)
			{
				this.mEndLessScrolls[rareLv - 1].GetShowingItemDataIndex(out firstDataIndex, out endDataIndex);
			}
		}

		public void RefreshScrollListsData()
		{
			for (int i = 0; i < this.mEndLessScrolls.Length; i++)
			{
				this.mEndLessScrolls[i].UpdateAllItemData();
			}
		}

		private void InitTabBtns()
		{
			if (this.mListNum <= 0)
			{
				return;
			}
			// A 580-wide strip is split evenly and rounded up: 3 rarities give ceil(193.33) = 194
			// per tab.
			int tabWidth = Mathf.CeilToInt(580f / this.mListNum);
			int tabHeight = 56;
			this.mRareTabBtns = new TabViewBtnCtrl[this.mListNum];
			// The prototype itself serves as the rarity-1 tab; clones under the same parent cover
			// the other rarities.
			this.mRareTabBtns[0] = this.rareTabBtnProtype;
			this.mRareTabBtns[0].SetBgSize(tabWidth, tabHeight);
			this.mRareTabBtns[0].SetLabelTxt(NGUIMediator.GetLocalizedString("Mount.MountSort1"));
			for (int i = 1; i < this.mListNum; i++)
			{
				GameObject tabGo = UnityEngine.Object.Instantiate(this.rareTabBtnProtype.gameObject) as GameObject;
				tabGo.name = "Rare" + (i + 1);
				tabGo.transform.parent = this.rareTabBtnProtype.transform.parent;
				tabGo.transform.localPosition = this.rareTabBtnProtype.transform.localPosition;
				tabGo.transform.localScale = Vector3.one;
				this.mRareTabBtns[i] = tabGo.GetComponent<TabViewBtnCtrl>();
				this.mRareTabBtns[i].SetBgSize(tabWidth, tabHeight);
				this.mRareTabBtns[i].SetLabelTxt(NGUIMediator.GetLocalizedString("Mount.MountSort" + (i + 1)));
			}
			for (int j = 0; j < this.mRareTabBtns.Length; j++)
			{
				// The handler identifies the sender by reference, selects only that button and
				// shows the scroll for its 1-based rarity.
				this.mRareTabBtns[j].clickAction += delegate(TabViewBtnCtrl clickBtn)
				{
					for (int k = 0; k < this.mRareTabBtns.Length; k++)
					{
						if (this.mRareTabBtns[k] == clickBtn)
						{
							this.mRareTabBtns[k].IsSelect = true;
							this.OnRareTabBtn(k + 1);
						}
						else
						{
							this.mRareTabBtns[k].IsSelect = false;
						}
					}
				};
			}
			this.tabBtnGrid.cellWidth = tabWidth;
			this.tabBtnGrid.cellHeight = tabHeight;
			// The grid is repositioned one frame later through a coroutine on CoHelper.
			CoHelper.Instance.StartCo(this.DelayRepositionTabBtns());
		}

		private IEnumerator DelayRepositionTabBtns()
		{
			if (this == null)
			{
				yield break;
			}
			yield return null;
			this.tabBtnGrid.Reposition();
			yield break;
		}

		private void InitScrollLists()
		{
			if (this.mListNum <= 0)
			{
				return;
			}
			this.mEndLessScrolls = new NGUIEndLessScrollView[this.mListNum];
			// The prototype scroll is slot 0; clones take rarities 2 and up.
			this.mEndLessScrolls[0] = this.scrollListProtype;
			for (int i = 1; i < this.mListNum; i++)
			{
				GameObject scrollGo = UnityEngine.Object.Instantiate(this.scrollListProtype.gameObject) as GameObject;
				scrollGo.transform.parent = this.scrollListProtype.transform.parent;
				scrollGo.transform.localPosition = this.scrollListProtype.transform.localPosition;
				scrollGo.transform.localScale = Vector3.one;
				this.mEndLessScrolls[i] = scrollGo.GetComponent<NGUIEndLessScrollView>();
			}
		}

		private void InitScrollListsData()
		{
			this.mLists = new List<MountItem>[this.mListNum];
			for (int i = 0; i < this.mListNum; i++)
			{
				// Each rarity's list count sets its scroll's row count; OnInitMountItem later
				// reads cells from the same list.
				this.mLists[i] = SingletonMonoBehaviour<MountManager>.Instance.GetMountItemsByRareLv(i + 1);
				this.mEndLessScrolls[i].Init(this.mLists[i].Count, new NGUIEndLessScrollView.OnInitializeItem(this.OnInitMountItem));
			}
		}

		private void OnInitMountItem(NGUIEndLessScrollView self, ItemNGUIEndLessScroll item, int dataIndex)
		{
			// Finds the rarity by matching the calling scroll, then marks the cell selected when
			// its uid equals the highlighted uid.
			for (int i = 0; i < this.mListNum; i++)
			{
				if (this.mEndLessScrolls[i] == self)
				{
					MountItem mountItem = this.mLists[i][dataIndex];
					(item as ItemMountListLittle).Init(mountItem, new Action<int, int, int>(this.OnClickMountItem), mountItem.uniqueId == this.mCurSelectItem.mountUid);
				}
			}
		}

		private void OnRareTabBtn(int rareLv)
		{
			for (int i = 0; i < this.mListNum; i++)
			{
				NGUITools.SetActive(this.mEndLessScrolls[i].gameObject, i == rareLv - 1);
			}
		}

		private void OnClickMountItem(int rare, int dataIndex, int mountUid)
		{
			// The uid is replaced before the old cell is redrawn, so that cell no longer matches
			// and loses its highlight. With no valid previous selection, every scroll is refreshed
			// instead.
			this.mCurSelectItem.mountUid = mountUid;
			if (this.mCurSelectItem.IsValid())
			{
				this.mEndLessScrolls[this.mCurSelectItem.rare - 1].UpdateItemData(this.mCurSelectItem.dataIndex);
			}
			else
			{
				this.RefreshScrollListsData();
			}
			this.mCurSelectItem.rare = rare;
			this.mCurSelectItem.dataIndex = dataIndex;
			// The clicked cell is redrawn with the new rarity and row, now highlighted.
			this.mEndLessScrolls[this.mCurSelectItem.rare - 1].UpdateItemData(this.mCurSelectItem.dataIndex);
			if (this.mOnClickMountItem != null)
			{
				this.mOnClickMountItem(mountUid);
			}
		}

		/// <summary>
		/// Scans only the mount's own rarity list and redraws the first row with that uid; an
		/// unknown mount changes nothing.
		/// </summary>
		private void UpdateItemUIByUID(int uniqueId)
		{
			MountItem mountByUniqueId = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(uniqueId);
			if (mountByUniqueId != null)
			{
				int i = 0;
				int count = this.mLists[mountByUniqueId.rareLv - 1].Count;
				while (i < count)
				{
					if (this.mLists[mountByUniqueId.rareLv - 1][i].uniqueId == uniqueId)
					{
						this.mEndLessScrolls[mountByUniqueId.rareLv - 1].UpdateItemData(i);
						break;
					}
					i++;
				}
			}
		}
	}
}
