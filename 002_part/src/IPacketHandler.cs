/// <summary>
/// Handles the packets of one Opcode that the socket receives: NetworkManager calls Handle with the
/// packet's protobuf body on the game's thread.
/// </summary>
public interface IPacketHandler
{
	int Opcode { get; }

	void Handle(byte[] bytes);
}
