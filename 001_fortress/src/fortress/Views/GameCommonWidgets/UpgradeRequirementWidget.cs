/*
 * Scroll-view row that shows one upgrade requirement. It sets the type name, required value and
 * current value as text, and shows exactly one of the satisfied or unsatisfied markers. Rows whose
 * data is not an IUpgradeRequire are left unchanged.
 */
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class UpgradeRequirementWidget : NGUIScrollViewItem
    {
        [SerializeField]
        private UILabel type;

        [SerializeField]
        private UILabel require;

        [SerializeField]
        private UILabel current;

        [SerializeField]
        private UIWidget satisfy;

        [SerializeField]
        private UIWidget notSatisfy;

        protected override void OnDataChanged()
        {
            var vo = itemData as IUpgradeRequire;
            if (vo != null)
            {
                type.text = vo.GetTypeName();
                require.text = vo.GetRequireValue();
                current.text = vo.GetCurrentValue();
                // Both markers are set from the same check with opposite values, so exactly one is
                // visible after each update.
                satisfy.gameObject.SetActive(vo.IsSatisfy());
                notSatisfy.gameObject.SetActive(!vo.IsSatisfy());
            }
        }

        /// <summary>
        /// Every pair is reported as equal, so rows get no ordering from this comparison.
        /// </summary>
        public override int CompareTo(NGUIScrollViewItem other)
        {
            return 0;
        }
    }
}
