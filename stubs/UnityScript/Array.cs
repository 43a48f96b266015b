// Stand-in for the script runtime (UnityScript.Lang.Array): the script language's growable list of
// objects, with its script-style members (length, push, pop, shift, slice, join, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;

namespace UnityScript.Lang {
    [Serializable]
    public class Array : CollectionBase {
        public delegate int Comparison(object lhs, object rhs);

        public Array() { }

        // A list of `length` empty (null) slots.
        public Array(int length) {
            for (int i = 0; i < length; i++) InnerList.Add(null);
        }

        public Array(params object[] items) : this((IEnumerable)items) { }

        public Array(IEnumerable items) {
            foreach (object o in items) InnerList.Add(o);
        }

        public static implicit operator Array(System.Array items) => items == null ? null : new Array((IEnumerable)items);

        public static Array op_Implicit(ICollection items) => items == null ? null : new Array((IEnumerable)items);

        // Setting past the end grows the list, as in the script language.
        public object this[int index] {
            get => InnerList[index];
            set {
                while (Count <= index) InnerList.Add(null);
                InnerList[index] = value;
            }
        }

        public int length => Count;

        public int Add(object value) => InnerList.Add(value);

        public void remove(object value) => Remove(value);

        public void Remove(object value) => InnerList.Remove(value);

        public void clear() => Clear();

        public int push(object value) => Push(value);

        public int Push(object value) {
            Add(value);
            return Count;
        }

        public object pop() => Pop();

        public object Pop() {
            if (Count == 0) return null;
            object last = InnerList[Count - 1];
            RemoveAt(Count - 1);
            return last;
        }

        public object shift() => Shift();

        public object Shift() {
            if (Count == 0) return null;
            object first = InnerList[0];
            RemoveAt(0);
            return first;
        }

        public int unshift(object value, params object[] more) => Unshift(value, more);

        public int Unshift(object value, params object[] more) {
            InnerList.InsertRange(0, more);
            InnerList.Insert(0, value);
            return Count;
        }

        // A new list of these elements followed by those of each argument (a list's elements, or
        // the argument itself).
        public Array concat(params object[] items) => Concat(items);

        public Array Concat(params object[] items) {
            Array result = new Array((IEnumerable)this);
            foreach (object o in items) {
                if (o is IList list) result.InnerList.AddRange(list);
                else result.Add(o);
            }
            return result;
        }

        public string join(string separator) => Join(separator);

        public string Join(string separator) => string.Join(separator, InnerList.Cast<object>().Select(o => o == null ? string.Empty : o.ToString()));

        public override string ToString() => Join(",");

        // Elements from start up to (not including) end; negative positions count from the end.
        public Array slice(int start, int end = int.MaxValue) => Slice(start, end);

        public Array Slice(int start, int end = int.MaxValue) {
            start = Clamp(start);
            end = Clamp(end);
            return end > start ? new Array((IEnumerable)InnerList.GetRange(start, end - start)) : new Array();
        }

        // Removes deleteCount elements at start, puts items there, returns the removed ones.
        public Array splice(int start, int deleteCount, params object[] items) => Splice(start, deleteCount, items);

        public Array Splice(int start, int deleteCount, params object[] items) {
            start = Clamp(start);
            deleteCount = Math.Max(0, Math.Min(deleteCount, Count - start));
            Array removed = new Array((IEnumerable)InnerList.GetRange(start, deleteCount));
            InnerList.RemoveRange(start, deleteCount);
            InnerList.InsertRange(start, items);
            return removed;
        }

        public void sort(Comparison comparison) => Sort(comparison);

        public void sort(Delegate comparison) => Sort(comparison);

        // Stable sort by the given comparison.
        public void Sort(Comparison comparison) {
            object[] sorted = InnerList.Cast<object>().OrderBy(o => o, Comparer<object>.Create((a, b) => comparison(a, b))).ToArray();
            for (int i = 0; i < sorted.Length; i++) InnerList[i] = sorted[i];
        }

        // A comparison function with typed parameters (a method or delegate of the script code).
        public void Sort(Delegate comparison) => Sort((a, b) => Convert.ToInt32(comparison.DynamicInvoke(a, b)));

        // A typed array of the elements, each converted to elementType.
        public System.Array ToBuiltin(Type elementType) {
            System.Array result = System.Array.CreateInstance(elementType, Count);
            for (int i = 0; i < Count; i++) result.SetValue(RuntimeServices.Coerce(InnerList[i], elementType), i);
            return result;
        }

        int Clamp(int position) => position < 0 ? Math.Max(0, Count + position) : Math.Min(position, Count);
    }
}
