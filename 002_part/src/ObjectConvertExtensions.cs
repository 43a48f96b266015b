using System;

/// <summary>
/// The script code's conversions of any value (a HashObject's value, numeric text, a number) to a
/// whole number, as fortress.Global reads server values: value.INT32(), value.INT64().
/// </summary>
public static class ObjectConvertExtensions
{
	public static int INT32(this object value)
	{
		return fortress.Global.INT32(value);
	}

	public static long INT64(this object value)
	{
		return fortress.Global.INT64(value);
	}
}
