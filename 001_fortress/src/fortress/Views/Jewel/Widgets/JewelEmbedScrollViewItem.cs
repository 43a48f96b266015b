/*
 * Scroll-list entry for picking a jewel to embed, showing the jewel's icon, owned count, level and
 * a max-level badge from a JewelViewObject. The list base calls OnDataChanged with new item data;
 * it caches that data as viewObject and redraws. Sorting goes through
 * JewelEmbedViewObjectComparator, and identity rests on the jewel data id.
 */
namespace fortress.Views.Jewel.Widgets
{
    using System;
    using fortress.Views.Common;
    using fortress.Views.Jewel.Models;
    using UnityEngine;

    public class JewelEmbedScrollViewItem : ItemSelectScrollViewItem
    {
        [SerializeField]
        private UILabel count;

        [SerializeField]
        private UILabel level;

        [SerializeField]
        private JewelIconWidget iconWidget;

        [SerializeField]
        private UIWidget maxLevel;   

        public JewelViewObject viewObject { get; private set; }

        public override int CompareTo(NGUIScrollViewItem other)
        {
            JewelEmbedScrollViewItem item = other as JewelEmbedScrollViewItem;

            if (item == null)
            {
                // Returning -1 puts this entry ahead of any entry of another type, and ahead of
                // null.
                return -1;
            }

            JewelViewObject otherJewelData = item.viewObject;

            return JewelEmbedViewObjectComparator.Compare(this.viewObject, otherJewelData);
        }

        protected override void OnDataChanged()
        {
            // The direct cast throws InvalidCastException when itemData is not a JewelViewObject;
            // a null passes the cast and then fails in RefreshView.
            this.viewObject = (JewelViewObject)this.itemData;

            this.RefreshView();
        }

        public override bool IsItemDataEqual(object newItemData)
        {
            var newViewObject = newItemData as JewelViewObject;
            // Only the jewel id decides equality, so a changed count or level for the same jewel
            // still counts as the same item.
            if (newViewObject != null && newViewObject.jewelData != null && newViewObject.jewelData.id == viewObject.jewelData.id)
            {
                return true;
            }

            return false;
        }

        public override int GetUniqueId()
        {
            return viewObject.jewelData.id;
        }

        public void SetButtonStatus(ButtonStatus status)
        {
            // The button is activated on every call, then its label's localization key becomes the
            // status name, such as "Cancel".
            button.gameObject.SetActive(true);
            NGUILocalize label = button.gameObject.GetComponentInChildren<NGUILocalize>();
            if (label != null)
            {
                label.mapKey = status.ToString();
            }
        }

        public override void RefreshView()
        {
            // update icon
            if (iconWidget != null)
            {
                iconWidget.InitWithJewelData(viewObject.jewelData);
            }

            // update count
            if (count != null)
            {
                count.text = Convert.ToString(viewObject.count);
            }

            // update level
            if (level != null)
            {
                level.text = Convert.ToString(viewObject.jewelData.level);

                // The badge is updated only when the level label exists.
                bool isMaxLevel = JewelCommonLogic.IsJewelMaxLevel(viewObject.jewelData);
                if(maxLevel != null)
                {
                    maxLevel.gameObject.SetActive(isMaxLevel);
                }
            }
        }

        public enum ButtonStatus
        {
            Normal,
            Cancel,
        }
    }
}
