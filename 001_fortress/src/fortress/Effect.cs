namespace fortress {
    /// <summary>
    /// A callback that gets the server's answer to a request, such as a purchase.
    /// </summary>
    public delegate void Effect(HashObject result);
}
