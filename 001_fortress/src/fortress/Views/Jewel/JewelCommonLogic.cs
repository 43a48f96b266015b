/*
 * Static helpers shared by the jewel views: upgrade checks, socket-state tests, names, icons,
 * effect text, and removal or unlock costs. Lookups by jewel id go through JewelGDS and fall back
 * to empty, zero or null for unknown ids. Per-category maximum levels come from the
 * "embedmaxlevel" unlock conditions and are cached in maxLevelMap. The cache is refilled whenever
 * a different conditions object is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.Views.Gear.Views;
using fortress.Views.Jewel.Models;
using UnityEngine;

namespace fortress.Views.Jewel
{
    public static class JewelCommonLogic
    {
        private static readonly string JEWEL_NAME_KEY = "jewelryname.j";

        private static HashObject jewelMaxLevel = null;
        private static IDictionary<int, int> maxLevelMap = new Dictionary<int, int>();

        /// <summary>
        /// A jewel can be combined only if it is below its category cap, has an upgrade result and
        /// has enough copies; for example, count 2 with upgradeReqCount 3 fails. A null view object
        /// is false.
        /// </summary>
        public static bool CanJewelBeUpgraded(JewelViewObject jewelObject)
        {
            if (jewelObject != null)
            {
                JewelData data = jewelObject.jewelData;

                return (!IsJewelMaxLevel(data) && data.upgradeResult != null && jewelObject.count >= data.upgradeReqCount);
            }

            return false;
        }

        /// <summary>
        /// The map is refilled only when GearSysUnlockGDS returns a different conditions object
        /// than last time, compared by reference. A category with no entry, or a cap of 0, has no
        /// limit. Example: a category mapped to 5 gives true at level 5 and false at level 4.
        /// </summary>
        public static bool IsJewelMaxLevel(JewelData data) {
            HashObject conditions = GearSysUnlockGDS.instance().GetConditions("embedmaxlevel");
            if (conditions != jewelMaxLevel) {
                jewelMaxLevel = conditions;
                ReloadMaxLevelMap();
            }
            int maxLevel = 0;
            maxLevelMap.TryGetValue(data.category, out maxLevel);
            return maxLevel > 0 && data.level >= maxLevel;
        }

        /// <summary>
        /// Each condition entry maps its reqTarget to its value as integers. Entries that are not
        /// HashObjects are skipped, and a later entry for the same target overwrites an earlier
        /// one.
        /// </summary>
        private static void ReloadMaxLevelMap() {
            foreach (object item in Global.GetObjectValues(jewelMaxLevel)) {
                var hashObject = item as HashObject;
                if (hashObject != null) {
                    maxLevelMap[Global.INT32(hashObject["reqTarget"])] = Global.INT32(hashObject["value"]);
                }
            }
        }

        /// <summary>
        /// Any value other than the underlying integer of Empty or Locked counts as embedded.
        /// </summary>
        public static bool IsJewelSocketEmbeded(int socketValue)
        {
            return (Constant.JewelSocketState.Empty.GetHashCode() != socketValue &&
                    Constant.JewelSocketState.Locked.GetHashCode() != socketValue);
        }

        public static bool IsJewelSocketEmpty(int socketValue)
        {
            return (Constant.JewelSocketState.Empty.GetHashCode() == socketValue);
        }

        public static bool IsJewelSocketLocked(int socketValue)
        {
            return (Constant.JewelSocketState.Locked.GetHashCode() == socketValue);
        }

        public static string GetJewelName(int gdsId)
        {
            // The id is appended to the key prefix; for example, id 1203 looks up
            // "jewelryname.j1203".
            return NGUIMediator.GetLocalizedString(JEWEL_NAME_KEY + gdsId);
        }

        public static string GetJewelIconName(int gdsId)
        {
            JewelData data = JewelGDS.Instance().GetJewelData(gdsId);

            return data != null ? data.icon : string.Empty;
        }

        /// <summary>
        /// Unknown ids give category 0 and level 0.
        /// </summary>
        public static void GetJewelIconValue(int gdsId, out int category, out int level)
        {
            JewelData data = JewelGDS.Instance().GetJewelData(gdsId);

            if (data != null) {
				category = data.category;
				level = data.level;
			} else {
				category = 0;
				level = 0;
			}
        }

        public static JewelEffect GetJewelEffectByWeaponType(Constant.GearType gearType, int gdsId)
        {
            JewelData data = JewelGDS.Instance().GetJewelData(gdsId);

            if (data != null)
            {
                try
                {
                    // The effects are indexed by the gear type's underlying integer value. Any
                    // exception thrown by that lookup yields null, the same result as an unknown
                    // jewel.
                    return data.effects[gearType.GetHashCode()];
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// TroopLimit values print as plain integers. All other values are read as ten-thousandths
        /// and printed as percentages with two decimals in invariant culture; for example, 1250
        /// becomes 0.125 and prints as 12.50 with a percent sign. The effect must not be null.
        /// </summary>
        public static string GetJewelEffectValueString(JewelEffect effect)
        {
            int value = effect.value;

            if (effect.effectType == Constant.GearSkillType.TroopLimit)
            {
                return Convert.ToString(value);
            }
            else
            {
                return (value / 10000f).ToString("P2", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Both removal costs are 0 for unknown jewel ids.
        /// </summary>
        public static int GetRemoveConsumerExpense(int jewelDataId)
        {
            JewelData data = JewelGDS.Instance().GetJewelData(jewelDataId);
            return (data != null) ? data.removeRunesCount : 0;
        }

        public static int GetRemoveMithrilExpense(int jewelDataId)
        {
            JewelData data = JewelGDS.Instance().GetJewelData(jewelDataId);
            return (data != null) ? data.removeMithrilCount : 0;
        }

        /// <summary>
        /// The unlock costs come from JewelSocketsManager by socket index.
        /// </summary>
        public static int GetUnlockConsumerExpense(int socketIndex)
        {
            return JewelSocketsManager.Instance().GetUnlockConsumerExpense(socketIndex);
        }

        public static int GetUnlockMithrilExpense(int socketIndex)
        {
            return JewelSocketsManager.Instance().GetUnlockMithrilExpense(socketIndex);
        }

        public static string GetEffectString(JewelEffect effect)
        {
            if (effect != null)
            {
                // The effect type's enum name completes the localization key, and the template
                // receives the formatted value.
                string effectText = NGUIMediator.GetLocalizedString("jewelry.effecttype" + effect.effectType);

                return string.Format(effectText, GetJewelEffectValueString(effect));
            }

            return string.Empty;
        }

        public static Color GetRarityColor(int rarity)
        {
            return GearManagerCommon.GetRareColor(rarity);
        }
    }
}
