// Stand-in for the visual state-machine plug-in: FSM variables (a named value shared by the FSM and its actions)
// and the variable table of an FSM.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker {
    public abstract class NamedVariable {
        public string Name { get; set; } = "";
        public abstract object RawValue { get; set; }
        public override string ToString() => RawValue?.ToString() ?? "";
    }

    public abstract class FsmVariable<T> : NamedVariable {
        public T Value { get; set; }
        public override object RawValue { get => Value; set => Value = (T)value; }
    }

    public class FsmBool : FsmVariable<bool> {
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }
    public class FsmInt : FsmVariable<int> {
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }
    public class FsmFloat : FsmVariable<float> {
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }
    public class FsmString : FsmVariable<string> {
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }
    public class FsmObject : FsmVariable<Object> {
        public static implicit operator FsmObject(Object value) => new FsmObject { Value = value };
    }
    public class FsmGameObject : FsmVariable<GameObject> {
        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    // The variables of one FSM by name. Find answers null for a missing name; Get adds it.
    public class FsmVariables {
        readonly Dictionary<string, NamedVariable> byName = new Dictionary<string, NamedVariable>();

        public T Add<T>(string name, T variable) where T : NamedVariable {
            variable.Name = name;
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
