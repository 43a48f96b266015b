/*
 * Drives the jewel combine panel: the chosen jewel, how many copies a combine consumes, and what
 * it produces. Selection callbacks from the scroll list use JewelCommonLogic.CanJewelBeUpgraded to
 * decide whether the combine button is enabled and which slot and particle widgets are visible.
 * OnJewelCombine moves the result slot and the consumed slots into their combining state.
 * OnJewelCombineSucceed later moves them into the success state and fills the result icon and
 * text. slotsController owns the jewel slots and the result slot, while particlesController holds
 * matching widgets that are only shown or hidden.
 */
using System;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.Views.Common;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;
using UnityEngine;

namespace fortress.Views.Jewel
{
    public class JewelCombineView : MonoBehaviour
    {
        [SerializeField]
        protected UIButton btnJewelCombine;

        [SerializeField]
        protected JewelCombineSlotController slotsController;

        [SerializeField]
        protected JewelCombineSlotController particlesController;

        [SerializeField]
        protected JewelIconWidget resultIcon;

        [SerializeField]
        protected UILabel resultText;

        #region MonoBehaviour

        /// <summary>
        /// The button starts disabled, so nothing can be combined before a selection passes the
        /// upgrade check.
        /// </summary>
        private void Awake()
        {
            this.btnJewelCombine.isEnabled = false;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Only a JewelScrollViewItem can enable combining; null or any other item type disables
        /// the button and hides the slots.
        /// </summary>
        public void OnSelectionSet(NGUIScrollViewItem _currentSelection)
        {
            var jewelScrollItem = _currentSelection as JewelScrollViewItem;

            if (jewelScrollItem != null)
            {
                // The selected item's button switches to its cancel state whether or not the jewel
                // can be upgraded.
                jewelScrollItem.SetButtonStatus(JewelScrollViewItem.ButtonStatus.Cancel);

                // Example: a jewel with count 4, upgradeReqCount 3, an upgrade result and a level
                // below its category cap passes. The button is enabled, and the slots for three
                // jewels plus the result slot show icons.
                if (JewelCommonLogic.CanJewelBeUpgraded(jewelScrollItem.viewObject))
                {
                    this.btnJewelCombine.isEnabled = true;

                    this.RefreshSlotViews(jewelScrollItem.viewObject);

                    this.RefreshParticles(jewelScrollItem.viewObject);
                }
                else
                {
                    this.btnJewelCombine.isEnabled = false;
                    this.HideSlotViews();
                }
            }
            else
            {
                this.btnJewelCombine.isEnabled = false;
                this.HideSlotViews();
            }
        }

        /// <summary>
        /// While the result slot is playing the combine animation, the slots fade to empty instead
        /// of being hidden, so the running animation is not cut off. Otherwise the view resets as
        /// it does for a null selection.
        /// </summary>
        public void OnSelectionClear()
        {
            JewelCombineSlot resultSlot = this.slotsController.GetResultSlot();

            if (resultSlot.IsPlayingCombine())
            {
                this.OnSelectionUpdate(null);
            }
            else
            {
                this.OnSelectionSet(null);
            }
        }

        /// <summary>
        /// Called with null, this always takes the disabling branch; a jewel that can still be
        /// upgraded leaves everything unchanged.
        /// </summary>
        private void OnSelectionUpdate(NGUIScrollViewItem _currentSelection)
        {
            var jewelScrollItem = _currentSelection as JewelScrollViewItem;

            if (jewelScrollItem == null || !JewelCommonLogic.CanJewelBeUpgraded(jewelScrollItem.viewObject))
            {
                this.btnJewelCombine.isEnabled = false;

                this.FadeOutAllSlots();
            }
        }

        /// <summary>
        /// The jewel is read from the item's itemData rather than by casting the item, and the slot
        /// count is that jewel's upgradeReqCount.
        /// </summary>
        public void OnJewelCombine(NGUIScrollViewItem _currentSelection)
        {
            if (_currentSelection != null)
            {
                var scrollItem = _currentSelection.itemData as JewelViewObject;

                if (scrollItem != null)
                {
                    JewelCombineSlot resultSlot = this.slotsController.GetResultSlot();

                    resultSlot.SetSlotState(JewelCombineSlot.SlotState.OnCombine);

                    // GetSlotsByCount may return null, and then only the result slot changes
                    // state.
                    UIWidget[] combineSlots = this.slotsController.GetSlotsByCount(scrollItem.jewelData.upgradeReqCount);

                    if (combineSlots != null)
                    {
                        foreach (var slot in combineSlots)
                        {
                            JewelCombineSlot item = slot.GetComponentInChildren<JewelCombineSlot>();

                            if (item != null)
                            {
                                item.SetSlotState(JewelCombineSlot.SlotState.OnCombine);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The source jewel is looked up again by id, so this works even after the selection has
        /// been cleared. Nothing changes when the id is unknown or the jewel has no upgrade result.
        /// </summary>
        public void OnJewelCombineSucceed(int sourceJewelId, int count)
        {
            JewelData sourceData = JewelGDS.Instance().GetJewelData(sourceJewelId);

            if (sourceData != null && sourceData.upgradeResult != null)
            {
                JewelCombineSlot resultSlot = this.slotsController.GetResultSlot();

                resultSlot.SetSlotState(JewelCombineSlot.SlotState.OnCombineSucceed);

                UIWidget[] combineSlots = this.slotsController.GetSlotsByCount(sourceData.upgradeReqCount);

                if (combineSlots != null)
                {
                    foreach (var slot in combineSlots)
                    {
                        JewelCombineSlot item = slot.GetComponentInChildren<JewelCombineSlot>();

                        if (item != null)
                        {
                            item.SetSlotState(JewelCombineSlot.SlotState.OnCombineSucceed);
                        }
                    }
                }

                if (this.resultIcon != null)
                {
                    // The result icon is optional; when it is absent, only the text is filled.
                    this.resultIcon.InitWithJewelData(sourceData.upgradeResult);
                }

                // The localized text gets, in order, the result jewel's name, the count passed in,
                // and the result jewel's level.
                NGUILocalize.TrySetLocalizeParameters(this.resultText,
                    JewelCommonLogic.GetJewelName(sourceData.upgradeResult.id),
                    Convert.ToString(count),
                    Convert.ToString(sourceData.upgradeResult.level));
            }
        }

        #endregion

        #region Help methods

        /// <summary>
        /// Hides every slot and also clears the result slot's icon; without a slots controller it
        /// does nothing.
        /// </summary>
        private void HideSlotViews()
        {
            if (this.slotsController != null)
            {
                this.slotsController.HideAllSlots();

                JewelCombineSlot resultSlot = this.slotsController.GetResultSlot();

                if (resultSlot != null)
                {
                    resultSlot.HideJewelIcon();
                }
            }
        }

        /// <summary>
        /// Unlike HideSlotViews, this leaves the slot objects active and moves each child
        /// JewelCombineSlot to its empty state.
        /// </summary>
        private void FadeOutAllSlots()
        {
            UIWidget[] combineSlots = this.slotsController.GetAllSlots();

            foreach (var slot in combineSlots)
            {
                JewelCombineSlot item = slot.GetComponentInChildren<JewelCombineSlot>();

                if (item != null)
                {
                    item.SetSlotState(JewelCombineSlot.SlotState.OnEmpty);
                }
            }
        }

        /// <summary>
        /// The upgrade check repeats the caller's so this method stands on its own. Slots for the
        /// required count are activated and given the source icon, the widgets for the rest are
        /// deactivated, and the result slot shows the upgrade result.
        /// </summary>
        private void RefreshSlotViews(JewelViewObject viewObject)
        {
            if (this.slotsController != null)
            {
                if (JewelCommonLogic.CanJewelBeUpgraded(viewObject))
                {
                    UIWidget[] combineSlots = this.slotsController.GetSlotsByCount(viewObject.jewelData.upgradeReqCount);

                    if (combineSlots != null)
                    {
                        foreach (var slot in combineSlots)
                        {
                            if (slot != null)
                            {
                                slot.gameObject.SetActive(true);

                                JewelCombineSlot item = slot.GetComponentInChildren<JewelCombineSlot>();

                                if (item != null)
                                {
                                    item.SetJewelIcon(viewObject.jewelData);
                                }
                            }
                        }
                    }

                    // Example: with upgradeReqCount 3, three slots show the source jewel, and the
                    // widgets returned for the remaining positions are switched off.
                    UIWidget[] invisibleSlots = this.slotsController.GetInvisibleSlotsByCount(viewObject.jewelData.upgradeReqCount);

                    foreach (var slot in invisibleSlots)
                    {
                        slot.gameObject.SetActive(false);
                    }

                    JewelCombineSlot resultSlot = this.slotsController.GetResultSlot();

                    if (resultSlot != null)
                    {
                        resultSlot.gameObject.SetActive(true);

                        resultSlot.SetJewelIcon(viewObject.jewelData.upgradeResult);
                    }
                }
                else
                {
                    this.slotsController.HideAllSlots();
                }
            }
        }

        /// <summary>
        /// Mirrors RefreshSlotViews on the particle controller but only toggles visibility. When
        /// the jewel cannot be upgraded, the particle widgets are left as they were.
        /// </summary>
        private void RefreshParticles(JewelViewObject viewObject)
        {
            if (this.particlesController != null && JewelCommonLogic.CanJewelBeUpgraded(viewObject))
            {
                UIWidget[] combineSlots = this.particlesController.GetSlotsByCount(viewObject.jewelData.upgradeReqCount);

                if (combineSlots != null)
                {
                    foreach (var slot in combineSlots)
                    {
                        if (slot != null)
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                }

                UIWidget[] invisibleSlots = this.particlesController.GetInvisibleSlotsByCount(viewObject.jewelData.upgradeReqCount);

                foreach (var slot in invisibleSlots)
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }

        #endregion
    }
}
