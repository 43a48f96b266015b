/*
 * Lists purchasable or owned items in a scroll grid and closes itself when one of them is used.
 * Callers chain SetTitle, SetItemAction and SetItemEmptyHint, then InitItems, which creates one
 * ItemBuyAndUse row per item that is in the shop or owned. Each row reports use through OnUseItem,
 * which forwards the id to the stored callback and closes the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

namespace fortress.Views.Common
{
    public class ItemBuyAndUseDialog : NGUIMenuPane
    {
        [SerializeField]
        private UILabel titleLab;
        [SerializeField]
        private UILabel noItemHintLab;
        [SerializeField]
        private NGUIScrollViewExt scrollViewExt;
        [SerializeField]
        private UIGrid itemGrid;
        [SerializeField]
        private UIButton closeBtn;
        [SerializeField]
        private GameObject itemPrefab;

        private Action<int> mOnUseItemAction;

        /// <summary>
        /// Sets a default empty hint; a later SetItemEmptyHint overrides it.
        /// </summary>
        public override void Init()
        {
            base.Init();
            closeBtn.onClick = new List<EventDelegate> {
                new EventDelegate(CloseMenu)
            };
            noItemHintLab.text = NGUIMediator.GetLocalizedString("Common.Empty");
        }

        public ItemBuyAndUseDialog SetTitle(string content)
        {
            titleLab.text = content;
            return this;
        }

        /// <summary>
        /// Must be set before a row is used, since OnUseItem reads it then.
        /// </summary>
        public ItemBuyAndUseDialog SetItemAction(Action<int> onUseItemAction)
        {
            mOnUseItemAction = onUseItemAction;
            return this;
        }

        public ItemBuyAndUseDialog SetItemEmptyHint(string itemEmptyHint)
        {
            noItemHintLab.text = itemEmptyHint;
            return this;
        }

        /// <summary>
        /// Rows are appended under the grid; existing children are not removed here. The empty hint
        /// is shown only when no id passed the shop-or-owned test.
        /// </summary>
        public ItemBuyAndUseDialog InitItems(List<int> itemIds)
        {
            var hasItem = false;
            for (int i = 0; i < itemIds.Count; i++)
            {
                // item owned num
                int ownedCnt = GetItemOwnedNum(itemIds[i]);
                // shop info
                GUICommon.ShopItem shopInfo = SingletonMonoBehaviour<GUICommon>.Instance.GetShopItemInfo(itemIds[i]);

                // Items neither sold in the shop nor owned get no row.
                if (shopInfo.isExistInShop || ownedCnt > 0)
                {
                    // instantiate item
                    GameObject go = Instantiate(itemPrefab) as GameObject;
                    go.transform.parent = itemGrid.transform;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;

                    // init item
                    var behavior = go.GetComponent<ItemBuyAndUse>();
                    // Rows report to this dialog's OnUseItem, not straight to the caller's
                    // callback, so the dialog can close afterwards.
                    behavior.Init(itemIds[i], shopInfo, ownedCnt, OnUseItem);

                    hasItem = true;
                }
            }

            scrollViewExt.ResetPosition();
            noItemHintLab.enabled = !hasItem;

            return this;
        }

        /// <summary>
        /// The dialog closes after every use, even when no callback was set.
        /// </summary>
        private void OnUseItem(int itemId)
        {
            if (mOnUseItemAction != null)
            {
                mOnUseItemAction(itemId);
            }

            CloseMenu();
        }

        // get item owned num
        private int GetItemOwnedNum(int itemId)
        {
            // Reads seed["items"]["i<id>"], e.g. id 12 reads key "i12"; any missing level gives 0.
            var ownedNum = 0;
            HashObject seed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();
            if (seed != null && seed["items"] != null && seed["items"]["i" + itemId] != null)
            {
                ownedNum = Global.INT32(seed["items"]["i" + itemId]);
            }

            return ownedNum;
        }
    }
}
