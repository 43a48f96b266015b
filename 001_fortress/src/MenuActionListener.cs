/*
 * A single shared instance, created on first use, forwards menu-close events and notifications to
 * two separately registered delegates, calling them late-bound through DynamicInvoke. Each
 * registration replaces the earlier delegate. An event is dropped while its delegate is null.
 */
using System;

public class MenuActionListener
{
    private static MenuActionListener instance;
    private MulticastDelegate closeCallback;
    private MulticastDelegate notificationCallback;
    public static MenuActionListener GetInstance()
    {
        if (instance == null)
        {
            instance = new MenuActionListener();
        }
        return instance;
    }
    public void RegisterCloseCallback(MulticastDelegate callback)
    {        
        closeCallback = callback;
    }
    public void RegisterSendNotificationCallback(MulticastDelegate callback)
    {
        notificationCallback = callback;
    }

    public void OnMenuClose(string menuName)
    {            
        if (closeCallback != null)
        {
            // The close delegate must accept one string argument, or DynamicInvoke throws.
            closeCallback.DynamicInvoke(menuName);
        }
    }    

    public void OnSendNotification(object note)
    {        
        if (notificationCallback != null)
        {
            notificationCallback.DynamicInvoke(note);
        }
    }
}
