// Stand-in for the game server's socket side (the chat and system sockets that the client's
// NetworkManager connects to): not the real server, a small listener on 127.0.0.1 that speaks the
// client's wire format. Each packet, both ways, is a 4-byte big-endian length of what follows,
// then a protobuf PBPacket: field 1 Opcode (varint), field 2 Data (bytes: the packet's protobuf
// body), field 3 source (varint, may be absent). It answers:
//   8001 signup    - remembers the connection's player (playerid, nick, realmid, alliance id);
//                    nothing is sent back (the client has no handler for an answer).
//   8002 heartbeat - sends a heartbeat back (opcode 8002, empty body).
//   8005 chat      - sends the chat packet, unchanged, to each other signed-up connection it is
//                    for: a whisper (receiverid not 0) to the receiver, an alliance line (channelid
//                    not 0) to the members of that alliance, any other line to everyone. The sender
//                    shows its own line as it sends it; only an alliance boss's invite (its last
//                    extattr "alliance_boss") comes back to it too, as the client shows it then.
// Other packets are ignored. The few protobuf fields it reads and writes are coded by hand.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer {
    public class SocketServer {
        const int Signup = 8001, HeartBeat = 8002, Chat = 8005;

        /// <summary>A connected client, and the player it signed up as.</summary>
        class Connection {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public bool SignedUp;
            public int PlayerId, RealmId, AllianceId;
            public string Nick = string.Empty;
        }

        readonly TcpListener listener;
        readonly List<Connection> connections = new List<Connection>();

        public SocketServer(int port) {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The port it listens on (the one the system gave, where it was made with port 0).</summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Listens on 127.0.0.1:port; connections are accepted and served on background threads.</summary>
        public void Start() {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void Stop() {
            listener.Stop();
            lock (connections) {
                foreach (Connection c in connections)
                    c.Tcp.Close();
                connections.Clear();
            }
        }

        void Accept() {
            while (true) {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); } catch (Exception) { return; }
                var connection = new Connection { Tcp = tcp, Stream = tcp.GetStream() };
                lock (connections)
                    connections.Add(connection);
                new Thread(() => Serve(connection)) { IsBackground = true }.Start();
            }
        }

        void Serve(Connection connection) {
            try {
                byte[] frame;
                while ((frame = ReadFrame(connection.Stream)) != null) {
                    var envelope = Fields(frame);
                    int opcode = (int)Varint(envelope, 1);
                    byte[] data = Bytes(envelope, 2) ?? new byte[0];
                    switch (opcode) {
                        case Signup:
                            var signup = Fields(data);
                            lock (connections) {
                                connection.PlayerId = (int)Varint(signup, 1);
                                connection.Nick = Encoding.UTF8.GetString(Bytes(signup, 2) ?? new byte[0]);
                                connection.RealmId = (int)Varint(signup, 3);
                                connection.AllianceId = (int)Varint(signup, 4);
                                connection.SignedUp = true;
                            }
                            Console.WriteLine("socket: player " + connection.PlayerId + " (" + connection.Nick + ") signed up");
                            break;
                        case HeartBeat:
                            Send(connection, HeartBeat, new byte[0]);
                            break;
                        case Chat:
                            Relay(connection, data);
                            break;
                    }
                }
            } catch (IOException) {
            } catch (ObjectDisposedException) {
            } catch (Exception e) {
                Console.WriteLine("socket: dropped a connection on a bad packet: " + e.Message);
            } finally {
                lock (connections)
                    connections.Remove(connection);
                connection.Tcp.Close();
            }
        }

        /// <summary>Sends a chat packet to the signed-up connections it is for.</summary>
        void Relay(Connection sender, byte[] chat) {
            var fields = Fields(chat);
            int channelId = (int)Varint(fields, 5);
            int receiverId = (int)Varint(fields, 6);
            bool echo = Encoding.UTF8.GetString(Bytes(Fields(Bytes(fields, 7) ?? new byte[0]), 2) ?? new byte[0]) == "alliance_boss";
            var to = new List<Connection>();
            lock (connections) {
                foreach (Connection c in connections) {
                    if (c == sender ? echo : c.SignedUp && (receiverId != 0 ? c.PlayerId == receiverId
                        : channelId == 0 || c.AllianceId == channelId))
                        to.Add(c);
                }
            }
            foreach (Connection c in to)
                Send(c, Chat, chat);
        }

        /// <summary>Writes one packet; a connection that has gone is left to its own thread to drop.</summary>
        static void Send(Connection connection, int opcode, byte[] data) {
            var envelope = new MemoryStream();
            envelope.WriteByte(1 << 3 | 0);
            WriteVarint(envelope, (ulong)(long)opcode);
            envelope.WriteByte(2 << 3 | 2);
            WriteVarint(envelope, (ulong)data.Length);
            envelope.Write(data, 0, data.Length);
            int length = (int)envelope.Length;
            var frame = new byte[4 + length];
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            Array.Copy(envelope.ToArray(), 0, frame, 4, length);
            lock (connection) {
                try { connection.Stream.Write(frame, 0, frame.Length); } catch (Exception) { }
            }
        }

        /// <summary>The next packet's envelope, or null when the client has closed the connection.</summary>
        static byte[] ReadFrame(Stream stream) {
            byte[] head = ReadExactly(stream, 4);
            if (head == null)
                return null;
            int length = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
            return ReadExactly(stream, length);
        }

        static byte[] ReadExactly(Stream stream, int count) {
            var buffer = new byte[count];
            int read = 0;
            while (read < count) {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// A protobuf message's fields by number: a varint field as its ulong, a length-delimited one
        /// as its bytes (a repeated field keeps its last value). Fixed-size fields are skipped.
        /// </summary>
        static Dictionary<int, object> Fields(byte[] message) {
            var fields = new Dictionary<int, object>();
            int pos = 0;
            while (pos < message.Length) {
                ulong key = ReadVarint(message, ref pos);
                int number = (int)(key >> 3);
                switch ((int)(key & 7)) {
                    case 0:
                        fields[number] = ReadVarint(message, ref pos);
                        break;
                    case 1:
                        pos += 8;
                        break;
                    case 2:
                        int length = (int)ReadVarint(message, ref pos);
                        var bytes = new byte[length];
                        Array.Copy(message, pos, bytes, 0, length);
                        fields[number] = bytes;
                        pos += length;
                        break;
                    case 5:
                        pos += 4;
                        break;
                    default:
                        throw new IOException("bad protobuf wire type " + (key & 7));
                }
            }
            return fields;
        }

        /// <summary>A varint field as a signed number (an int32 field's negative values come as 64-bit); 0 when absent.</summary>
        static long Varint(Dictionary<int, object> fields, int number) =>
            fields.TryGetValue(number, out object v) && v is ulong u ? (long)u : 0;

        static byte[] Bytes(Dictionary<int, object> fields, int number) =>
            fields.TryGetValue(number, out object v) ? v as byte[] : null;

        static ulong ReadVarint(byte[] buffer, ref int pos) {
            ulong value = 0;
            for (int shift = 0; ; shift += 7) {
                byte b = buffer[pos++];
                value |= (ulong)(b & 0x7f) << shift;
                if (b < 0x80)
                    return value;
            }
        }

        static void WriteVarint(Stream stream, ulong value) {
            while (value >= 0x80) {
                stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            stream.WriteByte((byte)value);
        }
    }
}
