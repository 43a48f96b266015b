/*
 * Pairs a jewel's static data with its number of copies, which CanJewelBeUpgraded compares against
 * upgradeReqCount.
 */
using fortress.Models.Jewel;

namespace fortress.Views.Jewel.Models
{
    public class JewelViewObject
    {
        public JewelViewObject()
        {
        }

        public JewelData jewelData { get; set; }

        public int count { get; set; }
    }
}
