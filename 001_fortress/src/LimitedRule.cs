/// <summary>
/// 限时兑换规则: today's limit on one key of the alliance point exchange ("gold", "r1".."r4", or
/// "i&lt;itemId&gt;" for a donated item), as AllianceExtInfo builds it from the server's "limited"
/// table; -1 marks a figure that does not apply to the key.
/// </summary>
public class LimitedRule
{
    public string Key { get; private set; }

    /// <summary>A resource's points left for today ("ar").</summary>
    public int RemainPoint { get; private set; }

    /// <summary>An item's total for today ("nr" + "nd").</summary>
    public int ItemTotal { get; private set; }

    /// <summary>
    /// The amount of the resource that may still be given today, in whole exchange units; -1 (no
    /// limit) for items.
    /// </summary>
    public long Limited { get; private set; }

    /// <summary>A resource's points left for the day.</summary>
    public int DayRemainPoint { get; private set; }

    /// <summary>An item's limit ("nd").</summary>
    public int ItemLimit { get; private set; }

    /// <summary>The last figure of the rule; AllianceExtInfo gives -1 for every key.</summary>
    public int Extra { get; private set; }

    public LimitedRule(string key, int remainPoint, int itemTotal, long limited, int dayRemainPoint, int itemLimit, int extra)
    {
        Key = key;
        RemainPoint = remainPoint;
        ItemTotal = itemTotal;
        Limited = limited;
        DayRemainPoint = dayRemainPoint;
        ItemLimit = itemLimit;
        Extra = extra;
    }
}
