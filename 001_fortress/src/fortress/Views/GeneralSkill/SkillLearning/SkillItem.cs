/*
 * A scroll-view row for one skill slot that shows one of three child groups (empty, locked or
 * learned) according to the SlotInfo held as item data. Awake creates the skill icon under the
 * learned group and routes press and drag from the three buttons to the enclosing scroll view. On
 * data change, OnDataChanged picks the state from skillID, fills the name and description labels
 * and, for a learned skill, sets up the icon. The three button methods read the same slot data and
 * pass slot, skill and level to callbacks that the owner assigns.
 */
using System;
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using fortress.Views.GameCommonWidgets;
using fortress.Views.GeneralSkill.SkillLearning.VO;

namespace fortress.Views.GeneralSkill.SkillLearning
{
    public class SkillItem : NGUIScrollViewItem
    {
        [SerializeField]
        private UILabel lblName;

        [SerializeField]
        private UILabel lblDesc;

        [SerializeField]
        private UIButton btnInfo;

        [SerializeField]
        private UIButton btnUpgrade;

        [SerializeField]
        private UIButton btnLearning;

        [SerializeField]
        private UIDragScrollView uiDragScrollView;

        public GameObject emptyGo;

        public GameObject notEmptyGo;

        public GameObject lockGo;

        public GameObject skillIconPrefab;

        private SkillIcon mSkillIcon;

        /// <summary>
        /// Callbacks set by the owner, each skipped when null; the info callback gets skill ID and
        /// level, while the learn and upgrade callbacks also get the slot ID first.
        /// </summary>
        public Action<Constant.GeneralSkillState, int> infoDelegation;

        public Action<int, Constant.GeneralSkillState, int> learnDelegation;

        public Action<int, Constant.GeneralSkillState, int> upgradeDelegation;

        private int mIndex;

        /// <summary>
        /// Both flags start true, and their setters only change visibility when given true, so
        /// assigning false just stores the flag.
        /// </summary>
        private bool mIsEmpty = true;

        private bool mIsLock = true;


        public int Index
        {
            get
            {
                return mIndex;
            }
            private set
            {
                mIndex = value;
            }
        }

        public bool IsEmpty
        {
            set
            {
                mIsEmpty = value;
                // Only the true case switches groups: the empty group is shown and the learned and
                // locked groups are hidden.
                if (mIsEmpty)
                {
                    NGUITools.SetActive(emptyGo, true);
                    NGUITools.SetActive(notEmptyGo, false);
                    NGUITools.SetActive(lockGo, false);
                }
            }
            get
            {
                return mIsEmpty;
            }
        }

        public bool IsLock
        {
            set
            {
                mIsLock = value;
                // Mirrors IsEmpty: true shows only the lock group, false changes nothing on
                // screen.
                if (mIsLock)
                {
                    NGUITools.SetActive(emptyGo, false);
                    NGUITools.SetActive(notEmptyGo, false);
                    NGUITools.SetActive(lockGo, true);
                }
            }
            get
            {
                return mIsLock;
            }
        }

        private void Awake()
        {
            //创建技能图标
            GameObject go = NGUITools.AddChild(notEmptyGo, skillIconPrefab);
            // Fixed offset and a 10/11 scale place the icon inside the learned group; GetItemPos
            // later returns this local position.
            go.transform.localPosition = new Vector3(-248f, 22, 0f);
            go.transform.localScale = new Vector3(10f / 11f, 10f / 11f, 1f);
            mSkillIcon = go.GetComponent<SkillIcon>();
            // Must run after the icon exists so the row is ready before any data arrives.
            InitBtnDrag();
        }

        void InitBtnDrag()
        {
            // The buttons take touch events themselves, so without forwarding, pressing on a
            // button would not start a scroll; press is passed on only while the drag component is
            // enabled and this row is active.
            UIEventListener.Get(btnInfo.gameObject).onPress = UIEventListener.Get(btnUpgrade.gameObject).onPress = UIEventListener.Get(btnLearning.gameObject).onPress = delegate(GameObject go, bool pressed)
            {
                if (uiDragScrollView.scrollView != null && uiDragScrollView.enabled && NGUITools.GetActive(this.gameObject))
                {
                    uiDragScrollView.scrollView.Press(pressed);
                }
            };
            // Drag is forwarded on a different test from press: it checks the drag component's own
            // active state, not this row's.
            UIEventListener.Get(btnInfo.gameObject).onDrag = UIEventListener.Get(btnUpgrade.gameObject).onDrag = UIEventListener.Get(btnLearning.gameObject).onDrag = delegate(GameObject go, UnityEngine.Vector2 delta)
            {
                if (uiDragScrollView.scrollView != null && NGUITools.GetActive(uiDragScrollView))
                {
                    uiDragScrollView.scrollView.Drag();
                }
            };
        }

        public UnityEngine.Vector3 GetItemPos()
        {
            return mSkillIcon.transform.localPosition;
        }

        //获取第几个槽位
        public int GetSlot()
        {
            // Assumes itemData is a SlotInfo; the slot number comes from its skill record.
            SlotInfo skillInfo = itemData as SlotInfo;
            return skillInfo.skill.slotID;
        }

        public void SetItemData(SlotInfo vo)
        {
            this.itemData = vo;
        }

        public void EnableAnim(bool bAnim)
        {
            if (mSkillIcon != null)
            {
                // Toggles the game object of the first TweenAlpha found under the icon, so passing
                // false hides that fade effect.
                TweenAlpha ta = mSkillIcon.GetComponentInChildren<TweenAlpha>();
                if (ta != null)
                {
                    NGUITools.SetActive(ta.gameObject, bAnim);
                }
            }
        }

        protected override void OnDataChanged()
        {
            SlotInfo skillInfo = itemData as SlotInfo;
            if (skillInfo != null)
            {
                // skillID doubles as a slot-state marker: the NoLearn and Locked values mean no
                // learned skill, and any other value is a real skill.
                if (skillInfo.skill.skillID == Constant.GeneralSkillState.NoLearn)
                {
                    IsEmpty = true;
                    lblName.text = Data.getArString("KSkill.SkillNull");
                    lblDesc.text = Data.getArString("KSkill.SkillNullDesc");
                }
                else if (skillInfo.skill.skillID == Constant.GeneralSkillState.Locked)
                {
                    IsLock = true;
                    lblName.text = Data.getArString("KSkill.SkillLock");
                    // The unlock level is inserted into the localized lock description.
                    lblDesc.text = string.Format(Data.getArString("KSkill.SkillLockDesc"), skillInfo.lockLv);
                }
                else
                {
                    // The learned branch sets the three groups directly instead of through the
                    // setters, so mIsEmpty and mIsLock keep their earlier values.
                    NGUITools.SetActive(emptyGo, false);
                    NGUITools.SetActive(notEmptyGo, true);
                    NGUITools.SetActive(lockGo, false);
					lblName.color = Constant.GetRareColor(skillInfo.skill.skillRare);
                    // Name and description keys are built by appending the skill ID to a fixed
                    // prefix.
                    lblName.text = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + skillInfo.skill.skillID);
                    lblDesc.text = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + skillInfo.skill.skillID);
                    InitSkilllIcon(skillInfo.skill.skillID, skillInfo.skill.skillLevel, skillInfo.skill.skillRare);
                }
            }
        }

        public override int CompareTo(NGUIScrollViewItem other)
        {
            // Always 0, so every row compares equal and no ordering is imposed.
            return 0;
        }

        //创建技能图标
        private void InitSkilllIcon(Constant.GeneralSkillState skillID, int skillLevel, int skillRare)
        {
            SkillInfoViewObject sivo = new SkillInfoViewObject();
            sivo.skillID = skillID;
            sivo.skillLevel = skillLevel;
            sivo.skillRare = skillRare;
            mSkillIcon.Init(sivo);
        }

        //打开技能学习界面
        public void OpenLearnSkill()
        {
            SlotInfo skillInfo = itemData as SlotInfo;
            if (learnDelegation != null)
            {
                learnDelegation(skillInfo.skill.slotID, skillInfo.skill.skillID, skillInfo.skill.skillLevel);
            }
        }

        public override bool IsItemDataEqual(object newItemData)
        {
            // Returns true only when lock level, skill ID, level, rarity and slot ID all match
            // between the new and current slot data.
            SlotInfo newSlot = newItemData as SlotInfo;
            SlotInfo currentSlot = itemData as SlotInfo;
            if(newSlot.lockLv==currentSlot.lockLv&&newSlot.skill.skillID==currentSlot.skill.skillID&&newSlot.skill.skillLevel==currentSlot.skill.skillLevel
                &&newSlot.skill.skillRare==currentSlot.skill.skillRare&&newSlot.skill.slotID==currentSlot.skill.slotID)
            {
                return true;
            }
            return false;
        }
        //升级技能
        public void UpgradeSkill()
        {
            SlotInfo skillInfo = itemData as SlotInfo;
            if (upgradeDelegation != null)
            {
                upgradeDelegation(skillInfo.skill.slotID, skillInfo.skill.skillID, skillInfo.skill.skillLevel);
            }
        }

        //打开技能详情界面
        public void OpenSkillInfo()
        {
            SlotInfo skillInfo = itemData as SlotInfo;
            if (infoDelegation != null)
            {
                infoDelegation(skillInfo.skill.skillID, skillInfo.skill.skillLevel);
            }
        }

    }
}
