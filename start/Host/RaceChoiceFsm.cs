// The engine's part for the race choice's prefab: its state machine, which the editor would hold, built
// on each copy's PlayMakerFSM when the copy wakes. The states are the ChooseRace actions; the events are
// the ones they send (a pick of a race, a finger held, a move complete, back to idle).
using Assets.Script.fortress.Views.ChooseRace;
using UnityEngine;

namespace GameHost {
    public class RaceChoiceFsm : MonoBehaviour {
        void Awake() {
            var fsm = GetComponent<PlayMakerFSM>().Fsm;
            if (fsm.States.Count > 0) return;
            fsm.AddState("Idle", new ChooseRaceIdleAction());
            fsm.AddState("OneFinger", new ChooseRaceOneFingerControlAction()).AddTransition("ReturnToIdle", "ToIdle");
            fsm.AddState("ToDwarf", new ChooseRaceToDwarfAction()).AddTransition("Complete", "Dwarf");
            fsm.AddState("ToWizard", new ChooseRaceToWizardAction()).AddTransition("Complete", "Wizard");
            fsm.AddState("Dwarf", new ChooseRaceDwarfAction());
            fsm.AddState("Wizard", new ChooseRaceWizardAction());
            fsm.AddState("ToIdle", new ChooseRaceToIdleAction()).AddTransition("Complete", "Idle");
            foreach (var state in fsm.States) {
                state.AddTransition("Dwarf", "ToDwarf").AddTransition("Wizard", "ToWizard");
                if (state.Name != "OneFinger") state.AddTransition("OneFingerHold", "OneFinger");
            }
        }
    }
}
