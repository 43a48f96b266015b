/*
 * Static restart event. OnRestart calls every registered action once and then clears the list, so
 * each action must be registered again.
 */
using UnityEngine;
using System;

public static class RestartEventTrigger
{
    private static event Action onGameRestart;
    public static void RegisterEvent(Action act)
    {
        onGameRestart += act;
    }

    public static void OnRestart()
    {
        if (onGameRestart!=null)
        {
            onGameRestart();
            onGameRestart = null;
        }
    }
}
