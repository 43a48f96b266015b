using System;

/// <summary>
/// The text a serializable object of the game gives of itself, as the chat shows it (an alliance
/// help request: its city and what it asks for).
/// </summary>
public static class SerializableUtil
{
	public static string ToString(object value)
	{
		return value == null ? string.Empty : value.ToString();
	}
}
