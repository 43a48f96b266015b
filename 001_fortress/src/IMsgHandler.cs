/// <summary>
/// A handler waiting for a message of its MsgType (the name of a resource being loaded, say):
/// UIWinMgr keeps one per type and calls Handle once when the message comes.
/// </summary>
public interface IMsgHandler
{
    string MsgType { get; }

    void Handle();
}
