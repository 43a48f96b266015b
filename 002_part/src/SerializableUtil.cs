/// <summary>
/// Turns a serializable message object (an AllianceRequest) into the text a chat line carries: the
/// object's own text form, the same line the chat shows for such a request from the server.
/// </summary>
public static class SerializableUtil
{
	public static string ToString(object obj)
	{
		return obj == null ? string.Empty : obj.ToString();
	}
}
