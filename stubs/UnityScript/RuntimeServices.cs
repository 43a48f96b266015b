// Stand-in for the script runtime (Boo.Lang.Runtime.RuntimeServices): the late-bound operations
// that the converted script code does on object (equality, addition, conversion, truth, members).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime {
    public static class RuntimeServices {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static bool EqualityOperator(object lhs, object rhs) {
            if (ReferenceEquals(lhs, rhs)) return true;
            if (lhs is string || rhs is string) return Equals(lhs, rhs);
            if (IsNumber(lhs) && IsNumber(rhs)) {
                switch (Promote(lhs, rhs)) {
                    case TypeCode.Decimal: return Convert.ToDecimal(lhs, Inv) == Convert.ToDecimal(rhs, Inv);
                    case TypeCode.Double: case TypeCode.Single: return ToDouble(lhs) == ToDouble(rhs);
                    default: return ToLong(lhs) == ToLong(rhs);
                }
            }
            if (UserOperator("op_Equality", lhs, rhs, out object r)) return (bool)r;
            return lhs != null && lhs.Equals(rhs);
        }

        public static bool op_Equality(object lhs, object rhs) => EqualityOperator(lhs, rhs);

        // The `in` operator: an element of a list, a key of a dictionary, a part of a string.
        public static bool op_Member(object item, object container) {
            if (container is string s) return item != null && s.Contains(item.ToString());
            if (container is IDictionary d) return item != null && d.Contains(item);
            foreach (object o in GetEnumerable(container))
                if (EqualityOperator(o, item)) return true;
            return false;
        }

        public static string op_Addition(string lhs, string rhs) => lhs + rhs;
        public static string op_Addition(string lhs, object rhs) => lhs + Str(rhs);
        public static string op_Addition(object lhs, string rhs) => Str(lhs) + rhs;

        // Strings concatenate when either side is one; numbers of any boxed types add.
        public static object op_Addition(object lhs, object rhs) {
            if (lhs is string || rhs is string) return Str(lhs) + Str(rhs);
            if (IsNumber(lhs) && IsNumber(rhs)) {
                switch (Promote(lhs, rhs)) {
                    case TypeCode.Decimal: return Convert.ToDecimal(lhs, Inv) + Convert.ToDecimal(rhs, Inv);
                    case TypeCode.Double: return ToDouble(lhs) + ToDouble(rhs);
                    case TypeCode.Single: return (float)ToDouble(lhs) + (float)ToDouble(rhs);
                    case TypeCode.Int64: return unchecked(ToLong(lhs) + ToLong(rhs));
                    default: return unchecked((int)ToLong(lhs) + (int)ToLong(rhs));
                }
            }
            if (UserOperator("op_Addition", lhs, rhs, out object r)) return r;
            throw new InvalidOperationException("Operator + is not defined for " + TypeName(lhs) + " and " + TypeName(rhs));
        }

        // Truth of the script language: null, false, 0, "" and a user type's false are false.
        public static bool ToBool(object value) {
            switch (value) {
                case null: return false;
                case bool b: return b;
                case string s: return s.Length > 0;
                case char c: return c != '\0';
            }
            if (IsNumber(value)) return ToDouble(value) != 0;
            MethodInfo m = Conversion(value.GetType(), value, typeof(bool));
            return m == null || (bool)m.Invoke(null, new[] { value });
        }

        public static object Coerce(object value, Type toType) {
            if (value == null) return toType.IsValueType ? Activator.CreateInstance(toType) : null;
            if (toType.IsInstanceOfType(value)) return value;
            Type plain = Nullable.GetUnderlyingType(toType) ?? toType;
            if (plain == typeof(string)) return Str(value);
            if (plain.IsEnum) return value is string name ? Enum.Parse(plain, name, true) : Enum.ToObject(plain, ToLong(value));
            if ((plain.IsPrimitive || plain == typeof(decimal)) && (value is IConvertible)) {
                if (plain == typeof(bool)) return UnboxBoolean(value);
                if (IsInteger(plain) && (value is float || value is double || value is decimal || value is string))
                    return Convert.ChangeType(ToLong(value), plain, Inv);
                return Convert.ChangeType(value, plain, Inv);
            }
            MethodInfo m = Conversion(value.GetType(), value, toType) ?? Conversion(toType, value, toType);
            if (m != null) return m.Invoke(null, new[] { value });
            if (plain.IsArray && value is IEnumerable items) return new UnityScript.Lang.Array(items).ToBuiltin(plain.GetElementType());
            if (plain == typeof(UnityScript.Lang.Array) && value is IEnumerable e) return new UnityScript.Lang.Array(e);
            throw new InvalidCastException("Cannot convert " + TypeName(value) + " to " + toType.FullName);
        }

        public static int UnboxInt32(object value) => unchecked((int)ToLong(value));
        public static long UnboxInt64(object value) => ToLong(value);
        public static float UnboxSingle(object value) => (float)ToDouble(value);
        public static double UnboxDouble(object value) => ToDouble(value);
        public static string UnboxString(object value) => value == null ? null : Str(value);

        public static bool UnboxBoolean(object value) {
            if (value is string s && bool.TryParse(s.Trim(), out bool b)) return b;
            return ToBool(value);
        }

        // Sets a field or property by name on the object's runtime type (static ones on a Type),
        // the value converted to the member's type.
        public static object SetProperty(object target, string name, object value) {
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (PropertyInfo p in type.GetProperties(flags)) {
                if (p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0) {
                    p.SetValue(instance, Coerce(value, p.PropertyType));
                    return value;
                }
            }
            FieldInfo f = type.GetField(name, flags);
            if (f != null) {
                f.SetValue(instance, Coerce(value, f.FieldType));
                return value;
            }
            if (instance is IDictionary d) {
                d[name] = value;
                return value;
            }
            throw new MissingMemberException(type.FullName, name);
        }

        public static IEnumerable GetEnumerable(object value) {
            if (value == null) return System.Array.Empty<object>();
            if (value is IEnumerable e) return e;
            throw new InvalidCastException(TypeName(value) + " is not enumerable");
        }

        internal static string Str(object value) => value == null ? string.Empty : Convert.ToString(value, Inv);

        static string TypeName(object value) => value == null ? "null" : value.GetType().FullName;

        static bool IsNumber(object value) {
            if (value == null || value is char || value is bool) return false;
            TypeCode code = Type.GetTypeCode(value.GetType());
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        static bool IsInteger(Type type) {
            TypeCode code = Type.GetTypeCode(type);
            return code >= TypeCode.SByte && code <= TypeCode.UInt64;
        }

        static TypeCode Promote(object a, object b) {
            TypeCode x = Type.GetTypeCode(a.GetType()), y = Type.GetTypeCode(b.GetType());
            foreach (TypeCode c in new[] { TypeCode.Decimal, TypeCode.Double, TypeCode.Single })
                if (x == c || y == c) return c;
            if (x >= TypeCode.UInt32 || y >= TypeCode.UInt32) return TypeCode.Int64;
            return TypeCode.Int32;
        }

        static long ToLong(object value) {
            switch (value) {
                case null: return 0;
                case double d: return (long)d;
                case float f: return (long)f;
                case decimal m: return (long)m;
                case bool b: return b ? 1 : 0;
                case string s: return long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out long l) ? l : (long)double.Parse(s, Inv);
                default: return Convert.ToInt64(value, Inv);
            }
        }

        static double ToDouble(object value) {
            if (value is bool b) return b ? 1 : 0;
            return Convert.ToDouble(value, Inv);
        }

        // A user-defined operator (op_Equality, op_Addition) of either side's type.
        static bool UserOperator(string name, object lhs, object rhs, out object result) {
            foreach (object side in new[] { lhs, rhs }) {
                if (side == null) continue;
                foreach (MethodInfo m in Statics(side.GetType())) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && ps.Length == 2 && Fits(ps[0].ParameterType, lhs) && Fits(ps[1].ParameterType, rhs)) {
                        result = m.Invoke(null, new[] { lhs, rhs });
                        return true;
                    }
                }
            }
            result = null;
            return false;
        }

        static readonly ConcurrentDictionary<Type, MethodInfo[]> statics = new ConcurrentDictionary<Type, MethodInfo[]>();

        static MethodInfo[] Statics(Type type) =>
            statics.GetOrAdd(type, t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy));

        static bool Fits(Type type, object value) => value == null ? !type.IsValueType : type.IsInstanceOfType(value);

        // A user-defined implicit or explicit conversion, declared on `owner`, from value to `to`.
        static MethodInfo Conversion(Type owner, object value, Type to) {
            foreach (MethodInfo m in Statics(owner)) {
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && to.IsAssignableFrom(m.ReturnType)) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && Fits(ps[0].ParameterType, value)) return m;
                }
            }
            return null;
        }
    }
}
