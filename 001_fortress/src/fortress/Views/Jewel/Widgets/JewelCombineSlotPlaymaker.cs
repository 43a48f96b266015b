/*
 * Variant of JewelCombineSlot that hands slot states to a PlayMaker state machine. Each state is
 * sent as an FSM event of the same name, and combine playback is read from its "playingCombine"
 * bool.
 */
using UnityEngine;
using fortress.Views.Jewel.Widgets.AnimatorHash;
using fortress.Models.Jewel;
using fortress.Views.Common;

namespace fortress.Views.Jewel.Widgets
{
	public class JewelCombineSlotPlaymaker : JewelCombineSlot {


		PlayMakerFSM fsm;

		// Use this for initialization
		void Awake () {
			fsm = GetComponent<PlayMakerFSM>();
		}

		public override void SetSlotState (SlotState state)
		{
			// This override does not call the base, so slotState is not recorded and no Animator
			// state is played here.
			if(fsm!=null){
				fsm.SendEvent(state.ToString());
			}
		}

		public override bool IsPlayingCombine()
		{
			return fsm.FsmVariables.GetFsmBool("playingCombine").Value;
		}
	}
}
