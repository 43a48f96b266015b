/*
 * Shows a paged list of incoming attacks and a slide-in detail view for a single attack. Show
 * subscribes to controller events and sets page 1 as the initial network request. The reply
 * arrives through onReqAttackerTroops, which stores the array, works out the page count and draws
 * page 1. Each page reuses cached attacker rows under the grid, and the per-second event refreshes
 * their countdowns. Clicking a row's detail button slides the list out and fills a detail pane
 * that is created on first use; its back button slides the list back in.
 */
using System.Collections.Generic;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using UnityEngine;
using fortress.Views.Common;
namespace fortress.Views.AllianceWar
{
    public class AttackTroopPane : AllianceWarPaneBase
    {
        /// <summary>
        /// Rows per page; MaxPage and ShowPage both depend on it.
        /// </summary>
        private const int ITEM_NUM_PER_PAGE = 20;
        public UILabel comingAttackNumLab;
        public NGUIScrollViewExt troopsScrollView;
        public UIGrid uiGrid;
        public Transform uiGridTf;
        private ComingAttackDetailPane mAttackDetailPane;
        public GameObject attackerListGo;
        public UiTweenMoveRect attackListMoveCom;
        public UiTweenMoveRect attackDetailMoveCom;
        public NGUIScrollViewExt attackDetailScroll;
        public UIGrid attackDetailGrid;
        /// <summary>
        /// Full attack list from the last server reply; ShowPage reads a slice of it for each page.
        /// </summary>
        private AlliWarDataClass.CommingAttackData[] mComingTroopData;
        public PageBarControl pageBarCom;

        /// <summary>
        /// Rows on the current page only. ShowPage rebuilds it and OnUpdateSecond walks it to tick
        /// the countdowns.
        /// </summary>
        private List<ItemAllianceAttacker> mShowingItems = new List<ItemAllianceAttacker>();
        public AttackTroopPane()
        {
        }

        /// <summary>
        /// The two controller events are subscribed only when base registration succeeds. Every
        /// hide-with-cleanup path unsubscribes them again.
        /// </summary>
        public override bool RegisterUIHandler()
        {
            if (!base.RegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onReqAttackerTroops += OnReqAttackerTroops;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond += OnUpdateSecond;
            return true;
        }

        public override bool UnRegisterUIHandler()
        {
            if (!base.UnRegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onReqAttackerTroops -= OnReqAttackerTroops;
            AllianceWarController.Instance.UIEvtManager.onUpdateSecond -= OnUpdateSecond;
            return true;
        }

        private void ReqAttackerTroops(int page)
        {
            AllianceWarController.Instance.ReqAttackers(page);
        }

        /// <summary>
        /// Marks the pending initial request as finished before the new data is drawn.
        /// </summary>
        private void OnReqAttackerTroops(AlliWarDataClass.CommingAttackData[] troops)
        {
            InitNetRequestEnd();
            InitData(troops);
        }

        /// <summary>
        /// Lazily instantiates the detail pane under attackDetailGrid on first access and flags the
        /// grid to lay out the new child.
        /// </summary>
        private ComingAttackDetailPane AttackDetailPane
        {
            get
            {
                if (mAttackDetailPane == null)
                {

                    mAttackDetailPane = NGUIItem.CreateNGUIItem(attackDetailGrid.transform, ComingAttackDetailPane.ResPath) as ComingAttackDetailPane;
                    attackDetailGrid.repositionNow = true;
                }
                return mAttackDetailPane;
            }
        }

        private void ShowAttackDetailPane()
        {
            AttackDetailPane.Show();
        }

        private void HideAttackDetailPane()
        {
            if (mAttackDetailPane != null)
            {
                mAttackDetailPane.Hide();
            }
        }


        /// <summary>
        /// Going through AttackDetailPane creates the pane if needed, so Init always has a target.
        /// backBtnClick is reassigned on every call, and both move components run MoveOut so the
        /// list and the detail view slide together.
        /// </summary>
        private void ShowAttackDetail(AlliWarDataClass.CommingAttackData data)
        {
            ShowAttackDetailPane();
            AttackDetailPane.Init(data);
            AttackDetailPane.backBtnClick = OnDetailPaneBack;
            attackListMoveCom.MoveOut();
            attackDetailMoveCom.MoveOut();
        }

        private void ResetPanePos()
        {
            attackListMoveCom.ResetPosition();
            attackDetailMoveCom.ResetPosition();
        }

        /// <summary>
        /// Reverses ShowAttackDetail: both panels move back in, then the detail pane hides.
        /// </summary>
        private void OnDetailPaneBack()
        {
            attackDetailMoveCom.MoveIn();
            attackListMoveCom.MoveIn();
            HideAttackDetailPane();
        }

        #region UpdateSecond
        private void OnUpdateSecond(long gameTime)
        {
            if (mShowingItems != null)
            {
                foreach (ItemAllianceAttacker item in mShowingItems)
                {
                    item.OnUpdateSecond(gameTime);
                }
            }
        }
        #endregion
        /// <summary>
        /// Init only wires the page bar; the actual data comes later through InitData.
        /// </summary>
        public override void Init()
        {
            pageBarCom.ShowPageCallBack = (page) => ShowPage(page);
        }

        public void InitData(AlliWarDataClass.CommingAttackData[] troopData)
        {
            mComingTroopData = troopData;
            // Page count is the ceiling of count / 20, with a minimum of one. For example, 45
            // attacks gives ceil(2.25) = 3 pages, and 0 attacks gives ceil(0) = 0, raised to 1, so
            // an empty list still shows a single page.
            MaxPage = Mathf.Max(1, Mathf.CeilToInt(mComingTroopData.Length / (float)ITEM_NUM_PER_PAGE));
            comingAttackNumLab.text = "Incoming Atk: " + troopData.Length;
            ShowPage(1);
            pageBarCom.SetPageInfo(1, MaxPage);
        }

        private int MaxPage
        {
            get;
            set;
        }
       

        /// <summary>
        /// Recycles the current rows first, so rows never pile up across page changes.
        /// </summary>
        private void ShowPage(int page)
        {
            RecycleItems();
            int pageStart = (page - 1) * ITEM_NUM_PER_PAGE;
            // Pages before the last show exactly 20 rows; the last page runs to the end of the
            // array. For example, with 45 attacks page 3 covers indices 40 to 44. With no attacks,
            // page 1 has pageEnd -1 and the loop draws nothing.
            int pageEnd = page < MaxPage ? pageStart + ITEM_NUM_PER_PAGE - 1 : mComingTroopData.Length - 1;
            mShowingItems.Clear();
            for (int i = pageStart; i <= pageEnd; i++)
            {
                // Rows come from the shared item cache, parented under uiGridTf, and are activated
                // explicitly before Init.
                var item = NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemAllianceAttacker, uiGridTf) as ItemAllianceAttacker;
                NGUITools.SetActive(item.gameObject, true);
                item.Init(mComingTroopData[i]);
                // Each row reports its clicked attack back here to open the detail view.
                item.showDetailCallBack = (data) => ShowAttackDetail(data);
                mShowingItems.Add(item);
            }
            // Scrolls back to the top so a new page doesn't open at the old scroll offset.
            troopsScrollView.ResetPosition();
            pageBarCom.SetPageInfo(page, MaxPage);
        }

        private void RecycleItems()
        {
            // Walks children from last to first so indices stay valid if recycling detaches a
            // child from uiGridTf.
            for (int i = uiGridTf.childCount - 1; i >= 0; i--)
            {
                NGUIItemCacheManager.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemAllianceAttacker, uiGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        public override void Show()
        {
            // Handlers are registered and the page-1 request function is set before base.Show
            // runs.
            RegisterUIHandler();
            SetInitNetReqFunc(() =>
            {
                ReqAttackerTroops(1);
            }
            );
            base.Show();
        }

        /// <summary>
        /// Hiding keeps the event subscriptions; it only hides the detail pane and snaps both
        /// panels back to their start positions, so the next Show opens on the list.
        /// </summary>
        public override void Hide()
        {
            HideAttackDetailPane();
            if (mAttackDetailPane != null)
            {
                mAttackDetailPane.Hide();
            }
            ResetPanePos();
            base.Hide();
        }

        public override void HideImmediately()
        {
            UnRegisterUIHandler();
            if (mAttackDetailPane != null)
            {
                mAttackDetailPane.HideImmediately();
            }
            base.HideImmediately();
        }

        /// <summary>
        /// Besides unsubscribing and cleaning the detail pane, this empties the attacker-row cache
        /// used by ShowPage.
        /// </summary>
        public override void HideAndClean()
        {
            UnRegisterUIHandler();
            if (mAttackDetailPane != null)
            {
                mAttackDetailPane.HideAndClean();
            }
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemAllianceAttacker);
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            UnRegisterUIHandler();
            if (mAttackDetailPane != null)
            {
                mAttackDetailPane.CleanImmediately();
            }
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemAllianceAttacker);
            base.CleanImmediately();
        }
    }
}
