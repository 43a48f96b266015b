/*
 * Plain record of free-time counts and an item's id, cost, description and owned number.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class SkillEnrollViewObject
    {
        public int  freeTime;

        public int totalFreeTime;

        public int itemID;

        public int itemCost;

        public string itemDesc;

        public int itemOwned;
    }
}
