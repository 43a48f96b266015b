using System;

/// <summary>
/// (ref HashObject): the server's answer to a request, which the handler may replace.
/// </summary>
public class ACK : CompilerGenerated.Callable
{
	public delegate void Handler(ref HashObject result);

	public ACK(Handler handler) : base(handler) {}
}
