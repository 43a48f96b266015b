/*
 * Handles server error packets (opcode 8004). Each flag is checked on its own, so a single packet
 * can close the connection, show a popup, restart the session and post a chat error together.
 */
using System;

[Serializable]
public class ErrorHandler : IPacketHandler
{
    public virtual int Opcode
    {
        get
        {
            return 8004;
        }
    }

    public virtual void Handle(byte[] bytes)
    {
        egs_nerror.nerror m = NetworkManager.GetPacket<egs_nerror.nerror>(bytes);

        // These two codes close the connection before any popup or restart is handled.
        if (m.code == 100008 || m.code == 100010)
        {
            NetworkManager.Instance.Close();
        }

        // The *Specified flags say whether the optional field was present. Each action runs only
        // when its field is present and above zero. The popup text is looked up under "Error.err_"
        // + code.
        if (m.popupSpecified && m.popup > 0)
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Error.err_" + m.code), true, fortress.Data.getArString("Common.OK_Button"), null);
        }

        if (m.restartSpecified && m.restart > 0)
        {
            NetworkManager.Instance.Close();
            GameMain.instance().ReSign();
        }

        if (m.chatmsgSpecified && m.chatmsg > 0)
        {
            SocketConnect.getInstance().AddChatError(m.code);
        }
    }
}
