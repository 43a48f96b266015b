// The engine's part for the battle's replay (the replay pane's prefabObject): its state machine, which the editor would
// hold, built on the copy's PlayMakerFSM when the copy wakes. It lays the battle's figures out from the model's data, then
// plays the rounds: each round's heading and losses go to the view's log.
using fortress.Controllers.AllianceWar.Replay.PlayMaker;
using fortress.Views.AllianceWar.Replay;
using HutongGames.PlayMaker;
using UnityEngine;

namespace GameHost {
    public class ReplayFsm : MonoBehaviour {
        void Awake() {
            var fsm = GetComponent<PlayMakerFSM>().Fsm;
            if (fsm.States.Count > 0) return;
            var view = GetComponent<ReplayView>();
            FsmInt left = fsm.Variables.Get<FsmInt>("roundLeft");
            fsm.AddState("Prepare", new PrepareBattleFieldAction { currentRound = left }).AddTransition("FINISHED", "Next");
            fsm.AddState("Next", new FsmCall(() => fsm.Event(left.Value > 0 ? "Play" : "Over"))).AddTransition("Play", "Round").AddTransition("Over", "Over");
            fsm.AddState("Round", new FsmCall(() => view.AddRoundLog(left.Value)), new RoundStatistic { roundLeft = left },
                new FsmCall(() => left.Value--)).AddTransition("FINISHED", "Next");
            fsm.AddState("Over");
        }
    }
}
