/*
 * Relays alliance war results to the UI through events: each kind of result has a delegate type, a
 * public event that views subscribe to, and a raise method that invokes that event. Each raise
 * method checks for subscribers first, so raising with nobody subscribed does nothing instead of
 * throwing. Handlers run synchronously, in subscription order, on the thread that raises, and an
 * exception in one stops the rest from running. The nested IObserver interface gives views a pair
 * of methods to add and remove their handlers.
 */
using fortress.Models.AllianceWar;
using System;

namespace fortress.Controllers.AllianceWar
{
    public class AllianceWarUIEvtManager
    {
        #region

        /// <summary>
        /// Register and UnRegister should be called in pairs, because an event keeps its handlers'
        /// targets referenced and keeps calling them until they are removed.
        /// </summary>
        public interface IObserver
        {
            bool RegisterUIHandler();
            bool UnRegisterUIHandler();
        }

        #endregion

        #region

        public delegate void D_OnReqReinforceTroops(fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData[] troops);
        public event D_OnReqReinforceTroops onReqReinforceTroops;
        /// <summary>
        /// Without the null check, raising an event that has no handlers would throw a
        /// NullReferenceException; the raise methods below follow the same pattern.
        /// </summary>
        public void OnReqReinforceTroops(fortress.Models.AllianceWar.AlliWarDataClass.AlliReinForceData[] troops)
        {
            if (onReqReinforceTroops != null)
            {
                onReqReinforceTroops(troops);
            }
        }

        public delegate void D_OnReqAttackerTroops(fortress.Models.AllianceWar.AlliWarDataClass.CommingAttackData[] troops);
        public event D_OnReqAttackerTroops onReqAttackerTroops;
        /// <summary>
        /// Every handler receives the same array instance, so a handler that changes its contents
        /// affects what later handlers see.
        /// </summary>
        public void OnReqAttackerTroops(fortress.Models.AllianceWar.AlliWarDataClass.CommingAttackData[] troops)
        {
            if (onReqAttackerTroops != null)
            {
                onReqAttackerTroops(troops);
            }
        }
        public delegate void D_OnReqCastleInfo(fortress.Models.AllianceWar.AlliWarDataClass.CastleData data);
        public event D_OnReqCastleInfo onReqCastleInfo;
        public void OnReqCastleInfo(fortress.Models.AllianceWar.AlliWarDataClass.CastleData data)
        {
            if (onReqCastleInfo != null)
            {
                onReqCastleInfo(data);
            }

        }
        public delegate void D_OnSiegeStateChange(fortress.Models.AllianceWar.AlliWarDataClass.SiegeState siegeState);
        public event D_OnSiegeStateChange onSiegeStateChange;
        public void OnSiegeStateChange(fortress.Models.AllianceWar.AlliWarDataClass.SiegeState siegeState)
        {
            if (onSiegeStateChange != null)
            {
                onSiegeStateChange(siegeState);
            }

        }
        public delegate void D_OnReqSiegeInfo(fortress.Models.AllianceWar.AlliWarDataClass.SiegeData data);
        public event D_OnReqSiegeInfo onReqSiegeInfo;
        public void OnReqSiegeInfo(fortress.Models.AllianceWar.AlliWarDataClass.SiegeData data)
        {
            if (onReqSiegeInfo != null)
            {
                onReqSiegeInfo(data);
            }

        }

        /// <summary>
        /// The success flag and the troop arrive together in one call, so a handler gets both in a
        /// single invocation.
        /// </summary>
        public delegate void D_OnReqAttendSiege(bool isOk, fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData attendTroop);
        public event D_OnReqAttendSiege onReqAttendSiege;
        public void OnReqAttendSiege(bool isOk, fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData attendTroop)
        {
            if (onReqAttendSiege != null)
            {
                onReqAttendSiege(isOk, attendTroop);
            }

        }
        public delegate void D_OnReqRecallSiegeTroop(bool isOk, fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData troopData);
        public event D_OnReqRecallSiegeTroop onReqRecallSiegeTroop;
        public void OnReqRecallSiegeTroop(bool isOk, fortress.Models.AllianceWar.AlliWarDataClass.SiegeTroopData troopData)
        {
            if (onReqRecallSiegeTroop != null)
            {
                onReqRecallSiegeTroop(isOk, troopData);
            }
        }

        public delegate void D_OnReqAllianceWarRank(fortress.Models.AllianceWar.AlliWarDataClass.AlliHonorRankData data);
        public event D_OnReqAllianceWarRank onReqAllianceWarRank;
		public void OnReqAllianceWarRank(fortress.Models.AllianceWar.AlliWarDataClass.AlliHonorRankData data)
        {
            if (onReqAllianceWarRank != null)
            {
                onReqAllianceWarRank(data);
            }
        }

        /// <summary>
        /// This delegate type has no event or raise method declared for it in this class.
        /// </summary>
        public delegate void D_OnReqAllianceRankRewardInfo();

        public delegate void D_OnReqAllianceRankRewardData(fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[] data);
        public event D_OnReqAllianceRankRewardData onReqAllianceRankRewardData;
        /// <summary>
        /// Handlers receive the reward item array exactly as passed to this method.
        /// </summary>
        public void OnReqAllianceRankRewardData(fortress.Models.AllianceWar.AlliWarDataClass.ItemRewardData[] data)
        {
            if (onReqAllianceRankRewardData != null)
            {
                onReqAllianceRankRewardData(data);
            }
        }

        public delegate void D_OnReqPersonalHonor(fortress.Models.AllianceWar.AlliWarDataClass.PersonalHonorData data);
        public event D_OnReqPersonalHonor onReqPersonalHonor;
        public void OnReqPersonalHonor(fortress.Models.AllianceWar.AlliWarDataClass.PersonalHonorData data)
        {
            if (onReqPersonalHonor != null)
            {
                onReqPersonalHonor(data);
            }
        }

        public delegate void D_OnUpdateSeed_ReportView(fortress.Models.AllianceWar.AlliWarDataClass.SeigeReport report);
        public event D_OnUpdateSeed_ReportView onUpdateSeed_ReportView;
        /// <summary>
        /// Handlers receive the SeigeReport passed in, unchanged.
        /// </summary>
        public void OnUpdateSeed_ReportView(fortress.Models.AllianceWar.AlliWarDataClass.SeigeReport data)
        {
            if (onUpdateSeed_ReportView != null)
            {
                onUpdateSeed_ReportView(data);
            }
        }

        public delegate void D_OnReqWarRewardData(fortress.Models.AllianceWar.AlliWarDataClass.RewardData data);
        public event D_OnReqWarRewardData onReqWarRewardData;
        public void OnReqWarRewardData(fortress.Models.AllianceWar.AlliWarDataClass.RewardData data)
        {
            if (onReqWarRewardData != null)
            {
                onReqWarRewardData(data);
            }
        }

        public delegate void D_OnReqClaimReward(bool isOk);
        public event D_OnReqClaimReward onReqClaimReward;
        /// <summary>
        /// The flag is passed through as given; the raise method itself does not look at it.
        /// </summary>
        public void OnReqClaimReward(bool isOk)
        {
            if (onReqClaimReward != null)
            {
                onReqClaimReward(isOk);
            }
        }

        public delegate void D_OnUpdateSecond(long gameTime);
        public event D_OnUpdateSecond onUpdateSecond;
        /// <summary>
        /// Passes the game time, a long, unchanged to each handler.
        /// </summary>
        public void OnUpdateSecond(long gameTime)
        {
            if (onUpdateSecond != null)
            {
                onUpdateSecond(gameTime);
            }
        }
        #endregion
    }
}
