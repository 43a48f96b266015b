/*
 * Static helpers on a serializable subclass of fortress.Global for UnityScript arrays, Hashtables
 * and HashObject trees, plus IMGUI text measuring. Array searches scan by index with Boo
 * RuntimeServices equality and compare a HashObject element by its Value. HashtableToHashObject
 * and MergeHashObject recurse through nested children. Lists built by HashtableToHashObject use
 * keys of ap plus the index, and GetHashValues reads that same key scheme. GUIClipToWidth calls
 * GUICalcWidth repeatedly to find the longest prefix of a string that fits a width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class _Global : fortress.Global
{
	[NonSerialized]
	public static string RELEASE_SERVER_ID;

	/// <summary>
	/// Runs once, before the type is first used; any code can later overwrite the public static
	/// field.
	/// </summary>
	static _Global()
	{
		_Global.RELEASE_SERVER_ID = "product";
	}

	/// <summary>
	/// Elements that are not strings are coerced to string first. caseIgnore goes to the ignoreCase
	/// argument of string.Compare. An empty array gives false.
	/// </summary>
	public static bool IsStrInArray(UnityScript.Lang.Array array, string str, bool caseIgnore)
	{
		for (int i = 0; i < array.length; i++)
		{
			object item = array[i];
			if (!(item is string))
			{
				item = RuntimeServices.Coerce(item, typeof(string));
			}
			if (string.Compare((string)item, str, caseIgnore) == 0)
			{
				return true;
			}
		}
		return false;
	}

	public static UnityScript.Lang.Array GetHashValues(Hashtable inObj)
	{
		UnityScript.Lang.Array values = new UnityScript.Lang.Array();
		// Reads Count entries keyed ap+0, ap+1 and so on. A Count of 3 reads the indices 0 to 2,
		// so keys must run from 0 without gaps.
		for (int i = 0; i < inObj.Count; i++)
		{
			object item = inObj[_Global.ap + i];
			if (!(item is HashObject))
			{
				item = RuntimeServices.Coerce(item, typeof(HashObject));
			}
			HashObject hashObject = (HashObject)item;
			values.Add(hashObject.Value);
		}
		return values;
	}

	/// <summary>
	/// A HashObject element matches on its Value, and any other element is compared to v directly.
	/// </summary>
	public static bool IsValueInArray(UnityScript.Lang.Array array, int v)
	{
		HashObject hashObject = null;
		for (int i = 0; i < array.length; i++)
		{
			hashObject = (array[i] as HashObject);
			if (!RuntimeServices.EqualityOperator(hashObject, null))
			{
				if (RuntimeServices.EqualityOperator(hashObject.Value, v))
				{
					return true;
				}
			}
			else if (RuntimeServices.EqualityOperator(array[i], v))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same matching as IsValueInArray and returns the first matching index, or -1.
	/// </summary>
	public static int IsValueIndex(UnityScript.Lang.Array array, int v)
	{
		HashObject hashObject = null;
		for (int i = 0; i < array.length; i++)
		{
			hashObject = (array[i] as HashObject);
			if (!RuntimeServices.EqualityOperator(hashObject, null))
			{
				if (RuntimeServices.EqualityOperator(hashObject.Value, v))
				{
					return i;
				}
			}
			else if (RuntimeServices.EqualityOperator(array[i], v))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Each enumerated item is cast to DictionaryEntry, so src must enumerate as dictionary
	/// entries, as a Hashtable does. Only values are compared, never keys.
	/// </summary>
	public static bool IsValueInObject(object src, int v)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(src);
		while (enumerator.MoveNext())
		{
			DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
			if (RuntimeServices.EqualityOperator(dictionaryEntry.Value, v))
			{
				return true;
			}
		}
		return false;
	}

	public static int MaxValue(UnityScript.Lang.Array array)
	{
		// array[0] seeds the maximum, so the array needs at least one element. For example, [3, 7,
		// 5] gives 7.
		int max = RuntimeServices.UnboxInt32(array[0]);
		for (int i = 1; i < array.length; i++)
		{
			int value = RuntimeServices.UnboxInt32(array[i]);
			if (value > max)
			{
				max = RuntimeServices.UnboxInt32(array[i]);
			}
		}
		return max;
	}

	public static int indexOfValueInArray(UnityScript.Lang.Array array, int v)
	{
		HashObject hashObject = null;
		for (int i = 0; i < array.length; i++)
		{
			hashObject = (array[i] as HashObject);
			if (!RuntimeServices.EqualityOperator(hashObject, null))
			{
				if (RuntimeServices.EqualityOperator(hashObject.Value, v))
				{
					return i;
				}
			}
			else if (RuntimeServices.EqualityOperator(array[i], v))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Unlike the int overload, HashObject elements are not unwrapped here.
	/// </summary>
	public static bool IsValueInArray(UnityScript.Lang.Array array, object v)
	{
		for (int i = 0; i < array.length; i++)
		{
			if (RuntimeServices.EqualityOperator(array[i], v))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Maps each element through func, keeping the same length and order.
	/// </summary>
	public static UnityScript.Lang.Array CollectArray(UnityScript.Lang.Array array, Boo.Lang.ICallable func)
	{
		UnityScript.Lang.Array result = new UnityScript.Lang.Array();
		for (int i = 0; i < array.length; i++)
		{
			result.Add(func.Call(new object[]
			{
				array[i]
			}));
		}
		return result;
	}

	/// <summary>
	/// func's result is turned into a bool by ToBool, and elements that pass keep their order.
	/// </summary>
	public static UnityScript.Lang.Array SelectArray(UnityScript.Lang.Array array, Boo.Lang.ICallable func)
	{
		UnityScript.Lang.Array result = new UnityScript.Lang.Array();
		for (int i = 0; i < array.length; i++)
		{
			if (RuntimeServices.ToBool(func.Call(new object[]
			{
				array[i]
			})))
			{
				result.Add(array[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// The link goes before every element except the first, so ["a","b","c"] with "," gives "a,b,c"
	/// and an empty array gives "". op_Addition handles elements that are not strings.
	/// </summary>
	public static string joinArray2Str(UnityScript.Lang.Array arr, string link)
	{
		string joined = string.Empty;
		for (int i = 0; i < arr.length; i++)
		{
			if (i == 0)
			{
				joined = RuntimeServices.op_Addition(joined, arr[i]);
			}
			else
			{
				joined = RuntimeServices.op_Addition(RuntimeServices.op_Addition(joined, link), arr[i]);
			}
		}
		return joined;
	}

	public static void expandArray(UnityScript.Lang.Array list, int len2)
	{
		// Copies elements from the front, including ones pushed earlier in this loop. For example,
		// [a,b] grown to 5 becomes a,b,a,b,a. A list already at len2 or longer is left as it is.
		for (int i = 0; list.length < len2; i++)
		{
			list.push(list[i]);
		}
	}

	/// <summary>
	/// Starts from a copy of oho, so oho itself is not changed, and nho's Value replaces the copy's
	/// Value. Children only in oho are kept. Children in both are merged recursively, and children
	/// only in nho are copied in. Returns null if any copy returns null.
	/// </summary>
	public static HashObject MergeHashObject(HashObject oho, HashObject nho)
	{
		HashObject merged = fortress.Global.CopyHashObject(oho);
		if (RuntimeServices.EqualityOperator(merged, null))
		{
			return null;
		}
		merged.Value = nho.Value;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(nho.Table.Keys);
		while (enumerator.MoveNext())
		{
			object key = enumerator.Current;
			object keyObject = key;
			if (!(key is string))
			{
				keyObject = RuntimeServices.Coerce(keyObject, typeof(string));
			}
			string name = (string)keyObject;
			HashObject child = nho[name];
			if (RuntimeServices.EqualityOperator(child, null))
			{
				continue;
			}
			if (merged.Table.ContainsKey(key))
			{
				merged[name] = _Global.MergeHashObject(merged[name], nho[name]);
			}
			else
			{
				merged[name] = fortress.Global.CopyHashObject(nho[name]);
				if (RuntimeServices.EqualityOperator(merged[name], null))
				{
					return null;
				}
			}
		}
		return merged;
	}

	public static bool GetBoolean(object obj)
	{
		bool result = default(bool);
		object value = obj;
		// A HashObject is unwrapped to its Value, and null gives false.
		if (obj is HashObject)
		{
			result = RuntimeServices.UnboxBoolean((obj as HashObject).Value);
		}
		else if (RuntimeServices.EqualityOperator(value, null))
		{
			result = false;
		}
		else
		{
			result = RuntimeServices.UnboxBoolean(value);
		}
		return result;
	}

	/// <summary>
	/// Returns the maximum width that CalcMinMaxWidth reports for the content.
	/// </summary>
	public static float GUICalcWidth(GUIStyle Style, GUIContent Content)
	{
		float minWidth;
		float maxWidth;
		Style.CalcMinMaxWidth(Content, out minWidth, out maxWidth);
		return maxWidth;
	}

	public static float GUICalcWidth(GUIStyle Style, string Text)
	{
		float minWidth;
		float maxWidth;
		Style.CalcMinMaxWidth(new GUIContent(Text), out minWidth, out maxWidth);
		return maxWidth;
	}

	public static string GUIClipToWidth(GUIStyle Style, string Text, float Width)
	{
		// Text that already fits is returned unchanged.
		if (Width <= Single.Epsilon || string.IsNullOrEmpty(Text))
		{
			return string.Empty;
		}
		GUIContent content = new GUIContent(Text);
		int fitLength = 0;
		// fitLength and fitWidth track the longest prefix known to fit, starting at 0. overLength
		// and overWidth track the shortest prefix known to be too wide, starting at the full text.
		float fitWidth = 0;
		int overLength = Text.Length;
		float overWidth = _Global.GUICalcWidth(Style, content);
		while (overWidth - Width > Single.Epsilon)
		{
			// Interpolation: the number of characters to drop is in proportion to the extra width.
			// For example, overWidth 120, Width 100, overLength 12 and fitLength 0 give step 2, so
			// the next try is length 10.
			int step = Math.Max(Convert.ToInt32((overWidth - Width) * Convert.ToSingle(overLength - fitLength) / (overWidth - fitWidth)), 1);
			int length = overLength - step;
			// Keeps the next try from repeating a length already known to fit.
			if (length == fitLength)
			{
				length++;
			}
			content.text = Text.Substring(0, length);
			float width = _Global.GUICalcWidth(Style, content);
			if (Math.Abs(width - Width) < Single.Epsilon)
			{
				Text = content.text;
				break;
			}
			if (width < Width)
			{
				fitWidth = width;
				fitLength = length;
			}
			else
			{
				overWidth = width;
				overLength = length;
				Text = content.text;
			}
			// Once the fit and over lengths are next to each other, no length in between is left
			// to try, so the fitting prefix is returned.
			if (fitLength + 1 == overLength)
			{
				Text = content.text;
				if (length == fitLength)
				{
					Text = content.text;
				}
				else
				{
					Text = Text.Substring(0, fitLength);
				}
				break;
			}
		}
		return Text;
	}

	public static HashObject HashtableToHashObject(Hashtable hash)
	{
		// The new HashObject is built from the whole table, and the loop then replaces its nested
		// tables and arrays with converted children.
		HashObject hashObject = new HashObject(hash);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(hash.Keys);
		while (enumerator.MoveNext())
		{
			object key = enumerator.Current;
			if (hash[key] is Hashtable)
			{
				object keyObject = key;
				if (!(key is string))
				{
					keyObject = RuntimeServices.Coerce(keyObject, typeof(string));
				}
				string name = (string)keyObject;
				object value = hash[key];
				if (!(value is Hashtable))
				{
					value = RuntimeServices.Coerce(value, typeof(Hashtable));
				}
				hashObject[name] = _Global.HashtableToHashObject((Hashtable)value);
			}
			else
			{
				// Values that are neither a Hashtable nor an object[] are skipped here.
				if (!(hash[key] is object[]))
				{
					continue;
				}
				HashObject list = new HashObject();
				object[] items = hash[key] as object[];
				for (int i = 0; i < items.Length; i++)
				{
					// Keys are ap plus the element's index, which is the scheme GetHashValues
					// reads back.
					string itemKey = _Global.ap + i;
					object item = items[i];
					if (!(item is Hashtable))
					{
						item = RuntimeServices.Coerce(item, typeof(Hashtable));
					}
					list.Add(itemKey, _Global.HashtableToHashObject((Hashtable)item));
				}
				object keyObject = key;
				if (!(key is string))
				{
					keyObject = RuntimeServices.Coerce(keyObject, typeof(string));
				}
				hashObject[(string)keyObject] = list;
			}
		}
		return hashObject;
	}

	public _Global()
	{
	}
}
