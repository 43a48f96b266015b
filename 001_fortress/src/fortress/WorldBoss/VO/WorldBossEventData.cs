/*
 * Holds one world boss event as plain fields and builds it from a server HashObject.
 * ConvertToWorldBossData reads the config, the times, the descriptions and the ranking nodes. It
 * splits colon pairs into challenge chances and the free encourage item, and makes one roulette
 * sector per buff entry, each an equal slice of 360 degrees. SetRankAndAwardDatas then fills
 * rankDatas from the ranking's ranks node, sorted by rank. Input that is not a HashObject yields
 * null, and fields the data never sets, such as currentItemCount and requiredItemName, keep their
 * defaults.
 */
using fortress.WorldBoss.VO;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

namespace fortress.WorldBoss.VO
{
    public class WorldBossEventData
    {
        public int eventID;
        public string eventName;
        public string eventTitle;
        public string eventInfo;
        public long startTime;
        public long rewardTime; // 发奖时间
        public long endTime;
        /// <summary>
        /// Stays -1 until config sets it; the menu view builds the localized item name key from
        /// this id.
        /// </summary>
        public int freeEncourage_ItemID = -1;
        public int freeEncourage_ItemCount;
        public int payEncouragePrice;
        public int restChallengeChance;
        public int maxChallengeChance;
        public int challengeChancePerPay = 1;
        public int priceOfChallengeChance;
        public int currentItemCount;
        public string requiredItemName;
        public string requiredItemSpriteName;
        /// <summary>
        /// The sector number comes from the config's activatedbuff. The view calls
        /// SetBeginningSector only when this is zero or more.
        /// </summary>
        public int lastSectorIndex = -1;
        /// <summary>
        /// These eight empty slots are a default; ConvertToWorldBossData replaces the array with
        /// one sized to the buff table.
        /// </summary>
        public RouletteData[] rouletteDatas = new RouletteData[8];

        public string yourName;
        public long yourScore;
        /// <summary>
        /// Kept as a string; the view shows "0" when it is empty.
        /// </summary>
        public string yourRanking;
        public bool isCrossWorld;
        public string scoreName;
        public List<RankInfoData> rankDatas;

        public int currentPage = 1;
        public int totalPage = 1;

        /// <summary>
        /// Replaces rankDatas with a new list holding one entry per value in the table. Each entry
        /// gets its name, rank, score, server, reward items (id and num) and glory count.
        /// </summary>
        internal void SetRankAndAwardDatas(HashObject obj)
        {
            Hashtable table = obj.Table;
            rankDatas = new List<RankInfoData>();
            foreach (var content in table.Values)
            {
                HashObject rankHash = content as HashObject;
                RankInfoData rankInfo = new RankInfoData();
                rankInfo.playerName = Global.GetString(rankHash["name"]);
                rankInfo.rank = Global.INT32(rankHash["rank"]);
                rankInfo.score = Global.INT64(rankHash["score"]);
                rankInfo.itemRewards = new List<RankRewardData>();
                rankInfo.serverName = Global.GetString(rankHash["serverName"]);
                Hashtable rewardTable = rankHash["reward"].Table;
                foreach (var item in rewardTable.Values)
                {
                    HashObject itemHash = item as HashObject;
                    RankRewardData rewardData = new RankRewardData();
                    rewardData.itemId = Global.INT32(itemHash["id"]);
                    rewardData.itemCount = Global.INT32(itemHash["num"]);
                    rankInfo.itemRewards.Add(rewardData);
                }
                rankInfo.gloryRewards = Global.INT32(rankHash["glory"]);
                rankDatas.Add(rankInfo);
            }
            // Hashtable order is not defined, so entries are sorted by rank ascending afterwards;
            // ranks 3, 1, 2 come out as 1, 2, 3.
            rankDatas.Sort((RankInfoData r1,RankInfoData r2)=>{ return r1.rank.CompareTo(r2.rank); }); 
        }

        internal static WorldBossEventData ConvertToWorldBossData(object obj)
        {
            HashObject data = obj as HashObject;
            WorldBossEventData eventData = null;
            if (data != null)
            {
                eventData = new WorldBossEventData();
                eventData.eventID = Global.INT32(data["eventId"]);
                eventData.payEncouragePrice = Global.INT32(data["config"]["mithrilcost"]);
                eventData.challengeChancePerPay = 1;
                eventData.priceOfChallengeChance = Global.INT32(data["config"]["price"]);
                // freeattack is "rest:max"; for example "3:5" gives restChallengeChance 3 and
                // maxChallengeChance 5. Empty pieces are dropped by the split.
                string[] attackTimes = Global.GetString(data["config"]["freeattack"]).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                eventData.restChallengeChance = Global.INT32(attackTimes[0]);
                eventData.maxChallengeChance = Global.INT32(attackTimes[1]);
                // itemidcount follows the same pattern, as "itemId:count".
                string[] encourageItem = Global.GetString(data["config"]["itemidcount"]).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                eventData.freeEncourage_ItemID = Global.INT32(encourageItem[0]);
                eventData.freeEncourage_ItemCount = Global.INT32(encourageItem[1]);
                Hashtable hashTableBuff = data["config"]["buff"].Table;
                eventData.rouletteDatas = new RouletteData[hashTableBuff.Count];
                // With 8 buffs each sector spans 45 degrees, so sector 1 covers 0 to 45 and sector
                // 8 covers 315 to 360.
                float angle = 360f / hashTableBuff.Count;
                for (int i = 0; i < hashTableBuff.Count; i++)
                {
                    int sectorIndex = i + 1;
                    // Buff entries are looked up by the string keys "1" to "N", where N is the
                    // table count.
                    HashObject subObj = hashTableBuff[sectorIndex.ToString()] as HashObject;
                    ArrayList bufflist = new ArrayList(Global.GetObjectValues(subObj));
                    RouletteData rouletteData = new RouletteData();
                    rouletteData.sectorIndex = sectorIndex;
                    // Type and value are taken by position, as the first and second values the
                    // sub-object yields.
                    rouletteData.rewardType = Global.INT32((bufflist[0] as HashObject).Value);
                    rouletteData.rewardValue = Global.INT32((bufflist[1] as HashObject).Value);
                    rouletteData.range = new Vector2(i * angle, (i + 1) * angle);
                    eventData.rouletteDatas[i] = rouletteData;
                }
                eventData.lastSectorIndex = Global.INT32(data["config"]["activatedbuff"]);
                // Any isCrossWorld value above zero counts as cross-world.
                eventData.isCrossWorld = Global.INT32(data["isCrossWorld"]) > 0;
                eventData.scoreName = Global.GetString(data["scoreName"]);
                eventData.SetRankAndAwardDatas(data["ranking"]["ranks"]);
                eventData.eventName = Global.GetString(data["name"]);
                eventData.eventTitle = Global.GetString(data["desc1"]);
                eventData.eventInfo = Global.GetString(data["desc2"]);
                eventData.yourName = Global.GetString(data["ranking"]["myScore"]["name"]);
                eventData.yourScore = Global.INT64(data["ranking"]["myScore"]["score"]);
                eventData.yourRanking = Global.GetString(data["ranking"]["myScore"]["rank"]);
                eventData.currentPage = Global.INT32(data["ranking"]["page"]);
                eventData.totalPage = Global.INT32(data["ranking"]["total"]);
                eventData.startTime = Global.INT64(data["startTime"]);
                eventData.endTime = Global.INT64(data["endTime"]);
                // The view compares startTime, endTime and this reward time with the current unix
                // time to choose its display.
                eventData.rewardTime = Global.INT64(data["rewardEndTime"]);
            }
            return eventData;
        }
    }
}
