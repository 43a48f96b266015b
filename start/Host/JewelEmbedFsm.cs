// The engine's part for an arm's jewel embed pane: its state machine, which the editor would hold, built on the
// copy's PlayMakerFSM when the copy wakes. A tap on a jewel of the list selects it; a tap on a socket asks its status
// (JewelEmbedGetSocketStatus): an empty one takes the selected jewel, a filled one opens the remove pop-up, whose
// token button takes the jewel out for its runes, a locked one the unlock pop-up, whose token button opens it for its drills.
using System;
using fortress.Controllers.Jewel;
using fortress.Views.Jewel.Widgets;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost {
    public class JewelEmbedFsm : MonoBehaviour {
        void Awake() {
            var fsm = GetComponent<PlayMakerFSM>().Fsm;
            if (fsm.States.Count > 0) return;
            var sockets = GetComponent<EmbedSocketsController>();
            GameObject pop = transform.Find("removePop").gameObject, unlock = transform.Find("unlockPop").gameObject;
            Action<GameObject> show = p => { pop.SetActive(p == pop); unlock.SetActive(p == unlock); };
            FsmGameObject socket = fsm.Variables.Get<FsmGameObject>("SelectedSocket"), jewel = fsm.Variables.Get<FsmGameObject>("SelectedJewel");
            // Each socket's state machine holds the variable EventReceiver, which the sockets controller sets.
            foreach (var s in GetComponentsInChildren<EmbedSocketWidget>(true)) s.GetComponentInParent<PlayMakerFSM>().FsmVariables.Get<FsmGameObject>("EventReceiver");
            fsm.AddState("Idle", new FsmCall(() => { show(null); jewel.Value = null; })).AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Socket", new JewelEmbedGetSocketStatus { selectedItem = socket, canEmbed = new FsmEvent("Embed"), canRemove = new FsmEvent("Remove"),
                canRemoveFree = new FsmEvent("Remove"), canUnlock = new FsmEvent("Unlock"), canUnlockFree = new FsmEvent("Unlock") })
                .AddTransition("Embed", "Embed").AddTransition("Remove", "RemovePop").AddTransition("Unlock", "UnlockPop").AddTransition("FINISHED", "Idle");
            fsm.AddState("Embed", new FsmCall(() => {
                if (jewel.Value != null) sockets.RequestEmbedJewel(socket.Value, jewel.Value); else fsm.Event("OnFailed");
            })).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
            fsm.AddState("RemovePop", new FsmCall(() => { show(pop); sockets.InitRemoveOrUnlockPopMenu(socket.Value); }))
                .AddTransition("OnRemove", "Remove").AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Remove", new FsmCall(() => sockets.RequestRemoveJewel(socket.Value, false))).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
            fsm.AddState("UnlockPop", new FsmCall(() => { show(unlock); sockets.InitRemoveOrUnlockPopMenu(socket.Value); }))
                .AddTransition("OnUnlock", "Unlock").AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Unlock", new FsmCall(() => sockets.RequestUnlockJewel(socket.Value, false))).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
        }
    }

    // A tap on a socket (its own state machine tells the pane's sockets controller, its EventReceiver), on a jewel's
    // row (its button) or on the remove or unlock pop-up's token button, which the pane's state machine hears.
    public class JewelEmbedTap : MonoBehaviour {
        void OnClick() {
            var fsm = GetComponentInParent<PlayMakerFSM>();
            if (GetComponent<EmbedSocketWidget>() is EmbedSocketWidget socket) {
                fsm.FsmVariables.FindFsmGameObject("EventReceiver").Value.SendMessage("OnSocketIconClicked", socket);
                return;
            }
            var row = GetComponentInParent<JewelEmbedScrollViewItem>();
            if (row != null) fsm.FsmVariables.Get<FsmGameObject>("SelectedJewel").Value = row.gameObject;
            fsm.SendEvent(row != null ? "OnItemClicked" : transform.parent.name == "unlockPop" ? "OnUnlock" : "OnRemove");
        }
    }
}
