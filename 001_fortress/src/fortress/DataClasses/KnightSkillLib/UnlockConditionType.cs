/*
 * Unlock conditions are numbered from 1, so KNSkill is 2, Technology 3 and total 4.
 */
namespace fortress.DataClasses.KnightSkillLib
{
    public enum UnlockConditionType
    {
        skillPoint = 1,
        KNSkill,
        Technology,
        total
    }
}
