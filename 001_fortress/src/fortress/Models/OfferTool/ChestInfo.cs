/*
 * Describes one chest in an offer. MysteryOffer fills id, price, limitTime, boxBg and offerId for
 * each box, and stores the contents in chestContain as nested entries with type MUST or MAYBE and
 * a quantity in num.
 */
using System.Collections.Generic;
namespace fortress.Models.OfferTool
{
	public class ChestInfo
    {
        public const int MUST = 1;
        public const int MAYBE = 2;
        
        public int id;
        public int category;
        public int num;
        public int type;
        public int limitTime;
        public string boxBg;
        public int price;
        public int position;
        public string offerId;
        public int lv;
        public List<ChestInfo> chestContain = new List<ChestInfo>();

        public bool isClaimed;
        public long maxProgress;
        public long currentProgress;

        public ChestInfo() { }
    }
}
