/*
 * Pairs a knight's info with its skill slots; the constructor fills each of the
 * MAX_GENERAL_SKILL_NUM slots with a fresh SlotInfo, so no entry starts null.
 */
using fortress.Views.CommonVO;

namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
	public class SingleGeneralViewObject
	{
		public KnightInfoViewObject knight;

		public SlotInfo[] skillList;

		public SingleGeneralViewObject()
		{
			this.knight = new KnightInfoViewObject();

			this.skillList = new SlotInfo[Constant.MAX_GENERAL_SKILL_NUM];
			for (int i = 0;
				i < Constant.MAX_GENERAL_SKILL_NUM;
				i++)
			{
				this.skillList[i] = new SlotInfo();
			}
		}
	}
}
