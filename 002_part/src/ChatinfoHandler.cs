/*
 * Turns a chat packet (opcode 8005) into a Hashtable holding fixed fields plus every key/value
 * pair from extattr, then adds it to SocketConnect's chat messages.
 */
using System;
using System.Collections;

[Serializable]
public class ChatinfoHandler : IPacketHandler
{
    public virtual int Opcode
    {
        get
        {
            return 8005;
        }
    }

    public virtual void Handle(byte[] bytes)
    {
        dorbenex.chatinfo m = NetworkManager.GetPacket<dorbenex.chatinfo>(bytes);

        Hashtable message = new Hashtable();
        message.Add("chatId", 0);
        message.Add("username", m.sendernick);
        message.Add("userid", m.senderid);
        message.Add("message", m.msg);
        message.Add("to", m.receiverid);

        {
            System.Collections.Generic.List<dorbenex.sigpara> p = m.extattr;
            for (int i = 0; i < p.Count; ++i )
            {
                // Hashtable.Add throws ArgumentException if an extra key repeats one already
                // present, such as "username".
                message.Add(p[i].key, p[i].val);
            }
        }

        SocketConnect.getInstance().AddChatMessage(message);
    }
}
