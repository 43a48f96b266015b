/*
 * Wraps an Action or Action<object> as an ICallable so either can be passed as a callback; Call
 * runs whichever delegate was given and returns null.
 */
using System;

public sealed class ActionCallable : Boo.Lang.ICallable {
    private readonly Action action;
    private readonly Action<object> actionWithArg;

    public ActionCallable(Action action) {
        this.action = action;
    }

    public ActionCallable(Action<object> actionWithArg) {
        this.actionWithArg = actionWithArg;
    }

    public object Call(object[] args) {
        if (action != null) {
            action();
        } else if (actionWithArg != null) {
            // Only the first argument is forwarded, and null is passed when args is null or empty.
            actionWithArg((args != null && args.Length > 0) ? args[0] : null);
        }
        return null;
    }
}
