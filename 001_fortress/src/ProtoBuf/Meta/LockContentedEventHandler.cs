namespace ProtoBuf.Meta
{
    /// <summary>
    /// Event signature raised when a lock on the model is contended.
    /// </summary>
    public delegate void LockContentedEventHandler(object sender, LockContentedEventArgs args);
}
