/*
 * Checks the property-reading action across two state machines. The reader machine calls a
 * component's property getter and writes the result into a named integer variable of another
 * machine. It does this once in its first state, which then moves on through its FINISHED event,
 * and then on every frame in its second state.
 */
using fortress.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// The game's state-machine actions run by a state machine on the engine's frames.
[Collection("Engine")]
public class PluginTests
{
    public class Stock : MonoBehaviour
    {
        public int Gold { get; set; }
    }

    [Fact]
    public void GetPropertyCopiesAValueIntoAnotherMachineEveryFrameOrOnceAndFinishes()
    {
        EngineHost.Reset();
        var stock = new GameObject("stock").AddComponent<Stock>();
        stock.Gold = 5;
        var panel = new GameObject("panel").AddComponent<PlayMakerFSM>();
        var shown = panel.Fsm.Variables.Add("gold", new HutongGames.PlayMaker.FsmInt());
        panel.Fsm.AddState("Idle");

        var reader = new GameObject("reader").AddComponent<PlayMakerFSM>();
        SELSARENGetProperty Read(bool everyFrame) => new SELSARENGetProperty {
            behaviour = stock, getMethodName = "get_Gold", myFsmGo = panel.gameObject,
            setFsmValName = "gold", variableType = SELSARENGetProperty.VariableType.INT, everyFrame = everyFrame };
        reader.Fsm.AddState("Once", Read(false)).AddTransition("FINISHED", "Watch");
        reader.Fsm.AddState("Watch", Read(true));

        EngineHost.Frame();
        Assert.Equal("Watch", reader.Fsm.ActiveStateName);
        Assert.Equal(5, shown.Value);
        // After the switch, changing the source shows the Watch state keeps copying: the variable
        // goes from 5 to 12 while the reader stays in Watch.
        stock.Gold = 12;
        EngineHost.Frame();
        Assert.Equal(12, shown.Value);
        Assert.Equal("Watch", reader.Fsm.ActiveStateName);
    }
}
