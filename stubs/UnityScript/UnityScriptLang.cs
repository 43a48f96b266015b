// Stand-in for the script runtime (UnityScript.Lang): the script language's built-in functions,
// its `length` on strings and arrays, and the helpers behind its `for (x in ...)` loops.
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang {
    public static class UnityBuiltins {
        // The leading integer of the text ("12px" gives 12); 0 when there is none.
        public static int parseInt(string text) {
            text = (text ?? string.Empty).Trim();
            int end = text.Length > 0 && (text[0] == '-' || text[0] == '+') ? 1 : 0;
            while (end < text.Length && char.IsDigit(text[end])) end++;
            return int.TryParse(text.Substring(0, end), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
        }

        public static float parseFloat(float value) => value;
    }

    public static class Extensions {
        public static int get_length(string text) => text.Length;

        public static int get_length(this System.Array array) => array.Length;
    }

    public static class UnityRuntimeServices {
        public static IEnumerator EmptyEnumerator => System.Array.Empty<object>().GetEnumerator();

        // The enumerator of a `for (x in ...)` loop: lists by position (so Update can write the
        // converted element back), other enumerables as they enumerate; null gives nothing.
        public static IEnumerator GetEnumerator(object value) {
            switch (value) {
                case null: return EmptyEnumerator;
                case IEnumerator e: return e;
                case IList list: return new ListEnumerator(list);
                case IEnumerable items: return items.GetEnumerator();
            }
            throw new InvalidCastException(value.GetType().FullName + " is not enumerable");
        }

        // Puts the loop variable's converted value back in the list at the current position.
        public static void Update(IEnumerator enumerator, object newValue) {
            if (enumerator is ListEnumerator e) e.Set(newValue);
        }

        // The script language's typeof: "number", "string", "boolean", "function" or "object".
        public static string GetTypeOf(object value) {
            switch (value) {
                case null: return "object";
                case string _: return "string";
                case bool _: return "boolean";
                case Delegate _: case Boo.Lang.ICallable _: return "function";
            }
            TypeCode code = Type.GetTypeCode(value.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal && !value.GetType().IsEnum ? "number" : "object";
        }

        sealed class ListEnumerator : IEnumerator {
            readonly IList list;
            int index = -1;

            public ListEnumerator(IList list) { this.list = list; }

            public object Current => list[index];

            public bool MoveNext() => ++index < list.Count;

            public void Reset() { index = -1; }

            public void Set(object value) {
                if (index >= 0 && index < list.Count && !list.IsReadOnly && !ReferenceEquals(list[index], value)) list[index] = value;
            }
        }
    }
}
