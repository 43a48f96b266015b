using System;

namespace JasonReflection
{
    /// <summary>
    /// Marks a field or property that JasonConvertHelper fills from the data under the given key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JasonDataAttribute : Attribute
    {
        public JasonDataAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
