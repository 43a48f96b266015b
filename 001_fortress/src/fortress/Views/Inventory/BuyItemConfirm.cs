/*
 * Confirmation popup for a purchase. It shows the quantity, item name and cost, and it runs a
 * callback when the player confirms. Its checkbox writes the ITEM_PURCHASE_CONFIRM preference as 1
 * or 0, and closing or backing out without buying resets that preference to 1.
 */
using System;
using System.Collections.Generic;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.Inventory
{
    public class BuyItemConfirm: NGUIMenuPane
    {
        [SerializeField]
        private UILabel contentLab;

        [SerializeField]
        private UILabel costLab;

        [SerializeField]
        private NGUICheckBox checkBoxCom;

        [SerializeField]
        private UIButton buyButton;
        
        [SerializeField]
        private UIButton closeButton;
        
        private Action mOnBuyConfirm;

        /// <summary>
        /// Assigning new onClick lists replaces any earlier handlers, so calling Init again does
        /// not stack them. The confirm callback runs before the menu closes; with no callback the
        /// button only closes the menu.
        /// </summary>
        public override void Init()
        {
            base.Init();

            this.buyButton.onClick = new List<EventDelegate>
            {
                new EventDelegate(() =>
                {
                    if (this.mOnBuyConfirm != null)
                    {
                        this.mOnBuyConfirm();
                    }
                    
                    this.CloseMenu();
                })
            };

            this.closeButton.onClick = new List<EventDelegate>
            {
                new EventDelegate(this.CloseMenuDirectly)
            };
        }

        /// <summary>
        /// The checkbox starts unchecked on every call, and each toggle immediately writes the
        /// preference.
        /// </summary>
        public void InitData (string itemName, int buyNum, int cost, Action onBuyConfirm)
        {
            this.contentLab.text = string.Format(NGUIMediator.GetLocalizedString("ItemPurchase.DoubleConfirm"), buyNum, itemName);
            
            this.costLab.text = cost.ToString();

            this.mOnBuyConfirm = onBuyConfirm;

            this.checkBoxCom.Init (false, this.OnChangeSetting);
        }

        private void OnChangeSetting(bool showConfirm)
        {
            PlayerPrefs.SetInt("ITEM_PURCHASE_CONFIRM", showConfirm ? 1 : 0);
        }

        /// <summary>
        /// Cancelling writes 1 whatever the checkbox showed, so the preference is kept only when
        /// the player actually buys.
        /// </summary>
        private void CloseMenuDirectly()
        {
            this.OnChangeSetting(true);

            this.CloseMenu();
        }

        /// <summary>
        /// Returning true reports the back press as handled after closing the same way as the close
        /// button.
        /// </summary>
        public override bool OnBackButton()
        {
            this.CloseMenuDirectly();

            return true;
        }
    }
}
