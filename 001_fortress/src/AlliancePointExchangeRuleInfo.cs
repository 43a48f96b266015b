/// <summary>
/// 直接兑换规则: one key of the alliance point exchange ("gems", "gold", "r1".."r4" or
/// "i&lt;itemId&gt;"): point alliance points ("t") stand for resource of the key ("f"), in the
/// display group "b".
/// </summary>
public class AlliancePointExchangeRuleInfo
{
    public string key;
    public int point;
    public long resource;
    public int group;

    /// <summary>
    /// The resource that the given points come to at this rule's rate, rounded down: with 5 points
    /// for 1000, 1 point gives 200 and 7 give 1400. Less than one unit gives 0.
    /// </summary>
    public long CalculateResource(long points)
    {
        return points * resource / point;
    }
}
