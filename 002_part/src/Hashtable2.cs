using System;
using fortress;

/// <summary>
/// Reads the values of a Hashtable row (numbers, numeric text or null) as Global reads server
/// values.
/// </summary>
[Serializable]
public class Hashtable2
{
	private static Hashtable2 instance;

	public static Hashtable2 Instance()
	{
		if (instance == null)
		{
			instance = new Hashtable2();
		}
		return instance;
	}

	public virtual int INT32(object value)
	{
		return Global.INT32(value);
	}

	public virtual string String(object value)
	{
		return Global.GetString(value);
	}
}
