/*
 * Wraps one IPv4 socket that Create builds as TCP or UDP, and Create must run before any connect,
 * send or receive call. Connecting, sending and receiving each have an asynchronous form that
 * hands the caller's callback the socket, or for receives a StateObject, as its AsyncState. The
 * caller's callback then finishes the operation itself. recv and send block instead. Every
 * SocketException is caught, and none reaches the caller. The connection flag is static and shared
 * by all instances, and only SetConnect and the constructor write it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;



/// <summary>
/// One is created per AsynRecv call and reaches the receive callback as AsyncState. It carries the
/// socket to call EndReceive on and the buffer the bytes land in.
/// </summary>
public class StateObject
{
    // Size of receive buffer.
    public const int BufferSize = 1024;
    // Receive buffer.
    public Socket workSocket = null;
    public byte[] buffer = new byte[BufferSize];
    // Received data string.
    public StringBuilder sb = new StringBuilder();

}

public class SocketBase
{
    private Socket m_Socket = null;
    private string m_ServerIP;
    private int m_Port;
    private IPAddress m_ipAdress;
    private SOCKET_TYPE m_SocketType;
    private static Exception m_Socketexception;

    /// <summary>
    /// Because this is static, constructing any new SocketBase resets the flag to false for every
    /// existing instance.
    /// </summary>
    private static bool m_IsConnect;

    ////////////////////////////////////////////
    public SocketBase()
    {
        m_Socket = null;
        m_ServerIP = string.Empty;
        m_Port = -1;
        m_ipAdress = null;

        m_IsConnect = false;
        m_SocketType = SOCKET_TYPE.UNKNOWN;
    }
    ////////////////////////////////////////////
    /// 创建Socket端口
    public bool Create(int iType)
    {
        // A second Create closes the previous socket with a zero timeout, so one instance never
        // holds two sockets.
        if (m_Socket != null)
        {
            m_Socket.Close(0);
            m_Socket = null;
        }
        // Any type value other than TCPSOCKET, UNKNOWN included, yields a UDP socket, and that
        // value is stored as given.
        if (iType == (int)(SOCKET_TYPE.TCPSOCKET))
        {
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }
        else
        {
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }
        if (m_Socket == null)
        {
            return false;
        }
        m_SocketType = (SOCKET_TYPE)iType;
        return true;
    }

    //设置连接状态
    public void SetConnect(bool bConnect)
    {
        m_IsConnect = bConnect;
    }

    public bool AsynConnect(string ip, int port, AsyncCallback callback)
    {
        m_ServerIP = ip;
        // A malformed ip makes IPAddress.Parse throw FormatException, which is not caught here.
        // BeginConnect itself uses the string.
        m_ipAdress = IPAddress.Parse(m_ServerIP);
        m_Port = port;
        // UDP and UNKNOWN connect nothing and still return true. Only a SocketException from
        // BeginConnect gives false.
        switch (m_SocketType)
        {
            // udp
            case SOCKET_TYPE.UDPSOCKET:
                {

                }
                break;
            // tcp
            case SOCKET_TYPE.TCPSOCKET:
                {
                    try
                    {
                        m_Socket.BeginConnect(m_ServerIP, m_Port, callback, m_Socket);
                    }
                    catch (SocketException )
                    {
                        return false;
                    }
                }
                break;
        }
        return true;
    }

    public void EndConnect()
    {
    }

    public void AsynSend(byte[] msg, AsyncCallback callBack)
    {
        try
        {
            // The callback gets the socket as AsyncState and must call EndSend. Failures here are
            // dropped silently.
            m_Socket.BeginSend(msg, 0, msg.Length, SocketFlags.None, callBack, m_Socket);
        }
        catch (SocketException )
        {
        }
    }

    //接收异步消息
    public void AsynRecv(AsyncCallback callBack)
    {
        try
        {
            StateObject state = new StateObject();
            state.workSocket = m_Socket;
            // Each call reads at most 1024 bytes into a new buffer. The callback must cast
            // AsyncState to StateObject and call EndReceive on workSocket.
            m_Socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, callBack, state);
        }
        catch (SocketException )
        {
        }
    }

    public string recv()
    {
        string sText;
        Byte[] sut = new Byte[1024];
        int iLen = 0;
        try
        {
            // This blocks until data arrives. A peer that closes gives iLen 0, so the empty string
            // means either closure or a socket error.
            iLen = m_Socket.Receive(sut, sut.Length, 0);
            sText = Encoding.UTF8.GetString(sut, 0, iLen);
        }
        catch (SocketException )
        {
            return string.Empty;
        }
        return sText;

    }

    public void send(byte[] msg)
    {
        try
        {
            m_Socket.Send(msg);
        }
        catch (SocketException )
        {
        }
    }

    //判断是否连接
    public bool IsSocketConnected()
    {
        bool is_connected = true;
        // The probe is a zero-byte non-blocking send. A send that would block still counts as
        // connected, and any other SocketException (a reset, a shutdown) reports disconnected.
        bool blockingState = m_Socket.Blocking;
        try
        {
            byte[] tmp = new byte[1];
            m_Socket.Blocking = false;
            // A zero-length send puts nothing on the wire, but it still raises the socket's
            // pending error, if there is one.
            int iLen = m_Socket.Send(tmp, 0, 0);
            is_connected = true;
        }
        catch (SocketException e)
        {
            if (e.SocketErrorCode == SocketError.WouldBlock)
            {
                is_connected = true;
            }
            else
            {
                is_connected = false;
            }        
        }
        finally
        {
            m_Socket.Blocking = blockingState;
        }
        return is_connected;
    }

    //关闭Socket
    public void Close()
    {
        // Close can safely be called twice. After it, Create must run again before any other call.
        if (m_Socket != null)
        {
            m_Socket.Close(0);
            m_Socket = null;
        }
    }

}
