/*
 * Lets the player choose how many of each troop to convert into souls and sends that conversion.
 * Show registers with MountManager and calls InitUI. InitUI recycles the old rows, builds one row
 * per convertible troop and sums the owned counts into mTotalNum, then clears the selection. Each
 * row reports its new count through OnTroopSelectValChange, which stores it per troop id and
 * updates the running total, progress bar and expected souls by the change alone. The sell-troop
 * notification rebuilds everything and, on success, animates the soul count upward. Every hide and
 * clean override unregisters the listener and stops the animation; the two clean paths also clear
 * the row cache.
 */
namespace fortress.Views.Stables
{
    using System;
    using UnityEngine;
    using System.Collections.Generic;
    using fortress.DataClasses.Mount;
    using fortress.Controllers.Mount;
    using fortress.Views.Mount;
    using fortress.Views.Common;

    public class MountSoulsTabPane : fortress.Views.Common.NGUIPaneBase, MountManager.IMountManagerListener
    {
        #region SerializeField

        [SerializeField]
        private UILabel haveNoTroopsHintLab;
        [SerializeField]
        private NGUIScrollViewExt troopScroll;
        [SerializeField]
        private UIGrid troopGrid;
        [SerializeField]
        private Transform troopGridTf;
        [SerializeField]
        private UILabel selectedTroopNumLab;
        [SerializeField]
        private UILabel totalTroopNumLab;
        [SerializeField]
        private UIProgressBar chooseTroopBar;
        [SerializeField]
        private UILabel soulWillGetLab;
        [SerializeField]
        private UILabel curSoulLab;
        [SerializeField]
        private TweenNGUILabelNum curSoulAniCom;
        [SerializeField]
        private UIButton convertBtn;
        #endregion

        /// <summary>
        /// Convertible troops keyed by troop id, replaced on each InitTroopInfo; UpdateSoulsWillGet
        /// reads soulPerUnit from it.
        /// </summary>
        private Dictionary<int, TroopToConvert> mTroopsInfo = new Dictionary<int, TroopToConvert>();
        /// <summary>
        /// Chosen count per troop id; InitUI replaces it, so earlier choices never reach the next
        /// request.
        /// </summary>
        private Dictionary<int, long> mChoosedTroopNumDic = new Dictionary<int, long>();
        /// <summary>
        /// Running sum of the counts in mChoosedTroopNumDic, kept by adding each change rather than
        /// re-summing the dictionary.
        /// </summary>
        private long mChoosedTotal = 0;
        private long mTotalNum = 0;
        /// <summary>
        /// Expected souls for the current selection, also kept by adding each change times that
        /// troop's soulPerUnit.
        /// </summary>
        private long mSoulCanGet = 0;

        #region MountManager.IMountManagerListener

        public void NotifyMountListInit(bool isSuccess)
        {
            // Rebuilds the pane whether or not the list init succeeded.
            InitUI();
        }

        public void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId)
        {
        }

        public void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce)
        {
        }

        public void NotifyFeedMountAll(bool isSuccess, long soulReduce)
        {
        }

        public void NotifyAddMountExp(bool isSuccess, int uniqueId)
        {
        }

        public void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls)
        {
        }

        /// <summary>
        /// Both outcomes rebuild because the troop list may have changed; only success animates the
        /// soul counter by the amount gained.
        /// </summary>
        public void NotifySellTroop(bool isSuccess, long getSoulNum)
        {
            if (isSuccess)
            {
                InitUI();
                DoCurSoulAnimation(getSoulNum);
            }
            else
            {
                InitUI();
            }
        }
      
        public void OnUpdateGameTime(long gameTime)
        {
            // do nothing..
        }
        #endregion

        /// <summary>
        /// The setter keeps the progress bar in step with the total: 250 of 1000 troops gives 0.25.
        /// With no troops the bar is 0, which avoids dividing by zero, and the float cast avoids
        /// integer division.
        /// </summary>
        private long ChoosedTotal
        {
            get
            {
                return mChoosedTotal;
            }
            set
            {
                mChoosedTotal = value;
                chooseTroopBar.value = mTotalNum > 0 ? (float)mChoosedTotal / mTotalNum : 0;
            }
        }

        private void InitUI()
        {
            // InitTroopInfo must run before ClearChooseInfo so that mTotalNum is current when the
            // ChoosedTotal setter recomputes the bar.
            InitTroopInfo();
            ClearChooseInfo();
            mChoosedTroopNumDic = new Dictionary<int, long>();
            curSoulLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " + MountManager.Instance.SoulNum;
            // The click handler list is replaced rather than appended to, so repeated InitUI calls
            // leave exactly one ReqConvertTroops handler.
            convertBtn.onClick = new List<EventDelegate>() { new EventDelegate(ReqConvertTroops) };
        }

        private void InitTroopInfo()
        {
            // Old rows are returned to the cache before new ones are added, so the grid shows only
            // the troops from this fetch.
            RecycleTroopItem();
            mTotalNum = 0;
            mTroopsInfo = MountManager.Instance.GetTroopListConvertSoul();
            foreach (KeyValuePair<int, TroopToConvert> kv in mTroopsInfo)
            {
                AddTroopItemToScroll(kv.Value);
                mTotalNum += kv.Value.troopOwnNum;
            }
            totalTroopNumLab.text = Global.NumFormatSimlify(mTotalNum, 4);
            // The empty hint is shown only when no troops can be converted.
            haveNoTroopsHintLab.enabled = (mTroopsInfo.Count <= 0);
            troopScroll.ResetPosition();
        }

        private void AddTroopItemToScroll(TroopToConvert data)
        {
            ItemTroopConvertSoul item = NGUIItemCacheManager.Instance.GetItem(NGUIItemCacheManager.CacheType.ItemMountTroopConvertSoul, troopGridTf) as ItemTroopConvertSoul;
            NGUITools.SetActive(item.gameObject, true);
            item.Init(data, OnTroopSelectValChange);
        }

        private void RecycleTroopItem()
        {
            // Walking from the last child down keeps the remaining indices valid if recycling
            // detaches a child from troopGridTf.
            for (int i = troopGridTf.childCount - 1; i >= 0; --i)
            {
                NGUIItemCacheManager.Instance.RecycleItem(NGUIItemCacheManager.CacheType.ItemMountTroopConvertSoul, troopGridTf.GetChild(i).GetComponent<NGUIItem>());
            }
        }

        private void ClearChooseInfo()
        {
            // The chained assignment zeroes mSoulCanGet and, through the setter, ChoosedTotal and
            // the progress bar.
            ChoosedTotal = mSoulCanGet = 0;
            soulWillGetLab.text = "[d7be88]" + string.Format(NGUIMediator.GetLocalizedString("Mount.SoulsDesc"), "[FFFFFF]" + 0 + "[-]");
            selectedTroopNumLab.text = "0";
            // A change of 0 cannot alter mSoulCanGet whatever id is passed, so this call only
            // rewrites the souls label.
            UpdateSoulsWillGet(-1, 0);
            convertBtn.isEnabled = false;
        }

        /// <summary>
        /// value is the row's new absolute count. For example, troop 5 going from 20 to 35 gives a
        /// change of 15, and a troop not chosen before keeps oldValue 0, so its change is the whole
        /// value.
        /// </summary>
        private void OnTroopSelectValChange(int troopId, long value)
        {
            long oldValue = 0;
            if (mChoosedTroopNumDic.TryGetValue(troopId, out oldValue))
            {
                mChoosedTroopNumDic[troopId] = value;
            }
            else
            {
                mChoosedTroopNumDic.Add(troopId, value);
            }
            long changeValue = value - oldValue;
            ChoosedTotal += changeValue;
            selectedTroopNumLab.text = Global.NumFormatSimlify(ChoosedTotal, 4);
            // Conversion is allowed only while at least one troop is chosen.
            convertBtn.isEnabled = (ChoosedTotal > 0);
            UpdateSoulsWillGet(troopId, changeValue);
        }

        private void UpdateSoulsWillGet(int troopId, long numChange)
        {
            TroopToConvert data;
            if (mTroopsInfo.TryGetValue(troopId, out data))
            {
                // For example a change of -10 at soulPerUnit 4 subtracts 40; an id that is not in
                // mTroopsInfo leaves the total unchanged.
                mSoulCanGet += numChange * data.soulPerUnit;
            }
            soulWillGetLab.text = "[d7be88]" + string.Format(NGUIMediator.GetLocalizedString("Mount.SoulsDesc"), "[FFFFFF]" + mSoulCanGet + "[-]");
        }

        private void ReqConvertTroops()
        {
            // A confirmation is required only when more than half of all owned troops are chosen,
            // and exactly half skips it; the dialog's OK runs the same DoReqConvertTroops.
            if (chooseTroopBar.value > 0.5f)
            {
                GameObject go = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                ConfirmDialogCS confirmDialog = go.GetComponent<ConfirmDialogCS>();
                confirmDialog.SetContent(string.Format(NGUIMediator.GetLocalizedString("Mount.ConvertConfirm")));
                confirmDialog.HaveRightBtn(true);
                confirmDialog.HaveCloseBtn(true);
                confirmDialog.OkDelegation = DoReqConvertTroops;
            }
            else
            {
                DoReqConvertTroops();
            }
        }


        private void DoReqConvertTroops()
        {
            // The request is a flat list of alternating troop id and count, such as {5, 35, 8,
            // 10}; troops set back to 0 are still included with a count of 0.
            List<long> allTroopConvert = new List<long>();
            foreach (KeyValuePair<int, long> kv in mChoosedTroopNumDic)
            {
                allTroopConvert.Add(kv.Key);
                allTroopConvert.Add(kv.Value);
            }
            MountManager.Instance.ReqSellTroop(allTroopConvert);
        }

        private void DoCurSoulAnimation(long getSoul)
        {
            // SoulNum already includes the gain, so the counter starts from SoulNum minus getSoul;
            // for example 1500 after a gain of 500 counts up from 1000.
            long oldSoul = MountManager.Instance.SoulNum - getSoul;
            curSoulLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " + oldSoul;
            curSoulAniCom.Begin(oldSoul, MountManager.Instance.SoulNum, NGUIMediator.GetLocalizedString("Common.Owned") + ": {0}", 0.5f);
        }

        // interrupt the soul number animation
        private void StopAllAnimation()
        {
            // Disabling the tween stops it mid-count, and the label is then set to the final
            // SoulNum so no partial number stays shown.
            curSoulAniCom.enabled = false;
            curSoulLab.text = NGUIMediator.GetLocalizedString("Common.Owned") + ": " + MountManager.Instance.SoulNum;
        }

        public override void Show()
        {
            base.Show();
            MountManager.Instance.RegistView(this);
            InitUI();
        }

        public override void Hide()
        {
            MountManager.Instance.UnRegistView(this);
            StopAllAnimation();
            base.Hide();
        }

        public override void HideImmediately()
        {
            MountManager.Instance.UnRegistView(this);
            StopAllAnimation();
            base.HideImmediately();
        }
        
        public override void HideAndClean()
        {
            MountManager.Instance.UnRegistView(this);
            StopAllAnimation();
            // The row cache is cleared only on the clean paths, so a plain hide keeps the pooled
            // rows for the next Show.
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemMountTroopConvertSoul);
            base.HideAndClean();
        }
        public override void CleanImmediately()
        {
            MountManager.Instance.UnRegistView(this);
            StopAllAnimation();
            NGUIItemCacheManager.Instance.ClearCache(NGUIItemCacheManager.CacheType.ItemMountTroopConvertSoul);
            base.CleanImmediately();
        }
    }
}
