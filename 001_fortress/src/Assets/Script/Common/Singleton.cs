/*
 * Base class for MonoBehaviour singletons. Instance returns the cached object, or else the first
 * scene object of type T, or else a new GameObject named after T with T added. Awake keeps the
 * owning object alive across scene loads.
 */
using UnityEngine;

namespace Assets.Script.Common
{
    /// <summary>
    /// Description: 单例基类,unity组件的单例MB使用
    /// </summary>
    /// <typeparam name="T">派生类型</typeparam>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T InstanceField;
        public static T Instance
        {
            get
            {
                if (InstanceField == null)
                {
                    InstanceField = (T)FindObjectOfType(typeof(T));
                }
                if (InstanceField != null)
                    return InstanceField;
                var obj = new GameObject(typeof(T).ToString());
                InstanceField = obj.AddComponent<T>();
                return InstanceField;
            }
        }

        protected virtual void Awake()
        {
            // A derived class that overrides Awake has to call this base, or its object is
            // destroyed on the next scene load.
            DontDestroyOnLoad(gameObject);
        }
    }
}
