/*
 * Defines event center codes for criteria, stages, event types, reward stages, prize status and
 * reward type, plus serializable records for a criterion and a position within a series.
 */
namespace fortress.eventCenter
{
    public enum CriteriaType
    {
        LEVEL = 1,
        MIGHT = 2,
        REGISTRATION_DATE = 3
    }

    /// <summary>
    /// A stage field that is never set holds 0, which reads as EVENT_STAGE_UNKNOWN.
    /// </summary>
    public enum EventCenterStage
    {
        EVENT_STAGE_UNKNOWN = 0,
        EVENT_STAGE_PREPARING = 1,
        EVENT_STAGE_STARTED = 2,
        EVENT_STAGE_REWARDING = 3,
        EVENT_STAGE_FINISHED = 4
    }

    public enum EventCenterType
    {
        EVENT_BOSS_FIGHT = 1,
        EVENT_PURCHASE_ITEM = 2,
        EVENT_SPEND_CURRENCY = 3,
        EVENT_TRAIN_TROOP = 4,
        EVENT_LEVELUP_KNIGHT = 5,
        EVENT_EXPAND_KINGDOM = 6,
        EVENT_UPGRADE_BUILDING = 7,
        EVENT_TOURNAMENT_MIGHT = 8,
        EVENT_PVE_TOTALSCORE = 9,
        EVENT_PVE_MIGHTKILLED = 10,
        EVENT_SERIES = 11,
        EVENT_SPEND_N_GET = 12
    }

    /// <summary>
    /// A reward stage field that is never set holds 0, which reads as REWARD_INAVAILABLE.
    /// </summary>
    public enum EventRewardStage
    {
        REWARD_INAVAILABLE = 0,
        REWARD_CALCULATING = 1,
        REWARD_AVAILABLE = 2,
        REWARD_NOREWARD = 3,
        REWARD_CLAIMED = 4
    }

    public enum PrizeStatus
    {
        NOPRIZE = 0,
        PRIZE = 1,
        HAVEGOTPRIZE = 2
    }

    /// <summary>
    /// Values are not grouped by rank: 1 and 4 are ranked, while 2 and 3 are not.
    /// </summary>
    public enum RewardType
    {
        RANK_CERTAINPRIZE = 1,
        NORANK_RANDOMPRIZE = 2,
        NORANK_CERTAINPRIZE = 3,
        RANK_RANDOMPRIZE = 4
    }

    [System.Serializable]
    public class EventCriterionData
    {
        /// <summary>
        /// type is stored as a plain int, so any number fits, not only the CriteriaType values.
        /// </summary>
        public int type;
        /// <summary>
        /// The bounds and the current value are longs, so they hold values beyond the int range.
        /// </summary>
        public long minVal;
        public long maxVal;
        public long currentVal;
    }

    /// <summary>
    /// As a struct it is copied by value, pairing a series id with an event index.
    /// </summary>
    [System.Serializable]
    public struct SeriesEventData
    {
        public int seriesId;
        public int eventIndex;
    }
}
