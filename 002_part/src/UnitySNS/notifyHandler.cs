namespace UnitySNS
{
	/// <summary>
	/// (HashObject): the server's answer to a request.
	/// </summary>
	public delegate void notifyHandler(HashObject result);
}
