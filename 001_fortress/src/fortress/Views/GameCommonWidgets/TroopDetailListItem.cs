/*
 * Scroll-view row that passes its bound data to a troop detail widget whenever the data changes.
 * Data that is not a TroopViewObject is ignored and leaves the row unchanged.
 */
using fortress.Views.CommonVO;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class TroopDetailListItem : NGUIScrollViewItem
    {
        [SerializeField]
        private TroopDetailWidget troopDetail;

        protected override void OnDataChanged()
        {
            var vo = itemData as TroopViewObject;
            if (vo != null)
            {
                this.troopDetail.Init(vo);
            }
        }

        /// <summary>
        /// Every pair compares equal, so this comparison sets no order between rows.
        /// </summary>
        public override int CompareTo(NGUIScrollViewItem other)
        {
            return 0;
        }
    }
}
