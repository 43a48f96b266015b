/*
 * Carries what the skill upgrade panel shows: skill identity and texts, current and next level
 * with their effects, the required item with its name, description, limit, owned count, price and
 * needed quantity, and whether the skill is at max level.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class SkillUpgradeObject
    {
        public Constant.GeneralSkillState skillID; 

        public string skillName;

        public string skillDesc;

        public int skillRare;

        public int curLevel;

        public string skillEffect;

        public int nextLevel;

        public string nextSkillEffect;

        public int upgradeItemID;

        public string itemName;

        public string itemDesc;

        public int maxItemNum;

        public int curItemNum;

        public int itemCost;

        public int itemNeded;

        public bool bMax;
        
        /// <summary>
        /// The defaults mark an unset object: Empty skill id, empty strings, -1 for every level and
        /// item number, and bMax false. skillRare is left at 0.
        /// </summary>
        public SkillUpgradeObject()
        {
            this.skillID = Constant.GeneralSkillState.Empty;

            this.skillName = string.Empty; ;

            this.skillDesc = string.Empty;

            this.curLevel = -1;

            this.skillEffect = string.Empty;

            this.nextLevel = -1;

            this.nextSkillEffect = string.Empty;

            this.upgradeItemID = -1;

            this.itemName = string.Empty;

            this.itemDesc = string.Empty;

            this.maxItemNum = -1;

            this.curItemNum = -1;

            this.itemCost = -1;

            this.itemNeded = -1;

            this.bMax = false;
        }
    }
}
