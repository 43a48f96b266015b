/*
 * Drives one row of an item list: it shows the item's icon, name and description, then either a
 * Buy button with prices when none are owned or a Use button with the owned count. Both buttons
 * end in the use callback passed to Init; Buy first purchases one item through GUICommon and uses
 * it from the purchase callback. Init must run before a click, since the click handlers read
 * ItemId and the callback that Init stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

namespace fortress.Views.Common
{
    
    public class ItemBuyAndUse : MonoBehaviour
    {
        [SerializeField]
        private UISprite itemIconSp;
        [SerializeField]
        private UILabel nameLab;
        [SerializeField]
        private UILabel itemDescLab;
        [SerializeField]
        private UILabel ownedNumLab;
        [SerializeField]
        private GameObject priceInfoGo;
        [SerializeField]
        private UILabel originPriceLab;
        [SerializeField]
        private UILabel salePriceLab;
        [SerializeField]
        private NGUITextureButton buyBtn;
        [SerializeField]
        private NGUITextureButton useBtn;
        
        /// <summary>
        /// Set by Init; OnUseItem skips the call when it is null.
        /// </summary>
        private Action<int> mOnUseItemAction;

        public int ItemId { get; private set; }

        /// <summary>
        /// The lambdas read ItemId when clicked, not when wired, so a later Init changes which item
        /// the buttons act on.
        /// </summary>
        private void Awake()
        {
            buyBtn.onClick = new List<EventDelegate> {
                new EventDelegate(() => { OnBuyAndUse(ItemId); })
            };
            useBtn.onClick = new List<EventDelegate> {
                new EventDelegate(() => { OnUseItem(ItemId); })
            };
        }

        public void Init(int itemId, GUICommon.ShopItem shopInfo, int ownCnt, Action<int> onUseItemAction)
        {
            ItemId = itemId;
            mOnUseItemAction = onUseItemAction;
            InitItem(itemId, shopInfo, ownCnt);
        }

        /// <summary>
        /// Write-only; a count of zero or less shows the Buy button and prices, and any positive
        /// count shows Use with an "Owned: N" label.
        /// </summary>
        private int OwnCount
        {
            set
            {
                // no item in bag, display buy button
                if (value <= 0)
                {
                    NGUITools.SetActive(buyBtn.gameObject, true);
                    NGUITools.SetActive(useBtn.gameObject, false);
                    ownedNumLab.enabled = false;
                    NGUITools.SetActive(priceInfoGo, true);
                }
                else // display use button
                {
                    NGUITools.SetActive(buyBtn.gameObject, false);
                    NGUITools.SetActive(useBtn.gameObject, true);
                    NGUITools.SetActive(priceInfoGo, false);

                    ownedNumLab.enabled = true;
                    ownedNumLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " +  value;
                }
            }
        }

        /// <summary>
        /// Icon, name and description keys are all built from "i" plus the id, e.g. id 7 gives
        /// "itemName.i7" and "itemDesc.i7".
        /// </summary>
        private void InitItem(int itemId, GUICommon.ShopItem shopInfo, int ownCnt)
        {
            // item icon
            string itemIconSpName = Datas.instance().LoadTileNameFromSetting("i" + itemId.ToString(), TextureType.ICON_ITEM);
            IconSpriteManager.Instance.SetIconSprite(itemIconSp, itemIconSpName);

            // item name
            nameLab.text = NGUIMediator.GetLocalizedString("itemName.i" + itemId);

            // item description
            itemDescLab.text = NGUIMediator.GetLocalizedString("itemDesc.i" + itemId);

            // owned num
            OwnCount = ownCnt;
            // no item in bag, display buy button. need display price info
            InitPriceInfo(ownCnt <= 0, shopInfo);
        }

        /// <summary>
        /// shopInfo is only read when showPrice is true, i.e. when nothing is owned.
        /// </summary>
        private void InitPriceInfo(bool showPrice, GUICommon.ShopItem shopInfo)
        {
            // shop price
            if (showPrice)
            {
                salePriceLab.enabled = true;
                salePriceLab.text = shopInfo.salePrice.ToString();

                // The original price is shown only when it differs from the sale price.
                if (shopInfo.originPrice == shopInfo.salePrice)
                {
                    NGUITools.SetActive(originPriceLab.gameObject, false);
                }
                else
                {
                    originPriceLab.text = shopInfo.originPrice.ToString();
                    NGUITools.SetActive(originPriceLab.gameObject, true);
                }
            }
            else
            {
                salePriceLab.enabled = false;
                NGUITools.SetActive(originPriceLab.gameObject, false);
            }
        }

        /// <summary>
        /// Buys exactly one item; the use callback runs only when GUICommon calls back with the
        /// bought id.
        /// </summary>
        private void OnBuyAndUse(int itemId)
        {
            SingletonMonoBehaviour<GUICommon>.Instance.BuyShopItem(
                itemId, 1, (int buyItemId) =>
                {
                    OnUseItem(buyItemId);
                });
        }

        private void OnUseItem(int itemId)
        {
            if (mOnUseItemAction != null)
            {
                mOnUseItemAction(itemId);
            }
        }
    }
    
}
