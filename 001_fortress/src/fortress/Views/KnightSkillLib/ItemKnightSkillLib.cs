/*
 * A row in the knight skill library list. Init stores the skill data, builds or reuses a
 * SkillIcon, and sets the localized name, rarity-colored title and description. It also picks one
 * of three lock states: unlocked, locked but unlockable (button enabled, lock image shown), or
 * locked and blocked (reason text and blocked image). Clicks on the button and row go to
 * delegates, and press and drag on the button and masks go to the enclosing scroll view. OnUnlock
 * plays a timed unlock effect with input blocked, then re-runs Init on the same data, raises
 * OnUnlockEndDelegate and shows a toast.
 */
using System.Collections;
using fortress.DataClasses.KnightSkillLib;
using fortress.Views.CommonVO;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.KnightSkillLib
{
    public class ItemKnightSkillLib : NGUIItem
    {
        public static readonly string ResPath = "Prefabs/NGUI/KnightSkillLib/ItemKnightSkillLib";

        [SerializeField]
        private GameObject iconMaskGo;

        [SerializeField]
        private UILabel skillNameLab;

        [SerializeField]
        private UILabel skillDescLab;

        [SerializeField]
        private UIButton unlockBtn;

        [SerializeField]
        private GameObject unlockBtnMaskGo;

        [SerializeField]
        private UILabel cantUnlockReasonLab;

        [SerializeField]
        private GameObject lockedTexGo;

        [SerializeField]
        private UITexture cantUnlockTex;

        [SerializeField]
        private GameObject skillIconPrefab;

        [SerializeField]
        private UIDragScrollView uiDragScrollView;

        private KnightSkillData mdata;

        public KnightSkillData SkillData
        {
            get
            {
                return mdata;
            }
        }

        /// <summary>
        /// Raised with this row when the unlock button is clicked while the skill is locked and can
        /// be unlocked.
        /// </summary>
        public Action<ItemKnightSkillLib> OnUnlockDelegate;

        /// <summary>
        /// Raised after the unlock effect finishes and the row has been re-initialized.
        /// </summary>
        public Action OnUnlockEndDelegate;

        public Action<ItemKnightSkillLib> OnClickItemDelegate;

        /// <summary>
        /// Called with false when the unlock effect starts and with true after it ends, alongside
        /// the global NGUI input toggle.
        /// </summary>
        public Action<bool> enableUIInputDelegate;

        /// <summary>
        /// Backing field read by the unlock click handler; it is set only through IsUnlocked.
        /// </summary>
        private bool mIsUnlocked;

        private SkillIcon mSkillIcon;

        /// <summary>
        /// The icon is created once from the prefab at a fixed offset and reused on later Init
        /// calls. Its TweenAlpha, if any, is disabled so it does not run.
        /// </summary>
        private void InitSkillIcon(SkillInfoViewObject skillInfo)
        {
            if (mSkillIcon == null)
            {
                GameObject go = NGUITools.AddChild(gameObject, skillIconPrefab);
                go.transform.localPosition = new Vector3(-244,0,0);
                mSkillIcon = go.GetComponent<SkillIcon>();
                TweenAlpha _TweenAlpha = go.GetComponent<TweenAlpha>();
                if (_TweenAlpha != null)
                {
                    _TweenAlpha.enabled = false;
                }
            }
            mSkillIcon.Init(skillInfo);
        }

        private void SetSkillNameColor()
        {
            if (mdata == null)
            {
                return;
            }
            // The rare value is cast to RareLevel; a value outside the four handled levels keeps
            // the label's current color.
            switch ((Constant.RareLevel)mdata.gdsData.rare)
            {
                case Constant.RareLevel.common:
                    skillNameLab.color = RareLevColor.common;
                    break;
                case Constant.RareLevel.advance:
                    skillNameLab.color = RareLevColor.advance;
                    break;
                case Constant.RareLevel.rare:
                    skillNameLab.color = RareLevColor.rare;
                    break;
                case Constant.RareLevel.epic:
                    skillNameLab.color = RareLevColor.epic;
                    break;
            }
        }

        private bool IsUnlocked
        {
            get
            {
                return mIsUnlocked;
            }

            // Unlocking hides the unlock button and the reason label. Locking shows the button and
            // enables the reason label, which IsCanUnlock may then hide.
            set
            {
                mIsUnlocked = value;
                cantUnlockReasonLab.enabled = !value;
                NGUITools.SetActive(unlockBtn.gameObject, !value);
            }
        }

        private bool mIsCanUnlock;

        private bool IsCanUnlock
        {
            get
            {
                return mIsCanUnlock;
            }

            // Writes the same reason label as IsUnlocked, so the order of the two calls in Init
            // decides what is visible.
            set
            {
                mIsCanUnlock = value;
                cantUnlockReasonLab.enabled = !value;
                unlockBtn.isEnabled = value;
            }
        }

        public void Init(KnightSkillData data,bool isFteItem)
        {
            mdata = data;
            // skillLevel -1 makes SkillIcon hide its level badge, and isCanUnlock picks the grey
            // or normal icon look.
            InitSkillIcon(new SkillInfoViewObject
            {
                skillID = (Constant.GeneralSkillState)data.gdsData.skillType,
                skillLevel = -1,
                skillRare = mdata.gdsData.rare,
                isCanUnlock = data.isCanUnlock
            });
            // Name and description keys end in the skill type; for example, type 5 gives
            // "KSkill.SkillName_5" and "KSkill.SkillDesc_5".
            skillNameLab.text = NGUIMediator.GetLocalizedString("KSkill.SkillName_" +  data.gdsData.skillType);
            SetSkillNameColor();
            skillDescLab.text = NGUIMediator.GetLocalizedString("KSkill.SkillDesc_" + data.gdsData.skillType);

            // Set before IsCanUnlock. For a locked but unlockable skill, IsUnlocked(false) enables
            // the reason label and IsCanUnlock(true) disables it again, leaving only the enabled
            // button. For an unlocked skill, IsCanUnlock is never set.
            IsUnlocked = data.isUnlocked;
            if (!IsUnlocked)
            {
                IsCanUnlock = data.isCanUnlock;
                if (!IsCanUnlock)
                {
                    //Set cant unlock reason
                    switch (data.cantUnlockMainReason)
                    {
                        // Only a skill-point shortage gets its own message; every other main
                        // reason shows the generic requirements text.
                        case UnlockConditionType.skillPoint:
                            cantUnlockReasonLab.text = NGUIMediator.GetLocalizedString("KSkill.NotEnoughPoint");
                            break;
                        default:
                            cantUnlockReasonLab.text = NGUIMediator.GetLocalizedString("KSkill.NotMeetReqs");
                            break;
                    }

                    // Blocked skills show the cannot-unlock image instead of the lock image, while
                    // unlockable ones show the lock image.
                    cantUnlockTex.enabled = true;
                    NGUITools.SetActive(lockedTexGo, false);
                }
                else
                {
                    cantUnlockTex.enabled = false;
                    NGUITools.SetActive(lockedTexGo, true);
                }
            }
            else
            {
                //Unlocked
                cantUnlockTex.enabled = false;
                NGUITools.SetActive(lockedTexGo,false);
            }

            // Runs on every Init, and the handlers are assigned rather than added, so repeated
            // Init calls replace them instead of stacking.
            InitUIEvt();
            // Only a locked but unlockable skill in an fte item gets this fixed name.
            // Re-initialization after unlocking passes false and does not rename it back.
            if (isFteItem && !IsUnlocked && data.isCanUnlock)
            {
                gameObject.name = "ItemKnightSkillLib_fte_unlocked";
            }
        }

        private void InitUIEvt()
        {
            //Set click event
            unlockBtn.onClick = new List<EventDelegate>
                    {
                        new EventDelegate(delegate()
                        {
                            // Checked at click time, so a row that has become unlocked or blocked
                            // since Init ignores the click.
                            if (!mIsUnlocked && IsCanUnlock)
                            {
                                //Trigger unlock delegate
                                if (OnUnlockDelegate != null)
                                {
                                    OnUnlockDelegate(this);
                                }

                            }
                        })
                    };
            UIEventListener.Get(gameObject).onClick = (go)=>
            {
                if (OnClickItemDelegate != null)
                {
                    OnClickItemDelegate(this);
                }
            };

            //| 用于解决滚动问题
            UIEventListener.Get(unlockBtn.gameObject).onPress = UIEventListener.Get(unlockBtnMaskGo).onPress
                = UIEventListener.Get(iconMaskGo).onPress = (go, pressed) =>
                {
                    // Press is passed on only when the drag component is enabled and this row is
                    // active, so pressing the button or mask areas still starts a scroll.
                    if (uiDragScrollView.scrollView != null && uiDragScrollView.enabled && NGUITools.GetActive(gameObject))
                    {
                        uiDragScrollView.scrollView.Press(pressed);
                    }
                };  
            UIEventListener.Get(unlockBtn.gameObject).onDrag 
                = UIEventListener.Get(unlockBtnMaskGo).onDrag
                = UIEventListener.Get(iconMaskGo).onDrag
                = (go, delta) =>
                {
                    // Drag checks only that the drag component's object is active, not the
                    // component's enabled flag.
                    if (uiDragScrollView.scrollView != null && NGUITools.GetActive(uiDragScrollView))
                    {
                        uiDragScrollView.scrollView.Drag();
                    }
                };     
        }

        /// <summary>
        /// Only plays the effect and refreshes the row; it does not change mdata, so the refreshed
        /// state comes from whatever mdata holds when the effect ends.
        /// </summary>
        public void OnUnlock()
        {
            CoHelper.Instance.StartCo(PlayUnlockAnimation());
        }

        private void OnUnlockEnd()
        {
            Init(mdata, false);
            if (OnUnlockEndDelegate != null)
            {
                OnUnlockEndDelegate();
            }
        }

        /// <summary>
        /// Runs on CoHelper rather than on this row, so the coroutine keeps going if the row is
        /// destroyed. The checks after each wait catch that case, restore global input and stop.
        /// The whole effect takes about 2.2 seconds.
        /// </summary>
        private IEnumerator PlayUnlockAnimation()
        {
            NGUIMediator.EnableNGUIInput(false);
            yield return new WaitForSeconds(0.4f);
            // A destroyed Unity object compares equal to null, which is how a row destroyed during
            // the wait is detected.
            if (this == null || this.transform == null)
            {
                NGUIMediator.EnableNGUIInput(true);
                yield break;
            }
            if (enableUIInputDelegate!=null)
            {
                enableUIInputDelegate(false);
            }
            NGUITools.SetActive(lockedTexGo, false);
            const string particlePath = "Prefabs/Partical/GeneralSkill/KnightSkillLib/Unlock/jiesuo";
            var parPrefab = Resources.Load(particlePath, typeof(GameObject)) as GameObject;
            // The particle is parented to the lock image's parent, because the lock image was just
            // deactivated and would hide its children.
            var parGo = NGUITools.AddChild(lockedTexGo.transform.parent.gameObject, parPrefab);
            NGUITools.SetActive(parGo, true);
            yield return new WaitForSeconds(1.8f);
            if (this == null || this.transform == null)
            {
                NGUIMediator.EnableNGUIInput(true);
                yield break;
            }
            Destroy(parGo);
            // Init runs again before the toast so the row shows its new state. The toast names the
            // skill with the same name key as the title.
            OnUnlockEnd();
            SingletonMonoBehaviour<GUICommon>.Instance.ToastMsg(String.Format(NGUIMediator.GetLocalizedString("KSkill.SkillUnlocked"),
                NGUIMediator.GetLocalizedString("KSkill.SkillName_" + mdata.gdsData.skillType)));
            if (enableUIInputDelegate != null)
            {
                enableUIInputDelegate(true);
            }
           
            // Global input is restored last, after the delegate has been told input may resume.
            NGUIMediator.EnableNGUIInput(true);
        }

    }
}
