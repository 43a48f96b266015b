/*
 * Display helpers for mounts: a color per rarity level, a fullness bar color per percentage,
 * whether the fullness buff is on, a text color per active state, and a comparison for sorting
 * mount unique ids through MountManager.
 */
using fortress.Controllers.Mount;
using fortress;
using UnityEngine;

namespace fortress.DataClasses.Mount
{
	public class MountContants
	{
		public MountContants()
			: base()
		{
		}

		public static int FULL_DEGREE_HIGH_PERCENT = 80;
		public static int FULL_DEGREE_MIDDLE_PERCENT = 50;
		private static Color[] mRareLvColor = new[]
		{
			Color.white,
			Color.green,
			Color.blue,
			Color.cyan
		};

		public static Color GetRareLvColor(int rareLv)
		{
			// Rarity levels are 1-based: 1 through 4 pick white, green, blue and cyan, while 0,
			// negatives and 5 or more fall back to white.
			if (rareLv > 0 && rareLv <= mRareLvColor.Length)
			{
				return mRareLvColor[rareLv - 1];
			}
			return Color.white;
		}

		public static Color GetFullDegreeBarColor(int fullDegree)
		{
			var barColor = Color.red;
			// Both thresholds are strict: 81 and up is green, 51 to 80 is yellow, and 50 and below
			// is red. For example, 80 gives yellow.
			if (fullDegree > FULL_DEGREE_HIGH_PERCENT)
			{
				barColor = new Color(0.33333334f, 0.8156863f, 0f, 1f);
			}
			else if (fullDegree > FULL_DEGREE_MIDDLE_PERCENT)
			{
				barColor = new Color(0.8745098f, 0.81960785f, 0.19215687f, 1f);
			}
			else
			{
				barColor = Color.red;
			}
			return barColor;
		}

		public static bool IsMountBuffActive(int fullDegree)
		{
			// Uses a literal 50 rather than FULL_DEGREE_MIDDLE_PERCENT, so changing that field
			// does not move this cutoff; exactly 50 counts as inactive.
			return fullDegree > 50;
		}

		public static Color AttributeTxtColor(bool attributeActive)
		{
			if (attributeActive)
			{
				return Color.white;
			}
			return new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);
		}

		/// <summary>
		/// Missing mounts sort last. Otherwise order is higher level first, then higher exp, then
		/// lower uid. Equal uids return 0.
		/// </summary>
		public static int MountItemSortFunc(int mountUid1, int mountUid2)
		{
			// Each comparison looks up both mounts in MountManager, so a sort repeats these
			// lookups on every comparison.
			var mountByUniqueId = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mountUid1);
			var mountByUniqueId2 = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mountUid2);
			if (mountByUniqueId == null)
			{
				return mountByUniqueId2 == null ? 0 : 1;
			}
			if (mountByUniqueId2 == null)
			{
				return -1;
			}
			if (mountByUniqueId.level > mountByUniqueId2.level)
			{
				return -1;
			}
			if (mountByUniqueId.level < mountByUniqueId2.level)
			{
				return 1;
			}
			if (mountByUniqueId.exp > mountByUniqueId2.exp)
			{
				return -1;
			}
			if (mountByUniqueId.exp < mountByUniqueId2.exp)
			{
				return 1;
			}
			if (mountUid1 < mountUid2)
			{
				return -1;
			}
			return mountUid1 == mountUid2 ? 0 : 1;
		}
	}
}
