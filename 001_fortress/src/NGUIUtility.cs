/*
 * Static helpers that find the NGUI panel drawing an object and look up components by an interface
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NGUIUtility
{
    /// <summary>
    /// Checks the object's own UIPanel, then its widget's panel, then walks up the parents,
    /// returning null when no ancestor has a panel.
    /// </summary>
    public static UIPanel GetObjectUIPanel(GameObject obj)
    {
        UIPanel panel = obj.GetComponent<UIPanel>();
        if(panel != null)
        {
            return panel;
        }

        UIWidget widget = obj.GetComponent<UIWidget>();
        if(widget != null)
        {
            return widget.panel;
        }

        Transform transform = obj.transform;
        Transform parent = transform.parent;
        while(parent != null)
        {
            panel = parent.GetComponent<UIPanel>();
            if(panel != null)
            {
                return panel;
            }

            parent = parent.parent;
        }

        return null;
    }

    public static T GetInterfaceComponent<T>(GameObject gameObject) where T : class
    {
        // Passing the Type and casting with as lets T be an interface; a non-matching result
        // becomes null.
        return gameObject.GetComponent(typeof(T)) as T;
    }

    public static List<T> FindObjectsOfInterface<T>() where T : class
    {
        MonoBehaviour[] mObjs = GameObject.FindObjectsOfType<MonoBehaviour>();

        List<T> objList = new List<T>();

        foreach (MonoBehaviour mObj in mObjs)
        {
            // Asks each MonoBehaviour's GameObject for its first T, so an object with several
            // MonoBehaviours adds the same match once per behaviour.
            T curInterface = mObj.GetComponent(typeof(T)) as T;

            if (curInterface != null)
            {
                objList.Add(curInterface);
            }
        }

        return objList;
    }
}
