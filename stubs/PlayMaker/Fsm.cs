// Stand-in for the visual state-machine plug-in: the FSM, its states, events and actions, and the component
// that runs an FSM (PlayMakerFSM.cs). No editor builds the FSMs here: code adds states (AddState), actions (AddAction),
// transitions (AddTransition) and variables (Variables.Add/Get) before the component's first frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker {
    public class FsmEvent {
        public string Name { get; }
        public FsmEvent(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public class FsmState {
        public string Name { get; }
        public Fsm Fsm { get; }
        public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();
        // Event name -> name of the next state.
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();
        internal FsmState(Fsm fsm, string name) { Fsm = fsm; Name = name; }

        public FsmState AddAction(FsmStateAction action) {
            action.Init(this);
            Actions.Add(action);
            if (Fsm.Started) action.Awake();
            return this;
        }
        public FsmState AddTransition(string eventName, string toState) {
            Transitions[eventName] = toState;
            return this;
        }
    }

    public class Fsm {
        public PlayMakerFSM Owner { get; }
        public GameObject GameObject => Owner != null ? Owner.gameObject : null;
        public FsmVariables Variables { get; } = new FsmVariables();
        public List<FsmState> States { get; } = new List<FsmState>();
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState?.Name ?? "";
        public bool Started { get; private set; }
        int depth;

        public Fsm(PlayMakerFSM owner) { Owner = owner; }

        public FsmState AddState(string name, params FsmStateAction[] actions) {
            var state = new FsmState(this, name);
            States.Add(state);
            foreach (var a in actions) state.AddAction(a);
            return state;
        }
        public FsmState GetState(string name) => States.FirstOrDefault(s => s.Name == name);

        public void Start() {
            if (Started) return;
            Started = true;
            foreach (var a in States.SelectMany(s => s.Actions).ToArray()) a.Awake();
            var first = States.FirstOrDefault();
            if (first != null) Enter(first);
        }

        // One frame: OnUpdate of the active state's unfinished actions, until one of them changes the state.
        public void Update() {
            var state = ActiveState;
            if (state == null) return;
            foreach (var a in state.Actions.ToArray()) {
                if (ActiveState != state) return;
                if (!a.Finished) a.OnUpdate();
            }
            CheckFinished(state);
        }

        public void Event(FsmEvent fsmEvent) => Event(fsmEvent?.Name);
        // Moves along the active state's transition for the event, if it has one: OnExit of the old state's
        // actions, then OnEnter of the new one's.
        public void Event(string eventName) {
            if (eventName == null || ActiveState == null || !ActiveState.Transitions.TryGetValue(eventName, out var to)) return;
            var next = GetState(to) ?? throw new InvalidOperationException($"{GameObject?.name}: no state '{to}' for event {eventName}");
            if (depth > 1000) throw new InvalidOperationException($"{GameObject?.name}: endless loop of transitions at state {to}");
            depth++;
            try {
                foreach (var a in ActiveState.Actions.ToArray()) a.OnExit();
                Enter(next);
            } finally {
                depth--;
            }
        }

        void Enter(FsmState state) {
            ActiveState = state;
            foreach (var a in state.Actions) a.Finished = false;
            foreach (var a in state.Actions.ToArray()) {
                if (ActiveState != state) return;
                a.OnEnter();
            }
            CheckFinished(state);
        }
        void CheckFinished(FsmState state) {
            // FINISHED is sent when every action of the active state has finished.
            if (ActiveState == state && state.Actions.All(a => a.Finished)) Event("FINISHED");
        }
    }

    public abstract class FsmStateAction {
        public Fsm Fsm { get; private set; }
        public GameObject Owner => Fsm?.GameObject;
        public bool Finished { get; internal set; }

        // Joins the action to its state; FSM variable fields left null get a fresh variable, as the editor gives them.
        public virtual void Init(FsmState state) {
            Fsm = state.Fsm;
            foreach (var f in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (typeof(NamedVariable).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(this) == null)
                    f.SetValue(this, Activator.CreateInstance(f.FieldType));
        }
        public virtual void Reset() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        // Marks the action done: no more OnUpdate; when all actions of the state are done the FSM gets FINISHED.
        public void Finish() => Finished = true;
    }
}
