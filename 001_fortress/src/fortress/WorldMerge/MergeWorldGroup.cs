/*
 * Holds one merge plan: a target world, the candidate source worlds, the chosen source world and a
 * start time that HasMergeStarted checks against a given time.
 */
namespace fortress.WorldMerge
{
    public class MergeWorldGroup
    {
        public int planId;
        public long mergeStartTime;
        public WorldAccountInfo[] sourceWorldList;
        public WorldAccountInfo targetWorld;
        public WorldAccountInfo sourceWorld;

        public WorldAccountInfo[] allWorldList;

        public bool HasMergeStarted(long now)
        {
            // The comparison is strict, so at exactly mergeStartTime the merge has not yet
            // started.
            return (now > mergeStartTime);
        }

        public void UpdateSourceWorld(int sourceWorldId)
        {
            // The first matching world is used; if none matches, sourceWorld keeps its previous
            // value, which may be null.
            foreach (WorldAccountInfo source in sourceWorldList)
            {
                if (source.worldId == sourceWorldId)
                {
                    sourceWorld = source;
                    break;
                }
            }
        }
    }
}
