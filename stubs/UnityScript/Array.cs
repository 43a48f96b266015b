// Stand-in for the script runtime (UnityScript.Lang.Array): the script language's growable list of
// objects, with its script-style members (length, push, pop, shift, slice, join, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;

namespace UnityScript.Lang {
    [Serializable]
    public class Array : ArrayList {
        public delegate int Comparison(object lhs, object rhs);

        public Array() { }

        // A list of `length` empty (null) slots.
        public Array(int length) {
            for (int i = 0; i < length; i++) base.Add(null);
        }

        public Array(params object[] items) : base(items) { }

        public Array(IEnumerable items) {
            foreach (object o in items) base.Add(o);
        }

        public static implicit operator Array(System.Array items) => items == null ? null : new Array((IEnumerable)items);

        public static Array op_Implicit(ICollection items) => items == null ? null : new Array((IEnumerable)items);

        // Setting past the end grows the list, as in the script language.
        public override object this[int index] {
            get => base[index];
            set {
                while (Count <= index) base.Add(null);
                base[index] = value;
            }
        }

        public int length => Count;

        public int push(object value) => Push(value);

        public int Push(object value) {
            Add(value);
            return Count;
        }

        public object pop() => Pop();

        public object Pop() {
            if (Count == 0) return null;
            object last = base[Count - 1];
            RemoveAt(Count - 1);
            return last;
        }

        public object shift() => Shift();

        public object Shift() {
            if (Count == 0) return null;
            object first = base[0];
            RemoveAt(0);
            return first;
        }

        public int unshift(object value, params object[] more) => Unshift(value, more);

        public int Unshift(object value, params object[] more) {
            InsertRange(0, more);
            Insert(0, value);
            return Count;
        }

        // A new list of these elements followed by those of each argument (a list's elements, or
        // the argument itself).
        public Array concat(params object[] items) => Concat(items);

        public Array Concat(params object[] items) {
            Array result = new Array((IEnumerable)this);
            foreach (object o in items) {
                if (o is IList list) result.AddRange(list);
                else result.Add(o);
            }
            return result;
        }

        public string join(string separator) => Join(separator);

        public string Join(string separator) => string.Join(separator, this.Cast<object>().Select(o => o == null ? string.Empty : o.ToString()));

        public override string ToString() => Join(",");

        // Elements from start up to (not including) end; negative positions count from the end.
        public Array slice(int start, int end = int.MaxValue) => Slice(start, end);

        public Array Slice(int start, int end = int.MaxValue) {
            start = Clamp(start);
            end = Clamp(end);
            return end > start ? new Array((IEnumerable)GetRange(start, end - start)) : new Array();
        }

        // Removes deleteCount elements at start, puts items there, returns the removed ones.
        public Array splice(int start, int deleteCount, params object[] items) => Splice(start, deleteCount, items);

        public Array Splice(int start, int deleteCount, params object[] items) {
            start = Clamp(start);
            deleteCount = Math.Max(0, Math.Min(deleteCount, Count - start));
            Array removed = new Array((IEnumerable)GetRange(start, deleteCount));
            RemoveRange(start, deleteCount);
            InsertRange(start, items);
            return removed;
        }

        public void sort(Comparison comparison) => Sort(comparison);

        public void sort<T>(Comparison<T> comparison) => Sort(comparison);

        // Stable sort by the given comparison.
        public void Sort(Comparison comparison) {
            object[] sorted = this.Cast<object>().OrderBy(o => o, Comparer<object>.Create((a, b) => comparison(a, b))).ToArray();
            for (int i = 0; i < sorted.Length; i++) base[i] = sorted[i];
        }

        public void Sort<T>(Comparison<T> comparison) => Sort((a, b) => comparison((T)a, (T)b));

        // A typed array of the elements, each converted to elementType.
        public System.Array ToBuiltin(Type elementType) {
            System.Array result = System.Array.CreateInstance(elementType, Count);
            for (int i = 0; i < Count; i++) result.SetValue(RuntimeServices.Coerce(base[i], elementType), i);
            return result;
        }

        int Clamp(int position) => position < 0 ? Math.Max(0, Count + position) : Math.Min(position, Count);
    }
}
