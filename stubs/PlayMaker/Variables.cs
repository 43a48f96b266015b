// Stand-in for the visual state-machine plug-in: FSM variables (a named value shared by the FSM and its actions)
// and the variable table of an FSM.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker {
    public abstract class NamedVariable { }

    public abstract class FsmVariable<T> : NamedVariable {
        public T Value { get; set; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class FsmBool : FsmVariable<bool> {
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }
    public class FsmInt : FsmVariable<int> { }
    public class FsmFloat : FsmVariable<float> { }
    public class FsmString : FsmVariable<string> {
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }
    public class FsmObject : FsmVariable<Object> {
        public static implicit operator FsmObject(Object value) => new FsmObject { Value = value };
    }
    public class FsmGameObject : FsmVariable<GameObject> { }

    // The variables of one FSM by name. Find answers null for a missing name; Get adds it.
    public class FsmVariables {
        readonly Dictionary<string, NamedVariable> byName = new Dictionary<string, NamedVariable>();

        public T Add<T>(string name, T variable) where T : NamedVariable {
            byName[name] = variable;
            return variable;
        }
        public T Find<T>(string name) where T : NamedVariable => name != null && byName.TryGetValue(name, out var v) ? v as T : null;
        public T Get<T>(string name) where T : NamedVariable, new() => Find<T>(name) ?? Add(name, new T());

        public FsmInt FindFsmInt(string name) => Find<FsmInt>(name);
        public FsmGameObject FindFsmGameObject(string name) => Find<FsmGameObject>(name);
        public FsmBool GetFsmBool(string name) => Get<FsmBool>(name);
        public FsmInt GetFsmInt(string name) => Get<FsmInt>(name);
        public FsmFloat GetFsmFloat(string name) => Get<FsmFloat>(name);
        public FsmString GetFsmString(string name) => Get<FsmString>(name);
    }
}
