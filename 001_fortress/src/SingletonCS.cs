/*
 * Lazily creates one T per closed generic type on first Instance access and registers a restart
 * callback that clears it. As a result, the first access after a restart builds a fresh instance.
 */
using UnityEngine;

/// <summary>
/// Description: 单例基类,纯CS类
/// </summary>
/// <typeparam name="T">派生类型</typeparam>
public abstract class SingletonCS<T> where T : class, new()
{
    static T _instance;
    protected SingletonCS() { }

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();

                // Registration happens each time a new instance is created.
                RestartEventTrigger.RegisterEvent(OnRestart);
            }
            return _instance;
        }
    }

    static void OnRestart()
    {
        if (_instance != null)
        {
            _instance = null;
        }
    }

    void OnApplicationQuit()
    {
        _instance = null;
    }
}
