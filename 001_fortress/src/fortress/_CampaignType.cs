namespace fortress
{
    /// <summary>
    /// PVE campaigns: 0 normal, 1 elite, as the chapters' CampaignType; the time-limited
    /// campaign shares the normal chapters.
    /// </summary>
    public enum _CampaignType
    {
        NORMAL = 0,
        ELITE = 1,
        TIMEPERIOD = 2
    }
}
