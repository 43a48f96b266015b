// The game's socket to the chat and system servers.
//
// Wire format (both ways, over one TCP connection):
//   frame  = length (4 bytes, unsigned, big-endian: the number of bytes that follow)
//            + envelope (that many bytes)
//   envelope = a protobuf PBPacket (taldaria/Protobuf.cs): field 1 Opcode (varint), field 2 Data
//            (length-delimited: the packet's own protobuf body), field 3 source (varint, left out
//            when 0).
// Opcodes: 8001 signup, 8002 heartbeat (empty body, sent by the client every HEARTBEAT_INTERVAL
// seconds and answered by the server with a heartbeat), 8003 rename, 8004 error, 8005 chat,
// 8006 event response, 8007 message push.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Connects, sends packets and hands the packets it receives to the handler registered for their
/// opcode. The socket's callbacks run on other threads: they only queue what happened, and Update
/// (called by the game every frame) raises the events and runs the handlers on the game's thread.
/// While connected, Update sends a heartbeat every HEARTBEAT_INTERVAL seconds; each heartbeat time
/// that comes with nothing received since the last heartbeat counts as a miss and raises
/// OnNetworkMissHeartBeat with the number of misses in a row.
/// </summary>
public class NetworkManager
{
	public const float HEARTBEAT_INTERVAL = 10f;

	private static NetworkManager _instance;

	public static NetworkManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NetworkManager();
			}
			return _instance;
		}
	}

	public event NetworkConnectedHandler OnNetworkConnected;

	public event NetworkSendPacketHandler OnNetworkSendPacket;

	public event NetworkMissHeartBeatHandler OnNetworkMissHeartBeat;

	public event NetworkErrorHandler OnNetworkError;

	private SocketBase m_Socket;

	private int m_SendBufSize;

	private byte[] m_RecvBuffer = new byte[0];

	private int m_RecvLength;

	/// <summary>
	/// Counts the sockets made by Create; callbacks of an older socket (one closed meanwhile) are
	/// dropped.
	/// </summary>
	private int m_Session;

	private volatile bool m_Connected;

	private Dictionary<int, IPacketHandler> m_Handlers = new Dictionary<int, IPacketHandler>();

	/// <summary>
	/// What the socket's threads report, for Update to act on in order.
	/// </summary>
	private Queue<Action> m_Pending = new Queue<Action>();

	private float m_LastHeartBeat;

	private bool m_Answered;

	private int m_MissCount;

	public NetworkManager()
	{
		RegisterHandler(new HeartBeatHandler());
	}

	public bool Connected
	{
		get { return m_Connected; }
	}

	/// <summary>
	/// Makes a new TCP socket; a packet to send may take up to sendBuf bytes on the wire, and up to
	/// recvBuf received bytes wait for the rest of their packet.
	/// </summary>
	public void Create(int sendBuf, int recvBuf)
	{
		lock (m_Pending)
		{
			m_Session++;
			m_Pending.Clear();
		}
		m_Socket = new SocketBase();
		m_Socket.Create((int)SOCKET_TYPE.TCPSOCKET);
		m_SendBufSize = sendBuf;
		m_RecvBuffer = new byte[recvBuf];
		m_RecvLength = 0;
		m_Connected = false;
	}

	/// <summary>
	/// Starts connecting; OnNetworkConnected or OnNetworkError follows in a later Update.
	/// </summary>
	public void Connect(string ip, int port)
	{
		int session = m_Session;
		SocketBase socket = m_Socket;
		if (!socket.AsynConnect(ip, port, ar => OnConnect(ar, socket, session)))
		{
			RaiseError("Connect", "cannot connect to " + ip + ":" + port);
		}
	}

	/// <summary>
	/// Closes the socket and forgets what it had not delivered yet; Create makes the next one.
	/// </summary>
	public void Close()
	{
		lock (m_Pending)
		{
			m_Session++;
			m_Pending.Clear();
		}
		m_Connected = false;
		m_RecvLength = 0;
		if (m_Socket != null)
		{
			m_Socket.SetConnect(false);
			m_Socket.Close();
		}
	}

	public void RegisterHandler(IPacketHandler handler)
	{
		m_Handlers[handler.Opcode] = handler;
	}

	/// <summary>
	/// Sends the packet; OnNetworkSendPacket gets name once it has gone out. Nothing is sent while
	/// not connected.
	/// </summary>
	public void Send<T>(T packet, string name = null) where T : IPacket
	{
		if (!m_Connected)
		{
			fortress.Global.Log("NetworkManager: not connected, packet " + packet.Opcode + " not sent");
			return;
		}
		byte[] body;
		using (MemoryStream stream = new MemoryStream())
		{
			ProtoBuf.Serializer.Serialize<T>(stream, packet);
			body = stream.ToArray();
		}
		PBPacket envelope = new PBPacket();
		envelope.Opcode = packet.Opcode;
		envelope.Data = body;
		byte[] frame;
		using (MemoryStream stream = new MemoryStream())
		{
			stream.Write(new byte[4], 0, 4);
			ProtoBuf.Serializer.Serialize<PBPacket>(stream, envelope);
			frame = stream.ToArray();
		}
		if (frame.Length > m_SendBufSize)
		{
			RaiseError("Send", "packet " + packet.Opcode + " of " + frame.Length + " bytes is larger than the send buffer");
			return;
		}
		WriteLength(frame, frame.Length - 4);
		int session = m_Session;
		m_Socket.AsynSend(frame, ar => OnSent(ar, name, session));
	}

	/// <summary>
	/// Raises the events and runs the handlers for what the socket received since the last call,
	/// then keeps the heartbeat going.
	/// </summary>
	public void Update()
	{
		while (true)
		{
			Action next;
			lock (m_Pending)
			{
				if (m_Pending.Count == 0)
				{
					break;
				}
				next = m_Pending.Dequeue();
			}
			next();
		}
		if (!m_Connected)
		{
			return;
		}
		float now = Time.realtimeSinceStartup;
		if (now - m_LastHeartBeat < HEARTBEAT_INTERVAL)
		{
			return;
		}
		m_LastHeartBeat = now;
		if (!m_Answered)
		{
			m_MissCount++;
			if (OnNetworkMissHeartBeat != null)
			{
				OnNetworkMissHeartBeat(m_MissCount);
			}
		}
		m_Answered = false;
		if (m_Connected)
		{
			Send<PBHeartBeat>(new PBHeartBeat());
		}
	}

	public static T GetPacket<T>(byte[] bytes)
	{
		using (MemoryStream stream = new MemoryStream(bytes))
		{
			return ProtoBuf.Serializer.Deserialize<T>(stream);
		}
	}

	private void OnConnect(IAsyncResult ar, SocketBase socket, int session)
	{
		try
		{
			((Socket)ar.AsyncState).EndConnect(ar);
		}
		catch (Exception e)
		{
			Post(session, () => RaiseError("Connect", e.Message));
			return;
		}
		Post(session, () =>
		{
			m_Connected = true;
			socket.SetConnect(true);
			m_LastHeartBeat = Time.realtimeSinceStartup;
			m_Answered = true;
			m_MissCount = 0;
			if (OnNetworkConnected != null)
			{
				OnNetworkConnected(null);
			}
		});
		Receive(socket, session);
	}

	private void OnSent(IAsyncResult ar, string name, int session)
	{
		try
		{
			((Socket)ar.AsyncState).EndSend(ar);
		}
		catch (Exception e)
		{
			Post(session, () => RaiseError("Send", e.Message));
			return;
		}
		Post(session, () =>
		{
			if (OnNetworkSendPacket != null)
			{
				OnNetworkSendPacket(name);
			}
		});
	}

	private void OnRecv(IAsyncResult ar, SocketBase socket, int session)
	{
		StateObject state = (StateObject)ar.AsyncState;
		int count;
		try
		{
			count = state.workSocket.EndReceive(ar);
		}
		catch (Exception e)
		{
			Post(session, () => RaiseError("Recv", e.Message));
			return;
		}
		if (count == 0)
		{
			Post(session, () => RaiseError("Recv", "the server closed the connection"));
			return;
		}
		// The bytes go into the receive buffer on the game's thread, in the order they came,
		// since Update runs the queue in order.
		byte[] bytes = new byte[count];
		Buffer.BlockCopy(state.buffer, 0, bytes, 0, count);
		Post(session, () => Received(bytes));
		Receive(socket, session);
	}

	/// <summary>
	/// Waits for the next bytes. The socket may have been closed by the game's thread meanwhile
	/// (SocketBase then holds no socket): that ends the wait, and Post drops the closed session's
	/// error.
	/// </summary>
	private void Receive(SocketBase socket, int session)
	{
		try
		{
			socket.AsynRecv(r => OnRecv(r, socket, session));
		}
		catch (Exception e)
		{
			Post(session, () => RaiseError("Recv", e.Message));
		}
	}

	/// <summary>
	/// Adds received bytes to the receive buffer and hands each whole packet in it to its handler.
	/// </summary>
	private void Received(byte[] bytes)
	{
		if (m_RecvLength + bytes.Length > m_RecvBuffer.Length)
		{
			RaiseError("Recv", "a packet is larger than the receive buffer");
			return;
		}
		Buffer.BlockCopy(bytes, 0, m_RecvBuffer, m_RecvLength, bytes.Length);
		m_RecvLength += bytes.Length;
		int start = 0;
		while (m_Connected && m_RecvLength - start >= 4)
		{
			int length = ReadLength(m_RecvBuffer, start);
			if (m_RecvLength - start - 4 < length)
			{
				break;
			}
			byte[] envelopeBytes = new byte[length];
			Buffer.BlockCopy(m_RecvBuffer, start + 4, envelopeBytes, 0, length);
			start += 4 + length;
			PBPacket envelope = GetPacket<PBPacket>(envelopeBytes);
			m_Answered = true;
			m_MissCount = 0;
			IPacketHandler handler;
			if (m_Handlers.TryGetValue(envelope.Opcode, out handler))
			{
				handler.Handle(envelope.Data ?? new byte[0]);
			}
			else
			{
				fortress.Global.Log("NetworkManager: no handler for packet " + envelope.Opcode);
			}
		}
		if (!m_Connected)
		{
			return;
		}
		Buffer.BlockCopy(m_RecvBuffer, start, m_RecvBuffer, 0, m_RecvLength - start);
		m_RecvLength -= start;
	}

	/// <summary>
	/// The connection is lost on an error: Connected turns false before OnNetworkError is raised.
	/// </summary>
	private void RaiseError(string from, string errorMessage)
	{
		m_Connected = false;
		if (OnNetworkError != null)
		{
			OnNetworkError(from, errorMessage);
		}
	}

	private void Post(int session, Action action)
	{
		lock (m_Pending)
		{
			if (session == m_Session)
			{
				m_Pending.Enqueue(action);
			}
		}
	}

	private static void WriteLength(byte[] buffer, int length)
	{
		buffer[0] = (byte)(length >> 24);
		buffer[1] = (byte)(length >> 16);
		buffer[2] = (byte)(length >> 8);
		buffer[3] = (byte)length;
	}

	private static int ReadLength(byte[] buffer, int offset)
	{
		return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
	}
}
