/*
 * Shows one mount's details: name and level in its rarity color, rarity background, attribute
 * bonuses, a fullness bar with feed cost, an experience bar, and the knight it is equipped on. All
 * of it is read from MountManager and the MountGDS table. InitMountInfo rebuilds the whole view
 * from the manager's current MountItem. The Notify methods, called by the owning pane or popup
 * when the manager reports equip, feed or experience changes, either rebuild or animate toward the
 * new values. Animations run as coroutines on CoHelper with NGUI input disabled and finish by
 * calling InitMountInfo. mCurLevel and mCurExp hold the last shown level and experience, so each
 * animation knows where to start.
 */
using fortress.Controllers.Mount;
using fortress.DataClasses.Mount;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;
using fortress.Views.CommonVO;
using System.Collections;
using UnityEngine;

namespace fortress.Views.Mount
{
    public class MountDetailInfo : MonoBehaviour
    {
        /// <summary>
        /// Chooses which attribute text colors the FullDegree setter uses: MountDetailPopMenu's set
        /// when true, MountContants' set otherwise.
        /// </summary>
        [SerializeField]
        bool isPopupDetailMenu;

        [SerializeField]
        UILabel mountNameLab;

        [SerializeField]
        UILabel mountLvLab;

        [SerializeField]
        TweensGroup mountLvAniCom;

        [SerializeField]
        UILabel knightLvReqLab;

        [SerializeField]
        UILabel attackAddLab;

        [SerializeField]
        UILabel lifeAddLab;

        [SerializeField]
        UILabel speedAddLab;

        [SerializeField]
        UILabel loadAddLab;

        [SerializeField]
        UILabel troopLimitAddLab;

        /// <summary>
        /// Filled in order with the extra buff lines (steal, then protect). When there are none,
        /// the first label shows the base skill description instead.
        /// </summary>
        [SerializeField]
        UILabel[] extAttrAddLabs;

        [SerializeField]
        UIProgressBar fullProgressBar;

        [SerializeField]
        UITexture fullProgressBarFg;

        [SerializeField]
        UILabel fullPregressVal;

        [SerializeField]
        UILabel feedCostLab;

        [SerializeField]
        TweenNGUIProgressBar fullProgressBarAni;

        [SerializeField]
        UIProgressBar expProgressBar;

        [SerializeField]
        UILabel expRateLab;

        [SerializeField]
        NGUITextureButton boostExpBtn;

        [SerializeField]
        TweenNGUIProgressBar expBarAniCom;

        [SerializeField]
        TweenNGUILabelNum expValAniCom;

        [SerializeField]
        UISprite mountImageSp;

        [SerializeField]
        UITexture mountImageBgRare1;

        [SerializeField]
        UITexture mountImageBgRare2;

        [SerializeField]
        GameObject knightInfoGo;

        [SerializeField]
        UILabel knightLvLab;

        [SerializeField]
        UILabel knightNameLab;

        [SerializeField]
        GameObject knightIconPrefab;

        [SerializeField]
        UIButton feedBtn;

        [SerializeField]
        UIButton sellBtn;

        [SerializeField]
        NGUITextureButton unEquipBtn;

        /// <summary>
        /// Zero means no mount is shown; every button handler checks for a value above zero before
        /// acting.
        /// </summary>
        int mMountUid = 0;
        /// <summary>
        /// The level and experience last drawn. BeginExpBarAni measures the level gain and the
        /// starting experience from these, and only InitMountInfo updates them, after the display
        /// is built.
        /// </summary>
        int mCurLevel = 0;
        int mCurExp = 0;
        int mFullDegree = 0;
        GeneralIconWidget mGeneralIconCom = null;
        /// <summary>
        /// Table row for the shown mount's id and current level, set in InitMountInfo. The
        /// FullDegree setter uses it for the feed cost, and BeginExpBarAni's no-level-up path uses
        /// it.
        /// </summary>
        MountGDS.ItemMountGDS mGds = null;
        /// <summary>
        /// Game time of the last fullness refresh, used to throttle OnUpdateGameTime.
        /// </summary>
        long mLastUpdateGameTime = 0L;

        public void Init(int mountUid)
        {
            InitMountInfo(mountUid);
        }

        public int GetMountUID()
        {
            return mMountUid;
        }

        #region Animation
        public void StopAllAnimation()
        {
            _StopAllAnimation();
        }
        #endregion

        #region Mount Event
        /// <summary>
        /// Returns whether the event concerns the shown mount, so the caller can react, for example
        /// by closing a popup. The rebuild refreshes knight info and the sell and unequip buttons.
        /// </summary>
        public bool NotifyEquipMount(bool isUnEquip, int knightId, int uniqueId)
        {
            if(uniqueId == mMountUid)
            {
                InitMountInfo(mMountUid);
            }
            return uniqueId == mMountUid;
        }

        public void NotifyFeedMount(int uniqueId, long soulReduce)
        {
            _NotifyFeedMount(uniqueId);
        }

        /// <summary>
        /// The feed-all event carries no id, so it is treated as applying to whichever mount is
        /// shown.
        /// </summary>
        public void NotifyFeedMountAll(long soulReduce)
        {
            _NotifyFeedMount(mMountUid);
        }

        /// <summary>
        /// Only acts for the shown mount. It stops the bar tweens, animates fullness to the new
        /// value, and plays the experience animation from mCurLevel/mCurExp to the mount's new
        /// level and experience. Nothing happens if the manager no longer has the mount.
        /// </summary>
        void _NotifyFeedMount(int mountUid)
        {
            if(mountUid == mMountUid)
            {
                MountItem mountItem = null;
                if(SingletonMonoBehaviour<MountManager>.Instance.TryGetMountByUniqueId(mMountUid, out mountItem))
                {
                    StopAllAnimation();
                    BeginFullDegreeAni(mountItem.GetFullDegree());
                    // The coroutine runs on the shared CoHelper, not on this component, so it
                    // checks this == null after each wait in case the view was destroyed
                    // meanwhile.
                    CoHelper.Instance.StartCo(BeginExpBarAni(mMountUid, mountItem.mountId, mountItem.level, mountItem.exp));
                }
            }
        }

        /// <summary>
        /// Same path as a feed, but only the experience bar animates, since fullness is not re-read
        /// here.
        /// </summary>
        public void NotifyAddMountExp(int uniqueId)
        {
            if(uniqueId == mMountUid)
            {
                MountItem mountItem = null;
                if(SingletonMonoBehaviour<MountManager>.Instance.TryGetMountByUniqueId(mMountUid, out mountItem))
                {
                    StopAllAnimation();
                    CoHelper.Instance.StartCo(BeginExpBarAni(uniqueId, mountItem.mountId, mountItem.level, mountItem.exp));
                }
            }
        }
        #endregion

        /// <summary>
        /// Refreshes fullness only once game time passes 30 beyond the last refresh. For example,
        /// after a refresh at 100, calls with 101 to 130 are skipped and 131 refreshes.
        /// </summary>
        public void OnUpdateGameTime(long gameTime)
        {
            if(mLastUpdateGameTime + 30L < gameTime)
            {
                UpdateFullDegree();
                mLastUpdateGameTime = gameTime;
            }
        }

        /// <summary>
        /// Disables the unequip button for delay seconds, then restores the enabled state it had
        /// when the coroutine started.
        /// </summary>
        public IEnumerator DelayEnableUnEquip(float delay)
        {
            bool unEquipEnable = unEquipBtn.isEnabled;
            unEquipBtn.isEnabled = false;
            yield return new WaitForSeconds(delay);
            // Unity's overloaded == reports a destroyed component as null, which ends the
            // coroutine before it touches the button.
            if(this == null) yield break;
            unEquipBtn.isEnabled = unEquipEnable;
            yield break;
        }

        void Awake()
        {
            InitBtnsAction();
        }

        /// <summary>
        /// Each handler reads mMountUid at click time, so it follows whichever mount is currently
        /// shown. Assigning a new onClick list replaces any delegates set on the buttons before.
        /// </summary>
        void InitBtnsAction()
        {
            feedBtn.onClick = new System.Collections.Generic.List<EventDelegate>()
            {
                new EventDelegate(() =>
                {
                    if(mMountUid > 0)
                    {
                        SingletonMonoBehaviour<MountManager>.Instance.ReqFeedMount(mMountUid);
                    }
                })
            };

            // The sell button is optional on this component; every use of it is null-checked.
            if (sellBtn != null)
            {
                sellBtn.onClick = new System.Collections.Generic.List<EventDelegate>()
                {
                    new EventDelegate(() =>
                    {
                        if(mMountUid > 0)
                        {
                            MountItem mount = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mMountUid);
                            if (mount != null)
                            {
                                // Equipped mounts cannot be sold from here, so the click does
                                // nothing. Otherwise a confirm dialog shows the soul amount from
                                // SellMountGetSoul, and the sell request is sent only on OK.
                                if (!mount.IsEquiped)
                                {
                                    GameObject openMenu = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog);
                                    ConfirmDialogCS dl = openMenu.GetComponent<ConfirmDialogCS>();
                                    dl.SetContent(string.Format(NGUIMediator.GetLocalizedString("Mount.SellConfirm"),SingletonMonoBehaviour<MountManager>.Instance.SellMountGetSoul(mMountUid)));
                                    dl.HaveRightBtn(true);
                                    dl.HaveCloseBtn(true);
                                    dl.OkDelegation = () =>
                                    {
                                        SingletonMonoBehaviour<MountManager>.Instance.ReqSellMount(mMountUid);
                                    };
                                    dl.CancelDelegation = () => dl.CloseMenu();
                                }
                            }
                        }
                    })
                };
            }

            unEquipBtn.onClick = new System.Collections.Generic.List<EventDelegate>()
            {
                new EventDelegate(() =>
                {
                    if(mMountUid > 0)
                    {
                        MountItem mount = SingletonMonoBehaviour<MountManager>.Instance.GetMountByUniqueId(mMountUid);
                        // If the manager no longer has the mount equipped, the view is out of
                        // date, so it rebuilds instead of sending a request.
                        if(mount != null && mount.IsEquiped)
                        {
                            SingletonMonoBehaviour<MountManager>.Instance.ReqEquipMount(mount.ownKnightId, mMountUid, true);
                        }
                        else
                        {
                            InitMountInfo(mMountUid);
                        }
                    }
                })
            };

            // Opens the buy-and-use dialog listing every id in ItemIds.MountExpBoost. Picking an
            // item calls OnUseBoostExpItem for the shown mount.
            boostExpBtn.onClick = new System.Collections.Generic.List<EventDelegate>()
            {
                new EventDelegate(()=>
                {
                    GameObject openMenu = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ItemBuyAndUseDialog);
                    ItemBuyAndUseDialog dl = openMenu.GetComponent<ItemBuyAndUseDialog>();
                    dl.SetTitle(NGUIMediator.GetLocalizedString("Generals.Experience"));

                    var items = new System.Collections.Generic.List<int>();
                    for(int i = 0; i < ItemIds.MountExpBoost.Length; i++)
                    {
                        items.Add(ItemIds.MountExpBoost[i]);
                    }
                    dl.SetItemAction(OnUseBoostExpItem);
                    dl.InitItems(items);
                    dl.SetItemEmptyHint(NGUIMediator.GetLocalizedString("Mount.NoExpItemDesc"));
                })
            };
        }

        /// <summary>
        /// Setting fullness repaints everything that depends on it: bar color and value, attribute
        /// label colors for an active or inactive buff, the percent text with an inactive note, and
        /// the feed cost and feed button. The value is a percent; 75 gives a bar value of 0.75 and
        /// the text "75%", plus the note when the buff is inactive.
        /// </summary>
        int FullDegree
        {
            get
            {
                return mFullDegree;
            }
            set
            {
                mFullDegree = value;
                fullProgressBarFg.color = MountContants.GetFullDegreeBarColor(value);

                Color attrLabColor = isPopupDetailMenu ? 
                    MountDetailPopMenu.AttributeTxtColor(MountContants.IsMountBuffActive(value)) : 
                    MountContants.AttributeTxtColor(MountContants.IsMountBuffActive(value));
                attackAddLab.color = attrLabColor;
                troopLimitAddLab.color = attrLabColor;
                loadAddLab.color = attrLabColor;
                speedAddLab.color = attrLabColor;
                lifeAddLab.color = attrLabColor;
                for (int i = 0; i < extAttrAddLabs.Length; i++)
                {
                    // Copies attackAddLab's color, which was just set to attrLabColor above.
                    extAttrAddLabs[i].color = attackAddLab.color;
                }
                fullPregressVal.text = string.Format("{0}%{1}", value, MountContants.IsMountBuffActive(value) ? string.Empty : "(" + NGUIMediator.GetLocalizedString("Mount.BuffInactive") + ")");

                fullProgressBar.value = value / 100f;
                SetFeedNeedSoulInfo(mGds, value);
            }
        }

        /// <summary>
        /// The cost to fill is the missing percent of gds.feed, rounded up. With feed 50 and
        /// fullness 75, ceil(0.25 × 50) = ceil(12.5) = 13. The experience gain shown equals the
        /// cost unless the row's exp is 0 or less, in which case it shows 0. Feeding is enabled
        /// only below 100 and when the player's SoulNum covers the cost.
        /// </summary>
        void SetFeedNeedSoulInfo(MountGDS.ItemMountGDS gds, int fullDegree)
        {
            if (gds != null)
            {
                int soulCost = Mathf.CeilToInt((100 - fullDegree) / 100f * gds.feed);
                int mountExpAdd = (gds.exp <= 0) ? 0 : soulCost;
                feedCostLab.text = string.Format(NGUIMediator.GetLocalizedString("Mount.FeedDesc"), soulCost, mountExpAdd);
                feedBtn.isEnabled = fullDegree < 100 && soulCost <= SingletonMonoBehaviour<MountManager>.Instance.SoulNum;
            }
            else
            {
                feedBtn.isEnabled = false;
            }
        }

        /// <summary>
        /// Measures exp against the exp the current level's row needs, so 30 of 120 gives 0.25 and
        /// "30/120". A missing row or an exp need of 0 or less shows an empty bar and the
        /// full-level text, and disables the boost button.
        /// </summary>
        void SetExpProgressBar(int mountId, int exp, int curLevel)
        {
            int mountUplevelUsingExp = 0;
            MountGDS.ItemMountGDS gds = MountGDS.Instance.GetMountGDS(mountId, curLevel);
            if (gds != null)
            {
                mountUplevelUsingExp = gds.exp;
            }
            if (mountUplevelUsingExp > 0)
            {
                expProgressBar.value = (float)exp/(float)mountUplevelUsingExp;
                expRateLab.text = string.Format("{0}/{1}",exp, mountUplevelUsingExp);
                boostExpBtn.isEnabled = true;
            }
            else
            {
                expProgressBar.value = 0f;
                expRateLab.text = NGUIMediator.GetLocalizedString("Alliance.FullLevel");
                boostExpBtn.isEnabled = false;
            }
        }

        /// <summary>
        /// Animations are stopped first so a running tween cannot overwrite the values set here. If
        /// the manager lacks the mount, the view resets to an empty state with mMountUid 0, which
        /// turns the button handlers into no-ops.
        /// </summary>
        void InitMountInfo(int mountUid)
        {
            StopAllAnimation();

            MountItem mountItem = null;
            if(SingletonMonoBehaviour<MountManager>.Instance.TryGetMountByUniqueId(mountUid, out mountItem))
            {
                mMountUid = mountItem.uniqueId;

                mountNameLab.text = NGUIMediator.GetLocalizedString(string.Format("MountName.M{0}", mountItem.mountId));
                mountLvLab.text = NGUIMediator.GetLocalizedString("Common.Lv")+ mountItem.level;
                Color rareLvColor = MountContants.GetRareLvColor(mountItem.rareLv);
                mountNameLab.color = mountLvLab.color = rareLvColor;

                mGds = MountGDS.Instance.GetMountGDS(mountItem.mountId, mountItem.level);
                if(mGds != null)
                {
                    mountImageSp.enabled = true;
                    mountImageSp.spriteName = mGds.iconPic;
                    mountImageSp.MakePixelPerfect();
                }
                else
                {
                    mountImageSp.enabled = false;
                }

                // Rarity 1 or lower uses the first background; any higher rarity uses the second.
                if (mountItem.rareLv <= 1)
                {
                    mountImageBgRare1.enabled = true;
                    mountImageBgRare2.enabled = false;
                }
                else
                {
                    mountImageBgRare1.enabled = false;
                    mountImageBgRare2.enabled = true;
                }

                // Runs after mGds is assigned, so the feed cost shown by the setter uses this
                // level's row.
                FullDegree = mountItem.GetFullDegree();

                SetExpProgressBar(mountItem.mountId, mountItem.exp, mountItem.level);

                // Set after the bars are drawn; these become the starting point of the next
                // BeginExpBarAni.
                mCurLevel = mountItem.level;
                mCurExp = mountItem.exp;

                if (mountItem.IsEquiped)
                {
                    InitKnightInfo(mountItem.ownKnightId);
                }
                else
                {
                    InitKnightInfo(0);
                }

                if (sellBtn != null)
                {
                    sellBtn.isEnabled = !mountItem.IsEquiped;
                }
            }
            else
            {
                mMountUid = 0;
                mountNameLab.text = string.Empty;
                mountLvLab.text = string.Empty;
                mountNameLab.color = MountContants.GetRareLvColor(1);

                FullDegree = 0;

                SetExpProgressBar(-1, 0, 1);

                mCurLevel = 0;
                mCurExp = 0;
                InitKnightInfo(0);

                mountImageSp.enabled = false;
                mountImageBgRare1.enabled = true;
                mountImageBgRare2.enabled = false;

                if (sellBtn != null)
                {
                    sellBtn.isEnabled = false;
                }
            }

            // mCurLevel was set to the mount's level in the first branch and to 0 in the second.
            InitAttrbutes(mountItem != null ? mountItem.mountId : 0, mCurLevel);
        }

        /// <summary>
        /// Fills the bonus labels from the table row for this mount and level. Steal and protect
        /// lines are added only when positive, unused extra labels are cleared, and with no extra
        /// lines the first label shows the base skill description. Without a row, every bonus shows
        /// zero.
        /// </summary>
        void InitAttrbutes(int mountId, int curLevel)
        {
            MountGDS.ItemMountGDS gds = MountGDS.Instance.GetMountGDS(mountId, curLevel);
            if (gds != null)
            {
                knightLvReqLab.text = NGUIMediator.GetLocalizedString("Gear.EquipmentRequireLevel") + " " + gds.knightLvReq;
                attackAddLab.text = string.Format("+{0}%",gds.attack);
                lifeAddLab.text = string.Format("+{0}%",gds.life);
                speedAddLab.text = string.Format("+{0}%",gds.speed);
                loadAddLab.text = string.Format("+{0}%",gds.load);
                troopLimitAddLab.text = string.Format("+{0}",gds.limit);
                var extAttrList = new System.Collections.Generic.List<string>();
                if(gds.steal > 0f)
                {
                    extAttrList.Add(Data.getArString("Mount.StealBuff", new KArray(gds.steal.ToString())));
                }
                if(gds.protect > 0f)
                {
                    extAttrList.Add(Data.getArString("Mount.ProtectBuff", new KArray(gds.protect.ToString())));
                }
                for(int i = 0; i < extAttrAddLabs.Length; i++)
                {
                    if (i < extAttrList.Count)
                    {
                        extAttrAddLabs[i].text = extAttrList[i];
                    }
                    else
                    {
                        extAttrAddLabs[i].text = string.Empty;
                    }
                }
                if(extAttrList.Count <= 0)
                {
                    extAttrAddLabs[0].text = NGUIMediator.GetLocalizedString("Mount.BaseSkillDesc");
                }
            }
            else
            {
                knightLvReqLab.text = string.Empty;
                attackAddLab.text = loadAddLab.text = speedAddLab.text = lifeAddLab.text = "+ 0%";
                troopLimitAddLab.text = "+ 0";
                for(int i = 0; i < extAttrAddLabs.Length; i++)
                {
                    extAttrAddLabs[i].text = string.Empty;
                }
            }
        }

        /// <summary>
        /// On first access, instantiates knightIconPrefab under knightInfoGo and caches its
        /// GeneralIconWidget. It stays null if that fails, so callers null-check it.
        /// </summary>
        GeneralIconWidget GeneralIconCom
        {
            get
            {
                if(mGeneralIconCom == null)
                {
                    GameObject icon = NGUITools.AddChild(knightInfoGo, knightIconPrefab);
                    if(icon != null)
                    {
                        mGeneralIconCom = icon.GetComponent<GeneralIconWidget>();
                    }
                }
                return mGeneralIconCom;
            }
        }

        /// <summary>
        /// A knightId above 0 shows the knight panel, and unequip is enabled only when the knight's
        /// generalStatus is 1. Otherwise the panel is hidden and unequip is disabled.
        /// </summary>
        void InitKnightInfo(int knightId)
        {
            if(knightId > 0)
            {
                NGUITools.SetActive(knightInfoGo, true);

                var knightInfo = SingletonMonoBehaviour<GUICommon>.Instance.GetKnightBaseInfo(knightId);
                knightLvLab.text = knightInfo.level.ToString();
                knightNameLab.text = knightInfo.showName;
                if(GeneralIconCom != null)
                {
                    var generalIconVO = new GeneralIconViewObject();
                    generalIconVO.generalId = knightInfo.kId;
                    generalIconVO.starLevel = knightInfo.starLev;
                    generalIconVO.race = Datas.instance().getRaceId();
                    generalIconVO.cityId = knightInfo.cityOrder;
                    GeneralIconCom.Init(generalIconVO);
                }
                unEquipBtn.isEnabled = knightInfo.generalStatus == 1;
            }
            else
            {
                NGUITools.SetActive(knightInfoGo, false);
                unEquipBtn.isEnabled = false;
            }
        }

        /// <summary>
        /// Repaints fullness directly, without animation.
        /// </summary>
        void UpdateFullDegree()
        {
            MountItem mountItem = null;
            if(SingletonMonoBehaviour<MountManager>.Instance.TryGetMountByUniqueId(mMountUid, out mountItem))
            {
                FullDegree = mountItem.GetFullDegree();
            }
        }

        void OnUseBoostExpItem(int itemId)
        {
            SingletonMonoBehaviour<MountManager>.Instance.UseMountExpAddItem(mMountUid, itemId);
        }

        void EnableUIInput(bool enable)
        {
            NGUIMediator.EnableNGUIInput(enable);
        }

        /// <summary>
        /// With input disabled, animates from the shown level and exp to toLevel/toExp. With a
        /// level gain it runs lvUp+1 steps of 0.5 s, with lvAdd capped at lvUp. For example, from
        /// level 3 to 5, the steps show levels 4, 5, 5. The first step starts from the current bar
        /// and mCurExp, middle steps fill 0 to full, and the last goes 0 to toExp. Without a level
        /// gain there is one 1 s tween against mGds.
        /// </summary>
        IEnumerator BeginExpBarAni(int mountUid, int mountId, int toLevel, int toExp)
        {
            EnableUIInput(false);

            int lvUp = toLevel - mCurLevel;
            if (lvUp > 0)
            {
                int aniTimes = 1;
                while(aniTimes <= lvUp + 1)
                {
                    int lvAdd = aniTimes > lvUp ? lvUp : aniTimes;
                    bool isFirstAni = aniTimes == 1;
                    bool isLastAni = aniTimes == lvUp + 1;
                    MountGDS.ItemMountGDS newGds = MountGDS.Instance.GetMountGDS(mountId, mCurLevel + lvAdd);
                    if (newGds != null)
                    {
                        if (newGds.exp > 0)
                        {
                            float barValFrom = isFirstAni ? expProgressBar.value : 0f;
                            float barValTo = isLastAni ? (newGds.exp > 0 ? (float)toExp / (float)newGds.exp : 0f) : 1f;
                            expBarAniCom.Begin(barValFrom, barValTo, true, 0.5f);

                            int expNumFrom = isFirstAni ? mCurExp : 0;
                            int expNumTo = isLastAni ? toExp : newGds.exp;
                            expValAniCom.Begin(expNumFrom, expNumTo, "{0}/" + newGds.exp, 0.5f);
                            yield return new WaitForSeconds(0.5f);
                            // Input is re-enabled before quitting so the UI is not left locked
                            // when the view is gone.
                            if(this == null) 
                            {
                                EnableUIInput(true);
                                yield break;
                            }
                            // Snaps the bar to the step's end value, since the tween only runs
                            // while it is enabled.
                            SetExpProgressBar(mountId, expNumTo, mCurLevel + lvAdd);
                        }
                        else
                        {
                            SetExpProgressBar(mountId, 0, mCurLevel + lvAdd);
                        }
                        mountLvLab.text = NGUIMediator.GetLocalizedString("Common.Lv") + (mCurLevel + lvAdd);
                        // The level pop tween plays on every step except the last.
                        if(!isLastAni)
                        {
                            mountLvAniCom.Play();
                        }
                        InitAttrbutes(mountId, mCurLevel + lvAdd);
                        SetFeedNeedSoulInfo(newGds, FullDegree);
                    }

                    aniTimes++;
                }
            }
            else
            {
                float barValFrom = expProgressBar.value;
                float barValTo = (mGds.exp > 0 ? (float)toExp / (float)mGds.exp : 0f);
                expBarAniCom.Begin(barValFrom, barValTo, true, 1f);

                int expNumFrom = mCurExp;
                int expNumTo = toExp;
                if(mGds.exp > 0)
                {
                    expValAniCom.Begin(expNumFrom, expNumTo, "{0}/" + mGds.exp, 1f);
                }
                else
                {
                    SetExpProgressBar(mountId, 0, mCurLevel);
                }
                yield return new WaitForSeconds(1f);
                if(this == null) 
                {
                    EnableUIInput(true);
                    yield break;
                }
            }

            // 保证刷新显示
            if (mMountUid == mountUid)
            {
                // InitMountInfo also resets mCurLevel and mCurExp; it is skipped if another mount
                // was selected during the animation.
                InitMountInfo(mountUid);
            }

            // After a level gain, input stays disabled another 0.5 s.
            if(lvUp > 0)
            {
                yield return new WaitForSeconds(0.5f);
                if(this == null) 
                {
                    EnableUIInput(true);
                    yield break;
                }
            }

            // Every exit path re-enables input.
            EnableUIInput(true);
            yield break;
        }

        /// <summary>
        /// Tweens the bar from its current value to the target fraction. Each tick converts back to
        /// a percent rounded up, so 0.413 becomes 42, and goes through the FullDegree setter so
        /// colors and feed cost follow.
        /// </summary>
        void BeginFullDegreeAni(int toFullDegree)
        {
            fullProgressBarAni.Begin(fullProgressBar.value, toFullDegree / 100f, false, 0.5f, (float fullDegree) =>
            {
                FullDegree = Mathf.CeilToInt(fullDegree * 100f);
            });
        }

        /// <summary>
        /// Disables only the experience bar tween and the fullness bar tween.
        /// </summary>
        void _StopAllAnimation()
        {
            expBarAniCom.enabled = false;
            fullProgressBarAni.enabled = false;
        }
    }
}
