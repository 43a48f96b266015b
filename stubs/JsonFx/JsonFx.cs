// Stand-in for the JsonFx JSON library (namespace JsonFx.Json): reads and writes JSON through
// Newtonsoft.Json, honouring [JsonName] and [JsonIgnore]; enums are written by name, and members
// typed object read as Dictionary<string, object>, object[] or plain values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json {
    /// <summary>
    /// Routes JsonFx's static Deserialize and Serialize calls through one shared Newtonsoft.Json
    /// settings object, whose resolver and converters carry the [JsonName], [JsonIgnore], enum-name
    /// and plain-object rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class JsonNameAttribute : Attribute {
        public JsonNameAttribute(string jsonName) { Name = jsonName; }
        public string Name { get; }

        // The name the member carries in JSON, or null when it has no [JsonName].
        public static string GetJsonName(MemberInfo member) {
            return member?.GetCustomAttribute<JsonNameAttribute>(true)?.Name;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute {
        public static bool IsJsonIgnore(MemberInfo member) {
            return member != null && member.IsDefined(typeof(JsonIgnoreAttribute), true);
        }
    }

    public class JsonReader {
        /// <summary>
        /// Only the static calls exist here; JsonFx also lets a reader be constructed over JSON
        /// text and read through an instance Deserialize, which this protected constructor rules
        /// out.
        /// </summary>
        protected JsonReader() { }

        public static T Deserialize<T>(string value) {
            return (T)Deserialize(value, typeof(T));
        }

        public static object Deserialize(string value, Type type) {
            if (string.IsNullOrWhiteSpace(value)) return null;
            return JsonConvert.DeserializeObject(value, type ?? typeof(object), JsonSettings.Settings);
        }
    }

    public class JsonWriter {
        /// <summary>
        /// Likewise, JsonFx's writer can be built over an output writer, while here only the static
        /// Serialize is available.
        /// </summary>
        protected JsonWriter() { }

        public static string Serialize(object value) {
            return JsonConvert.SerializeObject(value, JsonSettings.Settings);
        }
    }

    // Fills an object member by member from loose values, as the reader does.
    public class TypeCoercionUtility {
        // Creates an instance of objectType and maps each JSON name to its public field or property.
        public object InstantiateObject(Type objectType, out Dictionary<string, MemberInfo> memberMap) {
            object result = Activator.CreateInstance(objectType, true);
            memberMap = new Dictionary<string, MemberInfo>();
            foreach (MemberInfo m in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
                         .Concat(objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))) {
                if (JsonIgnoreAttribute.IsJsonIgnore(m)) continue;
                memberMap[JsonNameAttribute.GetJsonName(m) ?? m.Name] = m;
            }
            return result;
        }

        // The member's type, or null (and member null) when the map has no such name.
        public static Type GetMemberInfo(Dictionary<string, MemberInfo> memberMap, string memberName, out MemberInfo memberInfo) {
            if (memberMap != null && memberName != null && memberMap.TryGetValue(memberName, out memberInfo)) {
                return memberInfo is FieldInfo f ? f.FieldType : ((PropertyInfo)memberInfo).PropertyType;
            }
            memberInfo = null;
            return null;
        }

        public object CoerceType(Type targetType, object value) {
            if (targetType == null || (value != null && targetType.IsInstanceOfType(value))) return value;
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (value == null || (value is string e && e.Length == 0 && type != typeof(string))) {
                return targetType.IsValueType && type == targetType ? Activator.CreateInstance(targetType) : null;
            }
            if (type.IsEnum) {
                return value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
            }
            if (value is string text && Type.GetTypeCode(type) == TypeCode.Object) {
                return JsonReader.Deserialize(text, type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public void SetMemberValue(object result, Type memberType, MemberInfo memberInfo, object value) {
            if (memberInfo is FieldInfo f) f.SetValue(result, value);
            else if (memberInfo is PropertyInfo p && p.CanWrite) p.SetValue(result, value);
        }
    }

    static class JsonSettings {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
            ContractResolver = new NameResolver(),
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter(), new PlainObjectConverter() },
        };

        // JSON objects become Dictionary<string, object>, arrays object[], whole numbers int or long.
        public static object ToPlain(JToken token) {
            switch (token) {
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JArray a: return a.Select(ToPlain).ToArray();
                case JValue v when v.Value is long l && l >= int.MinValue && l <= int.MaxValue: return (int)l;
                case JValue v: return v.Value;
                default: return null;
            }
        }

        class NameResolver : DefaultContractResolver {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                string name = JsonNameAttribute.GetJsonName(member);
                if (!string.IsNullOrEmpty(name)) property.PropertyName = name;
                if (JsonIgnoreAttribute.IsJsonIgnore(member)) property.Ignored = true;
                return property;
            }
        }

        class PlainObjectConverter : JsonConverter {
            public override bool CanWrite => false;
            public override bool CanConvert(Type objectType) => objectType == typeof(object);
            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
                return ToPlain(JToken.Load(reader));
            }
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) {
                throw new NotSupportedException();
            }
        }
    }
}
