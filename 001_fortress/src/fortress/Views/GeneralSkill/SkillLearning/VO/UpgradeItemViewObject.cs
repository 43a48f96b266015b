/*
 * Plain record for one upgrade item: id, name, description, owned count and limit.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class UpgradeItemViewObject
    {
        public int  itemID;

        public string itemName;

        public string itemDesc;

        public int ownNum;

        public int limit;
    }
}
