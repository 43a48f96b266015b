/*
 * Flat record of one knight's display data: scroll index and length, two ids, name, level, current
 * and next experience, and attack, life, troop, speed and star values.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class KnightInfoViewObject
    {
        public int scrollIndex;

        public int scrollLength;

        public int knightId;

        public string knightName;

        public string kID;

        public int knightLevel;

        public int curExp;

        public int nextExp;

        public int attackNum;

        public int lifeNum;

        public int troopNum;

        public int speedNum;

        public int starLv;
    }
}
