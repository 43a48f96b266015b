/*
 * A skill slot: lockLv starts at 1 and skill starts as an empty SkillInfo.
 */
namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class SlotInfo
    {
        public int lockLv;

        public SkillInfo skill;

        public SlotInfo()
        {
            this.lockLv = 1;

            this.skill = new SkillInfo();
        }
    }
}
