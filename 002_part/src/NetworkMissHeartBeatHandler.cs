/// <summary>
/// NetworkManager.OnNetworkMissHeartBeat: missCount heartbeats in a row have had no answer.
/// </summary>
public delegate void NetworkMissHeartBeatHandler(int missCount);
