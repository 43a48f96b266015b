using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Views.Common;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
    /// <summary>
    /// Runs the world boss menu: shows the event's data (from the server's event detail) in the
    /// view, sends the view's buttons to the model (attack, cheer paid or with the event's item,
    /// buy an attack, the rules, a rank's rewards) and shows what the model answers (the wheel
    /// stopping on the sector the server chose, the board's messages, fresh data and ranking).
    /// </summary>
    public class WorldBossController : MonoBehaviour
    {
        public WorldBossMenuView view;
        public WorldBossModel model;
        /// <summary>
        /// Seconds after an attack's score before the event's data is asked again.
        /// </summary>
        public float refreshDelay = 3;

        private NGUIMenuHead menuHead;
        private WorldBossEventData data;
        private HashObject rawData;
        private HashObject rankPage;
        private bool listening;
        private bool pendingCheerPaid;

        public void SetMenuHead(NGUIMenuHead head)
        {
            menuHead = head;
        }

        /// <summary>
        /// The event's data from the server (the event detail's "event").
        /// </summary>
        public void InitWithObject(object obj)
        {
            rawData = obj as HashObject;
            data = WorldBossEventData.ConvertToWorldBossData(obj);
            if (data == null)
            {
                return;
            }
            rankPage = rawData["ranking"];
            FillItemData();
            view.Initialize(data);
            if (!listening)
            {
                Listen();
                listening = true;
            }
            model.ReceiveWorldBossMessages(data.eventID);
        }

        private void FillItemData()
        {
            data.currentItemCount = model.GetItemNum(data.freeEncourage_ItemID);
            data.requiredItemSpriteName = model.GetItemSpriteName(data.freeEncourage_ItemID);
            data.requiredItemName = fortress.Data.getArString("itemName.i" + data.freeEncourage_ItemID);
        }

        private void OnClick(UIButton button, Action action)
        {
            UIEventListener.Get(button.gameObject).onClick = delegate(GameObject go) { action(); };
        }

        private void Listen()
        {
            OnClick(view.btnAttackBoss, delegate { model.OpenMarchMenuForWorldBoss(data.eventID); });
            OnClick(view.btnPayEncourage, delegate { Encourage(true); });
            OnClick(view.btnFreeEncourage, delegate { Encourage(false); });
            OnClick(view.btnMoreChallenges, delegate { view.confirmWindow_payChance.gameObject.SetActive(true); });
            OnClick(view.confirmWindow_payChance.btnBuyChance, BuyChance);
            OnClick(view.confirmWindow_payChance.btnOK, delegate { view.confirmWindow_payChance.gameObject.SetActive(false); });
            OnClick(view.btnBossInfo, delegate { model.OpenWorldBossRuleMenu(data.eventInfo); });
            view.leaderBoard.RegisterRankItem(OpenRankAward);
            view.bossMessage.RegisterAllMessageUsed(delegate { model.ReceiveWorldBossMessages(data.eventID); });
            view.roulette.RegisterRouletteFinished(OnRouletteFinished);

            model.OnEncouragePaySuccess += OnEncourageResult;
            model.OnEncourageFreeSuccess += OnEncourageResult;
            model.OnEncouragePayFailed += OnEncourageFailed;
            model.OnPayForChallengeSuccess += OnBuyChanceDone;
            model.OnPayForChallengeFailed += delegate { view.confirmWindow_payChance.CancelMask2(); };
            model.OnUpdateSeed += delegate { if (menuHead != null) menuHead.UpdateMithri(); };
            model.OnReceivedMessages += OnMessages;
            model.OnRefreshDataFromServer += OnEventData;
            model.OnRefreshRankingData += OnRankingPage;
        }

        /// <summary>
        /// A cheer replaces the wheel's bonus in force: with one in force, the player confirms
        /// first (ConfirmReplaceBuff, CancelReplaceBuff).
        /// </summary>
        private void Encourage(bool paid)
        {
            if (data.lastSectorIndex > 0 && view.confirmWindow_replaceBuff != null)
            {
                view.confirmWindow_replaceBuff.isPaid = paid;
                view.confirmWindow_replaceBuff.gameObject.SetActive(true);
                return;
            }
            StartEncourage(paid);
        }

        public void ConfirmReplaceBuff()
        {
            view.confirmWindow_replaceBuff.gameObject.SetActive(false);
            StartEncourage(view.confirmWindow_replaceBuff.isPaid);
        }

        public void CancelReplaceBuff()
        {
            view.confirmWindow_replaceBuff.gameObject.SetActive(false);
        }

        /// <summary>
        /// The wheel turns while the server picks its sector; the free cheer uses the event's items.
        /// </summary>
        private void StartEncourage(bool paid)
        {
            pendingCheerPaid = paid;
            view.roulette.hasDestResult = false;
            view.roulette.Begin();
            if (paid)
            {
                model.GetEncourageResultForPay(data.eventID);
            }
            else
            {
                model.GetEncourageResultForFree(data.eventID, data.freeEncourage_ItemID, data.currentItemCount - data.freeEncourage_ItemCount);
            }
        }

        private void OnEncourageResult()
        {
            view.roulette.destinationSector = model.DestinationSectorIndex;
            view.roulette.hasDestResult = true;
            if (!pendingCheerPaid)
            {
                data.currentItemCount = model.GetItemNum(data.freeEncourage_ItemID);
                view.RefreshByData(data);
            }
        }

        /// <summary>
        /// The cheer failed: the wheel stops back on the bonus in force.
        /// </summary>
        private void OnEncourageFailed()
        {
            view.roulette.SetNextState(null);
            view.roulette.SetBeginningSector(data.lastSectorIndex);
        }

        private void OnRouletteFinished()
        {
            data.lastSectorIndex = view.roulette.currentSectorIndex;
            model.RefreshWorldBossDataFromServer(data.eventID, data.isCrossWorld);
        }

        private void BuyChance()
        {
            view.confirmWindow_payChance.EnableMask2();
            model.BuyFreeTimes(data.eventID);
        }

        private void OnBuyChanceDone()
        {
            view.confirmWindow_payChance.CancelMask2();
            view.confirmWindow_payChance.gameObject.SetActive(false);
            model.RefreshWorldBossDataFromServer(data.eventID, data.isCrossWorld);
        }

        /// <summary>
        /// The rewards of the rank clicked on the leaderboard, from the ranking shown.
        /// </summary>
        private void OpenRankAward(int rank)
        {
            HashObject ranks = rankPage == null ? null : rankPage["ranks"];
            if (ranks == null)
            {
                return;
            }
            foreach (object entry in Global.GetObjectValues(ranks))
            {
                HashObject row = entry as HashObject;
                if (Global.INT32(row["rank"]) == rank)
                {
                    model.OpenRankAwardMenu(row);
                    return;
                }
            }
        }

        private void OnMessages(HashObject messages)
        {
            List<BossMessageData> lines = new List<BossMessageData>();
            if (messages != null)
            {
                foreach (object entry in Global.GetObjectValues(messages))
                {
                    HashObject line = entry as HashObject;
                    BossMessageData message = new BossMessageData();
                    message.msgType = Global.INT32(line["ctype"]);
                    message.msgContent = Global.GetString(line["comment"]);
                    lines.Add(message);
                }
            }
            view.bossMessage.ReceiveMessages(lines);
        }

        private void OnEventData(HashObject eventData)
        {
            WorldBossEventData fresh = WorldBossEventData.ConvertToWorldBossData(eventData);
            if (fresh == null)
            {
                return;
            }
            rawData = eventData;
            data = fresh;
            rankPage = rawData["ranking"];
            FillItemData();
            view.RefreshByData(data);
            view.leaderBoard.SetRankInfoDatas(data.rankDatas, data.currentPage, data.totalPage);
            view.leaderBoard.lbYourScore.text = data.yourScore.ToString();
            view.leaderBoard.lbYourRanking.text = data.yourRanking == string.Empty ? "0" : data.yourRanking;
        }

        private void OnRankingPage(HashObject ranking)
        {
            rankPage = ranking;
            data.SetRankAndAwardDatas(ranking["ranks"]);
            data.currentPage = Global.INT32(ranking["page"]);
            data.totalPage = Global.INT32(ranking["total"]);
            view.leaderBoard.SetRankInfoDatas(data.rankDatas, data.currentPage, data.totalPage);
        }

        /// <summary>
        /// The score of the player's attack: counted up in the score window, told on the board;
        /// the event's data and ranking are asked again a moment later.
        /// </summary>
        public void OpenWorldBossScoreWindow(long score)
        {
            view.combatScore.gameObject.SetActive(true);
            view.combatScore.SetScore(score);
            model.SendMessage_Attack(data.eventID);
            StartCoroutine(model.WaitAwhile(refreshDelay, new DelegateCallable(new Action(delegate {
                model.RefreshWorldBossDataFromServer(data.eventID, data.isCrossWorld);
                model.GoToRankingPage(1, data.eventID);
            }))));
        }
    }
}
