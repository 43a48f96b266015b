/*
 * A row in the upgrade scroll list that shows one upgrade item's name, description, owned count,
 * limit and icon.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;

namespace fortress.Views.GeneralSkill.SkillLearning
{
    public class SkillScrollItem : NGUIScrollViewItem
    {
        [SerializeField]
        private UILabel lblName;

        [SerializeField]
        private UILabel lblDesc;

        [SerializeField]
        private UILabel lblOwn;

        [SerializeField]
        private UILabel lblLimit;

        [SerializeField]
        private UILabel parentLabel;

        public GameObject itemIconPrefab;

        private ItemIconWidget mItemIcon;

        /// <summary>
        /// The icon widget is created once under parentLabel and reused on every data change.
        /// </summary>
        void Awake()
        {
            var prefabItem = NGUITools.AddChild(parentLabel.gameObject, itemIconPrefab);
            mItemIcon = prefabItem.GetComponent<ItemIconWidget>();
        }

        protected override void OnDataChanged()
        {
            // itemData must hold an UpgradeItemViewObject; the owned and limit labels join a
            // localized prefix, a colon and the number.
            var skillItemVO = itemData as UpgradeItemViewObject;
            lblName.text = skillItemVO.itemName;
            lblDesc.text = skillItemVO.itemDesc;
            lblOwn.text = Data.getArString("Common.Owned") + ": " + skillItemVO.ownNum;
            lblLimit.text = Data.getArString("Common.Limit") + ": " + skillItemVO.limit;
            mItemIcon.init(skillItemVO.itemID);
        }

        /// <summary>
        /// Returning 0 ranks every row as equal.
        /// </summary>
        public override int CompareTo(NGUIScrollViewItem other)
        {
            return 0;
        }
    }
}
