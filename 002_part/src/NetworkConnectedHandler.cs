/// <summary>
/// NetworkManager.OnNetworkConnected: the socket has connected.
/// </summary>
public delegate void NetworkConnectedHandler(object userData);
