// The engine's part for an arm's jewel embed pane: its state machine, which the editor would hold, built on the
// copy's PlayMakerFSM when the copy wakes. A tap on a jewel of the list selects it; a tap on a socket asks its status
// (JewelEmbedGetSocketStatus): an empty one takes the selected jewel, a filled one opens the remove pop-up, whose
// token button takes the jewel out for its runes, a locked one the unlock pop-up, whose token button opens it for its drills;
// either pop-up's gem button does it for the gems it shows.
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
            FsmBool gems = fsm.Variables.Get<FsmBool>("UseGems");
            // Each socket's state machine holds the variable EventReceiver, which the sockets controller sets, and one state, which shows
            // the socket's parts for its state (its lock, its open frame, the jewel's icon and value) when it starts and at each OnSet event the socket sends.
            foreach (var s in GetComponentsInChildren<EmbedSocketWidget>(true)) {
                Fsm own = s.GetComponentInParent<PlayMakerFSM>().Fsm;
                own.Variables.Get<FsmGameObject>("EventReceiver");
                FsmState shown = own.AddState("Shown", new FsmCall(() => {
                    bool locked = s.socketState == JewelSocketWidget.SocketState.Locked, embed = s.socketState == JewelSocketWidget.SocketState.Embed;
                    foreach (var (part, on) in new[] { ("lockedWidget", locked), ("unlockedWidget", !locked), ("icon", embed), ("attributeWidget", embed) })
                        s.transform.Find(part).gameObject.SetActive(on);
                }));
                foreach (string state in Enum.GetNames(typeof(JewelSocketWidget.SocketState))) shown.AddTransition("OnSet" + state, "Shown");
            }
            fsm.AddState("Idle", new FsmCall(() => { show(null); jewel.Value = null; })).AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Socket", new JewelEmbedGetSocketStatus { selectedItem = socket, canEmbed = new FsmEvent("Embed"), canRemove = new FsmEvent("Remove"),
                canRemoveFree = new FsmEvent("Remove"), canUnlock = new FsmEvent("Unlock"), canUnlockFree = new FsmEvent("Unlock") })
                .AddTransition("Embed", "Embed").AddTransition("Remove", "RemovePop").AddTransition("Unlock", "UnlockPop").AddTransition("FINISHED", "Idle");
            fsm.AddState("Embed", new FsmCall(() => {
                if (jewel.Value != null) sockets.RequestEmbedJewel(socket.Value, jewel.Value); else fsm.Event("OnFailed");
            })).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
            fsm.AddState("RemovePop", new FsmCall(() => { show(pop); sockets.InitRemoveOrUnlockPopMenu(socket.Value); }))
                .AddTransition("OnRemove", "Remove").AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Remove", new FsmCall(() => sockets.RequestRemoveJewel(socket.Value, gems.Value))).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
            fsm.AddState("UnlockPop", new FsmCall(() => { show(unlock); sockets.InitRemoveOrUnlockPopMenu(socket.Value); }))
                .AddTransition("OnUnlock", "Unlock").AddTransition("OnSocketClicked", "Socket");
            fsm.AddState("Unlock", new FsmCall(() => sockets.RequestUnlockJewel(socket.Value, gems.Value))).AddTransition("OnOK", "Idle").AddTransition("OnFailed", "Idle");
        }
    }

    // A tap on a socket (its own state machine tells the pane's sockets controller, its EventReceiver), on a jewel's
    // row (its button) or on the remove or unlock pop-up's token or gem button, which the pane's state machine hears.
    public class JewelEmbedTap : MonoBehaviour {
        void OnClick() {
            var fsm = GetComponentInParent<PlayMakerFSM>();
            if (GetComponent<EmbedSocketWidget>() is EmbedSocketWidget socket) {
                fsm.FsmVariables.FindFsmGameObject("EventReceiver").Value.SendMessage("OnSocketIconClicked", socket);
                return;
            }
            var row = GetComponentInParent<JewelEmbedScrollViewItem>();
            if (row != null) fsm.FsmVariables.Get<FsmGameObject>("SelectedJewel").Value = row.gameObject;
            fsm.FsmVariables.Get<FsmBool>("UseGems").Value = name == "gemButton";
            fsm.SendEvent(row != null ? "OnItemClicked" : transform.parent.name == "unlockPop" ? "OnUnlock" : "OnRemove");
        }
    }
}
