/*
 * Orders jewels for the upgrade list: category ascending first; then jewels below max level before
 * max-level ones; then, below max level, jewels whose count meets upgradeReqCount first; and
 * finally level ascending. For example, within one category, a level 5 jewel with count 3 and
 * requirement 2 sorts ahead of a level 2 jewel with count 0.
 */
namespace fortress.Views.Jewel.Widgets
{
    using fortress.Views.Jewel.Models;

    public class JewelViewObjectComparator
    {
        public static int Compare(JewelViewObject left, JewelViewObject right)
        {
            var leftJewelData = left.jewelData;
            var rightJewelData = right.jewelData;
            if(leftJewelData.category != rightJewelData.category)
            {
                return leftJewelData.category - rightJewelData.category;
            }

            // 符合升级条件的按钮固定在强化装备选单的最上方
            bool leftMaxLevel = JewelCommonLogic.IsJewelMaxLevel(leftJewelData);
            bool rightMaxLevel = JewelCommonLogic.IsJewelMaxLevel(rightJewelData);
            // XOR is true only when exactly one side is at max level, and that side sorts last.
            if(leftMaxLevel ^ rightMaxLevel)
            {
                return leftMaxLevel ? 1 : -1;
            }

            if (!leftMaxLevel)
            {
                bool leftCanUpgrade = left.count >= leftJewelData.upgradeReqCount;
                bool rightCanUpgrade = right.count >= rightJewelData.upgradeReqCount;
                if (leftCanUpgrade != rightCanUpgrade)
                {
                    return leftCanUpgrade ? -1 : 1;
                }
            }

            return leftJewelData.level - rightJewelData.level;
        }
    }
}
