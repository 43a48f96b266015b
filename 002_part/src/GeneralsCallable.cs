/*
 * Adapts a Func delegate to Boo's ICallable; Call passes the arguments through and returns its
 * result.
 */
using System;

public class GeneralsCallable : Boo.Lang.ICallable
{
    private readonly Func<object[], object> body;

    public GeneralsCallable(Func<object[], object> body)
    {
        this.body = body;
    }

    public object Call(object[] args)
    {
        return this.body(args);
    }
}
