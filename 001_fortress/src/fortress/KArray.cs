using System;
using System.Collections;

namespace fortress {
/// <summary>
/// The values put into a text template (Data.getArString): element i fills "{i}". Made from the
/// values, from a number of empty slots to fill by index, or cast from an array.
/// </summary>
[Serializable]
public class KArray : UnityScript.Lang.Array {
    public KArray(int length) : base(length) {
    }

    public KArray(params object[] items) : base(items) {
    }

    public static explicit operator KArray(System.Array items) {
        if (items == null) {
            return null;
        }
        KArray array = new KArray(0);
        foreach (object item in items) {
            array.Add(item);
        }
        return array;
    }
}
}
