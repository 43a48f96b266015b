/*
 * A popup that lists upgrade items: InitWithObject clears the scroll list and adds one row for
 * each entry in the given item list.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;

namespace fortress.Views.GeneralSkill.SkillLearning
{
    public class UpgradeScrollPop : NGUIPaneBase
    {
        [SerializeField]
        private NGUIScrollView itemView;

        public void InitWithObject(UpgradeScrollViewObject vo)
        {
            // A null data object or a missing list leaves the existing rows in place.
            if (vo != null && itemView != null)
            {
                itemView.Clear();
                for (int i = 0; i < vo.itemList.Count; i++)
                {
                    UpgradeItemViewObject skillVO = vo.itemList[i];
                    itemView.AddItem(skillVO);
                }
            }
        }
    }
}
