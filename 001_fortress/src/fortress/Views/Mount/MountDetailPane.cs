/*
 * Mount screen combining a mount list (MountIconListCtrl) with a MountDetailInfo. Selecting in the
 * list calls InitMountDetail. As a MountManager listener, it forwards successful equip, feed and
 * experience events to the detail view. When the shown mount is sold, it picks a neighbouring
 * mount to show, or leaves via the back callback when none remain.
 */
using fortress.Controllers.Mount;
using fortress.DataClasses.Mount;
using fortress.Views.Common;
using System;
using UnityEngine;

namespace fortress.Views.Mount
{
    public class MountDetailPane : MonoBehaviour, MountManager.IMountManagerListener
    {
        [SerializeField]
        NGUITextureButton backBtn;

        [SerializeField]
        MountDetailInfo mountDetailCom;

        [SerializeField]
        MountIconListCtrl mountListCom;

        Action mOnBackBtnAction;

        /// <summary>
        /// The list receives its selection callback only once; later Init calls just reset
        /// selection, data and tab.
        /// </summary>
        bool mIsMountListInit = false;

        #region Mount Event
        public void NotifyMountListInit(bool isSuccess)
        {
            if(isSuccess)
            {
                mountListCom.InitListsData();
            }
        }

        public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId)
        {
            if(isSuccess)
            {
                mountDetailCom.NotifyEquipMount(isUnEquip, knightId, uniqueId);
            }
        }

        public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce)
        {
            if(isSuccess)
            {
                mountDetailCom.NotifyFeedMount(uniqueId, soulReduce);
            }
        }

        public void NotifyFeedMountAll(bool isSuccess, long soulReduce)
        {
            if(isSuccess)
            {
                mountDetailCom.NotifyFeedMountAll(soulReduce);
            }
        }

        public void NotifyAddMountExp(bool isSuccess, int uniqueId)
        {
            if(isSuccess)
            {
                mountDetailCom.NotifyAddMountExp(uniqueId);
            }
        }

        /// <summary>
        /// If the sold mount is not the one shown, it is only removed from the list. Otherwise a
        /// replacement is chosen in the same rarity: the same index if still visible, else the one
        /// before, else the first. For example, if index 4 is sold and the tab now covers 0 to 3,
        /// index 3 is chosen. If that rarity is empty, the first other rarity from 1 up with items
        /// is used.
        /// </summary>
        public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls)
        {
            if (isSuccess && mountDetailCom.GetMountUID() != uniqueId)
            {
                mountListCom.DeleteMountItem(rareLv, indexInRareList);
                mountListCom.RefreshScrollListsData();
            }
            else if (isSuccess)
            {
                mountListCom.DeleteMountItem(rareLv, indexInRareList);

                int prevRarelvStartIdx = -1;
                int prevRarelvEndIdx = -1;
                int checkRareLv = -1;
                int dealIndex = -1;
                // Reports the data index range after the deletion; a start below 0 means the tab
                // has no items.
                mountListCom.GetShowingItemDataIndex(rareLv, out prevRarelvStartIdx, out prevRarelvEndIdx);
                if (prevRarelvStartIdx < 0)
                {
                    for (int i = 1; i <= SingletonMonoBehaviour<MountManager>.Instance.GetGDSMaxRareLv(); i++)
                    {
                        if (i != rareLv)
                        {
                            mountListCom.GetShowingItemDataIndex(i, out prevRarelvStartIdx, out prevRarelvEndIdx);
                            if (prevRarelvStartIdx >= 0)
                            {
                                checkRareLv = i;
                                break;
                            }
                        }
                    }
                    dealIndex = prevRarelvStartIdx;
                }
                else
                {
                    checkRareLv = rareLv;
                    if (indexInRareList >= prevRarelvStartIdx && indexInRareList <= prevRarelvEndIdx)
                    {
                        dealIndex = indexInRareList;
                    }
                    else if (indexInRareList - 1 >= prevRarelvStartIdx && indexInRareList - 1 <= prevRarelvEndIdx)
                    {
                        dealIndex = indexInRareList - 1;
                    }
                    else
                    {
                        dealIndex = prevRarelvStartIdx;
                    }
                }

                // Requires both a found item and a rarity within the table's range before
                // switching tabs and selecting.
                if (prevRarelvStartIdx >= 0 && checkRareLv >= 1 && checkRareLv <= SingletonMonoBehaviour<MountManager>.Instance.GetGDSMaxRareLv())
                {
                    if (checkRareLv != rareLv)
                    {
                        mountListCom.ForceClickRareTab(checkRareLv);
                    }
                    int uidToSelect = mountListCom.GetMountUidByDataIndex(checkRareLv, dealIndex);
                    mountDetailCom.Init(uidToSelect);
                    mountListCom.SetSelectMountUid(uidToSelect);
                    mountListCom.RefreshScrollListsData();
                }
                else
                {
                    // No mount is left to show, so the pane is left.
                    OnBackBtnAction();
                }
            }
        }

        public void NotifySellTroop(bool isSuccess, long getSoulNum)
        {
            // empty
        }

        public void OnUpdateGameTime(long gameTime)
        {
            mountDetailCom.OnUpdateGameTime(gameTime);
        }
        #endregion

        void Awake()
        {
            backBtn.onClick = new System.Collections.Generic.List<EventDelegate>()
            {
                new EventDelegate(OnBackBtnAction)
            };
        }

        /// <summary>
        /// The back callback is stored first. The list opens on the selected mount's rarity tab, or
        /// tab 1 if the mount is not found. Registration also happens in OnEnable and is undone in
        /// OnDisable.
        /// </summary>
        public void Init(int mountUid, Action onBackBtn)
        {
            mOnBackBtnAction = onBackBtn;

            InitMountDetail(mountUid);
            var mountItem = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mountUid);
            InitMountList(mountUid, mountItem != null ? mountItem.rareLv : 1);

            SingletonMonoBehaviour<MountManager>.Instance.RegistView(this);
        }

        void InitMountList(int defaultSelectUid, int defaultRareLv)
        {
            // 列表数据的初始化
            if (!mIsMountListInit)
            {
                mountListCom.Init(InitMountDetail);
                mIsMountListInit = true;
            }
            mountListCom.SetSelectMountUid(defaultSelectUid);
            mountListCom.InitListsData();
            mountListCom.ForceClickRareTab(defaultRareLv);
        }

        void InitMountDetail(int mountUid)
        {
            mountDetailCom.Init(mountUid);
        }

        /// <summary>
        /// Animations are stopped before leaving so tweens do not keep driving the hidden view.
        /// </summary>
        void OnBackBtnAction()
        {
            mountDetailCom.StopAllAnimation();
            if (mOnBackBtnAction != null)
            {
                mOnBackBtnAction();
            }
        }

        void OnEnable()
        {
            SingletonMonoBehaviour<MountManager>.Instance.RegistView(this);
        }

        void OnDisable()
        {
            // The manager may already be gone when this is disabled during teardown, so it is
            // null-checked.
            if(SingletonMonoBehaviour<MountManager>.Instance != null)
            SingletonMonoBehaviour<MountManager>.Instance.UnRegistView(this);
        }
    }
}
