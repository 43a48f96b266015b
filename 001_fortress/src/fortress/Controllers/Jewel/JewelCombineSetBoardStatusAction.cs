/*
 * A PlayMaker action that hands the currently selected list item to the combine message board and
 * finishes at once. An empty selection is passed as null, and an object without an
 * NGUIScrollViewItem also yields null.
 */
using fortress.Views.Jewel.Subviews;
using HutongGames.PlayMaker;

namespace fortress.Controllers.Jewel
{
	[ActionCategory("SELSAREN/" + "Jewel"), Tooltip("Set the message status of the message board on jewel combine UI.")]
	public class JewelCombineSetBoardStatusAction : FsmStateAction {
        public FsmGameObject messageBoard;
        public FsmGameObject selectedItem;

		public override void OnEnter ()
		{
            JewelCombineMessageBoard board = messageBoard.Value.GetComponent<JewelCombineMessageBoard>();
            if (board != null) {
                board.OnViewObjectChanged(selectedItem.Value == null ? null : selectedItem.Value.GetComponent<fortress.Views.Common.NGUIScrollViewItem>());
            }
            
			Finish ();
		}
	}
	
}
