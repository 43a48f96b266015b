/*
 * Computes in Awake the Animator hashes of five states under the "Slot" layer, so JewelCombineSlot
 * can play and compare states by integer. Any value set in the inspector would be overwritten at
 * startup.
 */
using UnityEngine;

namespace fortress.Views.Jewel.Widgets.AnimatorHash
{
	public class JewelSlotHashId : MonoBehaviour {

		[HideInInspector]
		public int jewelEmptyState;
		[HideInInspector]
		public int jewelStartState;
		[HideInInspector]
		public int jewelCombineSucceedState;
		[HideInInspector]
		public int jewelNormalState;
		[HideInInspector]
		public int jewelCombineState;

		void Awake(){
			jewelEmptyState = Animator.StringToHash("Slot.JewelEmpty");
			jewelCombineSucceedState = Animator.StringToHash("Slot.JewelCombineSucceed");
			jewelStartState = Animator.StringToHash("Slot.JewelStart");
			jewelNormalState = Animator.StringToHash("Slot.JewelNormal");
			jewelCombineState = Animator.StringToHash("Slot.JewelCombine");
		}
	}
}
