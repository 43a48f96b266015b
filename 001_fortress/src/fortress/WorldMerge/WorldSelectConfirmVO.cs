/*
 * Pairs a source world name with a target world name as one value.
 */
namespace fortress.WorldMerge
{
    public class WorldSelectConfirmVO
    {
        public string sourceWorldName;
        public string targetWorldName;
    }
}
