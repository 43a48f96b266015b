/*
 * Adapts a lambda to ICallable: a parameterless action runs if set, otherwise the result action
 * gets the first argument as HashObject, or null; Call always returns null.
 */
using System;
using Boo.Lang;
using fortress;

internal sealed class ResultCallable : ICallable
{
    private readonly Action<HashObject> onResult;
    private readonly Action onCall;

    public ResultCallable(Action<HashObject> onResult)
    {
        this.onResult = onResult;
    }

    public ResultCallable(Action onCall)
    {
        this.onCall = onCall;
    }

    public object Call(object[] args)
    {
        if (onCall != null)
            onCall();
        else if (onResult != null)
            onResult(args != null && args.Length > 0 ? args[0] as HashObject : null);
        return null;
    }
}
