/*
 * Reports a rename (opcode 8003) as a chat message of type "rename", stamped with the local short
 * time, and adds it to SocketConnect's chat messages.
 */
using System;
using System.Collections;

[Serializable]
public class RenameHandler : IPacketHandler
{
    public virtual int Opcode
    {
        get
        {
            return 8003;
        }
    }

    public virtual void Handle(byte[] bytes)
    {
        egs_rename.rename m = NetworkManager.GetPacket<egs_rename.rename>(bytes);

        DateTime now = DateTime.Now;
        Hashtable message = new Hashtable();
        message.Add("chatId", 0);
        message.Add("username", m.nick);
        message.Add("userid", m.playerid);
        // The realmid value is the one stored under "message".
        message.Add("message", m.realmid);
        message.Add("time", now.ToShortTimeString());
        message.Add("type", "rename");
        SocketConnect.getInstance().AddChatMessage(message);
    }
}
