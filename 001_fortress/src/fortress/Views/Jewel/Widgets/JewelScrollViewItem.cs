/*
 * Scroll-list entry for a jewel in the upgrade list. It shows the icon, owned count, level, a
 * max-level badge and a dark mask, and tints the count by upgrade state. Data arrives through
 * OnDataChanged, which caches the JewelViewObject and redraws. Ordering goes through
 * JewelViewObjectComparator, identity uses the jewel data id, and SetButtonStatus drives the
 * inherited button's label and enabled state.
 */
namespace fortress.Views.Jewel.Widgets
{
    using System;
    using fortress.Views.Common;
    using fortress.Views.Jewel.Models;
    using UnityEngine;

    public class JewelScrollViewItem : ItemSelectScrollViewItem
    {
        [SerializeField]
        private UILabel count;

        [SerializeField]
        private UILabel level;

        [SerializeField]
        private UIWidget maxLevel;

        [SerializeField]
        private UIWidget darkMask;

        /// <summary>
        /// GetTextColor picks one of these three colors: max level, cannot upgrade, or can upgrade.
        /// </summary>
        [SerializeField]
        private Color textColorMaxLevel;

        [SerializeField]
        private Color textColorUnavailable;

        [SerializeField]
        private Color textColorAvailable;

        [SerializeField]
        private JewelIconWidget iconWidget;

        public JewelViewObject viewObject { get; private set; }

        public override int CompareTo(NGUIScrollViewItem other)
        {
            JewelScrollViewItem item = other as JewelScrollViewItem;

            if (item == null)
            {
                // Returning -1 places this entry ahead of any entry of another type, and ahead of
                // null.
                return -1;
            }

            JewelViewObject otherJewelData = item.viewObject;

            return JewelViewObjectComparator.Compare(this.viewObject, otherJewelData);
        }

        protected override void OnDataChanged()
        {
            // The direct cast throws InvalidCastException for other item types; every later method
            // reads the cached view object.
            this.viewObject = (JewelViewObject)this.itemData;

            this.RefreshView();
        }

        public override bool IsItemDataEqual(object newItemData)
        {
            var newViewObject = newItemData as JewelViewObject;
            // Equality rests on the jewel id alone, so a new count for the same jewel counts as
            // the same item.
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

        /// <summary>
        /// The status name doubles as the localization key. MaxLevel disables the button and
        /// rebuilds its collider to match; other statuses enable it again, since entries are reused.
        /// </summary>
        public void SetButtonStatus(ButtonStatus status)
        {
            NGUILocalize label = button.gameObject.GetComponentInChildren<NGUILocalize>();
            if (label != null)
            {
                label.mapKey = status.ToString();
            }

            button.isEnabled = status != JewelScrollViewItem.ButtonStatus.MaxLevel;
            NGUITools.UpdateWidgetCollider(button.gameObject);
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
                // The color is set again on each refresh, because the entry may be reused for a
                // jewel in a different state.
                count.color = this.GetTextColor();
            }

            // update level
            bool isMaxLevel = JewelCommonLogic.IsJewelMaxLevel(viewObject.jewelData);
            // isMaxLevel is computed before this check because the dark mask below also needs it
            // when there is no level label.
            if (level != null)
            {
                level.text = Convert.ToString(viewObject.jewelData.level);
                if(maxLevel != null)
                {
                    maxLevel.gameObject.SetActive(isMaxLevel);
                }
            }

            // update color
            if (darkMask != null)
            {
                // The mask dims only jewels that fail CanJewelBeUpgraded and are not at max level,
                // so max-level jewels stay undimmed.
                darkMask.gameObject.SetActive(!JewelCommonLogic.CanJewelBeUpgraded(viewObject) && !isMaxLevel);
                // Passing true makes the invalidation cover the mask's child widgets as well.
                darkMask.Invalidate(true);
            }
        }

        private Color GetTextColor()
        {
            // The checks run in order, so max level wins even when CanJewelBeUpgraded would also
            // fail.
            if(JewelCommonLogic.IsJewelMaxLevel(viewObject.jewelData))
            {
                return textColorMaxLevel;
            }

            if (!JewelCommonLogic.CanJewelBeUpgraded(viewObject))
            {
                return textColorUnavailable;
            }

            return textColorAvailable;
        }

        public enum ButtonStatus
        {
            Normal,
            Cancel,
            /// <summary>
            /// MaxLevel is the only status that also disables the button.
            /// </summary>
            MaxLevel,
        }
    }
}
