/*
 * Pairs an operation name with a callable and one argument; Do logs the name and calls Method with
 * Param as its single argument.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class SocketCallBack
{
    public String Operation;
    public ICallable Method;
    public Object Param;

    public virtual void Do()
    {
        fortress.Global.Log("socket notice:" + Operation);
        Method.Call(new Object[] { Param });
    }
}
