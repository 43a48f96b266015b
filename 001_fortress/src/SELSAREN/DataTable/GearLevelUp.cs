using System.Collections.Generic;

using fortress;
using GearLevelUpData;

namespace SELSAREN.DataTable
{
    /// <summary>
    /// What raising a gear from one level to the next takes: the base material and its count, the
    /// base success rate, the optional rate-raising items and the might gained on success or on
    /// failure.
    /// </summary>
    public class GearLevelUp
    {
        public int baseItem;
        public int baseNum;
        /// <summary>Base success rate, from 0 to 1.</summary>
        public float bShowRate;
        public List<GearItemLevelupData> itemList = new List<GearItemLevelupData>();
        public int successMight;
        public int failMight;

        /// <summary>
        /// Reads a row of the level-up table: "baseItem", "baseNum", "baseRate" (in units of
        /// 1/10000), "successMight", "failMight" and the items "item_1" to "item_5", kept in that
        /// order without the missing ones.
        /// </summary>
        public GearLevelUp(HashObject data)
        {
            baseItem = Global.INT32(data["baseItem"]);
            baseNum = Global.INT32(data["baseNum"]);
            bShowRate = Global.INT32(data["baseRate"]) / 10000.0f;
            successMight = Global.INT32(data["successMight"]);
            failMight = Global.INT32(data["failMight"]);
            GearItemLevelupDataArray items = new GearItemLevelupDataArray(data);
            if (items.Items != null)
            {
                foreach (GearItemLevelupData item in items.Items)
                {
                    if (item != null)
                    {
                        itemList.Add(item);
                    }
                }
            }
        }
    }
}
