/*
 * Plain data types for learning general skills: a skill slot, a general's stats, items, learning
 * chances, a skill swap and an item returned on forgetting. Constructors fill in defaults so new
 * objects can be read at once: SkillInfo starts Locked at level -1, GeneralSkillInfo builds its
 * own general and a full skill array, and EnrollSkill starts with -1 ids and two default SkillInfo
 * objects.
 */
namespace fortress.Models.GeneralSkill.SkillLearning
{
    //------------------------
    // Data struct definitions
    //------------------------

    public class SkillInfo
    {
        public Constant.GeneralSkillState skillID;

        // 技能模版ID,对应server端gds中技能的"ID"字段
        public int skillLV;
        // 技能等級

        public SkillInfo()
        {
            skillID = Constant.GeneralSkillState.Locked;

            skillLV = -1;
        }
    }

    public class GeneralInfo
    {
        public int knightId;
        // 英雄模版编号,在知识库gds中搜索得到英雄特征

        public string knightName;

        public string kId;

        public int knightLevel;
        // 英雄等级

        public int curExp;
        // 总计英雄获取的经验值

        public int nextExp;
        // 目前等级下，到下一级所获得的经验值

        public int attackNum;
        // 攻击系数

        public int lifeNum;
        // 防御系数

        public int troopNum;
        // 带兵量系数

        public int speedNum;
        // 速度系数

        public int starLv;

        public GeneralInfo() { }
    }

    public class GeneralSkillInfo
    {
        public GeneralInfo general;
        public SkillInfo[] skillList;

        public GeneralSkillInfo()
        {
            general = new GeneralInfo();
            skillList = new SkillInfo[Constant.MAX_GENERAL_SKILL_NUM];
            // Each of the Constant.MAX_GENERAL_SKILL_NUM slots gets its own SkillInfo, so every
            // index is non-null and no two slots share an object.
            for (int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; ++i)
            {
                skillList[i] = new SkillInfo();
            }
        }
    }

    public class ItemInfo
    {
        public int itemID;
        public int itemOwn;
        public int limit;

        public ItemInfo() { }
    }

    public class LearnChance
    {
        public int leftTime;
        public int totalTime;
        public int itemID;
        public int itemOwned;
        public int itemCost;

        public LearnChance() { }
    }

    public class EnrollSkill
    {
        public int generalID;
        public int slotID;
        public SkillInfo oldSkill;
        public SkillInfo newSkill;

        public EnrollSkill()
        {
            generalID = -1;
            slotID = -1;
            // Fresh objects for both, so oldSkill and newSkill never start null and can be filled
            // field by field.
            oldSkill = new SkillInfo();
            newSkill = new SkillInfo();
        }
    }

    public class ForgetReturnItem
    {
        public int itemID;
        public int itemNum;

        public ForgetReturnItem() { }
    }
}
