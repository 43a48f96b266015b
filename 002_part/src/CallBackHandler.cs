/// <summary>
/// (HashObject): the server's answer to a request.
/// </summary>
public delegate void CallBackHandler(HashObject result);
