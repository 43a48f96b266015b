/// <summary>
/// NetworkManager.OnNetworkSendPacket: a packet has gone out; userData is the name it was sent with.
/// </summary>
public delegate void NetworkSendPacketHandler(object userData);
