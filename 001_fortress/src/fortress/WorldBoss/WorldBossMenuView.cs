/*
 * Drives the world boss menu widgets from a WorldBossEventData. Initialize builds the roulette
 * sectors and the leaderboard, then calls RefreshByData. RefreshByData stores the data and updates
 * the challenge counts, the encourage labels and the pay-chance confirmation window. Each frame,
 * Update compares local unix time with the stored start, end and reward times to show a countdown
 * and to enable or disable the action buttons.
 */
using fortress.WorldBoss.VO;
using UnityEngine;

namespace fortress.WorldBoss
{
    public class WorldBossMenuView : MonoBehaviour
    {
        public Roulette roulette;
        public GameObject layerMask;
        public UILabel lbEventName;
        public UILabel lbEventTitle;

        public UIButton btnAttackBoss;
        public UIButton btnPayEncourage;
        public UIButton btnFreeEncourage;
        public UIButton btnBossInfo;

        public UILabel lbCurrentItemCount;
        public UILabel lbRequiredItemCount;
        public UILabel lbRequiredItemName;
        public UISprite sptRequiredItemIcon;

        public UILabel lbCurChallenges;
        public UILabel lbMaxChallenges;
        public UIButton btnMoreChallenges;

        public UILabel lbEncouragePayPrice;

        public UILabel lbRestTimeTitle;
        public UILabel lbRestTime;
        public BossMessage bossMessage;
        public WorldBossLeaderBoard leaderBoard;
        public WorldBossCombatScore combatScore;
        public WorldBossConfirmPayChance confirmWindow_payChance;
        public WorldBossConfirmReplaceBuff confirmWindow_replaceBuff;
        public WorldBossEffect combatEffect;

        /// <summary>
        /// Set by RefreshByData. UpdateTime does nothing while this is null, so SetEnableForButtons
        /// is only reached with data present.
        /// </summary>
        private WorldBossEventData myData;
        private string desc2;
        private int eventId;
        private int freeEncourageItemID = -1;

        void Start()
        {
        }

        void Update()
        {
            UpdateTime();
        }

        internal void Initialize(WorldBossEventData data)
        {
            if (data != null)
            {
                roulette.rouletteDatas = data.rouletteDatas;
                roulette.CreateSectors();
                // A negative lastSectorIndex, such as the default -1, leaves the roulette on its
                // initial sector.
                if (data.lastSectorIndex >= 0)
                {
                    roulette.SetBeginningSector(data.lastSectorIndex);
                }
                leaderBoard.isCrossWorld = data.isCrossWorld;
                leaderBoard.CreateTitle(data.isCrossWorld, data.scoreName);
                leaderBoard.SetRankInfoDatas(data.rankDatas);
                leaderBoard.lbYourName.text = data.yourName;
                leaderBoard.lbYourScore.text = data.yourScore.ToString();
                leaderBoard.lbYourRanking.text = data.yourRanking == string.Empty ? "0" : data.yourRanking;

                RefreshByData(data);
            }
        }

        internal void RefreshByData(WorldBossEventData data)
        {
            myData = data;
            #region Challenege
            UpdateView_Challenge(data);
            #endregion
            lbRequiredItemCount.text = string.Format("/{0}", data.freeEncourage_ItemCount.ToString());
            #region encourage
            freeEncourageItemID = data.freeEncourage_ItemID;
            sptRequiredItemIcon.spriteName = data.requiredItemSpriteName;
            lbCurrentItemCount.text = data.currentItemCount.ToString();
            lbRequiredItemCount.text = string.Format("/{0}", data.freeEncourage_ItemCount);
            // The localization key is "itemName.i" plus the item id, so id 1001 gives
            // "itemName.i1001".
            lbRequiredItemName.text = NGUIMediator.GetLocalizedString("itemName.i" + freeEncourageItemID);
            lbEncouragePayPrice.text = data.payEncouragePrice.ToString();
            #endregion
            lbEventName.text = data.eventName;
            lbEventTitle.text = data.eventTitle;
            eventId = data.eventID;
            desc2 = data.eventInfo;
            UpdateView_FreeEncourage(data);
            UpdateChallengePrice(data);
        }

        private void UpdateView_FreeEncourage(WorldBossEventData data)
        {
            // Fewer items than required, such as 2 of 5, turns the count red and disables the
            // button; reaching 5 turns it white and enables it.
            if (data.currentItemCount < data.freeEncourage_ItemCount)
            {
                btnFreeEncourage.isEnabled = false;
                lbCurrentItemCount.color = Color.red;
            }
            else
            {
                btnFreeEncourage.isEnabled = true;
                lbCurrentItemCount.color = Color.white;
            }
        }

        private void UpdateView_Challenge(WorldBossEventData data)
        {
            lbCurChallenges.text = data.restChallengeChance.ToString();
            lbMaxChallenges.text = string.Format("/{0}", data.maxChallengeChance.ToString());
            // The count is white only when remaining chances reach the maximum; for example, 2/3
            // is red.
            lbCurChallenges.color = data.restChallengeChance >= data.maxChallengeChance ? Color.white : Color.red;
            // The buy-more button appears only when no chances remain.
            btnMoreChallenges.gameObject.SetActive(data.restChallengeChance < 1);
        }


        /// <summary>
        /// There are three windows. Before start, a red countdown to start shows with the buttons
        /// off. From start up to end inclusive, a green countdown to end shows with the buttons on.
        /// Up to rewardTime, a processing text shows with the buttons off. After rewardTime no
        /// branch runs, so the labels and buttons keep their last state.
        /// </summary>
        private void UpdateTime()
        {
            if (myData != null)
            {
                long atlocaltime = GameMainCS.unixTimeFromSystem();
                if (atlocaltime < myData.startTime)
                {
                    lbRestTimeTitle.text = Data.getArString("EventCenter.StartsIn");
                    lbRestTimeTitle.color = lbRestTime.color = Color.red;
                    lbRestTime.text = Global.timeFormatShortStr(myData.startTime - atlocaltime, true);
                    SetEnableForButtons(false);
                }
                else if (atlocaltime <= myData.endTime)
                {
                    lbRestTimeTitle.text = Data.getArString("EventCenter.EndsIn");
                    lbRestTime.text = Global.timeFormatShortStr(myData.endTime - atlocaltime, true);
                    lbRestTimeTitle.color = lbRestTime.color = Color.green;
                    SetEnableForButtons(true);
                }
                else if (atlocaltime <= myData.rewardTime)
                {
                    SetEnableForButtons(false);
                    lbRestTimeTitle.text = string.Empty;
                    lbRestTime.text = Data.getArString("EventCenter.ProcessingResults");
                }
            }
        }

        private void SetEnableForButtons(bool enabled)
        {
            // During the event this runs every frame and overrides the enabled state set by
            // RefreshByData. Attack needs at least one chance and free encourage needs enough
            // items. Buy-chance and paid encourage follow only the time window.
            btnAttackBoss.isEnabled = enabled && myData.restChallengeChance > 0;
            btnFreeEncourage.isEnabled = enabled && (myData.currentItemCount >= myData.freeEncourage_ItemCount);
            btnMoreChallenges.isEnabled = enabled;
            btnPayEncourage.isEnabled = enabled;
        }

        /// <summary>
        /// Passes the data to the pay-chance confirmation window; null data is skipped.
        /// </summary>
        private void UpdateChallengePrice(WorldBossEventData data)
        {
            if (data != null)
            {
                confirmWindow_payChance.InitializeByData(data);
            }
        }

        internal void SetBossMessageData()
        {

        }
    }
}
