using Boo.Lang;
using Xunit;

// The adapters that hand the game's C# delegates to script code as Boo callables.
public class ScriptRuntimeTests
{
    [Fact]
    public void ActionCallableForwardsOnlyTheFirstArgument()
    {
        object got = "unset";
        ICallable callable = new ActionCallable((object arg) => got = arg);
        Assert.Null(callable.Call(new object[] { 7, "ignored" }));
        Assert.Equal(7, got);
        callable.Call(new object[0]);
        Assert.Null(got);
    }
}
