/*
 * Plain data for one world in a merge plan: id, name, level, might, city count and alliance name.
 */
namespace fortress.WorldMerge
{ 
    public class WorldAccountInfo
    {
        public int worldId;
        public string worldName;
        public int level;
        public long might;
        public int cityCount;
        public string allianceName;
        public string displayName;
    }
}
