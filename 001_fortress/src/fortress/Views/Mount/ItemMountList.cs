/*
 * Shows one mount as a row of an endless-scroll list: its icon, localized name and level colored
 * by rarity, stat bonuses, a fullness bar, the owner's name and the feed, equip and right-hand
 * buttons. Init looks up the mount's per-level data in MountGDS and stores the four callbacks,
 * then refreshes the equip state, the attributes and whether the mount can be fed. The button
 * handlers read the stored mount and knight when clicked and pass UniqueId to the callbacks. The
 * FullDegree setter repaints the bar, the percent label and the attribute colors, and
 * DoFeedAnimation drives that setter step by step.
 */
using UnityEngine;
using fortress.Views.Common;
using System.Collections.Generic;
using ItemMountGDS = fortress.MountGDS.ItemMountGDS;
using fortress.DataClasses.Mount;
using fortress.Controllers.Mount;
using System;

namespace fortress.Views.Mount
{
    public class ItemMountList : ItemNGUIEndLessScroll
    {
        [SerializeField]
        private UILabel mountNameLvLab;
        [SerializeField]
        private GameObject mountIconPrefab;
        [SerializeField]
        private GameObject mountIconBtnGo;

        [SerializeField]
        private UILabel attackAddLab;
        [SerializeField]
        private UILabel lifeAddLab;
        [SerializeField]
        private UILabel speedAddLab;
        [SerializeField]
        private UILabel loadAddLab;
        [SerializeField]
        private UILabel troopLimitAddLab;

        [SerializeField]
        private TweenNGUIProgressBar fullProgressBarAni;
        [SerializeField]
        private UIProgressBar fullProgressBar;
        [SerializeField]
        private UITexture fullProgressBarFg;
        [SerializeField]
        private UILabel fullDegreeValLab;
        [SerializeField]
        private UILabel ownerNameLab;
        [SerializeField]
        private UIButton feedBtn;
        [SerializeField]
        private UIButton equipBtn;
        [SerializeField]
        private UILabel equipBtnLab;

        [SerializeField]
        private NGUITextureButton rightBtn;
        [SerializeField]
        private UIDragScrollView uiDragScrollView;

        private MountItem mMount;
        private ItemMountGDS mGds;
        /// <summary>
        /// The knight a mount is being chosen for. Its knightId is compared with the mount's
        /// ownKnightId to choose between riding and dismounting.
        /// </summary>
        private GUICommon.KnightInfo mToEquipknight;

        private Action<int> mOnClickIcon;
        private Action<int> mOnRightBtn;
        private Action<int,bool> mOnMountEquip;
        private Action<int> mOnMountFeed;

        public int UniqueId { get; private set; }

        private IconMount mMountIconCom = null;
        /// <summary>
        /// Creates the icon from the prefab on first access, as a child at a fixed local offset and
        /// 0.85 scale. Later Init calls reuse the same icon when the row is recycled.
        /// </summary>
        private IconMount MountIconCom
        {
            get
            {
                if (mMountIconCom == null)
                {
                    GameObject iconGo = Instantiate(mountIconPrefab) as GameObject;

                    iconGo.transform.parent = this.transform;
                    iconGo.transform.localPosition = new Vector3(-225f, -28f, 1f);
                    iconGo.transform.localScale = new Vector3(0.85f, 0.85f, 1f);

                    this.mMountIconCom = iconGo.GetComponent<IconMount>() ;
                }
                return this.mMountIconCom;
            }
        }

        /// <summary>
        /// Each onClick list is replaced with a new list rather than added to, so calling this on
        /// every Init does not stack duplicate handlers. The lambdas read the fields when clicked,
        /// so they follow the latest Init.
        /// </summary>
        private void InitBtnAction()
        {
            this.rightBtn.onClick = new List<EventDelegate>
                { 
                new EventDelegate(() => {
                    if (this.mOnRightBtn != null)
                    {
                        this.mOnRightBtn(this.UniqueId);
                    }
                })
            };

            this.equipBtn.onClick = new List<EventDelegate>
            {
                new EventDelegate(() => {
                    if (this.mOnMountEquip != null)
                    {
                        // True only when the mount is equipped by the target knight, the same case
                        // in which CheckMountEquiped labels the button as dismount. Otherwise the
                        // click means ride.
                        var isDismount = this.mMount.IsEquiped && this.mToEquipknight.knightId == this.mMount.ownKnightId;
                        this.mOnMountEquip(this.UniqueId, isDismount);
                    }
                })
            };

            this.feedBtn.onClick = new List<EventDelegate>
            { 
                new EventDelegate(() => {
                    if (this.mOnMountFeed != null)
                    {
                        this.mOnMountFeed(this.UniqueId);
                    }
                })
            }; 
            
            UIEventListener.Get(mountIconBtnGo).onClick = (GameObject go) =>
            {
                if (mOnClickIcon != null)
                {
                    mOnClickIcon(UniqueId);
                }
            };

            // Passes press and drag on the icon to the list's scroll view, so a drag that starts
            // on the icon still scrolls the list. Press is passed on only while this row is active
            // and drag scrolling is enabled.
            UIEventListener.Get(mountIconBtnGo).onPress = (go, pressed) =>
            {
                if (uiDragScrollView.scrollView != null && uiDragScrollView.enabled && NGUITools.GetActive(this.gameObject))
                {
                    uiDragScrollView.scrollView.Press(pressed);
                }
            };

            UIEventListener.Get(mountIconBtnGo).onDrag = (go, delta) =>
            {
                if (uiDragScrollView.scrollView != null && NGUITools.GetActive(uiDragScrollView))
                {
                    uiDragScrollView.scrollView.Drag();
                }
            };
        }

        /// <summary>
        /// Takes a percentage from 0 to 100. For example, 73.6 shows "74%" through RoundToInt and
        /// sets the bar to 0.736. All five attribute labels share one color, chosen by whether the
        /// buff is active at that fullness. The getter reads the mount itself, not the value last
        /// set.
        /// </summary>
        private int FullDegree
        {
            set
            {
                fullProgressBarFg.color = MountContants.GetFullDegreeBarColor(value);
                attackAddLab.color = MountContants.AttributeTxtColor(MountContants.IsMountBuffActive(value));
                troopLimitAddLab.color = loadAddLab.color = speedAddLab.color = lifeAddLab.color = attackAddLab.color;

                fullDegreeValLab.text = string.Format("{0}%", Mathf.RoundToInt(value));
                this.fullProgressBar.value = value / 100f;

                // CheckMountCanFeed reads the mount's stored fullness, not this value, so during
                // an animation the feed button follows the stored degree.
                CheckMountCanFeed();
            }
            get
            {
                return this.mMount.GetFullDegree();
            }
        }

        public void Init(int uniqueId, bool isInEquipMenu, GUICommon.KnightInfo toEquipknight,
            Action<int> onClickIcon, Action<int> onItemRightBtn, Action<int,bool> onMountEquip, Action<int> onMountFeed)
        {
            // Looks the mount up by id in MountManager. A null result takes the empty-row branch
            // of the other overload.
            this.Init(SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(uniqueId),
                isInEquipMenu, toEquipknight, onClickIcon, onItemRightBtn, onMountEquip, onMountFeed);
        }

        public void Init(MountItem mount, bool isInEquipMenu, GUICommon.KnightInfo toEquipknight,
            Action<int> onClickIcon, Action<int> onItemRightBtn, Action<int, bool> onMountEquip, Action<int> onMountFeed)
        {
            this.InitBtnAction();
            // Stops any running feed tween first, so a tween started for the mount this row showed
            // before cannot keep writing FullDegree after the row is rebound.
            this.StopFeedAnimation();
            this.mMount = mount;
            // Cleared so that an empty row, or a mount with no per-level data, shows zero bonuses
            // and keeps feed disabled.
            this.mGds = null;
            this.mToEquipknight = toEquipknight;

            if (mount != null)
            {
                this.mOnClickIcon = onClickIcon;
                this.mOnRightBtn = onItemRightBtn;
                this.mOnMountEquip = onMountEquip;
                this.mOnMountFeed = onMountFeed;

                this.UniqueId = mount.uniqueId;
                this.MountIconCom.Init(mount.mountId, mount.level, false, false);
                // For mountId 12 at level 5 this looks up the key "MountName.M12" and appends the
                // localized level prefix followed by 5 in parentheses.
                this.mountNameLvLab.text = string.Format("{0} ({1})", NGUIMediator.GetLocalizedString(string.Format("MountName.M{0}", mount.mountId)), NGUIMediator.GetLocalizedString("Common.Lv") + mount.level);
                this.mountNameLvLab.color = MountContants.GetRareLvColor(mount.rareLv);
                this.mGds = MountGDS.Instance.GetMountGDS(mount.mountId, mount.level);
                // Runs after mGds is assigned, because the setter calls CheckMountCanFeed, which
                // needs mGds.
                this.FullDegree = this.mMount.GetFullDegree();
            }
            else
            {
                this.mOnRightBtn = null;
                this.mOnMountEquip = null;
                this.mOnMountFeed = null;

                this.UniqueId = 0;
                this.MountIconCom.Init(0, 0, false, false);
                this.mountNameLvLab.text = string.Empty;
                this.mountNameLvLab.color = MountContants.GetRareLvColor(1);
                // An empty row shows "0%" and an empty bar, and the feed button stays disabled.
                this.FullDegree = 0;
            }

            // CheckMountEquiped needs mGds for the level requirement, so it runs after the branch
            // above. The right-hand button is hidden inside the equip menu.
            this.CheckMountEquiped(isInEquipMenu, toEquipknight);
            this.InitAttributes();
            this.CheckMountCanFeed();
            NGUITools.SetActive(this.rightBtn.gameObject, !isInEquipMenu);
        }

        /// <summary>
        /// Tweens the bar from its current value up to full over duration. Each step turns the
        /// fraction into a percent with CeilToInt, so 0.731 shows 74 and the label reaches 100 at
        /// the end.
        /// </summary>
        public void DoFeedAnimation(float duration)
        {
            this.fullProgressBarAni.Begin(fullProgressBar.value, 1f, false, duration,
                (fullDegree) => {
                    this.FullDegree = Mathf.CeilToInt(fullDegree * 100f);
            }, null);
        }

        private void StopFeedAnimation()
        {
            this.fullProgressBarAni.enabled = false;
        }

        /// <summary>
        /// Bonuses come from the per-level data. Attack, life, speed and load are shown as
        /// percentages, and the troop limit as a plain count, so an attack of 5 shows "+5%".
        /// </summary>
        private void InitAttributes()
        {
            if (this.mMount == null || this.mGds == null)
            {
                this.loadAddLab.text = this.speedAddLab.text = this.lifeAddLab.text = this.attackAddLab.text = "+ 0%";
                this.troopLimitAddLab.text = "+ 0";
                return;
            }

            this.attackAddLab.text = string.Format("+{0}%", this.mGds.attack);
            this.lifeAddLab.text = string.Format("+{0}%", this.mGds.life);
            this.speedAddLab.text = string.Format("+{0}%", this.mGds.speed);
            this.loadAddLab.text = string.Format("+{0}%", this.mGds.load);
            this.troopLimitAddLab.text = string.Format("+{0}", this.mGds.limit);
        }

        private void CheckMountEquiped(bool isInEquipMenu, GUICommon.KnightInfo toEquipknight)
        {
            if (this.mMount != null)
            {
                if (this.mMount.IsEquiped) //can be pick off
                {
                    var ownerKnightInfo = SingletonMonoBehaviour<GUICommon>.Instance.GetKnightBaseInfo(this.mMount.ownKnightId);
                    this.ownerNameLab.text = ownerKnightInfo != null ? NGUIMediator.GetLocalizedString("Common.Owner") + ":" + ownerKnightInfo.showName : string.Empty;
                    // Only the knight who owns the mount gets the dismount button, and it is
                    // enabled only while that knight's status is Active. For any other knight the
                    // button is hidden.
                    if (this.mMount.ownKnightId == toEquipknight.knightId)
                    {
                        NGUITools.SetActive(this.equipBtn.gameObject, true);
                        this.equipBtn.isEnabled = toEquipknight.generalStatus == (int)General.GeneralStatus.Active;
                        this.equipBtnLab.text = NGUIMediator.GetLocalizedString("Mount.DismountBtn");
                    }
                    else
                    {
                        NGUITools.SetActive(this.equipBtn.gameObject, false);
                    }
                    this.MountIconCom.IsEquiped = true;
                }
                else //can be pick On
                {
                    this.ownerNameLab.text = string.Empty;
                    this.equipBtnLab.text = NGUIMediator.GetLocalizedString("Mount.RideBtn");
                    if (isInEquipMenu)
                    {
                        NGUITools.SetActive(this.equipBtn.gameObject, true);
                        // Missing per-level data counts as not equippable. Otherwise the knight's
                        // level must be at least knightLvReq, and the button also needs an Active
                        // status.
                        if (this.mGds != null && toEquipknight.level >= this.mGds.knightLvReq)//can be equiped
                        {
                            this.MountIconCom.CantEquip = false;
                            if (toEquipknight.generalStatus == (int)General.GeneralStatus.Active)
                            {
                                this.equipBtn.isEnabled = true;
                            }
                            else
                            {
                                this.equipBtn.isEnabled = false;
                            }
                        }
                        else//can not be equiped
                        {
                            this.MountIconCom.CantEquip = true;
                            this.equipBtn.isEnabled = false;
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(this.equipBtn.gameObject, false);
                    }
                    this.MountIconCom.IsEquiped = false;
                }
            }
            else
            {
                // An empty row shows no owner and no equip button.
                this.ownerNameLab.text = string.Empty;
                NGUITools.SetActive(this.equipBtn.gameObject, false);
            }
        }

        private void CheckMountCanFeed()
        {

            // Feeding is blocked for an empty row, for missing data, or once fullness reaches 100.
            if (this.mMount == null || this.mGds == null || this.mMount.GetFullDegree() >= 100)
            {
                this.feedBtn.isEnabled = false;
                return;
            }

            var soulPointCost = MountManager.Instance.GetFeedMountCost(mMount);
            // Enabled only when the soul count covers the cost, so a cost of 30 with 25 souls
            // leaves the button disabled.
            this.feedBtn.isEnabled = MountManager.Instance.SoulNum >= soulPointCost;
        }
    }
}
