/*
 * Plain data for a general's icon: name, id, city, stars, level and race.
 */
namespace fortress.Views.CommonVO
{
    public class GeneralIconViewObject
    {
        public string name;
        public int generalId;
        public int cityId;
        public int starLevel;
        public int level;
        public int race;

    }
}
