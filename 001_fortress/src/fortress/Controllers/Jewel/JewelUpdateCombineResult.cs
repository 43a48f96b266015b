/*
 * A PlayMaker action for a successful combine. It looks up the source jewel by the id held in an
 * FsmInt, marks the result slot and the source slots as succeeded, and shows the upgraded jewel's
 * icon. It then fills the result text with the upgraded jewel's name, the combined count and its
 * level. The id and count come from FSM variables of the kind CombineListenerForPlaymaker writes
 * before firing its events.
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
	[ActionCategory("SELSAREN/" + "Jewel"), Tooltip("Update result UI after combine succeed")]
	public class JewelUpdateCombineResult : FsmStateAction {
        public FsmInt sourceJewelId;
        public FsmInt count;
        public JewelCombineSlotController slotsController;
        public JewelIconWidget resultIcon;
        public Label resultText;
		
		public override void OnEnter ()
		{
            JewelData sourceJewelData = JewelGDS.Instance().GetJewelData(sourceJewelId.Value);
            // Nothing changes when the id maps to no jewel or the jewel has no upgrade result.
            if (sourceJewelData != null && sourceJewelData.upgradeResult != null) {
                // Get result slot, set its state to success
                JewelCombineSlot resultSlot = slotsController.GetResultSlot();
                resultSlot.SetSlotState(JewelCombineSlot.SlotState.OnCombineSucceed);
                
                // get visible slots and enable source jewel's success particle
                UIWidget[] visibleSlots = slotsController.GetSlotsByCount(sourceJewelData.upgradeReqCount);
                // Source slots are found by the same upgradeReqCount used when the slots were laid
                // out, so the same slots get the success state.
                if (visibleSlots != null) {
                    foreach (UIWidget slot in visibleSlots) {
                        JewelCombineSlot combineSlot = slot.GetComponentInChildren<JewelCombineSlot>();
                        if (combineSlot != null) {
                            combineSlot.SetSlotState(JewelCombineSlot.SlotState.OnCombineSucceed);
                        }
                    }
                }

                // set up result jewel icon
                if (resultIcon != null) {
                    // The icon shows the upgrade result, not the source jewel that was consumed.
                    resultIcon.InitWithJewelData(sourceJewelData.upgradeResult);
                }

                // set up message board text
                NGUILocalize.TrySetLocalizeParameters(resultText, JewelCommonLogic.GetJewelName(sourceJewelData.upgradeResult.id),
                                                      System.Convert.ToString(count.Value),
                                                      System.Convert.ToString(sourceJewelData.upgradeResult.level));
            }

			// Finishes whether or not any UI was updated.
			Finish ();
		}
	}
}
