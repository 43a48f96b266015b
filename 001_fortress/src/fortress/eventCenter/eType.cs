namespace fortress.eventCenter
{
    /// <summary>
    /// Kinds of entry of the event list ("eventType"): a fold holds its sub-events ("subEvent"),
    /// the series event's type.
    /// </summary>
    public enum eType
    {
        TYPE_FOLD = (int)EventCenterType.EVENT_SERIES
    }
}
