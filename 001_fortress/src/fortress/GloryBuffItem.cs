namespace fortress
{
    /// <summary>
    /// One glory buff of the player: what it raises, by how much and until when. A temporary one
    /// (isTemp 1) with no end time lasts while its cause does.
    /// </summary>
    public class GloryBuffItem
    {
        public GloryBuffType type;
        public int buffId;
        public int boostPercent;
        public long endTime;
        public int isTemp;

        public GloryBuffItem(HashObject data)
        {
            type = (GloryBuffType)Global.INT32(data["type"]);
            buffId = Global.INT32(data["buffId"]);
            boostPercent = Global.INT32(data["percent"]);
            endTime = Global.INT64(data["endTime"]);
            isTemp = Global.INT32(data["isTemp"]);
        }

        /// <summary>
        /// Counts at the time now: a timed buff before its end, a temporary one without an end.
        /// </summary>
        public bool IsActive(long now)
        {
            return endTime > now || (endTime == 0 && isTemp == 1);
        }
    }
}
