/*
 * Plain field holders for a knight skill library screen: unlock conditions, per-skill unlock state
 * wrapping a loaded skill record, replies to the library and unlock requests, and the data a pane
 * opens with. It also defines four opaque colors named by rarity. Nothing here validates or
 * computes.
 */
using fortress.Controllers.KnightSkillLib;
using UnityEngine;
using fortress;

namespace fortress.DataClasses.KnightSkillLib
{
	public class KNSkillFteItem
	{
		public KNSkillFteItem()
			: base()
		{
		}

		public int fteItemRare;
		public int fteItemSkillType;
	}

	public class RareLevColor
	{
		public RareLevColor()
			: base()
		{
		}

		/// <summary>
		/// All four colors use alpha 1, with components in the 0 to 1 range Unity's Color expects.
		/// </summary>
		public static readonly Color common = new Color(1f, 1f, 1f, 1f);
		public static readonly Color advance = new Color(0.13725491f, 1f, 0.4392157f, 1f);
		public static readonly Color rare = new Color(0.21568628f, 0.8235294f, 1f, 1f);
		public static readonly Color epic = new Color(0.8627451f, 0.36078432f, 1f, 1f);
	}

	public class KNSkillUnlockCondition
	{
		public KNSkillUnlockCondition()
			: base()
		{
		}

		public UnlockConditionType type;
		public int[] reqValue;
		public bool isSatisfy;
	}

	public class KnightSkillData
	{
		public KnightSkillData()
			: base()
		{
		}

		public GDS_KnightSkill_Protocol.PB_GDS_KnightSkill gdsData;
		public bool isUnlocked;
		/// <summary>
		/// Starts as an empty array rather than null, so a loop over a skill with no conditions
		/// runs zero times.
		/// </summary>
		public KNSkillUnlockCondition[] conditions = new KNSkillUnlockCondition[0];
		public bool isCanUnlock;
		public UnlockConditionType cantUnlockMainReason;
	}

	public class KNSkillLibNetReqData
	{
		public KNSkillLibNetReqData()
			: base()
		{
		}

		public int[] unlockSkills;
		public long totalPoint;
		public KNSkillFteItem fteItem;
	}

	public class KNSkillUnlockNetReqData
	{
		public KNSkillUnlockNetReqData()
			: base()
		{
		}

		public int skillType;
		public bool isUnlock;
		public int unlockPoint;
		public long totalPoint;
	}

	public class KNSkillUnLockPaneInitData
	{
		public KNSkillUnLockPaneInitData()
			: base()
		{
		}

		public long totalPoint;
		public KnightSkillData skill;
		public KnightSkillLibController knightSkillLibController;
	}
}
