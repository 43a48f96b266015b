// Stand-in for the JsonFx JSON library under its second namespace, Obsanex.JsonFx: the same
// reader, writer and attributes as JsonFx.Json (JsonFx.cs), derived from them.
namespace Obsanex.JsonFx {
    public class JsonReader : global::JsonFx.Json.JsonReader { }
    public class JsonWriter : global::JsonFx.Json.JsonWriter { }
    public class JsonNameAttribute : global::JsonFx.Json.JsonNameAttribute {
        public JsonNameAttribute(string jsonName) : base(jsonName) { }
    }
    public class JsonIgnoreAttribute : global::JsonFx.Json.JsonIgnoreAttribute { }
    public class TypeCoercionUtility : global::JsonFx.Json.TypeCoercionUtility { }
}
