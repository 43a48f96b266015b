/*
 * Plain fields for one chest offer entry; price is text, the rest integers.
 */
namespace fotress.Models.OfferTool
{
	public class MysteryChestOfferItemVo
	{
        public int chestId;
        public int chestName;
        public int chestIcon;
        public string price;
        public int limitTimes;

		public MysteryChestOfferItemVo () {}
	}
}
