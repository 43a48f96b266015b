/*
 * Plain data for one reward: sprite fields for an item, or jewelData when isJewel is set, as read
 * by ShootGameReward.
 */
using fortress.Models.Jewel;

namespace fortress.ShootGame.VO
{
    public class RewardInfoData
    {
        public int itemId;
        public string iconName;
        public string itemName;
        public string iconDescription;

        public UIAtlas atlas;

        public bool isJewel;
        public JewelData jewelData;

        public RewardInfoData()
        {

        }
    }
}
