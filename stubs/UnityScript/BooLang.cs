// Stand-in for the script runtime (Boo.Lang): the hash table, the callable interface and the
// duck-typing attribute that the converted script code uses.
using System;
using System.Collections;

namespace Boo.Lang {
    public interface ICallable {
        object Call(object[] args);
    }

    // A hash table keyed by object; Clone gives a Hash again.
    [Serializable]
    public class Hash : Hashtable {
        public Hash() { }

        public override object Clone() {
            Hash copy = new Hash();
            foreach (DictionaryEntry e in this) copy[e.Key] = e.Value;
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DuckTypedAttribute : Attribute { }
}
