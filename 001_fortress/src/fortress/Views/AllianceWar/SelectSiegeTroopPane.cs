/*
 * Shows the siege in progress: a list of numbered troop slots, the player's remaining siege count
 * drawn as one or two digit textures, countdown labels and a button to join. Show registers
 * controller events, wires the join button and applies the controller's current SiegeState through
 * OnStateChange. For the sieging, siege-end and marching states, that call asks for siege info,
 * and the reply shows the pane and rebuilds the slots in InitSiege. Each second, OnUpdateSecond
 * refreshes the count and timers based on mState, which only OnStateChange writes. A state event
 * of InValid closes the whole menu, and any state without its own case hides and cleans the pane,
 * which also empties the slot cache.
 */
using UnityEngine;
using fortress;
using System.Collections.Generic;
using fortress.Models.AllianceWar;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    /// <summary>
    /// 国战战况界面
    /// </summary>
    public class SelectSiegeTroopPane : AllianceWarPaneBase
    {
        /// <summary>
        /// Holds the last state applied by OnStateChange; it starts as InValid until Show applies
        /// the controller's state.
        /// </summary>
        private AlliWarDataClass.SiegeState mState = AlliWarDataClass.SiegeState.InValid; 
        #region UI components
        public NGUIScrollViewExt seigeSlotList;
        public Transform uiGridTf;
        public UILabel attackCityNameLab;
        public UILabel attackTimeLeftLab;
        public UITexture siegeCntTensTex, siegeCntUnitsTex;
        public UILabel seigeCntAddTimeLab;
        public NGUITextureButton attachBtn;
        public GameObject siegeReachGo, siegePerformingGo;
        #endregion
        #region private field
        /// <summary>
        /// True when InitSiege finds one of the player's own troops among the slots; while true,
        /// the join button stays disabled.
        /// </summary>
        bool mHaveJoined = false;
        protected bool isInitSiege;
        int mSiegeCnt;
        /// <summary>
        /// Holds the remaining time for the current state, recomputed each second by OnStateUpdate.
        /// </summary>
        long mTimeTemp;
        #endregion
        #region callBack
        public override bool RegisterUIHandler()
        {
            if (!base.RegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onReqSiegeInfo += OnReqSiegeInfo;
            AllianceWarController.Instance.UIEvtManager.onSiegeStateChange += NotifySiegeStateChange;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond += OnUpdateSecond;
            return true;
        }

        public override bool UnRegisterUIHandler()
        {
            if (!base.UnRegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onReqSiegeInfo -= OnReqSiegeInfo;
            AllianceWarController.Instance.UIEvtManager.onSiegeStateChange -= NotifySiegeStateChange;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond -= OnUpdateSecond;
            return true;
        }

        void ReqSiegeInfo()
        {
            AllianceWarController.Instance.GetSiegeInfo();
        }

        void OnReqSiegeInfo(AlliWarDataClass.SiegeData data)
        {
            base.Show();
            InitSiege(data);
        }

        void NotifySiegeStateChange(AlliWarDataClass.SiegeState siegeState)
        {
            // InValid closes the SelectSiegeTroopMenu instead of updating this pane.
            if (siegeState == AlliWarDataClass.SiegeState.InValid)
            {
                GUICommon.Instance.PopMenu("SelectSiegeTroopMenu");
                return;
            }
            OnStateChange(siegeState);
        }

        void ReqRecallTroop(AlliWarDataClass.SiegeTroopData troopData)
        {
            AllianceWarController.Instance.ReqRecallSiegeTroop(troopData);
        }

        void ReqAttendSiege()
        {
            AllianceWarController.Instance.ReqAttendSiege();
        }

        void OnUpdateSecond(long gameTime)
        {
            SiegeCnt = AllianceWarController.Instance.SiegeCnt;
            // Below the maximum, the label shows the time until the next count is added: with
            // SiegeCntAddTime 1000 and gameTime 910, 90 seconds is formatted. At the maximum it
            // shows the localized full text.
            if (AllianceWarController.Instance.SiegeCnt < AllianceWarController.Instance.MaxSiegeCnt)
            {
                seigeCntAddTimeLab.text = Global.timeMMSSStr(
                    AllianceWarController.Instance.SiegeCntAddTime - gameTime);
            }
            else
            {
                seigeCntAddTimeLab.text = NGUIMediator.GetLocalizedString("Pve.StaminaFull");
            }
            // The timer labels depend on mState, so they follow the last applied state change.
            OnStateUpdate(gameTime);
        }

        void OnRecallTroop(AlliWarDataClass.SiegeTroopData troopData)
        {
            ReqRecallTroop(troopData);
        }
        #endregion

        #region UI init
        void InitUIEvent()
        {
            // Replacing the list means repeated Show calls do not stack handlers.
            attachBtn.onClick = new List<EventDelegate>() { 
                new EventDelegate(ReqAttendSiege) 
            };
        }

        void QueryAttachBtnState()
        {
            // Joining is only possible while sieging and before any of the player's own troops is
            // in the list.
            if (mState == AlliWarDataClass.SiegeState.Sieging)
            {
                if (mHaveJoined == false)
                {
                    attachBtn.isEnabled = true;
                }
                else
                {
                    attachBtn.isEnabled = false;
                }
            }
            else
            {
                attachBtn.isEnabled = false;
            }
        }

        public void InitSiege(AlliWarDataClass.SiegeData data)
        {
            List<AlliWarDataClass.SiegeTroopData> troops = data.troops;
            SiegeCnt = AllianceWarController.Instance.SiegeCnt;
            // All current slots go back to the cache before new ones are taken, and mHaveJoined is
            // recomputed from scratch.
            RecycleItems();
            mHaveJoined = false;
            for (int i = 0; i < troops.Count; i++)
            {
                ItemSiegeTroopSlot item =
                    NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemSiegeTroopSlot, uiGridTf)
                    as ItemSiegeTroopSlot;
                NGUITools.SetActive(item.gameObject, true);
                // Slots are numbered from 1 in troop order, and each one gets the pane's current
                // state.
                item.Init(i + 1, troops[i], mState);
                item.recallDelegation = OnRecallTroop;
                if (item.IsMyTroop)
                {
                    mHaveJoined = true;
                }
            }
            // Empty slots are added only while sieging or at siege end, and this checks the
            // controller's state rather than mState. They continue the numbering, so with 3 troops
            // and siegeSlot 2 the empty slots are 4 and 5.
            if (AllianceWarController.Instance.SiegeState == AlliWarDataClass.SiegeState.Sieging ||
                AllianceWarController.Instance.SiegeState == AlliWarDataClass.SiegeState.SiegingEnd)
            {
                for (int i = 0; i < data.siegeSlot; i++)
                {
                    ItemSiegeTroopSlot item =
                            NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemSiegeTroopSlot, uiGridTf)
                            as ItemSiegeTroopSlot;
                    NGUITools.SetActive(item.gameObject, true);
                    item.InitEmpty(troops.Count + i + 1, mState);
                }
            }            
            ResetPositionScrollView();
            isInitSiege = true;
            // Runs after the loop so that mHaveJoined reflects every troop.
            QueryAttachBtnState();
        }
        #endregion

        #region state management
        public int SiegeCnt
        {
            get { return mSiegeCnt;}
            private set
            {
                // Equal values return early, so the per-second updates do not reload textures.
                // Because the field starts at 0, a first value of 0 also loads nothing.
                if (mSiegeCnt == value)
                {
                    return;
                }
                mSiegeCnt = value;
                // A single digit uses only the tens texture, so a count of 7 loads icon 7 and
                // hides the units texture. Two digits split the value, so 37 loads 3 into the tens
                // texture and 7 into the units texture. At 100 or more, only the stored value
                // changes and the textures keep their last digits.
                if (mSiegeCnt < 10)
                {
                    siegeCntTensTex.mainTexture =
                        TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + mSiegeCnt) as Texture;
                    siegeCntUnitsTex.enabled = false;
                    siegeCntTensTex.enabled = true;
                }
                else if (mSiegeCnt < 100)
                {
                    siegeCntTensTex.mainTexture =
                        TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + mSiegeCnt/10) as Texture;
                    siegeCntUnitsTex.mainTexture =
                        TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + mSiegeCnt%10) as Texture;
                    siegeCntUnitsTex.enabled = true;
                    siegeCntTensTex.enabled = true;
                }
            }
        }

        void OnStateUpdate(long gameTime)
        {
            // SiegeNotStart only updates mTimeTemp. The other cases also write attackTimeLeftLab,
            // counting down to the siege end or, while marching, to the march end. States without
            // a case leave both untouched.
            switch (mState)
            {
                case AlliWarDataClass.SiegeState.SiegeNotStart:
                    mTimeTemp = AllianceWarController.Instance.SiegeStartTime - gameTime;
                    break;
                case AlliWarDataClass.SiegeState.Sieging:
                    mTimeTemp = AllianceWarController.Instance.JoinSiegeEndTime - gameTime;
                    attackTimeLeftLab.text = Global.timeMMSSStr(AllianceWarController.Instance.SiegeEndTime - gameTime);
                    break;
                case AlliWarDataClass.SiegeState.SiegingEnd:
                    mTimeTemp = AllianceWarController.Instance.SiegeEndTime - gameTime;
                    attackTimeLeftLab.text = Global.timeMMSSStr(AllianceWarController.Instance.SiegeEndTime - gameTime);
                    break;
                case AlliWarDataClass.SiegeState.SiegeMarching:
                    mTimeTemp = AllianceWarController.Instance.SiegeMarchEndTime - gameTime;
                    attackTimeLeftLab.text = Global.timeMMSSStr(mTimeTemp);
                    break;
            }
           
        }

        void OnStateChange(AlliWarDataClass.SiegeState state)
        {
            // Stored first because OnUpdateSecond, called in the cases below, switches on mState.
            mState = state;
            switch (state)
            {
                case AlliWarDataClass.SiegeState.SiegeNotStart:
                    attachBtn.isEnabled = false;
                    // No siege info is requested in this state, so the pane is shown directly.
                    base.Show();
                    break;
                case AlliWarDataClass.SiegeState.Sieging:
                    NGUITools.SetActive(siegePerformingGo, true);
                    NGUITools.SetActive(siegeReachGo, false);
                    // Fills the count and timers at once instead of waiting for the next tick.
                    OnUpdateSecond(GameMainCS.unixtime());
                    // Enabled here; InitSiege then corrects it through QueryAttachBtnState once
                    // the reply shows whether the player already joined.
                    attachBtn.isEnabled = true;
                    ReqSiegeInfo();
                    // Pushes the new state into the slots already in the grid before the requested
                    // siege info rebuilds them.
                    for (int i = uiGridTf.childCount - 1; i >= 0; i--)
                    {
                        ItemSiegeTroopSlot item =
                            uiGridTf.GetChild(i).GetComponent<ItemSiegeTroopSlot>();
                        item.SiegeState = state;
                    }
                    break;
                case AlliWarDataClass.SiegeState.SiegingEnd:
                    NGUITools.SetActive(siegePerformingGo, true);
                    NGUITools.SetActive(siegeReachGo, false);
                    OnUpdateSecond(GameMainCS.unixtime());
                    attachBtn.isEnabled = false;
                    ReqSiegeInfo();
                    for (int i = uiGridTf.childCount - 1; i >= 0; i--)
                    {
                        ItemSiegeTroopSlot item =
                            uiGridTf.GetChild(i).GetComponent<ItemSiegeTroopSlot>();
                        item.SiegeState = state;
                    }
                    break;
                case AlliWarDataClass.SiegeState.SiegeMarching:
                    // Marching shows the target-city display instead of the siege display.
                    NGUITools.SetActive(siegePerformingGo, false);
                    NGUITools.SetActive(siegeReachGo, true);
                    attackCityNameLab.text = AllianceWarController.Instance.SiegeAttackCityName;
                    attachBtn.isEnabled = false;
                    OnUpdateSecond(GameMainCS.unixtime());
                    ReqSiegeInfo();
                    for (int i = uiGridTf.childCount - 1; i >= 0; i--)
                    {
                        ItemSiegeTroopSlot item =
                            uiGridTf.GetChild(i).GetComponent<ItemSiegeTroopSlot>();
                        item.SiegeState = state;
                    }
                    break;
                default:
                    // Any other state, including InValid when it arrives through Show, hides and
                    // cleans the pane.
                    HideAndClean();
                    break;

            }
        }
        #endregion

        void RecycleItems()
        {
            for (int i = uiGridTf.childCount - 1; i >= 0; i--)
            {
                // Every current child returns to the ItemSiegeTroopSlot cache before InitSiege
                // takes new slots from it.
                NGUIItemCacheManager.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemSiegeTroopSlot, uiGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        void ResetPositionScrollView()
        {
            seigeSlotList.ResetPosition();
        }

        #region override function
        public override void Show()
        {
            RegisterUIHandler();
            InitUIEvent();
            // Applies the controller's state first so that mState is set before the per-second
            // refresh below.
            OnStateChange(AllianceWarController.Instance.SiegeState);
            // Runs for every state, including SiegeNotStart, whose case does not refresh the count
            // and timers itself.
            OnUpdateSecond(GameMainCS.unixtime());
        }

        public override void HideAndClean()
        {
            // Clears the pooled slots of this type before the base cleanup.
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemSiegeTroopSlot);
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemSiegeTroopSlot);
            base.CleanImmediately();
        }
        #endregion
    }
}
