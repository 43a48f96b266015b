/*
 * Singleton that answers whether the player is in a test world. It fetches the seed from GameMain
 * on first use and caches it. A game restart clears the singleton, so the next instance fetches
 * the seed again.
 */
using Boo.Lang.Runtime;
using System;

[Serializable]
public class World
{
    private HashObject _seed;

    [NonSerialized]
    private static World singleton;

    private HashObject Seed
    {
        get
        {
            // Fetched only once. If GameMain later holds a different seed object, this one is
            // still used until the singleton is recreated after a restart.
            if (RuntimeServices.EqualityOperator(_seed, null))
            {
                _seed = GameMain.instance().getSeed();

            }

            return _seed;
        }
    }

    public virtual bool IsTestWorld()
    {
        World _world = this;
        return RuntimeServices.UnboxBoolean(_world.Seed["player"]["inTestWorld"].Value);
    }

    public static World instance()
    {
        if (RuntimeServices.EqualityOperator(singleton, null))
        {
            singleton = new World();
            GameMain.instance().resgisterRestartFunc(new GeneralsCallable(
                delegate
            {
                singleton = null;
                return null;
            }));

        }

        return singleton;
    }
}
