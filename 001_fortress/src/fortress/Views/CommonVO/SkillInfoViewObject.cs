/*
 * Skill slot data whose constructor starts it locked and unlockable, with level and rarity at -1.
 */
namespace fortress.Views.CommonVO
{
	public class SkillInfoViewObject
	{
		public Constant.GeneralSkillState skillID;
		public int skillLevel;
		public int skillRare;
		public bool isCanUnlock = true;

		public SkillInfoViewObject()
		{
			this.skillID = Constant.GeneralSkillState.Locked;
			this.skillLevel = -1;
			this.skillRare = -1;
			this.isCanUnlock = true;
		}
	}
}
