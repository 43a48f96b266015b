/*
 * Plain data for one troop stack: type, race, count, level and category.
 */
namespace fortress.Views.CommonVO
{
    public class TroopViewObject
    {
        public int typeId;
        public int race;
        public int number;
        public int level;
        public int category;
    }
}
