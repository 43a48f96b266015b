/// <summary>
/// NetworkManager.OnNetworkError: the socket failed in the step named by from ("Connect", "Send",
/// "Recv").
/// </summary>
public delegate void NetworkErrorHandler(string from, string errorMessage);
