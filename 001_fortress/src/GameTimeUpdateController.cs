/*
 * Keeps a list of objects that want game-time ticks and passes each OnUpdateGameTime call on to
 * every one of them, starting with the most recently registered. Registering the same object twice
 * has no effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTimeUpdateController : SingletonMonoBehaviour<GameTimeUpdateController>
{
    private List<IGameTimeUpdate> mUpdaters = new List<IGameTimeUpdate>();

    public void RegistUpdate(IGameTimeUpdate updater)
    {
        if (!mUpdaters.Contains(updater))
        {
            mUpdaters.Add(updater);
        }
    }

    public void UnRegistUpdate(IGameTimeUpdate updater)
    {
        mUpdaters.Remove(updater);
    }

    public void OnUpdateGameTime(long gameTime)
    {
        // The loop runs backwards so that RemoveAt on a null entry does not shift the indices it
        // has yet to visit.
        for (int i = mUpdaters.Count - 1; i >= 0; i--)
        {
            IGameTimeUpdate updater = mUpdaters[i];
            if (updater == null)
            {
                mUpdaters.RemoveAt(i);
            }
            else
            {
                updater.OnUpdateGameTime(gameTime);
            }
        }
    }
}
