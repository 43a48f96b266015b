/*
 * Wraps a HashObject tree and reads values from it by dot-separated key paths, converting them
 * with the Global helpers. Subclasses override itemVOCreater so that getList can turn a list of
 * raw entries into typed child objects, each filled through mergeDataFrom.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using fortress;

[Serializable]
public class FTEBaseVO
{
	public HashObject rawData;

	public virtual int getInt(string keyPath)
	{
		return Global.INT32(getValue(keyPath));
	}

	public virtual long getLong(string keyPath)
	{
		return Global.INT64(getValue(keyPath));
	}

	public virtual float getFloat(string keyPath)
	{
		return Global.FLOAT(getValue(keyPath));
	}

	public virtual string getString(string keyPath)
	{
		object value = getValue(keyPath);
		// A falsy value yields null. Otherwise a HashObject contributes its Value, and any other
		// value is joined with an empty string to form the text.
		return !RuntimeServices.ToBool(value) ? null : (!(value is HashObject) ? value + string.Empty : (value as HashObject).Value + string.Empty);
	}

	[DuckTyped]
	public virtual object getValue(string keyPath)
	{
		return getValue(rawData, keyPath);
	}

	[DuckTyped]
	protected virtual object getValue(HashObject data, string keyPath)
	{
		// Each segment descends one level, so "a.b" reads data["a"]["b"]. A missing level stops
		// the walk, and the method returns null rather than throwing.
		UnityScript.Lang.Array segments = keyPath.Split(new char[1]
		{
			'.'
		});
		HashObject hashObject = data;
		int length = segments.length;
		int index = 0;
		string segment = null;
		for (index = 0; index < length; index++)
		{
			object segmentValue = segments[index];
			if (!(segmentValue is string))
			{
				segmentValue = RuntimeServices.Coerce(segmentValue, typeof(string));
			}
			segment = (string)segmentValue;
			if (!RuntimeServices.EqualityOperator(hashObject, null))
			{
				hashObject = hashObject[segment];
			}
			if (RuntimeServices.EqualityOperator(hashObject, null))
			{
				break;
			}
		}
		return (!RuntimeServices.EqualityOperator(hashObject, null)) ? (hashObject.Value) : null;
	}

	public virtual UnityScript.Lang.Array parseArray(string key)
	{
		// Unlike getList, this returns an empty array, not null, when the key has no values.
		object[] objectValues = Global.GetObjectValues(rawData[key]);
		UnityScript.Lang.Array values = new UnityScript.Lang.Array();
		if (objectValues != null)
		{
			for (int i = 0; i < objectValues.Length; i++)
			{
				values.push(objectValues[i]);
			}
		}
		return values;
	}

	public virtual UnityScript.Lang.Array getList(string key)
	{
		// Returns null when the key has no values. The base itemVOCreater returns null, so every
		// entry is skipped and an empty array results unless a subclass overrides it.
		UnityScript.Lang.Array values = (UnityScript.Lang.Array)Global.GetObjectValues(rawData[key]);
		UnityScript.Lang.Array result = null;
		if (values != null)
		{
			FTEBaseVO item = null;
			result = new UnityScript.Lang.Array();
			for (int i = 0; i < values.length; i++)
			{
				item = itemVOCreater(key);
				if (item == null)
				{
					continue;
				}
				item.mergeDataFrom(values[i]);
				result.push(item);
			}
		}
		return result;
	}

	public virtual FTEBaseVO itemVOCreater(string key)
	{
		return null;
	}

	/// <summary>
	/// Replaces rather than merges: rawData becomes the source cast to HashObject, or null if the
	/// source is another type.
	/// </summary>
	public virtual void mergeDataFrom(object src)
	{
		rawData = src as HashObject;
	}

	public virtual UnityScript.Lang.Array getIntArrayFromString(string str, char split)
	{
		UnityScript.Lang.Array parts = str.Split(new char[1]
		{
			split
		});
		int number = default(int);
		UnityScript.Lang.Array result = new UnityScript.Lang.Array();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(parts);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is string))
			{
				current = RuntimeServices.Coerce(current, typeof(string));
			}
			string part = (string)current;
			// Blank parts are skipped, so "1,,2" split on ',' gives [1, 2].
			if (part == null || part.Trim().Length == 0)
			{
				continue;
			}
			number = Global.INT32(part);
			UnityRuntimeServices.Update(enumerator, part);
			result.push(number);
		}
		return result;
	}
}
