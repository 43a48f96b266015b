/*
 * Loads reinforcement details and hands them as a HashObject to init handlers. It also maps march
 * status and type codes to strings and a tile id to a tile type.
 */
using System;

namespace fortress.Models.AllianceWar.Castle
{
    public interface IReinforcementDetailModel
    {
        void Initialize();

        void RegisterOnInitOK(Action<HashObject> act, bool register);

        void RegisterOnInitFailed(Action act, bool register);

        int GetUserId();

        string GetMarchStatus(int status);

        string GetMarchType(int type);

        int GetTileType(int tileId);
    }
}
