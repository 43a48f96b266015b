namespace fortress
{
    /// <summary>
    /// The two campaign (PVE) march types.
    /// </summary>
    public enum _MarchType
    {
        PVE_NORMAL = 10,
        PVE_ELITE = 17
    }
}
