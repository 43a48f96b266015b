/*
 * Runs the alliance-war siege troop panel. It subscribes to controller events for siege info
 * replies, state changes and per-second ticks, and uses the current siege state to choose which
 * child objects are visible and what the countdown label shows. On a state change it stores the
 * state, reports whether attending is allowed and toggles the widgets. In every state except
 * SiegeNotStart it also refreshes the timer and asks the controller for siege info. The reply
 * rebuilds the grid from pooled items and records whether the player's own troop is listed, and
 * Hide returns the rows to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using fortress.Views.Common;
using SiegeState = fortress.Models.AllianceWar.AlliWarDataClass.SiegeState;
using SiegeData = fortress.Models.AllianceWar.AlliWarDataClass.SiegeData;
using SiegeTroopData = fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData;
namespace fortress.Views.AllianceWar
{
    /// <summary>
    /// （攻城）部队 Pane
    /// </summary>
    public class SiegeTroopPane : AllianceWarPaneBase
    {

        public NGUIScrollViewExt troopsScrollView;
        public UIGrid uiGrid;
        public Transform uiGridTf;

        public GameObject SiegeNotStartGo;
        public GameObject scrollViewGo;
        public GameObject ScrollBarGo;
        public GameObject titleGo;

        public UILabel SiegeStateDescLab;
        public UILabel timeLab;

        bool isInitedTroop;

        /// <summary>
        /// 用于回调 判断是否显示 邀请参战按钮
        /// </summary>
        public System.Action<bool, bool> isShowDelegate;
        /// <summary>
        /// Set again by every InitTroop call and kept across Hide, so Hide and HideAndClean report
        /// the last known value.
        /// </summary>
        private bool mHaveJoined;
        public System.Action<bool> onJoinSiege;
        /// <summary>
        /// Last state given to OnStateChange; it picks the countdown that OnStateUpdate computes
        /// and is passed to every row item.
        /// </summary>
        private SiegeState mState;
        /// <summary>
        /// 用于回调 是否允许邀请参战
        /// </summary>
        public System.Action<bool> canAttendSiegeDelegate;
        /// <summary>
        /// Remaining time for the current state, recomputed each tick; only the marching case
        /// writes it to timeLab.
        /// </summary>
        private long mTimeTemp;

        public override bool RegisterUIHandler()
        {
            // If base registration fails, none of the three handlers below are added.
            if (!base.RegisterUIHandler())
            { return false; }


            // Each of these subscriptions must be removed in UnRegisterUIHandler with the same
            // method, or the controller singleton keeps calling this pane.
            AllianceWarController.Instance.UIEvtManager.onReqSiegeInfo += OnReqSiegeInfo;
            AllianceWarController.Instance.UIEvtManager.onSiegeStateChange += NotifySiegeStateChange;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond += OnUpdateSecond;

            return true;
        }

        public override bool UnRegisterUIHandler()
        {
            if (!base.UnRegisterUIHandler())
            { return false; }


            AllianceWarController.Instance.UIEvtManager.onReqSiegeInfo -= OnReqSiegeInfo;
            AllianceWarController.Instance.UIEvtManager.onSiegeStateChange -= NotifySiegeStateChange;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond -= OnUpdateSecond;

            return true;
        }

        /// <summary>
        ///请求（底下）部队 
        /// </summary>
        private void ReqSiegeInfo()
        {
            AllianceWarController.Instance.GetSiegeInfo();
        }

        private void OnReqSiegeInfo(SiegeData data)
        {
            // Calls base.Show, not this.Show, because the override re-registers and re-runs
            // OnStateChange, which would request siege info again.
            base.Show();
            InitTroop(data);
        }

        //状态变更
        private void NotifySiegeStateChange(SiegeState siegeState)
        {
            OnStateChange(siegeState);
        }

        //倒计时
        private void OnUpdateSecond(long gameTime)
        {
            OnStateUpdate(gameTime);
        }

        public void ReqAttendSiege()
        {
            AllianceWarController.Instance.ReqAttendSiege();
        }

        void ReqRecallTroop(SiegeTroopData troopData)
        {
            AllianceWarController.Instance.ReqRecallSiegeTroop(troopData);
        }
        private void OnRecallTroopBtn(SiegeTroopData troop)
        {
            ReqRecallTroop(troop);
        }

        /// <summary>
        /// 是否已经加入
        /// </summary>
        public bool HaveJoined
        {
            get { return mHaveJoined; }
            private set { mHaveJoined = value; }
        }

        #region


        /// <summary>
        /// 初始化 部队 GirdView
        /// </summary>
        public void InitTroop(SiegeData siegeData)
        {
            // Old rows go back to the pool first, so repeated replies replace the grid instead of
            // adding rows to it.
            RecycleItems();//Clear

            // Reset before the scan, so a reply without the player's troop clears a flag left over
            // from an earlier reply.
            HaveJoined = false;//先默认为

            List<SiegeTroopData> troops = siegeData.troops;
            for (int i = 0; i < troops.Count; i++)
            {
                ItemAllianceSiege item = SingletonMonoBehaviour<NGUIItemCacheManager>.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemAllianceSiege, uiGridTf) as ItemAllianceSiege;
                NGUITools.SetActive(item.gameObject, true);
                // Rows are numbered from 1: three troops get ids 1, 2 and 3.
                item.Init(i + 1 /*递增id从1开始*/, troops[i], mState/*决定是否显示 撤回按钮*/);
                item.recallDelegation = OnRecallTroopBtn;
                if (item.IsMyTroop)
                {
                    HaveJoined = true;
                }
            }

            // Reads the controller's state, not mState; empty slot rows appear only while Sieging
            // or SiegingEnd.
            if (AllianceWarController.Instance.SiegeState == SiegeState.Sieging || AllianceWarController.Instance.SiegeState == SiegeState.SiegingEnd)
            {
                for (int i = 0; i < siegeData.siegeSlot /*机开放的最大槽位*//*剩余的空位*/; i++)
                {
                    ItemAllianceSiege item = SingletonMonoBehaviour<NGUIItemCacheManager>.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemAllianceSiege, uiGridTf) as ItemAllianceSiege;
                    NGUITools.SetActive(item.gameObject, true);
                    // Empty rows continue the numbering: with 3 troops and siegeSlot 2 they get
                    // ids 4 and 5; a siegeSlot of zero or less adds none.
                    item.InitEmpty(troops.Count + i + 1 /*递增id从1开始*/, mState);
                }
            }

            // Scrolls back to the start after the grid content changes.
            troopsScrollView.ResetPosition(); //rest 
            isInitedTroop = true;

            // Tells the listener the pane is shown, with the joined flag just recomputed from the
            // rows.
            OnShowState(true, HaveJoined);
        }

        /// <summary>
        /// 回收 部队 GirdView Item,以便下次继续使用,而不是销毁代价高          
        /// </summary>
        private void RecycleItems()
        {
            // Walks from the last child down, so the indices stay valid if recycling detaches
            // children from uiGridTf.
            for (int i = uiGridTf.childCount - 1; i >= 0; i--)
            {
                SingletonMonoBehaviour<NGUIItemCacheManager>.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemAllianceSiege, uiGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        /// <summary>
        /// 删除我的军队item
        /// </summary>
        private void DelMyTroopItem()
        {
            // Stops at the first own troop found from the end, so at most one row is turned empty
            // before the grid is laid out again.
            for (int i = uiGridTf.childCount - 1; i >= 0; i--)
            {
                ItemAllianceSiege item = uiGridTf.GetChild(i).GetComponent<ItemAllianceSiege>();
                if (item.IsMyTroop)
                {
                    item.IsEmpty = true;//改成空军队
                    break;
                }

            }
            troopsScrollView.ResetUIGrid();
        }




        #endregion



        #region 按钮

        /// <summary>
        /// Example for marching: SiegeMarchEndTime 1000 and gameTime 940 give mTimeTemp 60, which
        /// timeMMSSStr formats for the label. SiegeNotStart computes a value but writes no label.
        /// </summary>
        void OnStateUpdate(long gameTime)
        {
            switch (mState)
            {
                case SiegeState.SiegeNotStart:
                    mTimeTemp = AllianceWarController.Instance.SiegeStartTime - gameTime;//倒数：玩家可以邀请部队参加攻城战的时间
                    break;
                case SiegeState.Sieging:
                    mTimeTemp = AllianceWarController.Instance.JoinSiegeEndTime - gameTime;//倒数：攻城持续时间 
                    // In both sieging states the label counts down to SiegeEndTime, whatever
                    // mTimeTemp holds.
                    timeLab.text = Global.timeMMSSStr(AllianceWarController.Instance.SiegeEndTime - gameTime);//邀请截至时间
                    break;
                case SiegeState.SiegingEnd:
                    mTimeTemp = AllianceWarController.Instance.SiegeEndTime - gameTime;//倒数：攻城战全结束倒数
                    timeLab.text = Global.timeMMSSStr(AllianceWarController.Instance.SiegeEndTime - gameTime);//邀请截至时间
                    break;
                case SiegeState.SiegeMarching:
                    mTimeTemp = AllianceWarController.Instance.SiegeMarchEndTime - gameTime;//行军倒数
                    timeLab.text = Global.timeMMSSStr(mTimeTemp);
                    break;
            }
        }

        void OnStateChange(SiegeState state)
        {
            // Stored before anything else, so the delegate, the ticks and the rows built from the
            // next reply all see the new state.
            mState = state;

            if (canAttendSiegeDelegate != null)
            {
                // True only in Sieging; SiegingEnd and marching report false.
                canAttendSiegeDelegate(mState == SiegeState.Sieging);//等于攻城的时候是true
            }


            switch (state)
            {
                case SiegeState.SiegeNotStart:

                    NGUITools.SetActive(titleGo, false);
                    NGUITools.SetActive(scrollViewGo, false);
                    NGUITools.SetActive(ScrollBarGo, false);
                    NGUITools.SetActive(SiegeNotStartGo, true);
                    // No info request here, so any existing rows stay as they are while the
                    // placeholder is shown.
                    base.Show();

                    break;
                case SiegeState.Sieging:
                    NGUITools.SetActive(titleGo, true);
                    NGUITools.SetActive(scrollViewGo, true);
                    NGUITools.SetActive(ScrollBarGo, true);
                    NGUITools.SetActive(SiegeNotStartGo, false);
                    SiegeStateDescLab.text = NGUIMediator.GetLocalizedString("Allw.SeigePreparing");
                    // Ticks once with the current unix time so the label is right before the next
                    // second event, then requests info; the reply rebuilds the grid through
                    // OnReqSiegeInfo.
                    OnUpdateSecond(GameMainCS.unixtime());
                    ReqSiegeInfo();
                    break;
                case SiegeState.SiegingEnd:
                    NGUITools.SetActive(titleGo, true);
                    NGUITools.SetActive(scrollViewGo, true);
                    NGUITools.SetActive(ScrollBarGo, true);
                    NGUITools.SetActive(SiegeNotStartGo, false);
                    SiegeStateDescLab.text = NGUIMediator.GetLocalizedString("Allw.SeigePreparing");
                    OnUpdateSecond(GameMainCS.unixtime());
                    ReqSiegeInfo();
                    break;
                case SiegeState.SiegeMarching:
                    NGUITools.SetActive(titleGo, true);
                    NGUITools.SetActive(scrollViewGo, true);
                    NGUITools.SetActive(ScrollBarGo, true);
                    NGUITools.SetActive(SiegeNotStartGo, false);
                    // The marching description adds the target city name after the localized text.
                    SiegeStateDescLab.text = NGUIMediator.GetLocalizedString("Allw.Reaches") + "   " + AllianceWarController.Instance.SiegeAttackCityName;
                    OnUpdateSecond(GameMainCS.unixtime());
                    ReqSiegeInfo();
                    break;
            }
        }

        void OnShowState(bool isShow, bool isHaveJoined)
        {
            // With no listener attached, the notification is skipped.
            if (isShowDelegate != null)
            {
                isShowDelegate(isShow, isHaveJoined);
            }
        }
        #endregion

        #region Override Method

        public override void Show()
        {
            // Registers first so the reply to the request made inside OnStateChange reaches
            // OnReqSiegeInfo.
            RegisterUIHandler();

            OnStateChange(AllianceWarController.Instance.SiegeState);
            // Uses the stored HaveJoined, which may still be from an earlier reply until the new
            // one arrives.
            OnShowState(true, HaveJoined);
        }

        public override void Hide()
        {
            // Notifies the listener before the rows are recycled and the base hides the pane.
            OnShowState(false, HaveJoined);
            RecycleItems();
            base.Hide();
        }

        public override void HideAndClean()
        {
            // Empties the item pool for this type instead of recycling rows into it.
            SingletonMonoBehaviour<NGUIItemCacheManager>.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemAllianceSiege);
            OnShowState(false, HaveJoined);
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            // Clears the same pool but, unlike HideAndClean, sends no hidden notification to the
            // listener.
            SingletonMonoBehaviour<NGUIItemCacheManager>.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemAllianceSiege);
            base.CleanImmediately();
        }


        #endregion


    }
}
