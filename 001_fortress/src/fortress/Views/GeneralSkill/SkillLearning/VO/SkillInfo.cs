/*
 * Small data holders for the skill screens: a skill in a slot, the contents of a skill info popup
 * with per-star effect texts, a general, slot, skill and level for an action, and an item id with
 * a number. None has a constructor, so reference fields start null.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class SkillInfo
    {
        public Constant.GeneralSkillState skillID;
        
        public int skillLevel;

        public int slotID;

        public int skillRare;
    }

    public class SkillInfoPopViewObject
    {
        public Constant.GeneralSkillState skillID;

        public int skillLevel;

        public int skillRare;

        public string name;

        public string desc;

        public string effect;

        public string[] starEffects;

        public int curStar;

        public bool bUnique;
    }

    public class SkillActionObject
    {
        public int generalID;

        public int slotID;

        public Constant.GeneralSkillState skillID;

        public int skillLv;
    }

    public class ForgetReturnObject
    {
        public int itemID;

        public int itemNum;
    }
}
