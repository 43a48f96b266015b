/*
 * Holds alliance castle state for its view. Initialize and the Request calls start the work, and
 * results reach handlers added through register calls with a bool register flag, in OK and Failed
 * pairs for init, build and donate. Getters expose level info, donation figures, upgrade
 * requirements and map tiles.
 */
using System;
using fortress.Models.CommonData;
using System.Collections.Generic;

namespace fortress.Models.AllianceWar.Castle
{
    public interface ICastleBriefModel
    {
        void Initialize();

        int GetCastleMaxLevel();

        int GetDonateBundleCount();

        int GetDonateItemId();

        int GetDonateItemCount();

        int GetDonateGainHpRatio();

        bool IsPlayerQualified();

        bool IsBuildAllowed();

        CastleInfoData GetCastleInfoData();

        CastleLevelInfo GetCurrentLevelInfo();

        CastleLevelInfo GetNextLevelInfo();

        IList<RequirementData> GetUpgradeRequire();

        IList<MapTileData> GetMapTiles();

        void RequestCastleInfo();

        void RequestBuildCastle(int tileId, string name);

        void RequestDonateMarble();

        void RegisterOnInitOK(Action act, bool register);

        void RegisterOnInitFailed(Action act, bool register);

        /// <summary>
        /// Build success handlers receive a MapTileData, unlike the other handlers, which take no
        /// arguments.
        /// </summary>
        void RegisterOnBuildOK(Action<MapTileData> act, bool register);

        void RegisterOnBuildFailed(Action act, bool register);

        void RegisterOnDonateOK(Action act, bool register);

        void RegisterOnDonateFailed(Action act, bool register);

        void JumpToMapView(int coordX, int coordY);

        /// <summary>
        /// Overload with no coordinates, next to the one that takes an x and y.
        /// </summary>
        void JumpToMapView();

        void PushInGameHelp();
    }
}
