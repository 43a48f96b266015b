using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace JasonReflection
{
    /// <summary>
    /// Fills an object's members marked with JasonData from a server answer (a HashObject), each
    /// from the child under the member's key.
    /// </summary>
    public class JasonConvertHelper
    {
        /// <summary>
        /// Fills the marked members of target from data; a key missing from data leaves its member
        /// as it is. False when there is no data or a value does not fit its member's type.
        /// </summary>
        public static bool ParseToObjectOnce(object target, HashObject data)
        {
            if (target == null || data == null)
            {
                return false;
            }
            try
            {
                Fill(target, data);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("JasonConvertHelper: " + e.Message);
                return false;
            }
            return true;
        }

        private static void Fill(object target, HashObject data)
        {
            Type type = target.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                JasonDataAttribute mark = (JasonDataAttribute)Attribute.GetCustomAttribute(field, typeof(JasonDataAttribute));
                if (mark != null && data[mark.Key] != null)
                {
                    field.SetValue(target, Convert(data[mark.Key], field.FieldType));
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                JasonDataAttribute mark = (JasonDataAttribute)Attribute.GetCustomAttribute(property, typeof(JasonDataAttribute));
                if (mark != null && data[mark.Key] != null)
                {
                    property.SetValue(target, Convert(data[mark.Key], property.PropertyType), null);
                }
            }
        }

        /// <summary>
        /// A value becomes the member's simple type; a table becomes a dictionary (by key), a list
        /// or array (from the array keys "a0", "a1"...), text (its JSON) or an object whose marked
        /// members are filled in turn.
        /// </summary>
        private static object Convert(HashObject node, Type type)
        {
            if (type == typeof(string))
            {
                return node.ToString();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, System.Convert.ToInt64(node.Value, CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(node.Value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] args = type.GetGenericArguments();
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in node.Table)
                {
                    object key = Convert(new HashObject(entry.Key), args[0]);
                    dictionary[key] = Convert((HashObject)entry.Value, args[1]);
                }
                return dictionary;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                for (int i = 0; node[fortress.Global.ap + i] != null; i++)
                {
                    items.Add(Convert(node[fortress.Global.ap + i], itemType));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(itemType, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                }
                return items;
            }
            object result = Activator.CreateInstance(type);
            Fill(result, node);
            return result;
        }
    }
}
