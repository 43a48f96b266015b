/*
 * World merge calls that fetch info and change a plan's source world, each with a HashObject
 * callback, plus a jump to a world.
 */
using System;

namespace fortress.WorldMerge
{
    public interface IWorldMergeNet
    {
        void RequestInfo(Action<HashObject> callback);
        void UpdateSourceWorld(int planId, int sourceWorld, Action<HashObject> callback);
        void JumpToWorld(int worldId);
    }
}
