// The engine's part for the battle's replay (the replay pane's prefabObject): its state machine, which the editor would
// hold, built on the copy's PlayMakerFSM when the copy wakes. It lays the battle's figures out from the model's data, then
// plays the rounds: each round's heading and losses go to the view's log, and each figure's hp falls to the round's.
using System.Collections.Generic;
using fortress.Controllers.AllianceWar.Replay.PlayMaker;
using fortress.Models.AllianceWar.BattleReplay;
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
            var figures = new Queue<EntityWidget>();
            FsmGameObject target = new FsmGameObject();
            fsm.AddState("Round", new FsmCall(() => view.AddRoundLog(left.Value)), new RoundStatistic { roundLeft = left },
                new FsmCall(() => { foreach (var info in GetComponent<IReplayModel>().GetReplayData().entityInfoData) figures.Enqueue(view.GetEntityWidget(info.id)); }))
                .AddTransition("FINISHED", "Figures");
            fsm.AddState("Figures", new FsmCall(() => fsm.Event(figures.Count > 0 ? "Figure" : "Done"))).AddTransition("Figure", "Hp").AddTransition("Done", "Done");
            fsm.AddState("Hp", new FsmCall(() => target.Value = figures.Dequeue().gameObject), new UpdateEntityHp { roundLeft = left, target = target })
                .AddTransition("FINISHED", "Figures");
            fsm.AddState("Done", new FsmCall(() => left.Value--)).AddTransition("FINISHED", "Next");
            fsm.AddState("Over");
        }
    }

    // A figure's state machine (the wall's, the vehicle's, a troop's): once its hp falls to 0 (OnCrash) its fall goes to the log.
    public class ReplayFigureFsm : MonoBehaviour {
        void Awake() {
            var fsm = GetComponent<PlayMakerFSM>().Fsm;
            if (fsm.States.Count > 0) return;
            fsm.AddState("Standing").AddTransition("OnCrash", "Crash");
            fsm.AddState("Crash", new FsmCall(GetComponent<EntityWidget>().NotifyLogListenerCrash));
        }
    }
}
