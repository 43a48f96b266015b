/*
 * Plain data holders for the alliance war feature, nested in AlliWarDataClass, plus
 * AllianceWarModel, which keeps the current war state. Most types are field bags with default
 * values; the one with logic is SeigeReport, whose constructor reads a report hash and derives
 * troop losses, kills, wall damage and victory. Records build on each other: MarchData and
 * CommingAttackData carry TroopData and ResearchData arrays, SiegeData keeps a list of
 * SiegeTroopData, and the rank and reward records nest ItemRewardData arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress.Models.AllianceWar;

//data class used in alliance war system.
namespace fortress.Models.AllianceWar
{
    /// <summary>
    /// Only groups the nested types and holds no data itself, so callers name them as
    /// AlliWarDataClass.MarchData and so on.
    /// </summary>
    public class AlliWarDataClass
    {
        //data from research list  
        public class ResearchData
        {
            public int researchId = 0;
            public int researchLev = 0;
        }

        public class TroopData
        {
            public int troopId = 0;
            public string troopType = "u";
            public int amount = 0;
            public int raceId = 0;      // 兵种种族id，在联盟战中，暂时取冠军兵种的raceId.
        }

        //data from myCityList.
        public class MarchData
        {
            public int marchId = 0;
            public int fromCityId = 0;
            public int fromPlayerId = 0;
            public string fromPlayerName = null;
            public int fromAllianceId = 0;
            public string fromAllianceName = null;
            public int fromAllianceLev = 0;
            public int fromXCoord = 0;
            public int fromYCoord = 0;
            public int toXCoord = 0;
            public int toYCoord = 0;
            public int toAllianceId = 0;
            public int kid = 0;
            public int raceId = 1;   // 英雄种族
            /// <summary>
            /// This array and research stay null until filled, unlike SiegeData.troops, which
            /// starts as an empty list.
            /// </summary>
            public TroopData[] troops = null;
            public int might = 0;  //兵力
            public int endTime = 0;
            public ResearchData[] research = null;
        };

        //联盟城堡的data.
        public class CastleData
        {
            public bool isHaveAlliance = false;
            public bool isHaveCastle = false;
            public int castleXCoord = 0;
            public int castleYCoord = 0;
        }

        //进攻联盟城堡部队信息
        public class SiegeTroopData
        {
            public string playerName = null;    //玩家名称
            public int playerId = 0;            //玩家ID
            public int knightId = 0;            //英雄ID
            public int knightName = 0;          //英雄名称
            public int knigthLev = 0;           //英雄等级
            public int cityId = 0;              //玩家城池ID
            public int cityOrder = 0;           //述职城池
            public int raceId = 0;              //兵种族
            public int starLev = 0;             //兵星级
            public int troopAmount = 0;         //士兵数量
        };

        //攻击联盟城堡信息。
        public class SiegeData
        {
            /// <summary>
            /// Starts as an empty list, so a new SiegeData can be read and appended to without a
            /// null check.
            /// </summary>
            public List<SiegeTroopData> troops = new List<SiegeTroopData>();//进攻联盟城堡的部队
            public bool siegeIsValid = false;
            public int siegeFromXCoord = 0;
            public int siegeFromYCoord = 0;
            public int siegeAttackXCoord = 0;
            public int siegeAttackYCoord = 0;
            public string siegeAttackCityName = null;
            public long siegeStartTime = 0;
            public long siegeEndTime = 0;       // Actual Siege end time(when write to GDS)
            public long siegeMarchEndTime = 0;  // while marching, mark the estimate endtime for display
            public int siegeSlot = 0;
            public int siegeCnt = 0;    // 总的次数，包括当前可用的
            public long siegeCntAddTime = 0;    // Next add Time
        };

        /// <summary>
        /// Values are set explicitly from 0 to 4, so an integer maps to a state by cast; a default
        /// SiegeState is SiegeNotStart, and InValid is 4, not 0.
        /// </summary>
        public enum SiegeState
        {
            SiegeNotStart = 0,  // 未开始
            Sieging = 1,    // 进行中
            SiegingEnd = 2, // 已结束
            SiegeMarching = 3,  // 行军回营
            InValid = 4,    // 无效状态
        };

        // 购买联盟进攻次数
        public class BuyPAttackCntRetData
        {
            public int curCnt = 0;
            public int maxCnt = 0;
            public long nextAutoAddTime = 0;
        };

        // 联盟增援数据
        public class AlliReinForceData
        {
            public string fromPlayerName = null;        //玩家名称
            public int fromPlayerId = 0;                //玩家ID
            public int fromRace = 0;                    //种族
            public int fromXCoord = 0;                  //城市坐标xCoord
            public int fromYCoord = 0;                  //城市坐标yCoord
        };

        public class CommingAttackData
        {
            /// <summary>
            /// None of these fields has an initializer, so the strings and both arrays start null
            /// and the numbers 0.
            /// </summary>
            public long arrivalTime;
            public int marchType;
            public string attackerUserName;
            public string attackerAllyName;
            public string attackerCityName;
            public int troopSum;
            public int fromAllianceId;
            public int fromAllianceLev;
            public int fromAlliCastleLev;
            public int fromPlayerId;
            public int fromXCoord;
            public int fromYCoord;
            public int toAllianceId;
            public int toXCoord;
            public int toYCoord;
            public ResearchData[] research;
            public TroopData[] troops;
        }

        // 获得排行榜数据
        public class AlliRankAwardData
        {
            public ItemRewardData[] alliReward;
            public ItemRewardData[] personalReward;
        };

        public class ItemAlliHonorRankData
        {
            public int rank;
            public string allianceName = string.Empty;
            public int score;
            public AlliRankAwardData rewards;
        };

        public class AlliHonorRankData
        {
            public int curPage;
            public int maxPage;
            /// <summary>
            /// data and myData stay null until assigned.
            /// </summary>
            public ItemAlliHonorRankData[] data;

            // 自己的排行数据
            public ItemAlliHonorRankData myData;
        };

        // 联盟战结束返回的数据结构
        [System.Serializable]
        public class RewardData
        {
            public enum AwardState
            {
                noAward = 0,    // 未达到领取条件
                notClaimed = 1,     // 未领取
                haveClaimed = 2,    // 已领取
                calculating = 3,     // 正在结算
                /// <summary>
                /// Dealt takes the value of calculating, 3, so the two names compare equal and a
                /// stored 3 may format as either name.
                /// </summary>
                Dealt = calculating  // the war's rewards are still being dealt out (the server's status below 2)
            }

            /// <summary>
            /// Has no initializer, so a new RewardData starts at 0, noAward.
            /// </summary>
            public AwardState awardState;
            public int totalHonor = 0;    //总积分
            public int convertedAP = 0;   // 个人排行上升名次转化获得的AP(已废弃，值一直为零)
            /// <summary>
            /// Both bonus arrays start empty rather than null, so a fresh RewardData can be looped
            /// over directly.
            /// </summary>
            public ItemRewardData[] allianceBonus = new ItemRewardData[0];   //联盟排行获得的奖励  
            public ItemRewardData[] additionalBonus = new ItemRewardData[0];   //个人荣誉战胜国王塔额外获得的奖励  
        };

        // 联盟战排行奖励数据
        [System.Serializable]
        public class ItemRewardData
        {
            public string desc = string.Empty;
            public int num = 0;
            public int iconId = 0;
        };

        // 个人荣誉数据
        public class PersonalHonorData
        {
            public int totalHonor = 0;
            public int honorFromAttack = 0;
            public int honorFromSiege = 0;
        };

        //选中的国王塔信息。
        public class SeigeReport
        {
            public SeigeReport()
            {
            }
            /// <summary>
            /// Reads one battle report hash, which must hold every key used below; each *_hp entry
            /// is a pair taken as old HP at Global.ap + 0 and new HP at Global.ap + 1.
            /// </summary>
            public SeigeReport(HashObject reportData)
            {
                var wallHP = reportData["wall_hp"];
                var attackerHP = reportData["side0_hp"];
                var defenderHP = reportData["side1_hp"];

                // Both honor values are read as 64-bit integers through Global.INT64.
                AllianceHonor = Global.INT64(reportData["a_point"]);
                PersonalHonor = Global.INT64(reportData["p_point"]);

                // Picks which of side0_hp and side1_hp counts as the player's own side.
                _side = Global.INT32(reportData["side"]);

                // Own loss is old minus new HP of the player's side: with side 1 and side1_hp
                // holding 1000 then 700, TroopCost is 300.
                TroopCost = Global.INT64(reportData["side" + _side + "_hp"][Global.ap + 0]) - Global.INT64(reportData["side" + _side + "_hp"][Global.ap + 1]);
                // turnSide is 1 only when _side is 0; any other side value picks side0_hp as the
                // opposing side.
                int turnSide = (_side == 0) ? 1 : 0;
                TroopKilled = Global.INT64(reportData["side" + turnSide + "_hp"][Global.ap + 0]) - Global.INT64(reportData["side" + turnSide + "_hp"][Global.ap + 1]);

                long wOldHP = Global.INT64(reportData["wall_hp"][Global.ap + 0]);
                long wNewHP = Global.INT64(reportData["wall_hp"][Global.ap + 1]);

                // Wall damage is the drop in wall HP: 800 to 0 gives 800, and a rise gives a
                // negative number.
                WallKilled = wOldHP - wNewHP;

                // Victory needs the wall HP to have fallen and to end at exactly 0: 800 to 0 is a
                // win, 800 to 10 is not, and 0 to 0 is not because nothing fell.
                if (wOldHP > wNewHP && wNewHP == 0)
                {
                    //我方胜利
                    IsVictory = true;
                }
                else
                {
                    IsVictory = false;
                }

                // Concatenating with an empty string turns the raw value into a string; a null
                // value gives an empty string.
                AnimatorId = reportData["anima_id"].Value + "";

            }

            public long AllianceHonor { get; set; }
            public long PersonalHonor { get; set; }

            //玩家损失
            public long TroopCost { get; set; }
            //玩家消灭
            public long TroopKilled { get; set; }
            //被消灭的城墙量
            public long WallKilled { get; set; }

            int _side;
            public long IsAttacker { get; set; }

            public string AnimatorId { get; set; }

            public bool IsVictory { get; set; }
        }
    }
    public class AllianceWarModel
    {
        #region Reward const data in01 cfg
        /// <summary>
        /// Holds a single list of four reward entries, built inline, so 0 is the only valid index
        /// of the array.
        /// </summary>
        public List<AlliWarDataClass.ItemRewardData>[] rankRewardData = new List<AlliWarDataClass.ItemRewardData>[]
        { 
            new List<AlliWarDataClass.ItemRewardData>()
	        {
                new AlliWarDataClass.ItemRewardData(){ iconId = 13, desc = "Resds T3 Chest", num = 1, },
                new AlliWarDataClass.ItemRewardData(){ iconId = 10, desc = "4rs T3 Chest", num = 1, },
                new AlliWarDataClass.ItemRewardData(){ iconId = 5, desc = "grtrs T3 Chest", num = 1, },
                new AlliWarDataClass.ItemRewardData(){ iconId = 6, desc = "rtrggs T3 Chest", num = 1, },
            },
        };
        #endregion
    
        //联盟战是否开启
        public bool isAllianceWarSwitchOn = false;
        //联盟战提醒时间
        public long allianceWarNotifyTime = 0;
        //联盟战开始时间。
        public long allianceWarStartTime = 0;
        //联盟战结束时间。
        public long allianceWarEndTime = 0;
        //联盟战奖励段结束时间
        public long warRewardEndTime = 0;
        //联盟城堡的等级
        public int allyCityLevel = 0;
        public AlliWarDataClass.CastleData castleData = new AlliWarDataClass.CastleData();

        //我方城门的防守。部队与城堡的等级相关，配置在SKG04.修改了：max／city_lv
        public int allyDefendHeroes = 0;
        //是否正在防守
        public bool isAllyCityUnderAttack = false;
        //进攻联盟城墙的部队。
        public AlliWarDataClass.SiegeData siegeData = new AlliWarDataClass.SiegeData();
        //进攻次数。
        public int attackCnt = 0;
        //最大部队数量配置。
        public int maxTroopNumConf = 5000;
        //进攻次数恢复时间间隔 单位：秒
        public long attackCntAddInterval = 0;
        //进攻次数恢复时间
        public long attackCntAddTime = 0;
        //进攻次数最大值。
        public int maxAttackCnt = 1;
        //购买进攻次数消耗
        public int buyAttackCntCost = 0;
        /// <summary>
        /// From here to SiegeMarchEndTime the model keeps its own separate set of the values that
        /// SiegeData also holds; writing one set does not change the other.
        /// </summary>
        public bool siegeIsValid = false;
        public int SiegeFromXCoord = 0;
        public int SiegeFromYCoord = 0;
        public int SiegeAttackXCoord = 0;
        public int SiegeAttackYCoord = 0;
        public string SiegeAttackCityName = null;
        public int SiegeCnt = 0;//攻击次数
        public int maxSiegeCnt = 0;//可以最大可以累计的攻击次数
        public long siegeCntAddInterval = 0; //联盟攻击次数恢复间隔，单位：秒
        public long SiegeCntAddTime = 0; //联盟次数恢复的时间
        public int siegeEmptySlotNum = 0;   // 联盟战可攻击其它联盟城堡的次数
        public long SiegeStartTime = 0;//联盟占领开始时间
        public long SiegeEndTime = 0;//联盟占领结束时间
        public long SiegeMarchEndTime = 0;  // 行军结束时间

        /// <summary>
        /// Stays null until a rank result is assigned, so readers must check it first.
        /// </summary>
        public AlliWarDataClass.AlliHonorRankData allianceHonorRank = null;
    }

}
