// Stand-in for the visual state-machine plug-in: the component that runs one FSM (global namespace, as its callers use it).
using HutongGames.PlayMaker;
using UnityEngine;

// The component that runs one FSM: it enters the start state on Start and updates the FSM every frame.
public class PlayMakerFSM : MonoBehaviour {
    Fsm fsm;
    public Fsm Fsm => fsm ??= new Fsm(this);
    public FsmVariables FsmVariables => Fsm.Variables;
    public void SendEvent(string eventName) => Fsm.Event(eventName);
    void Start() => Fsm.Start();
    void Update() => Fsm.Update();
}
