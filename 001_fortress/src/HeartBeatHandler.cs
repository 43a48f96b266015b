/// <summary>
/// 心跳包
/// </summary>
public class HeartBeatHandler : IPacketHandler
{
    public HeartBeatHandler()
    {
    }

    public int Opcode
    {
        get { return 8002; }
    }

    /// <summary>
    /// Packets under opcode 8002 end here; the received bytes are not read.
    /// </summary>
    public void Handle(byte[] bytes)
    {
    }
}
