/// <summary>
/// A protobuf message that goes over the game's socket: Opcode names its type on the wire (8001
/// signup, 8002 heartbeat, 8003 rename, 8004 error, 8005 chat...). NetworkManager serializes the
/// message itself with protobuf-net.
/// </summary>
public interface IPacket
{
    int Opcode { get; }
}
