using System;
using System.Collections;
using System.Text;
using UnityScript.Lang;

/// <summary>
/// The tree of a server answer: a value, or a table of child HashObjects by key. A JSON array is
/// a table keyed by the array-key prefix and the index ("a0", "a1"...). A missing key reads as
/// null.
/// </summary>
[Serializable]
public class HashObject
{
	private Hashtable table = new Hashtable();

	private object value;

	public HashObject()
	{
	}

	/// <summary>
	/// A Hashtable gives one child per entry (a HashObject entry is kept, any other value is
	/// wrapped); anything else becomes the value.
	/// </summary>
	public HashObject(object v)
	{
		Hashtable hash = v as Hashtable;
		if (hash == null)
		{
			value = v;
			return;
		}
		foreach (DictionaryEntry entry in hash)
		{
			HashObject child = entry.Value as HashObject;
			table[entry.Key.ToString()] = child != null ? child : new HashObject(entry.Value);
		}
	}

	public Hashtable Table
	{
		get { return table; }
	}

	public object Value
	{
		get { return value; }
		set { this.value = value; }
	}

	public HashObject this[string key]
	{
		get { return key == null ? null : table[key] as HashObject; }
		set
		{
			if (value == null)
			{
				table.Remove(key);
			}
			else
			{
				table[key] = value;
			}
		}
	}

	public UnityScript.Lang.Array Keys
	{
		get { return new UnityScript.Lang.Array((IEnumerable)table.Keys); }
	}

	/// <summary>No value and no children.</summary>
	public bool IsEmpty
	{
		get { return value == null && table.Count == 0; }
	}

	public virtual UnityScript.Lang.Array GetObjectKeys()
	{
		return Keys;
	}

	public virtual object[] GetObjectValues()
	{
		return fortress.Global.GetObjectValues(this);
	}

	// value.INT32() and value.INT64() are the script code's conversions (ObjectConvertExtensions),
	// which read a missing value (null) as 0.

	public virtual void Add(string key, HashObject child)
	{
		this[key] = child;
	}

	/// <summary>
	/// Keeps a value of the client's own (not read from the server) under the key as it is; the
	/// table gives it back (Table[key]), the indexer does not.
	/// </summary>
	public virtual void Add(string key, object value)
	{
		table[key] = value;
	}

	public virtual void Remove(string key)
	{
		table.Remove(key);
	}

	public virtual bool Contains(string key)
	{
		return table.ContainsKey(key);
	}

	/// <summary>A script's test of the node: a table with entries, or a true value.</summary>
	public static explicit operator bool(HashObject ho)
	{
		return ho != null && (ho.table.Count > 0 || Boo.Lang.Runtime.RuntimeServices.ToBool(ho.value));
	}

	/// <summary>The value as text, or the table as JSON.</summary>
	public override string ToString()
	{
		if (table.Count == 0)
		{
			return value == null ? string.Empty : value.ToString();
		}
		StringBuilder sb = new StringBuilder("{");
		foreach (DictionaryEntry entry in table)
		{
			if (sb.Length > 1)
			{
				sb.Append(",");
			}
			HashObject child = (HashObject)entry.Value;
			sb.Append(JSONParse.Quote(entry.Key.ToString())).Append(":");
			if (child.table.Count > 0)
			{
				sb.Append(child.ToString());
			}
			else
			{
				sb.Append(child.value is string ? JSONParse.Quote((string)child.value) : child.value is bool ? child.value.ToString().ToLower() : child.value == null ? "null" : child.value.ToString());
			}
		}
		return sb.Append("}").ToString();
	}
}
