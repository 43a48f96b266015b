/*
 * When an event reply (opcode 8006) arrives, the packet is decoded and the scout progress display
 * is closed.
 */
using System;

[Serializable]
public class EventRespHandler : IPacketHandler
{
    public virtual int Opcode
    {
        get
        {
            return 8006;
        }
    }

    public virtual void Handle(byte[] bytes)
    {
        egs_event_resp.eventresp m = NetworkManager.GetPacket<egs_event_resp.eventresp>(bytes);
        Scout.instance().closeScoutProgress();
    }
}
