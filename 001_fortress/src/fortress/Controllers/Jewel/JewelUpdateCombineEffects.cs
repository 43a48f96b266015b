/*
 * A PlayMaker action that shows the particle slots matching the selected jewel's combine
 * requirement. It extracts a JewelViewObject from the selected item. Only when JewelCommonLogic
 * reports that the jewel can be upgraded does it activate the slots for its upgradeReqCount and
 * deactivate the others. Otherwise the slots are left unchanged.
 */
using fortress.Models.Jewel.GDS;
using fortress.Views.Jewel;
using fortress.Views.Jewel.Models;
using fortress.Views.Jewel.Subviews;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;
using fortress.Models.Jewel;
using fortress.Views.Common;
using HutongGames.PlayMaker;

namespace fortress.Controllers.Jewel
{
	[ActionCategory("SELSAREN/" + "Jewel"), Tooltip("Update particle effects according to current selection")]
	public class JewelUpdateCombineEffects : FsmStateAction {
        
        public FsmGameObject selectedItem;
        public JewelCombineSlotController particlesController;
		
		public override void OnEnter ()
		{
            if (particlesController != null) {
                JewelViewObject viewObject = null;
                if (selectedItem.Value != null) {
                    NGUIScrollViewItem item = selectedItem.Value.GetComponent<fortress.Views.Common.NGUIScrollViewItem>();
                    if (item != null) {
                        viewObject = item.itemData as JewelViewObject;
                    }
                }

                if (JewelCommonLogic.CanJewelBeUpgraded(viewObject)) {
                    // For example, with upgradeReqCount 3, GetSlotsByCount(3) supplies the slots
                    // to show and GetInvisibleSlotsByCount(3) the ones to hide.
                    UIWidget[] visibleSlots = particlesController.GetSlotsByCount(viewObject.jewelData.upgradeReqCount);
                    if (visibleSlots != null) {
                        foreach (UIWidget slot in visibleSlots) {
                            if (slot != null) {
                                slot.gameObject.SetActive(true);
                            }
                        }
                    }
                    // for invisible slot, disable it.
                    UIWidget[] invisibleSlots = particlesController.GetInvisibleSlotsByCount(viewObject.jewelData.upgradeReqCount);
                    foreach (UIWidget slot in invisibleSlots) {
                        slot.gameObject.SetActive(false);
                    }
                }
            }
            
			// Finish ends the action in the same frame, so the FSM moves on immediately.
			Finish ();
		}
	}
}
