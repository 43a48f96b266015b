using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

namespace fortress.WorldBoss
{
    /// <summary>
    /// The world boss event's side of the game (WorldBossModelJ): its requests to the server
    /// (cheers on the wheel, bought attacks, the board's messages, the event's data and ranking)
    /// and the menus it opens. Each request's outcome is told to the listeners of its event, which
    /// the controller registers.
    /// </summary>
    public abstract class WorldBossModel : MonoBehaviour
    {
        /// <summary>
        /// The wheel's sector the last cheer stopped on (from 1).
        /// </summary>
        protected int destnSectorIndex;

        public event Action OnEncouragePaySuccess;
        public event Action OnEncouragePayFailed;
        public event Action OnEncourageFreeSuccess;
        public event Action OnPayForChallengeSuccess;
        public event Action OnPayForChallengeFailed;
        public event Action OnUpdateSeed;
        public event Action<HashObject> OnReceivedMessages;
        public event Action<HashObject> OnRefreshDataFromServer;
        public event Action<HashObject> OnRefreshRankingData;

        public int DestinationSectorIndex {
            get { return destnSectorIndex; }
        }

        protected void InvokeEncouragePaySuccess() {
            if (OnEncouragePaySuccess != null) OnEncouragePaySuccess();
        }

        protected void InvokeEncouragePayFailed() {
            if (OnEncouragePayFailed != null) OnEncouragePayFailed();
        }

        protected void InvokeEncourageFreeSuccess() {
            if (OnEncourageFreeSuccess != null) OnEncourageFreeSuccess();
        }

        protected void InvokePayForChallengeSuccess() {
            if (OnPayForChallengeSuccess != null) OnPayForChallengeSuccess();
        }

        protected void InvokePayForChallengeFailed() {
            if (OnPayForChallengeFailed != null) OnPayForChallengeFailed();
        }

        protected void InvokeUpdateSeed() {
            if (OnUpdateSeed != null) OnUpdateSeed();
        }

        /// <summary>
        /// The board's new lines (a list of {ctype, comment...}).
        /// </summary>
        protected void InvokeReceivedMessages(HashObject messages) {
            if (OnReceivedMessages != null) OnReceivedMessages(messages);
        }

        /// <summary>
        /// The event's data again (as WorldBossEventData.ConvertToWorldBossData reads it).
        /// </summary>
        protected void InvokeRefreshDataFromServer(HashObject eventData) {
            if (OnRefreshDataFromServer != null) OnRefreshDataFromServer(eventData);
        }

        /// <summary>
        /// A page of the ranking ({page, total, ranks}).
        /// </summary>
        protected void InvokeRefreshRankingData(HashObject ranking) {
            if (OnRefreshRankingData != null) OnRefreshRankingData(ranking);
        }

        public abstract void GetEncourageResultForPay(int eventId);
        public abstract void GetEncourageResultForFree(int eventId, int itemID, int itemCount);
        public abstract void BuyFreeTimes(int eventId);
        public abstract void GetBossMessage();
        public abstract void SendMessage_Attack(int eventId);
        public abstract void ReceiveWorldBossMessages(int eventId);
        public abstract IEnumerator WaitAwhile(float waitTime, ICallable func);
        public abstract void OpenMarchMenuForWorldBoss(int eventId);
        public abstract void OpenWorldBossRuleMenu(string message);
        public abstract void RefreshWorldBossDataFromServer(int eventId, bool isCrossWorld);
        public abstract void OpenRankAwardMenu(HashObject param);
        public abstract int GetItemNum(int itemID);
        public abstract string GetItemSpriteName(int itemID);
        public abstract void GoToRankingPage(int page, int eventId);
    }
}
