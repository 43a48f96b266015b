/*
 * Orders jewel view objects by category, then by level, both ascending, by subtracting the integer
 * fields; equal category and level give 0.
 */
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{
  public class JewelEmbedViewObjectComparator
  {
    public static int Compare(JewelViewObject left, JewelViewObject right)
    {
      JewelData leftJewelData = left.jewelData;
      JewelData rightJewelData = right.jewelData;

      if (leftJewelData.category != rightJewelData.category) {
        return leftJewelData.category - rightJewelData.category;
      }
      return leftJewelData.level - rightJewelData.level;
    }
  }
}
