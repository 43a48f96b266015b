/*
 * Drives the full mount list, with one tab and one endless scroll per rarity level. Each scroll is
 * backed by a list of mount uids from MountManager, and its cells offer equip, unequip and feed
 * actions. Init stores the target knight and callbacks, builds the tabs and scrolls, selects the
 * first tab and registers with MountManager as a listener; Close or OnDestroy unregisters it.
 * Actions are sent as requests to MountManager, and the results come back through the Notify
 * methods, which remove sold rows, redraw cells or play feed animations. During a feed animation,
 * input is turned off through the owner's callback until a delayed refresh runs.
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
	public class MountListCtrl : MonoBehaviour, MountManager.IMountManagerListener
	{
		[SerializeField]
		private GameObject contentGo;

		[SerializeField]
		private UILabel haveNoMountHintLab;

		[SerializeField]
		private UIGrid tabBtnGrid;

		[SerializeField]
		private TabViewBtnCtrl rareTabBtnProtype;

		[SerializeField]
		private NGUIEndLessScrollView scrollListProtype;

		private bool mCanEquip;

		private int mEquipKnightId;

		/// <summary>
		/// Game time of the last periodic refresh, used by OnUpdateGameTime to throttle redraws.
		/// </summary>
		private long mLastUpdateGameTime;

		private Action<int> mOnClickItemIcon;

		private Action<int> mOnItemRightBtn;

		private Action mOnEquipMountAction;

		private Action mOnUpdateMountList;

		private Action<bool> mOnEnableInput;

		private int mListNum = 1;

		/// <summary>
		/// The 1-based rarity of the visible tab; it is the only list whose cells play the feed-all
		/// animation.
		/// </summary>
		private int mCurShowRare = 1;

		private GUICommon.KnightInfo mEquipKnightInfo = new GUICommon.KnightInfo();

		/// <summary>
		/// Seconds the feed animation lasts, which is also the delay before the fed cells are
		/// redrawn.
		/// </summary>
		private float mfeedAniDuration = 0.5f;

		private TabViewBtnCtrl[] mRareTabBtns = new TabViewBtnCtrl[0];

		private NGUIEndLessScrollView[] mEndLessScrolls = new NGUIEndLessScrollView[0];

		/// <summary>
		/// Index i holds the uids of rarity i+1, in the row order that the scroll at the same index
		/// shows.
		/// </summary>
		private List<int>[] mUIDLists = new List<int>[0];

		public void NotifyMountListInit(bool isSuccess)
		{
			if (isSuccess)
			{
				this.InitScrollListsData();
			}
		}

		/// <summary>
		/// On success, only the changed mount's cell is redrawn. The equip callback fires for any
		/// reply that is not an unequip, whether it succeeded or not.
		/// </summary>
		public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId)
		{
			if (isSuccess)
			{
				this.UpdateItemUIByUID(uniqueId);
			}
			if (!isUnEquip && this.mOnEquipMountAction != null)
			{
				this.mOnEquipMountAction();
			}
		}

		public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce)
		{
			if (isSuccess)
			{
				this.DoItemFeedAnimation(uniqueId);
			}
		}

		public void NotifyFeedMountAll(bool isSuccess, long soulReduce)
		{
			if (isSuccess)
			{
				this.DoAllItemFeedAnimation();
			}
		}

		public void NotifyAddMountExp(bool isSuccess, int uniqueId)
		{
			if (isSuccess)
			{
				this.RefreshScrollListsData(false);
			}
		}

		/// <summary>
		/// Uses the manager's reported rarity and index to drop the row from both the uid list and
		/// the scroll, then re-checks the empty state.
		/// </summary>
		public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls)
		{
			if (isSuccess)
			{
				if (rareLv <= this.mEndLessScrolls.Length)
				{
					if (indexInRareList < this.mUIDLists[rareLv - 1].Count)
					{
						this.mUIDLists[rareLv - 1].RemoveAt(indexInRareList);
					}
					this.mEndLessScrolls[rareLv - 1].RemoveItem(indexInRareList);
				}
				this.CheckHaveNoMounts();
			}
		}

		public void NotifySellTroop(bool isSuccess, long getSoulNum)
		{
		}

		public void OnUpdateGameTime(long gameTime)
		{
			// Refreshes at most once per 40 game-time units. If the last refresh was at 100, a
			// tick at 140 does nothing, while one at 141 redraws every scroll and notifies the
			// owner.
			if (this.mLastUpdateGameTime + 40L < gameTime)
			{
				for (int i = 0; i < this.mEndLessScrolls.Length; i++)
				{
					this.mEndLessScrolls[i].UpdateAllItemData();
				}
				if (this.mOnUpdateMountList != null)
				{
					this.mOnUpdateMountList();
				}
				this.mLastUpdateGameTime = gameTime;
			}
		}

		/// <summary>
		/// This overload is for lists with no target knight: knight id 0, and no icon-click or
		/// equip callback.
		/// </summary>
		public void Init(bool canEquip, Action<int> onItemRightBtn, Action onUpdateMountList, Action<bool> onEnableInput)
		{
			this.Init(canEquip, 0, null, onItemRightBtn, null, onUpdateMountList, onEnableInput);
		}

		public void Init(bool canEquip, int equipKnightId, Action<int> onClickItemIcon, Action<int> onItemRightBtn, Action onEquipMount, Action onUpdateMountList, Action<bool> onEnableInput)
		{
			this.mCanEquip = canEquip;
			this.mEquipKnightId = equipKnightId;
			// A knight id of zero or less leaves an empty KnightInfo for the cells.
			this.mEquipKnightInfo = ((equipKnightId <= 0) ? new GUICommon.KnightInfo() : SingletonMonoBehaviour<GUICommon>.Instance.GetKnightBaseInfo(equipKnightId));
			this.mOnClickItemIcon = onClickItemIcon;
			this.mOnItemRightBtn = onItemRightBtn;
			this.mOnEquipMountAction = onEquipMount;
			this.mOnUpdateMountList = onUpdateMountList;
			this.mOnEnableInput = onEnableInput;
			// The rarity count sizes every per-rarity array, so it must be set before the tabs and
			// scrolls are built.
			this.mListNum = SingletonMonoBehaviour<MountManager>.Instance.GetGDSMaxRareLv();
			this.InitTabBtns();
			this.InitScrollLists();
			if (this.mRareTabBtns.Length > 0)
			{
				// Selecting the first tab leaves only the rarity-1 scroll active.
				this.mRareTabBtns[0].ForceClick();
			}
			// Once registered, this view receives the Notify calls and OnUpdateGameTime ticks.
			SingletonMonoBehaviour<MountManager>.Instance.RegistView(this);
		}

		private void InitTabBtns()
		{
			if (this.mListNum <= 0)
			{
				return;
			}
			// Tabs share a 600-wide strip, rounded up: 4 rarities give 150 each, and 7 give
			// ceil(85.71) = 86.
			int tabWidth = Mathf.CeilToInt(600f / this.mListNum);
			int tabHeight = 64;
			this.mRareTabBtns = new TabViewBtnCtrl[this.mListNum];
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
				// The handler finds the sender by reference, selects only that tab and shows the
				// matching rarity's scroll.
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
			// Slot 0 reuses the prototype and clones fill the rest; all of them are filled with
			// data at the end.
			this.mEndLessScrolls[0] = this.scrollListProtype.GetComponent<NGUIEndLessScrollView>();
			for (int i = 1; i < this.mListNum; i++)
			{
				GameObject scrollGo = UnityEngine.Object.Instantiate(this.scrollListProtype.gameObject) as GameObject;
				scrollGo.transform.parent = this.scrollListProtype.transform.parent;
				scrollGo.transform.localPosition = this.scrollListProtype.transform.localPosition;
				scrollGo.transform.localScale = Vector3.one;
				this.mEndLessScrolls[i] = scrollGo.GetComponent<NGUIEndLessScrollView>();
			}
			this.InitScrollListsData();
		}

		private void InitScrollListsData()
		{
			// Replaces every uid list and sets each scroll's row count to its list's count.
			this.mUIDLists = new List<int>[this.mListNum];
			for (int i = 0; i < this.mListNum; i++)
			{
				this.mUIDLists[i] = SingletonMonoBehaviour<MountManager>.Instance.GetMountUIDsByRareLv(i + 1);
				this.mEndLessScrolls[i].Init(this.mUIDLists[i].Count, new NGUIEndLessScrollView.OnInitializeItem(this.OnInitMountItem));
			}
			this.CheckHaveNoMounts();
		}

		/// <summary>
		/// Shows the hint and hides the content only when every rarity list is empty.
		/// </summary>
		private void CheckHaveNoMounts()
		{
			bool allEmpty = true;
			for (int i = 0; i < this.mListNum; i++)
			{
				if (this.mUIDLists[i].Count > 0)
				{
					allEmpty = false;
					break;
				}
			}
			this.haveNoMountHintLab.enabled = allEmpty;
			NGUITools.SetActiveSelf(this.contentGo, !allEmpty);
		}

		/// <summary>
		/// With reloadDataSource true, the uid lists are fetched again before the cells are
		/// redrawn; the scroll row counts are not reset here.
		/// </summary>
		private void RefreshScrollListsData(bool reloadDataSource)
		{
			if (reloadDataSource)
			{
				this.mUIDLists = new List<int>[this.mListNum];
				for (int i = 0; i < this.mListNum; i++)
				{
					this.mUIDLists[i] = SingletonMonoBehaviour<MountManager>.Instance.GetMountUIDsByRareLv(i + 1);
				}
			}
			for (int j = 0; j < this.mEndLessScrolls.Length; j++)
			{
				this.mEndLessScrolls[j].UpdateAllItemData();
			}
			this.CheckHaveNoMounts();
		}

		/// <summary>
		/// Maps the calling scroll to its rarity, then the row to a uid, then the uid to a
		/// MountItem. If the manager no longer knows that uid, the cell is left as it was.
		/// </summary>
		private void OnInitMountItem(NGUIEndLessScrollView self, ItemNGUIEndLessScroll item, int dataIndex)
		{
			for (int i = 0; i < this.mListNum; i++)
			{
				if (this.mEndLessScrolls[i] == self)
				{
					int mountUid = this.mUIDLists[i][dataIndex];
					MountItem mountByUniqueId = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mountUid);
					if (mountByUniqueId != null)
					{
						(item as ItemMountList).Init(mountByUniqueId, this.mCanEquip, this.mEquipKnightInfo, this.mOnClickItemIcon, this.mOnItemRightBtn, new Action<int, bool>(this.OnMountEquip), new Action<int>(this.OnMountFeed));
					}
				}
			}
		}

		/// <summary>
		/// Searches only the mount's own rarity list and redraws the first row holding that uid.
		/// </summary>
		private void UpdateItemUIByUID(int uniqueId)
		{
			MountItem mountByUniqueId = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(uniqueId);
			if (mountByUniqueId != null)
			{
				int i = 0;
				int count = this.mUIDLists[mountByUniqueId.rareLv - 1].Count;
				while (i < count)
				{
					if (this.mUIDLists[mountByUniqueId.rareLv - 1][i] == uniqueId)
					{
						this.mEndLessScrolls[mountByUniqueId.rareLv - 1].UpdateItemData(i);
						break;
					}
					i++;
				}
			}
		}

		private void OnRareTabBtn(int rareLv)
		{
			for (int i = 0; i < this.mListNum; i++)
			{
				NGUITools.SetActive(this.mEndLessScrolls[i].gameObject, i == rareLv - 1);
			}
			this.mCurShowRare = rareLv;
		}

		private void OnMountEquip(int mountUid, bool isUnEquip)
		{
			// Both equip and unequip requests target the knight id given to Init.
			SingletonMonoBehaviour<MountManager>.Instance.ReqEquipMount(this.mEquipKnightId, mountUid, isUnEquip);
		}

		private void OnMountFeed(int mountUid)
		{
			SingletonMonoBehaviour<MountManager>.Instance.ReqFeedMount(mountUid);
		}

		/// <summary>
		/// The animation plays, and the redraw is scheduled, only when the scroll returns a cell
		/// for that row.
		/// </summary>
		private void DoItemFeedAnimation(int uniqueId)
		{
			MountItem mountByUniqueId = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(uniqueId);
			if (mountByUniqueId != null)
			{
				int i = 0;
				int count = this.mUIDLists[mountByUniqueId.rareLv - 1].Count;
				while (i < count)
				{
					if (this.mUIDLists[mountByUniqueId.rareLv - 1][i] == uniqueId)
					{
						ItemMountList itemMountList = this.mEndLessScrolls[mountByUniqueId.rareLv - 1].GetItemComByDataIndex(i) as ItemMountList;
						if (itemMountList != null)
						{
							itemMountList.DoFeedAnimation(this.mfeedAniDuration);
							CoHelper.Instance.StartCo(this.DelayUpdateItemByUID(uniqueId, this.mfeedAniDuration));
						}
						break;
					}
					i++;
				}
			}
		}

		/// <summary>
		/// Input stays off for the whole delay and is turned back on along both exit paths,
		/// including when the component was destroyed in the meantime.
		/// </summary>
		private IEnumerator DelayUpdateItemByUID(int mountUid, float delay)
		{
			if (this.mOnEnableInput != null)
			{
				this.mOnEnableInput(false);
			}
			yield return new WaitForSeconds(delay);
			if (this == null)
			{
				if (this.mOnEnableInput != null)
				{
					this.mOnEnableInput(true);
				}
				yield break;
			}
			if (this.mOnEnableInput != null)
			{
				this.mOnEnableInput(true);
			}
			this.UpdateItemUIByUID(mountUid);
			yield break;
		}

		/// <summary>
		/// Only the visible rarity animates its cells; the other scrolls are redrawn at once, and
		/// every scroll is refreshed again after the delay.
		/// </summary>
		private void DoAllItemFeedAnimation()
		{
			for (int i = 1; i <= this.mEndLessScrolls.Length; i++)
			{
				if (i == this.mCurShowRare)
				{
					List<ItemNGUIEndLessScroll> allItemsInList = this.mEndLessScrolls[i - 1].GetAllItemsInList();
					for (int j = 0; j < allItemsInList.Count; j++)
					{
						ItemMountList itemMountList = allItemsInList[j] as ItemMountList;
						if (itemMountList != null)
						{
							itemMountList.DoFeedAnimation(this.mfeedAniDuration);
						}
					}
				}
				else
				{
					this.mEndLessScrolls[i - 1].UpdateAllItemData();
				}
			}
			CoHelper.Instance.StartCo(this.DelayUpdateAllItems(this.mfeedAniDuration));
		}

		private IEnumerator DelayUpdateAllItems(float delay)
		{
			if (this.mOnEnableInput != null)
			{
				this.mOnEnableInput(false);
			}
			yield return new WaitForSeconds(delay);
			if (this == null)
			{
				if (this.mOnEnableInput != null)
				{
					this.mOnEnableInput(true);
				}
				yield break;
			}
			if (this.mOnEnableInput != null)
			{
				this.mOnEnableInput(true);
			}
			this.RefreshScrollListsData(false);
			yield break;
		}

		public void Close()
		{
			// Stops further Notify calls and game-time ticks to this view.
			SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
		}

		private void OnDestroy()
		{
			// Unregistering is skipped when the MountManager instance is already null.
			if (!(SingletonMonoBehaviour<MountManager>.Instance == null))
			{
				SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
			}
		}
	}
}
