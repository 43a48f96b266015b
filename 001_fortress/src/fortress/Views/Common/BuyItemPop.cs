/*
 * A popup for buying one item in a chosen quantity. InitData builds the item icon and labels and
 * decides whether buying is possible at all. The slider then sets the quantity and refreshes the
 * total cost. BuyItem passes the item id, unit cost and quantity to the buy callback before the
 * popup closes.
 */
using System;
using fortress;
using UnityEngine;

namespace fortress.Views.Common
{
    public class BuyItemPop : NGUIMenuPane
    {
        [SerializeField]
        private UILabel lblItemName;
        [SerializeField]
        private UILabel lblItemDesc;
        [SerializeField]
        private UILabel lblItemOwnd;
        [SerializeField]
        private UILabel lblItemLimit;
        [SerializeField]
        private UILabel lblMax;
        [SerializeField]
        private UILabel lblCost;
        [SerializeField]
        private UILabel lblOwnMax;
        [SerializeField]
        private UIButton btnBuy;
        [SerializeField]
        private UiInputSlider slider;
        public GameObject maxObject;

        public GameObject itemIconParent;
        public GameObject itemIconPrefab;
        ItemIconWidget mItemIcon;

        /// <summary>
        /// This is the quantity that BuyItem will report. It is 0 when the owned count has already
        /// reached the limit.
        /// </summary>
        private int needBuyNum;
        private int mItemID;
		
		private int mItemCost;
		
		/// <summary>
		/// Called as buy(itemID, unit cost, quantity) when BuyItem runs.
		/// </summary>
		public Action<int, int, int> buy;

        void Start()    
        {
            if (slider != null)
            {
				slider.onCurrentValueChanged = OnSliderValueChanged;
            }
        }

		/// <summary>
		/// The total cost is unit cost times quantity, so 50 per item and a quantity of 4 shows
		/// 200.
		/// </summary>
		void OnSliderValueChanged(long value)
        {
            needBuyNum = (int)value;
            var cost = mItemCost * needBuyNum;
            lblCost.text = cost.ToString();
        }

        public void InitData(int itemID, int itemCost, int owned, int itemLimit)
        {
            var go = NGUITools.AddChild(itemIconParent.gameObject, itemIconPrefab);
            go.transform.localPosition = new Vector3(55, 20, 0);
            mItemIcon = go.GetComponent<ItemIconWidget>();
            mItemIcon.init(itemID);

            mItemID = itemID;
            mItemCost = itemCost;
            
            // A limit of -1 hides the limit label and is treated as no limit by the
            // comparisons below.
            if (itemLimit == -1)
            {
                lblItemLimit.enabled = false;
                itemLimit = int.MaxValue;
            }
			lblItemName.text = NGUIMediator.GetLocalizedString("itemName.i" + itemID);
			lblItemDesc.text = NGUIMediator.GetLocalizedString("itemDesc.i" + itemID);

            lblItemLimit.text = Data.getArString("Common.Limit") + ":" + itemLimit;
            lblItemOwnd.text = Data.getArString("Common.Owned") + ":" + owned;
            // Shows the remaining buyable amount. With a limit of 10 and 3 owned it shows 7, and
            // the slider runs from 1 to 7. With no limit the amount is int.MaxValue minus owned.
            lblMax.text = (itemLimit - owned).ToString();
            lblCost.text = itemCost.ToString();


            // At or over the limit, the quantity controls are hidden, the owned-max label shows
            // and the buy button is disabled.
            if (owned >= itemLimit)
            {
                maxObject.SetActive(false);
                lblOwnMax.enabled = true;
                btnBuy.SetState(UIButtonColor.State.Disabled, false);
                btnBuy.isEnabled = false;
                needBuyNum = 0;
            }
            else
            {
                maxObject.SetActive(true);
                lblOwnMax.enabled = false;
                // The slider starts at 1, which matches the unit cost already written to lblCost.
                slider.Init(1, itemLimit - owned, UIInput.KeyboardType.NumberPad);
                slider.SetDefaultNumber(1);
                needBuyNum = 1;
                btnBuy.SetState(UIButtonColor.State.Normal, false);
                btnBuy.isEnabled = true;
            }
        }

      
        public void BuyItem()
        {
			// Without a buy callback the click does nothing and the popup stays open.
			if(buy != null)
			{
				buy(mItemID, mItemCost, needBuyNum);
				this.HideAndClean();
			}
		}

        public override bool OnBackButton()
        {
            return true;
        }
    };
}
