// The engine's part for the blacksmith's jewel combine pane: its state machine, which the editor would hold, built
// on the copy's PlayMakerFSM when the copy wakes. A tap on a jewel of the list selects it (the view shows its slots
// and enables the combine button when the player has enough of it); a tap on the button combines them into one.
using System;
using fortress.Controllers.Jewel;
using fortress.Views.Jewel;
using fortress.Views.Jewel.Widgets;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost {
    public class JewelCombineFsm : MonoBehaviour {
        void Awake() {
            var fsm = GetComponent<PlayMakerFSM>().Fsm;
            if (fsm.States.Count > 0) return;
            var view = GetComponent<JewelCombineView>();
            FsmObject selected = fsm.Variables.Get<FsmObject>("SelectedItem");
            fsm.AddState("Idle").AddTransition("OnItemClicked", "Selected");
            fsm.AddState("Selected", new FsmCall(() => view.OnSelectionSet(selected.Value as JewelScrollViewItem))).AddTransition("OnItemClicked", "Selected")
                .AddTransition("OnItemUpdatedByModel", "Selected").AddTransition("OnItemRemovedByModel", "Cleared").AddTransition("OnCombine", "Combine");
            fsm.AddState("Combine", new JewelRequestCombineAction { scrollViewItem = selected, combineCount = new FsmInt { Value = 1 } },
                new FsmCall(() => view.OnJewelCombine(selected.Value as JewelScrollViewItem))).AddTransition("FINISHED", "Selected");
            fsm.AddState("Cleared", new FsmCall(() => view.OnSelectionSet(null))).AddTransition("FINISHED", "Idle");
        }
    }

    // A state's action that calls the pane's own code and finishes (the jewel panes' state machines).
    sealed class FsmCall : FsmStateAction {
        readonly Action call;
        public FsmCall(Action call) { this.call = call; }
        public override void OnEnter() { call(); Finish(); }
    }

    // A tap on a jewel's row (its button) or on the combine button, which the pane's state machine hears.
    public class JewelCombineTap : MonoBehaviour {
        void OnClick() {
            var item = GetComponentInParent<JewelScrollViewItem>();
            var fsm = GetComponentInParent<PlayMakerFSM>();
            if (item != null) fsm.Fsm.Variables.Get<FsmObject>("SelectedItem").Value = item;
            fsm.SendEvent(item != null ? "OnItemClicked" : "OnCombine");
        }
    }
}
