/*
 * Shows a paged alliance honor ranking with an optional row for the player's own alliance, and
 * opens a reward detail pane for a chosen rank. The first Show resets paging to 1 of 1 and asks
 * the controller for page 1. The panel itself appears only when OnReqAllianceWarRank receives that
 * page and calls base.Show, and later Shows reuse the page already loaded. Every page button goes
 * through ReqAllianceWarRank, so the page number, MaxPage and button states change only when a
 * reply arrives in InitHonorRank. The reward pane is created on first use as a child of this pane,
 * and each hide or clean call is passed on to it if it exists.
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
    /// 军团
    /// </summary>
    public class GuildHonorRankPane : AllianceWarPaneBase
    {
        /// <summary>
        /// Backing field for CurPage; write through the property so the label and buttons follow.
        /// </summary>
        int mCurPage = 0;

        #region UI components
        public UILabel pageNumLab;
        public NGUITextureButton frontPageBtn, endPageBtn, prePageBtn, nextPageBtn;
        /// <summary>
        /// Becomes true after the first page request; until then Show sends that request instead of
        /// showing the panel.
        /// </summary>
        bool isRankInited = false;

        public NGUIScrollViewExt rankScrollList;
        public Transform uiGridTf;
        public UISprite scrollBarForeSp, scrollBarBgSp;
        public UIPanel scrollViewPanel;

        public UILabel myAllianceRankLab, myAllianceNameLab, myReputationLab;
        public NGUITextureButton myHonorInfoBtn;
        private AllianceRankRewardPane mRewardDetailPane;
        public GameObject alliRankAwardPanePrefab;
        /// <summary>
        /// Creates the detail pane from the prefab on first access and places it 370 units below
        /// this pane's origin. Code that must not create the pane reads mRewardDetailPane directly.
        /// </summary>
        private AllianceRankRewardPane RewardDetailPane
        {
            get
            {
                if (mRewardDetailPane == null)
                {
                    mRewardDetailPane = NGUITools.AddChild(gameObject, alliRankAwardPanePrefab).
                        GetComponent<AllianceRankRewardPane>();
                    mRewardDetailPane.transform.localPosition = new Vector3(0f, -370f, 0f);
                }
                return mRewardDetailPane;
            }
        }
        #endregion

        #region callBack
        public override bool RegisterUIHandler()
        {
            if (!base.RegisterUIHandler())
            {
                return false;
            }
            // Subscribes only when the base registration succeeds; UnRegisterUIHandler removes the
            // same handler.
            AllianceWarController.Instance.UIEvtManager.onReqAllianceWarRank += OnReqAllianceWarRank;
            return true;
        }

        public override bool UnRegisterUIHandler()
        {
            if (!base.UnRegisterUIHandler())
            {
                return false;
            }
            AllianceWarController.Instance.UIEvtManager.onReqAllianceWarRank -= OnReqAllianceWarRank;
            return true;
        }

        void ReqAllianceWarRank(int page)
        {
            AllianceWarController.Instance.ReqAllianceHonorRank(page);
        }

        void OnReqAllianceWarRank(AlliWarDataClass.AlliHonorRankData data)
        {
            // Showing waits for data, so the first Show never displays an empty list.
            base.Show();
            InitHonorRank(data);
        }

        private void ShowReward(AlliWarDataClass.ItemAlliHonorRankData data)
        {
            // Show runs before InitReward. The detail pane's layout coroutine waits a frame, so
            // the rows filled next are in place when it repositions.
            RewardDetailPane.Show();
            RewardDetailPane.InitReward(data.rank, data.rewards);
        }

        private void ShowMyReward()
        {
            // The button that calls this is only active when InitHonorRank stored own-alliance
            // data with rewards and a non-zero rank.
            ShowReward(MyAlliHonorData);
        }
        #endregion

        #region ui layout init
        public override void Init()
        {
            base.Init();
            // Assigning new lists replaces any earlier handlers, so calling Init again does not
            // stack clicks.
            InitPageBtn();           
            myHonorInfoBtn.onClick = new List<EventDelegate>()
            { new EventDelegate(ShowMyReward) };
        }

        void InitHonorRank(AlliWarDataClass.AlliHonorRankData data)
        {
            // MaxPage is raised to the current page if the server reports a smaller maximum, so
            // maxPage 3 with curPage 5 gives 5. It is set before CurPage because the CurPage
            // setter reads it for the label and the button states.
            MaxPage = data.maxPage;
            MaxPage = MaxPage < data.curPage ? data.curPage : MaxPage;
            CurPage = data.curPage;
            // The own-alliance row is hidden when there is no own data, no rewards, an empty page
            // or rank 0. In that case the scroll bar sprites grow from 498 to 556 and the clip
            // region from 482 to 556 high, so the list takes the freed space.
            if ((data.myData == null) || (data.myData.rewards == null) ||
                (data.data.Length == 0) || (data.myData.rank == 0))
            {
                NGUITools.SetActive(myHonorInfoBtn.gameObject, false);
                scrollBarForeSp.height = 556;
                scrollBarBgSp.height = 556;
                scrollViewPanel.baseClipRegion = new Vector4(0f, -30f, 606f, 556f);
            }
            else
            {
                NGUITools.SetActive(myHonorInfoBtn.gameObject, true);
                scrollBarForeSp.height = 498;
                scrollBarBgSp.height = 498;
                scrollViewPanel.baseClipRegion = new Vector4(0f, 4f, 606f, 482f);

                // Stored only in this branch, so ShowMyReward always uses the latest own data that
                // passed the checks above.
                MyAlliHonorData = data.myData;
                myAllianceNameLab.text = MyAlliHonorData.allianceName;
                myAllianceRankLab.text = MyAlliHonorData.rank.ToString();
                myReputationLab.text = MyAlliHonorData.score.ToString();
            }
            for (int i = uiGridTf.childCount - 1; i >= 0; i--)
            {
                Transform tf = uiGridTf.GetChild(i);
                // Detached before the deferred Destroy so that only the new rows remain as the
                // grid's children.
                tf.parent = null;
                NGUITools.SetActive(tf.gameObject, false);
                Object.Destroy(tf.gameObject);
            }
            foreach (AlliWarDataClass.ItemAlliHonorRankData itemData in data.data)
            {
                ItemAllianceHonorRank item = NGUIItem.CreateNGUIItem(uiGridTf, ItemAllianceHonorRank.ResPath)
                    as ItemAllianceHonorRank;
                item.Init(itemData);
                // Clicking a row opens the reward detail pane with that row's rank and rewards.
                item.clickAction = ShowReward;
                NGUITools.SetActive(item.gameObject, true);
            }
            // Returns the scroll list to its start after each page load.
            rankScrollList.ResetPosition();
        }

        AlliWarDataClass.ItemAlliHonorRankData MyAlliHonorData { get; set; }

        int CurPage
        {
            get { return mCurPage; }
            set
            {
                mCurPage = value;
                // For example, with MaxPage 5, CurPage 1 disables previous and first and enables
                // next and last; CurPage 5 does the reverse; and page 1 of 1 disables all four
                // buttons.
                pageNumLab.text = string.Format("{0} of {1}", mCurPage, MaxPage);

                if (CurPage == MaxPage)
                {
                    nextPageBtn.isEnabled = false;
                    endPageBtn.isEnabled = false;
                }
                else
                {
                    nextPageBtn.isEnabled = true;
                    endPageBtn.isEnabled = true;
                }
                if (CurPage <= 1)
                {
                    prePageBtn.isEnabled = false;
                    frontPageBtn.isEnabled = false;
                }
                else
                {
                    prePageBtn.isEnabled = true;
                    frontPageBtn.isEnabled = true;
                }
            }
        }

        /// <summary>
        /// Raised in InitHonorRank to at least the current page; it is 1 while the first request is
        /// pending.
        /// </summary>
        int MaxPage
        {
            get;
            set;
        }

        void InitPageBtn()
        {
            frontPageBtn.onClick = new List<EventDelegate>()
            { new EventDelegate(OnFrontPageBtn) };
            endPageBtn.onClick = new List<EventDelegate>()
            { new EventDelegate(OnEndPageBtn) };
            prePageBtn.onClick = new List<EventDelegate>()
            { new EventDelegate(OnPrePageBtn) };
            nextPageBtn.onClick = new List<EventDelegate>()
            { new EventDelegate(OnNextPageBtn) };
        }

        void OnFrontPageBtn()
        {
            ReqAllianceWarRank(1);
        }

        void OnEndPageBtn()
        {
            // Requests the last known page; MaxPage itself may change when the reply arrives.
            ReqAllianceWarRank(MaxPage);
        }

        void OnPrePageBtn()
        {
            // Guards against clicks at the first page, matching the disabled state set by CurPage.
            if (CurPage <= 1)
            {
                return;
            }
            ReqAllianceWarRank(CurPage - 1);
        }

        void OnNextPageBtn()
        {
            if (CurPage >= MaxPage)
            {
                return;
            }
            ReqAllianceWarRank(CurPage + 1);
        }

        /// <summary>
        /// Shows 1 of 1 with all paging buttons disabled while the first request is pending.
        /// </summary>
        void InitDefaultLayout()
        {
            NGUITools.SetActive(myHonorInfoBtn.gameObject, false);
            MaxPage = 1;
            CurPage = 1;
        }

        #endregion

        #region override function
        public override void Show()
        {
            // Handlers are registered before the first request is sent so that the reply is
            // received.
            RegisterUIHandler();
            if (!isRankInited)
            {
                InitDefaultLayout();
                ReqAllianceWarRank(1);
                isRankInited = true;
            }
            else
            {
                base.Show();
            }
        }

        public override void Hide()
        {
            // Uses the field rather than RewardDetailPane so that hiding never creates the detail
            // pane.
            if (mRewardDetailPane != null)
            {
                mRewardDetailPane.Hide();
            }
            base.Hide();
        }

        public override void HideImmediately()
        {
            if (mRewardDetailPane != null)
            {
                mRewardDetailPane.HideImmediately();
            }
            base.HideImmediately();
        }

        public override void HideAndClean()
        {
            if (mRewardDetailPane != null)
            {
                mRewardDetailPane.HideAndClean();
            }
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            if (mRewardDetailPane != null)
            {
                mRewardDetailPane.CleanImmediately();
            }
            base.CleanImmediately();
        }
        #endregion
    }
}
