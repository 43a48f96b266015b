using UnityEngine;

/// <summary>
/// One component of type T: Instance is the one that woke first, else one found in the scene,
/// else a new one on a new GameObject named after T. It is not kept over a level load, so a
/// restart (which loads level 0) and Destroy of its object both make the next Instance a new one.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null) {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// True while an instance stands, without making one.
    /// </summary>
    public static bool HaveInstance {
        get { return instance != null; }
    }

    /// <summary>
    /// A class that has its own Awake hides this one, so it is not registered here (Instance finds
    /// it) and its Init is not called.
    /// </summary>
    protected virtual void Awake() {
        if (instance == null) {
            instance = this as T;
        }
        Init();
    }

    /// <summary>
    /// Sets up the instance once, from Awake; Instance is already this one.
    /// </summary>
    protected virtual void Init() {
    }
}
