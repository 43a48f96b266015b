/*
 * Runs the mount list tab: it shows the mount list, the owned soul count and a feed-all button
 * whose label and enabled state come from MountManager. Init wires the button and registers the
 * pane as a MountManager listener. Each success notification for list init, feeding, feed-all,
 * selling mounts or selling troops refreshes the cost label, soul label and button through
 * InitFeedAllCost. Show calls InitData, which sets up the list control once and refreshes the cost
 * on every call. Picking a mount slides the list out and the detail pane in, and the back path
 * reverses it; both clean paths unregister the listener and close the list.
 */
namespace fortress.Views.Stables
{
    using UnityEngine;
    using System.Collections.Generic;
    using fortress.Views.Mount;
    using fortress.Controllers.Mount;

    public class MountListTabPane : fortress.Views.Common.NGUIPaneBase, NGUITabContainer.IContentPaneOnBackBtn, MountManager.IMountManagerListener
    {
        #region  SerializeField 
        [SerializeField]
        private MountListCtrl mountListCom;
        [SerializeField]
        private UIButton feedAllBtn;
        [SerializeField]
        private UILabel feedAllCostLab;
        [SerializeField]
        private UILabel curSoulLab;
        [SerializeField]
        private TweenNGUILabelNum curSoulAniCom;
        [SerializeField]
        private UiTweenMoveRect mountListPaneMove;
        [SerializeField]
        private UiTweenMoveRect mountDetailPaneMove;
        [SerializeField]
        private MountDetailPane mountDetailPane;
        #endregion

        /// <summary>
        /// Guards the one-time mountListCom.Init in InitData, so a later Show only refreshes the
        /// feed-all cost and labels.
        /// </summary>
        private bool mInited = false;
        private long mLastUpdateGameTime = 0;

        #region IMountManagerListener

        public void NotifyMountListInit(bool isSuccess)
        {
            if (isSuccess)
            {
                InitFeedAllCost();
            }
        }

        public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId)
        {
        }

        /// <summary>
        /// Feeding one mount and feeding all share the same refresh; soulReduce is only used to
        /// start the soul counter from the value before the feed.
        /// </summary>
        public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce)
        {
            if (isSuccess)
            {
                InitFeedAllCost();
                DoCurSoulAnimation(soulReduce);
            }
        }

        public void NotifyFeedMountAll(bool isSuccess, long soulReduce)
        {
            if (isSuccess)
            {
                InitFeedAllCost();
                DoCurSoulAnimation(soulReduce);
            }
        }

        public void NotifyAddMountExp(bool isSuccess, int uniqueId)
        {
        }

        public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls)
        {
            if (isSuccess)
            {
                InitFeedAllCost();
            }
        }

        public void NotifySellTroop(bool isSuccess, long getSoulNum)
        {
            if (isSuccess)
            {
                InitFeedAllCost();
            }
        }
      
        public void OnUpdateGameTime(long gameTime)
        {
            // do nothing..
        }
        #endregion

        #region BackBtn
        /// <summary>
        /// Returns true when the press is handled here: if the detail pane is active it slides back
        /// to the list, otherwise false leaves the press to the tab container.
        /// </summary>
        public bool OnBackButton()
        {
            if (mountDetailPaneMove.gameObject.activeSelf)
            {
                OnBackToMountList();
                return true;
            }
            return false;
        }

        public override void Init()
        {
            base.Init();
            // The onClick list is replaced rather than appended to, so calling Init again does not
            // stack extra feed-all handlers.
            feedAllBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqFeedAllMount) };
            // Registration happens in Init, and unregistering happens only in HideAndCleanEnd and
            // CleanImmediately, so notifications keep arriving until the pane is cleaned.
            MountManager.Instance.RegistView(this);
        }

        private void InitData()
        {
            if (!mInited)
            {
                // The list control gets three callbacks: opening a mount's detail, refreshing the
                // cost when the list changes, and turning UI input on or off.
                mountListCom.Init(false, OnMountItemRightBtn, OnUpdateMountList, EnableUIInput);
                OnUpdateGameTime(GameMainCS.unixtime());
                mInited = true;
            }
            InitFeedAllCost();
        }

        private void InitFeedAllCost()
        {
            int rareLv = 0;
            int cost = 0;
            // Both out values start at 0, and GetFeedAllCost fills in the rare level and the cost
            // that the label formats as its two parameters.
            MountManager.Instance.GetFeedAllCost(out rareLv, out cost);
            feedAllCostLab.text = string.Format(NGUIMediator.GetLocalizedString("Mount.FeedAllDesc"), cost, rareLv);
            curSoulLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " + MountManager.Instance.SoulNum;
            // The button is enabled only when rareLv is above zero and is not greater than
            // SoulNum; for example rareLv 3 with SoulNum 2 disables it, and rareLv 0 always
            // disables it.
            feedAllBtn.isEnabled = (rareLv > 0 && !(rareLv > MountManager.Instance.SoulNum));
        }

        public void ReqFeedAllMount()
        {
            MountManager.Instance.ReqFeedMountAll();
        }

        private void OnMountItemRightBtn(int mountUid)
        {
            // The detail pane gets OnBackToMountList as its return callback, so its own back
            // action uses the same slide-back as the hardware back button.
            mountDetailPane.Init(mountUid, OnBackToMountList);
            // The tweens are null-checked here, but OnBackButton reads
            // mountDetailPaneMove.gameObject directly, so that field must be assigned in the
            // scene.
            if (mountListPaneMove != null)
            {
                mountListPaneMove.MoveOut();
            }
            if (mountDetailPaneMove != null)
            {
                mountDetailPaneMove.MoveIn();
            }
        }

        private void OnBackToMountList()
        {
            if (mountListPaneMove != null)
            {
                mountListPaneMove.MoveIn();
            }
            if (mountDetailPaneMove != null)
            {
                mountDetailPaneMove.MoveOut();
            }
        }

        private void OnUpdateMountList()
        {
            InitFeedAllCost();
        }

        /// <summary>
        /// Global NGUI input is switched first, then EnableGUIMenu or DisableGUIMenu is broadcast
        /// to this object's components; DontRequireReceiver avoids an error when no component
        /// handles it.
        /// </summary>
        private void EnableUIInput(bool enable)
        {
            NGUIMediator.EnableNGUIInput(enable);
            if (this.gameObject == null)
            {
                return;
            }
            if (enable)
            {
                this.gameObject.SendMessage("EnableGUIMenu", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                this.gameObject.SendMessage("DisableGUIMenu", SendMessageOptions.DontRequireReceiver);
            }
        }

        private void DoCurSoulAnimation(long soulReduce)
        {
            // SoulNum is already reduced, so adding soulReduce back gives the old value; for
            // example SoulNum 700 after spending 300 shows 1000 and counts down to 700 over 0.5
            // seconds.
            long curSoul = MountManager.Instance.SoulNum + soulReduce;
            curSoulLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " + curSoul;
            curSoulAniCom.Begin(curSoul, MountManager.Instance.SoulNum, NGUIMediator.GetLocalizedString("Common.Owned") + ": {0}", 0.5f);
        }

        public override void Show()
        {
            base.Show();
            InitData();
        }

        protected override void HideAndCleanEnd()
        {
            // Unregisters before the base teardown so a pane that is being cleaned stops getting
            // manager notifications.
            MountManager.Instance.UnRegistView(this);
            mountListCom.Close();
            base.HideAndCleanEnd();
        }

        public override void CleanImmediately()
        {
            MountManager.Instance.UnRegistView(this);
            mountListCom.Close();
            base.CleanImmediately();
        }
        #endregion
    }
}
