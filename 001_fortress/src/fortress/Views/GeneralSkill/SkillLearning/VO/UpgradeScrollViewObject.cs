/*
 * Wraps the list of upgrade items; the constructor starts it as an empty list rather than null.
 */
using System.Collections.Generic;

namespace fortress.Views.GeneralSkill.SkillLearning.VO
{
    public class UpgradeScrollViewObject
    {
        public IList<UpgradeItemViewObject> itemList;
       
        public UpgradeScrollViewObject()
        {
            this.itemList = new List<UpgradeItemViewObject>();
        }
    }
}
