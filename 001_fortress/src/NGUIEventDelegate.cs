/*
 * Holds a named list of NGUI event delegates on a GameObject and lets code fire them by name. The
 * static helpers search the object's own components, or the object and its descendants, compare
 * each component's serialized event name with the requested one, and execute only the first match.
 * When nothing matches they log the missing name, and a null object is ignored silently.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIEventDelegate : MonoBehaviour
{
    [SerializeField]
    protected string _eventName;

    public List<EventDelegate> onEventTrigger = new List<EventDelegate>();

    /// <summary>
    /// Read-only from outside; the value comes from the serialized field set in the inspector.
    /// </summary>
    public string eventName
    {
        get { return _eventName; }
        private set { _eventName = value; }
    }

    public void TriggerEvent()
    {
        EventDelegate.Execute(onEventTrigger);
    }

    public static void TriggerEvent(GameObject gameObject, string eventName)
    {
        if (gameObject != null)
        {
            NGUIEventDelegate[] delegates = gameObject.GetComponents<NGUIEventDelegate>();
            foreach (NGUIEventDelegate eventDelegate in delegates)
            {
                if (eventDelegate.eventName == eventName)
                {
                    eventDelegate.TriggerEvent();
                    return;
                }
            }
            Debug.Log("Event name is not find in object:" + eventName);
        }
    }

    public static void TriggerEventInChildren(GameObject gameObject, string eventName)
    {
        if (gameObject != null)
        {
            NGUIEventDelegate[] delegates = gameObject.GetComponentsInChildren<NGUIEventDelegate>();
            foreach (NGUIEventDelegate eventDelegate in delegates)
            {
                if (eventDelegate.eventName == eventName)
                {
                    eventDelegate.TriggerEvent();
                    return;
                }
            }
            Debug.Log("Event name is not find in object:" + eventName);
        }
    }
}
