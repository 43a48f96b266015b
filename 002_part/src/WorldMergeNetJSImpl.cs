/*
 * Forwards world merge requests to UnityNet and hands each reply to the caller's callback.
 * JumpToWorld signs up on the target world and, once that succeeds, switches the saved world and
 * scene state before restarting the game.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class WorldMergeNetJSImpl : fortress.WorldMerge.IWorldMergeNet
{
    public virtual void RequestInfo(System.Action<HashObject> callback)
    {
        UnityNet.reqWorldMergeData((HashObject hashObject) => callback(hashObject), null);
    }

    public virtual void UpdateSourceWorld(int targetWorldId, int sourceWorldId, System.Action<HashObject> callback)
    {
        UnityNet.reqChangeSourceWorld(targetWorldId, sourceWorldId, (HashObject hashObject) => callback(hashObject), null);
    }

    public virtual void JumpToWorld(int worldId)
    {
        UnityNet.signup(worldId, ()=>
        {
			// The world id, scene level and city order are saved before restartGame, so the
			// restart loads the city of the new world.
			Datas.instance().setWorldid(worldId);
			Datas.instance().setScenceLevel(GameMainCS.CITY_SCENCE_LEVEL);
			Datas.instance().saveCityOrder(1);

			GameMain.instance().restartGame();
		}, null, false);
    }
}
