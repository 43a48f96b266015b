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
        static readonly Dictionary<string, FsmEvent> events = new Dictionary<string, FsmEvent>();
        public string Name { get; }
        FsmEvent(string name) { Name = name; }
        public static FsmEvent GetFsmEvent(string name) {
            lock (events) return events.TryGetValue(name, out var e) ? e : events[name] = new FsmEvent(name);
        }
        // Sent by the FSM when every action of the active state has finished.
        public static FsmEvent Finished => GetFsmEvent("FINISHED");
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
        public string Name { get; set; } = "FSM";
        public PlayMakerFSM Owner { get; }
        public GameObject GameObject => Owner != null ? Owner.gameObject : null;
        public FsmVariables Variables { get; } = new FsmVariables();
        public List<FsmState> States { get; } = new List<FsmState>();
        // The state entered on start; the first added state when unset.
        public string StartState { get; set; }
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
            var first = GetState(StartState) ?? States.FirstOrDefault();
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

        public void Event(string eventName) {
            if (!string.IsNullOrEmpty(eventName)) Event(FsmEvent.GetFsmEvent(eventName));
        }
        // Moves along the active state's transition for the event, if it has one: OnExit of the old state's
        // actions, then OnEnter of the new one's.
        public void Event(FsmEvent fsmEvent) {
            if (fsmEvent == null || ActiveState == null || !ActiveState.Transitions.TryGetValue(fsmEvent.Name, out var to)) return;
            var next = GetState(to) ?? throw new InvalidOperationException($"{Name}: no state '{to}' for event {fsmEvent.Name}");
            if (depth > 1000) throw new InvalidOperationException($"{Name}: endless loop of transitions at state {to}");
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
            if (ActiveState == state && state.Actions.All(a => a.Finished)) Event(FsmEvent.Finished);
        }
    }

    public abstract class FsmStateAction {
        public Fsm Fsm { get; private set; }
        public FsmState State { get; private set; }
        public GameObject Owner => Fsm?.GameObject;
        public bool Finished { get; internal set; }

        // Joins the action to its state; FSM variable fields left null get a fresh variable, as the editor gives them.
        public virtual void Init(FsmState state) {
            State = state;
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
