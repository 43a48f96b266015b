/*
 * Base class for cheat commands that read or write a non-public instance field, found by name on a
 * given type through reflection. The setter parses text into the field's type, which may only be
 * int, float or double.
 */
using System;
using System.Reflection;

namespace fortress.Cheat
{
	public abstract class AccessValueByReflectionCommand : IChatCheatCommand
	{
		protected AccessValueByReflectionCommand ()
		{
			
		}
		
		protected object GetNonPublicValue(object instance, Type objType, string fieldName)
		{
			// Public fields are not found with these flags. A missing field and a field holding
			// null both return null.
			FieldInfo fieldInfo = objType.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
			if(fieldInfo != null)
			{
				return fieldInfo.GetValue(instance);
			}
			return null;
		}
		
		protected bool SetNonPublicValue(object instance, Type objType, string fieldName, string fieldValue)
		{
			FieldInfo fieldInfo = objType.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
			if(fieldInfo != null)
			{
				object value = null;
				
				// Any other field type leaves value null, so nothing is written and false is
				// returned. Convert throws FormatException on text that isn't numeric.
				if(fieldInfo.FieldType == typeof(int))
				{
					value = Convert.ToInt32(fieldValue);
				}
				else if(fieldInfo.FieldType == typeof(float))
				{
					value = Convert.ToSingle(fieldValue);
				}
				else if(fieldInfo.FieldType == typeof(double))
				{
					value = Convert.ToDouble(fieldValue);
				}
				
				if(value != null)
				{
					fieldInfo.SetValue(instance, value);
					return true;
				}
			}
			return false;
		}
		#region IChatCheatCommand implementation
		public abstract string Excute (string arguments);
		#endregion
	}

}
