/*
 * Declares the alliance war server requests; the list queries take a page number, and only
 * starting a siege and buying attack counts report back, through a bool callback.
 */
using System;
using static fortress.Models.AllianceWar.AlliWarDataClass;
using System.Collections.Generic;

namespace fortress.Controllers.AllianceWar
{
    public interface IAllianceWarNetRequest
    {
        void ReqEnforceTroops(int page);

        void ReqAttackers(int page);

        void ReqCastleInfo();

        void ReqSiegeInfo();

        void ReqStartSiege(
            int allianceId,
            string siegeToCityName,
            Action<bool> callback);

        /// <summary>
        /// The troop list is sent together with the chosen knight id.
        /// </summary>
        void ReqAttendSiege(int knightId,
            List<int> troop);

        void ReqRecallSiegeTroop(SiegeTroopData troopData);

        void ReqBuyAlliAttackCnt(Action<bool> callBack);

        void ReqAllianceHonorRank(int page);

        void ReqPersonalHonor();

        void ReqAllianceWarRewardData();

        void ReqClaimReward();
    }
}
