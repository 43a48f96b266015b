namespace fortress.WorldBoss
{
    /// <summary>
    /// The kind of a line of the world boss board, as the server's "ctype" numbers it; each kind
    /// has its colour (BossMessage). The game posts its system tips with 1.
    /// </summary>
    public enum BossMessageType
    {
        Boss = 0,
        System = 1,
        TopPlayer = 2,
    }
}
