/*
 * None is an alias of Close, so both are 0; BeforeMerge is 1 and AfterMerge is 2.
 */
namespace fortress.WorldMerge
{
    public enum WorldMergeStatus
    {
        Close,
        None = Close,
        BeforeMerge,
        AfterMerge
    }
}
