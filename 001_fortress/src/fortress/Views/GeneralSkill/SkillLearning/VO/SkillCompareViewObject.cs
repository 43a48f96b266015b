/*
 * Holds two skills side by side, an old and a new one, each with id, level, name, description and
 * rarity; the constructor creates both, so neither starts null.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class CompareSkill
    {
        public Constant.GeneralSkillState  skillID;

        public int skillLevel;

        public string skillName;

        public string skillDesc;

        public int skillRare;
    }

    public class SkillCompareViewObject
    {
        public CompareSkill oldSkill;
        
        public CompareSkill newSkill;
        
        public SkillCompareViewObject()
        {
            this.oldSkill = new CompareSkill();

            this.newSkill = new CompareSkill();
        }
    }
}
