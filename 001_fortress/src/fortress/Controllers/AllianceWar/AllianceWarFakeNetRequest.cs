/*
 * Stands in for the alliance war network layer: each request method builds fixed sample data in
 * memory and hands it straight to the matching callback on the AllianceWarController singleton,
 * with no round trip. Because of this, every reply arrives synchronously inside the request call,
 * and controller state has already changed by the time the request returns. Some requests go
 * through a public On... method that forwards to the controller, while others call the controller
 * directly; in both cases the controller is the only receiver. The siege info reply is built from
 * the controller's own current siege properties, so it echoes back whatever siege state the
 * controller already holds.
 */
using fortress.Models.AllianceWar;
using System;

namespace fortress.Controllers.AllianceWar
{
    /// <summary>
    /// Implements IAllianceWarNetRequest, so it can be passed anywhere that interface is expected
    /// and the controller receives its replies through the same On... callbacks either way.
    /// </summary>
    public class AllianceWarFakeNetRequest : IAllianceWarNetRequest
    {
        IAllianceWarNetRequest mRequester;
        public AllianceWarFakeNetRequest()
        {

        }

        public void init(IAllianceWarNetRequest requester)
        {
            mRequester = requester;
        }

        #region 

        /// <summary>
        /// The same one-entry reinforcement array comes back for every page number passed in.
        /// </summary>
        public void ReqEnforceTroops(int page)
        {
            fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData[] data = new fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData[]{
                new fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData(){
                    fromPlayerName = "defe",
                    fromPlayerId = 12,
                    fromRace = 2,
                    fromXCoord = 34,
                    fromYCoord = 4,
                }
            };

            // Routed through the public OnReqEnforceTroops, so the controller has the data before
            // ReqEnforceTroops returns.
            OnReqEnforceTroops(data);
        }

        /// <summary>
        /// Public, so it can also be called with any array to feed reinforcement data to the
        /// controller without going through ReqEnforceTroops.
        /// </summary>
        public void OnReqEnforceTroops(fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData[] data)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqEnforceTroops(data);
        }

        #endregion

        #region

        public void ReqAttackers(int page)
        {
            // Twenty-three attack entries that differ only in their x coordinates, which follow
            // the loop index: entry 0 marches from (0,34) to (0,56) and entry 22 from (22,34) to
            // (22,56).
            fortress.Models.AllianceWar.AlliWarDataClass.CommingAttackData[] attackData = new fortress.Models.AllianceWar.AlliWarDataClass.CommingAttackData[23];
            for (int i = 0; i < attackData.Length; i++)
            {
                // The initializer runs once per loop pass, so every entry gets its own research
                // array of four records and its own troop array of three records rather than
                // sharing one set. arrivalTime is 8980 past GameMainCS.unixTimeFromSystem(), a
                // different clock call from the GameMainCS.unixtime() used by the siege and
                // purchase replies below.
                attackData[i] = new fortress.Models.AllianceWar.AlliWarDataClass.CommingAttackData()
                {
                    arrivalTime = GameMainCS.unixTimeFromSystem() + 8980,
                    marchType = 13,
                    attackerUserName = "attackerUserName",
                    attackerAllyName = "attackerAllyName",
                    attackerCityName = "attackerCityName",
                    troopSum = 90,
                    fromAllianceId = 736,
                    fromAllianceLev = 1,
                    fromAlliCastleLev = 1,
                    fromPlayerId = 2172,
                    fromXCoord = i,
                    fromYCoord = 34,
                    toAllianceId = 730,
                    toXCoord = i,
                    toYCoord = 56,
                    research = new fortress.Models.AllianceWar.AlliWarDataClass.ResearchData[]{ 
				    new fortress.Models.AllianceWar.AlliWarDataClass.ResearchData(){ researchId = 15, researchLev = 2},
                    new fortress.Models.AllianceWar.AlliWarDataClass.ResearchData(){ researchId = 15, researchLev = 2},
                    new fortress.Models.AllianceWar.AlliWarDataClass.ResearchData(){ researchId = 15, researchLev = 2},
                    new fortress.Models.AllianceWar.AlliWarDataClass.ResearchData(){ researchId = 15, researchLev = 2},
                 },
                    troops = new fortress.Models.AllianceWar.AlliWarDataClass.TroopData[]{
                    new fortress.Models.AllianceWar.AlliWarDataClass.TroopData(){
                        // Every troop record in every entry has the same type, id, amount and
                        // race, so any view grouping by these fields sees one kind of unit.
                        troopType = "u",
                        troopId = 1,
                        amount = 68,
                        raceId = 1
                    },
                    new fortress.Models.AllianceWar.AlliWarDataClass.TroopData(){
                        troopType = "u",
                        troopId = 1,
                        amount = 68,
                        raceId = 1
                    },
                       new fortress.Models.AllianceWar.AlliWarDataClass.TroopData(){
                        troopType = "u",
                        troopId = 1,
                        amount = 68,
                        raceId = 1
                    },
                }
                };
            }

            // Sent to the controller directly; unlike the reinforcement reply there is no public
            // On... wrapper for attackers in this class.
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttackers(attackData);
        }

        #endregion

        #region

        public void ReqCastleInfo()
        {
            // Reports that the player both has an alliance and has a castle, placed at (10,10).
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqCastleInfo(new fortress.Models.AllianceWar.AlliWarDataClass.CastleData
            {
                isHaveAlliance = true,
                isHaveCastle = true,
                castleXCoord = 10,
                castleYCoord = 10,
            });
        }

        public void ReqSiegeInfo()
        {
            // The reply is built in OnReqSiegeInfo, so calling either method gives the same
            // result.
            OnReqSiegeInfo();
        }

        public void OnReqSiegeInfo()
        {
            // Coordinates, city name and the three times are read from the controller's current
            // siege properties at the moment of the call and sent back to that same controller, so
            // the reply mirrors its own state. siegeSlot is fixed at 2 and the troop list is a new
            // empty list rather than null, so handlers iterating it see zero troops.
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqSiegeInfo(new fortress.Models.AllianceWar.AlliWarDataClass.SiegeData
            {
                siegeIsValid = true,
                siegeAttackXCoord = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeAttackXCoord,
                siegeAttackYCoord = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeAttackYCoord,
                siegeAttackCityName = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeAttackCityName,
                siegeStartTime = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeStartTime,
                siegeEndTime = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeEndTime,
                siegeMarchEndTime = SingletonMonoBehaviour<AllianceWarController>.Instance.SiegeMarchEndTime,
                siegeSlot = 2,
                troops = new System.Collections.Generic.List<fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData>()
            });
        }

        /// <summary>
        /// Only siegeToCityName is used to shape the reply; it is passed to the controller
        /// alongside the built HashObject.
        /// </summary>
        public void ReqStartSiege(int allianceId, string siegeToCityName, Action<bool> callback)
        {
            HashObject reply = new HashObject();
            // startTime is 10 and endTime 20 past GameMainCS.unixtime(); for example, with
            // unixtime() at 1000 the siege starts at 1010 and ends at 1020, a span of 10 that
            // begins 10 after now.
            reply["startTime"].Value = GameMainCS.unixtime() + 10;
            reply["endTime"].Value = GameMainCS.unixtime() + 20;

            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqStartSiege(reply,siegeToCityName);
        }

        public void ReqAttendSiege(int knightId, System.Collections.Generic.List<int> troop)
        {
            // Of the caller's arguments only knightId reaches the troop; playerId is the current
            // player's Tvuid cast to int, and the rest are fixed sample values such as 34 troops
            // from city 1001.
            fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData attendTroop = new fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData()
            {
                playerName = string.Empty,
                playerId = (int)SELSARENPlayer.CurrentPlayer.Tvuid,
                knightId = knightId,
                knightName = 3,
                knigthLev = 3,
                cityId = 1001,
                cityOrder = 1,
                raceId = 1,
                starLev = 1,
                troopAmount = 34
            };

            // Order matters here: MarchMenu is popped first, and only then does the controller
            // receive the success flag and troop, so its handlers run with that menu already
            // popped.
            SingletonMonoBehaviour<GUICommon>.Instance.PopMenu("MarchMenu");
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAttendSiege(true, attendTroop);
        }

        public void ReqRecallSiegeTroop(fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData troopData)
        {
            // Always reports success and hands back the very troop object the caller passed in,
            // not a copy.
            OnReqRecallSiegeTroop(true, troopData);
        }

        /// <summary>
        /// Public, so a recall result with either flag can be fed to the controller directly.
        /// </summary>
        public void OnReqRecallSiegeTroop(bool isOk, fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData troopData)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqRecallSiegeTroop(isOk, troopData);
        }

        #endregion

        #region

        public void ReqBuyAlliAttackCnt(Action<bool> callBack)
        {
            // When given, the callback runs with true before the count data reaches the
            // controller, so anything it reads from the controller still shows the old counts; a
            // null callback is skipped and the controller is updated anyway.
            if (callBack != null)
            {
                callBack(true);
            }

            // Sample state after a purchase: 3 of 5 attacks, with the next automatic add 100 past
            // GameMainCS.unixtime().
            OnReqBuyAlliAttackCnt(new fortress.Models.AllianceWar.AlliWarDataClass.BuyPAttackCntRetData()
            {
                curCnt = 3,
                maxCnt = 5,
                nextAutoAddTime = GameMainCS.unixtime() + 100
            });
        }

        public void OnReqBuyAlliAttackCnt(fortress.Models.AllianceWar.AlliWarDataClass.BuyPAttackCntRetData data)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqBuyAlliAttackCnt(data);
        }

        public void ReqAllianceHonorRank(int page)
        {
            // The requested page is echoed back as curPage while maxPage stays 3, so every page
            // request returns the same rows with only curPage changed; myData places the player's
            // alliance at rank 70 with a score of 3.
            OnReqAllianceHonorRank(new fortress.Models.AllianceWar.AlliWarDataClass.AlliHonorRankData()
            {
                curPage = page,
                maxPage = 3,
                myData = new fortress.Models.AllianceWar.AlliWarDataClass.ItemAlliHonorRankData()
                {
                    rank = 70,
                    allianceName = "myAllianceName",
                    score = 3
                },
                data = new fortress.Models.AllianceWar.AlliWarDataClass.ItemAlliHonorRankData[]{
                                            new fortress.Models.AllianceWar.AlliWarDataClass.ItemAlliHonorRankData()  {   
                                                // Rows 1, 2 and 3 carry three and five, one and one,
                                                // and zero and zero alliance and personal reward
                                                // items; row 3's reward arrays are empty rather than
                                                // null, so views showing it see no items.
                                                rank = 1,
                                                allianceName = "IamBest",
                                                 score = 9003988,
                                                rewards = new fortress.Models.AllianceWar.AlliWarDataClass.AlliRankAwardData()
                                                {
                                                    alliReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            // All reward items in this reply share icon 111, the
                                                            // same text and a count of 45.
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                    },
                                                    personalReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                    },
                                                }
                                            },
                                             new fortress.Models.AllianceWar.AlliWarDataClass.ItemAlliHonorRankData()
                                             {   
                                                rank = 2,
                                                allianceName = "date",
                                                 score = 900398,
                                                 rewards = new fortress.Models.AllianceWar.AlliWarDataClass.AlliRankAwardData()
                                                {
                                                    alliReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                    },
                                                    personalReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{
                                                        new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                                                        { 
                                                            iconId = 111,
                                                            desc = "dfeee",
                                                            num = 45
                                                        },
                                                    },
                                                }
                                            },
                                              new fortress.Models.AllianceWar.AlliWarDataClass.ItemAlliHonorRankData()
                                              {   
                                                rank = 3,
                                                allianceName = "edfees",
                                                 score = 34445,
                                                  rewards = new fortress.Models.AllianceWar.AlliWarDataClass.AlliRankAwardData()
                                                {
                                                    alliReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{},
                                                    personalReward = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]{},
                                                }
                                            }
                                        }
            });
        }

        /// <summary>
        /// Public, so any rank data can be handed to the controller without building it in
        /// ReqAllianceHonorRank.
        /// </summary>
        public void OnReqAllianceHonorRank(fortress.Models.AllianceWar.AlliWarDataClass.AlliHonorRankData data)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAllianceHonorRank(data);
        }

        public void ReqPersonalHonor()
        {
            // Sent to the controller directly, with each of the three honor values fixed at 100.
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqPersonalHonor(new fortress.Models.AllianceWar.AlliWarDataClass.PersonalHonorData()
            {
                totalHonor = 100,
                honorFromAttack = 100,
                honorFromSiege = 100,
            });
        }

        #endregion

        #region

        public void ReqAllianceWarRewardData()
        {
            // Carries fixed honor and converted AP totals plus four alliance bonus items and three
            // additional bonus items, all with icon 10011, the same text and a count of 2.
            OnReqAllianceWarRewardData(new fortress.Models.AllianceWar.AlliWarDataClass.RewardData()
            {
                totalHonor = 124443,
                convertedAP = 234,
                allianceBonus = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]
                {
                    new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    },
                     new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    },
                     new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    },
                     new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    }
                },
                additionalBonus = new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[]
                {
                    new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    },
                     new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    },
                     new fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData()
                    {
                        iconId = 10011,
                        desc = "sds's T3 chest",
                        num = 2
                    }
                }
            });

        }

        /// <summary>
        /// Public, so reward data can be fed to the controller without ReqAllianceWarRewardData.
        /// </summary>
        public void OnReqAllianceWarRewardData(fortress.Models.AllianceWar.AlliWarDataClass.RewardData data)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqAllianceWarRewardData(data);
        }

        public void ReqClaimReward()
        {
            // Claiming always succeeds; true passes through OnReqClaimReward to the controller.
            OnReqClaimReward(true);
        }

         /// <summary>
         /// Public, so a failed claim can also be fed to the controller by calling this with false.
         /// </summary>
         public void OnReqClaimReward(bool isOk)
        {
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqClaimReward(isOk);
        }
        #endregion
    }
}
