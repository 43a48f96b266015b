/*
 * A single shared instance, created on first use, holds one registered delegate and forwards
 * button actions to it with DynamicInvoke. The delegate must take three strings and return bool,
 * or the call or cast throws. Registering replaces the old delegate, and with none registered the
 * result is false.
 */
using System;
public class ButtonActionListener
{
    private MulticastDelegate callback;
    private static ButtonActionListener instance;
    public static ButtonActionListener GetInstance()
    {
        if (instance == null)
        {
            instance = new ButtonActionListener();
        }
        return instance;
    }

    public bool HandleButtonAction(string action, string actionParameter, string transition)
    {
        if (callback != null)
        {
            return (bool)callback.DynamicInvoke(action, actionParameter, transition);
        }
        return false;
    }

    public void RegisterCallback(MulticastDelegate callback)
    {        
        this.callback = callback;
    }
}
