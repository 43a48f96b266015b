/*
 * Orders jewel entries: by category, then jewels below max level before max-level ones, then,
 * among non-max jewels, those whose count reaches upgradeReqCount first, and finally by ascending
 * level. Negative means left sorts first.
 */
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{	
	public class JewelViewObjectComparator
	{
		public static int Compare(JewelViewObject left, JewelViewObject right)
		{
			// 1.カテゴリでまず分ける.
			
			JewelData lhs = left.jewelData;
			JewelData rhs = right.jewelData;
			if (lhs.category != rhs.category) {
                // The difference orders categories ascending; only its sign matters to callers.
                return lhs.category - rhs.category;
            }
			
			// 2.最大レベルかどうかで相対順位を決める.
			
			bool isJewelMaxLevelL = JewelCommonLogic.IsJewelMaxLevel(lhs);
			bool isJewelMaxLevelR = JewelCommonLogic.IsJewelMaxLevel(rhs);
			
			if(isJewelMaxLevelL != isJewelMaxLevelR)
			{
				if(isJewelMaxLevelL)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				// 3.列に応じて個数によるソートを行う.
				
				
				if(!isJewelMaxLevelL)
				{
					// A count equal to the requirement counts as enough, e.g. count 3 with
					// upgradeReqCount 3.
					bool isItemEnoughL = left.count >= lhs.upgradeReqCount;
					bool isItemEnoughR = right.count >= rhs.upgradeReqCount;
			
					if(isItemEnoughL != isItemEnoughR)
					{
						if(isItemEnoughL)
						{
							return -1;
						}
						else
						{
							return 1;
						}
					}
				}
				
				// 4.残りはレベルの昇順に並ぶ.
					
				return lhs.level - rhs.level;
			}
		}
	}
}
