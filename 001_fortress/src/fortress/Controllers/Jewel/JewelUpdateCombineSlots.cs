/*
 * A PlayMaker action that lays out the combine slots for the selected list item. For a jewel that
 * can be upgraded, it shows upgradeReqCount slots, each with the source jewel's icon, and hides
 * the rest. It also shows the upgrade result in the result slot. Any other selection, including
 * none, clears the slots through HideSlotViews.
 */
using fortress.Models.Jewel.GDS;
using fortress.Views.Jewel;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;
using fortress.Models.Jewel;
using fortress.Views.Common;
using HutongGames.PlayMaker;

namespace fortress.Controllers.Jewel
{
	[ActionCategory("SELSAREN/" + "Jewel"), Tooltip("Update jewel slot according to current selection")]
	public class JewelUpdateCombineSlots : FsmStateAction {
        
        public FsmGameObject selectedItem;
        public JewelCombineSlotController slotsController;
		
		public override void OnEnter ()
		{
            if (slotsController != null) {
                JewelViewObject viewObject = null;
                if (selectedItem.Value != null) {
                    NGUIScrollViewItem item = selectedItem.Value.GetComponent<NGUIScrollViewItem>();
                    if (item != null) {
                        viewObject = item.itemData as JewelViewObject;
                    }
                }

                // viewObject stays null when nothing is selected or the item holds no
                // JewelViewObject; such cases take the else branch.
                if (JewelCommonLogic.CanJewelBeUpgraded(viewObject)) {
                    UIWidget[] visibleSlots = slotsController.GetSlotsByCount(viewObject.jewelData.upgradeReqCount);
                    if (visibleSlots != null) {
                        foreach (UIWidget slot in visibleSlots) {
                            if (slot != null) {
                                // Every visible slot gets the same source jewel's icon.
                                slot.gameObject.SetActive(true);
                                JewelCombineSlot jewelSlot = slot.GetComponentInChildren<JewelCombineSlot>();
                                if (jewelSlot != null) {
                                    jewelSlot.SetJewelIcon(viewObject.jewelData);
                                }
                            }
                        }
                    }
                    // for invisible slot, disable it.
                    UIWidget[] invisibleSlots = slotsController.GetInvisibleSlotsByCount(viewObject.jewelData.upgradeReqCount);
                    // Hides the slots beyond the required count, so a previous selection with a
                    // larger count leaves no stale slots.
                    foreach (UIWidget slot in invisibleSlots) {
                        slot.gameObject.SetActive(false);
                    }
                    // set result slot active and set its icon
                    JewelCombineSlot resultSlot = slotsController.GetResultSlot();
                    if (resultSlot != null) {
                        // The result slot is activated explicitly, and its icon shows
                        // upgradeResult, the jewel the combine produces.
                        resultSlot.gameObject.SetActive(true);
                        resultSlot.SetJewelIcon(viewObject.jewelData.upgradeResult);
                    }
                } else {
                    HideSlotViews();
                }
            }
            
			Finish ();
		}

        /// <summary>
        /// All ordinary slots go through HideAllSlots. The result slot only has its icon hidden,
        /// and its GameObject stays active.
        /// </summary>
        private void HideSlotViews() {
            if (slotsController != null) {
                // hide all slots if nothing selected
                slotsController.HideAllSlots();
                // hide result slot as well
                JewelCombineSlot resultSlot = slotsController.GetResultSlot();
                if (resultSlot != null) {
                    resultSlot.HideJewelIcon();
                }
            }
        }
	}
}
