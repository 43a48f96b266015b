/*
 * Builds an inventory item from ID, point price, count and category; every other inherited field
 * keeps its default.
 */
using fortress;
using SELSAREN.DataTable;

namespace SELSAREN.DataTable
{
    public class AllianceShopItemData : InventoryItemData
    {

        public AllianceShopItemData(int id, int point, int count, int cate)
        {
            Price = point;
            Category = cate;
            Count = count;
            ID = id;
        }
    }
}
