/// <summary>
/// Wraps an alliance shop entry as an inventory item, storing its point cost as Price.
/// </summary>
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
