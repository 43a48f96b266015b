/*
 * Orders jewel view objects by category, then by level, both ascending. The sign of the difference
 * carries the result; for example, category 2 against 5 gives -3, so the first one sorts ahead.
 */
namespace fortress.Views.Jewel.Widgets
{
    using fortress.Views.Jewel.Models;

    public class JewelEmbedViewObjectComparator
    {
        public static int Compare(JewelViewObject left, JewelViewObject right)
        {
            var leftJewelData = left.jewelData;
            var rightJewelData = right.jewelData;
            if(leftJewelData.category != rightJewelData.category)
            {
                return leftJewelData.category - rightJewelData.category;
            }

            return leftJewelData.level - rightJewelData.level;
        }
    }
}
