/// <summary>
/// The kind of socket SocketBase makes; SocketBase.Create takes it as an int.
/// </summary>
public enum SOCKET_TYPE
{
    TCPSOCKET,
    UDPSOCKET,
    UNKNOWN
}
