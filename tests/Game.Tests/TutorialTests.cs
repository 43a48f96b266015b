using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameHost;
using UnityEngine;
using Xunit;

// The data-driven tutorials (NewFteMgrImpl, Data/Ftes/NewFtes): tutorial 100 begins as a new player's
// main screen opens and runs its two dialog steps (Data/Ftes/NewFteSteps_100).
[Collection("Engine")]
public class TutorialTests
{
    const string Step1 = "Welcome, my lord! This is your city.", Step2 = "Tap a building to see what it can do.";

    [Fact]
    public void TheFirstTutorialBeginsOnTheMainScreenAndATapOnItsDialogLeadsToTheNextStep()
    {
        using var game = NewPlayer.AtTheTutorials();
        NewFte fte = NewFteMgrImpl.Instance().GetCurrentFte;
        Assert.Equal(100, fte.FteData.id);
        Assert.Equal(1, fte.CurrStep.StepData.id);
        Assert.Equal(Step1, fortress.Data.getArString("FTE.NewFte_100_1"));
        Assert.NotNull(GUIRecorder.Find(Step1, "Label"));
        // The menus below take no taps while the step shows.
        Assert.True(ServiceLocator.GetNewFteMgr().IsForbidMenuEvent);
        Assert.True(game.Click("Inventory"));
        game.Frames(5);
        Assert.Same(MenuMgr.instance.MainChrom, MenuMgr.instance.Top());

        // The guide's portrait in the dialog.
        Assert.True(game.Click("character_Bard"));
        Assert.Same(fte, NewFteMgrImpl.Instance().GetCurrentFte);
        Assert.Equal(2, fte.CurrStep.StepData.id);
        Assert.NotNull(GUIRecorder.Find(Step2, "Label"));
        Assert.Null(GUIRecorder.Find(Step1));
    }

    [Fact]
    public void TheLastStepEndsTheTutorialForThePlayerAndTellsTheServer()
    {
        using var game = NewPlayer.AtTheTutorials();
        NewFte fte = NewFteMgrImpl.Instance().GetCurrentFte;
        fte.CurrStep.Complete();
        Assert.Equal(2, fte.CurrStep.StepData.id);
        fte.CurrStep.Complete();
        Assert.Null(NewFteMgrImpl.Instance().GetCurrentFte);
        Assert.True(NewFteMgrImpl.Instance().IsFteCompleted(100));
        Assert.False(ServiceLocator.GetNewFteMgr().IsForbidMenuEvent);
        game.RunUntilIdle(3000, 30);
        Assert.Null(GUIRecorder.Find(Step2));
        Assert.Equal("100", PlayerPrefs.GetString("NEW_FTE_DONE_" + Datas.instance().tvuid()));

        // The server keeps the step that asks to be told (step 2) and the tutorial's end.
        var players = JsonNode.Parse(File.ReadAllText(Path.Combine(game.DataFolder, "server-state.json")))["players"].AsObject();
        JsonNode done = players.Select(p => p.Value["fte"]).Single(f => f != null);
        Assert.Equal("finish", (string)done["steps"]["2"]);
        Assert.Equal("finish", (string)done["branches"]["100"]);
    }

    // The older tutorial (FTEMgrImpl): its one step, the guide on the beginner protection, shown with
    // tutorial 100's; its next arrow ends it.
    [Fact]
    public void TheOlderTutorialsNextArrowEndsItAndTheGameAsksTheNewPlayerToBindTheAccount()
    {
        using var game = NewPlayer.AtTheTutorials();
        FTEMgr fteMgr = ServiceLocator.GetFteMgr();
        Assert.True(FTEMgr.isFTERuning());
        Assert.NotNull(GUIRecorder.Find(fortress.Data.getArString("FTE.NPC_End_2"), "Label"));

        Assert.True(game.Click("arrow1"));
        Assert.True(fteMgr.isFinished);
        Assert.False(FTEMgr.isFTERuning());
        Assert.Equal(FTEConstant.Step.COMPLETE_STEP, PlayerPrefs.GetInt(FTEMgr.StepKey(Datas.instance().tvuid(), Datas.instance().worldid())));
        Assert.True(FTEMgr.isUserDidSecondFTE());
        // An account with no sign-in of its own: the settings open on binding one.
        Assert.True(game.RunUntil(() => MenuMgr.instance.GetCurMenu() is PlayerSetting));
        game.RunUntilIdle(3000, 30);
        Assert.Null(GUIRecorder.Find(fortress.Data.getArString("FTE.NPC_End_2")));
        var players = JsonNode.Parse(File.ReadAllText(Path.Combine(game.DataFolder, "server-state.json")))["players"].AsObject();
        Assert.Equal("finish", (string)players.Select(p => p.Value["fte"]).Single(f => f != null)["steps"][FTEConstant.Step.COMPLETE_STEP.ToString()]);
    }

    // A receiver of a widget-UI step's done message (the step's StepDoneReciver).
    public class StepDoneReceiver : MonoBehaviour
    {
        public object[] got;
        public void OnStepDone(object[] values) => got = values;
    }

    // A widget-UI step's done message hands its receiver the step's configured values, in key order.
    [Fact]
    public void AWidgetStepsDoneMessageCarriesItsConfiguredValues()
    {
        EngineHost.Reset();
        var receiver = new GameObject("StepReceiver").AddComponent<StepDoneReceiver>();
        var step = new NewFteStep(new NewFteStepData(new JSONParse().Parse("{\"Id\":1,\"GuideAction\":\"ShowDialog\",\"IsNGUIFte\":true,"
            + "\"StepDoneFunctionName\":\"OnStepDone\",\"StepDoneReciver\":\"StepReceiver\",\"StepDoneFunctionParams\":{\"BtnHandler\":\"OnBag\",\"HitSlot\":\"2\"}}")));
        step.Complete();
        Assert.Equal(new object[] { "OnBag", "2" }, receiver.got);
    }

    // A drag step whose traced menu is not open yet: the finger on its drag area is taken, and the hint
    // shows again on the release (the step waits on).
    [Fact]
    public void ADragStepTakesAFingerBeforeItsTracedObjectIsFound()
    {
        using var game = NewPlayer.AtTheTutorials();
        var step = new NewFteStep(new NewFteStepData(new JSONParse().Parse("{\"Id\":1,\"GuideAction\":\"ActionDragIndicatorNGUI\",\"IsNGUIFte\":true,"
            + "\"TraceUIObject\":\"ConfirmDialog.okBtn\",\"HasDragIndicator\":true,\"IndicatorText\":\"x\",\"TraceDragDroppedTargetObj\":\"ConfirmDialog.cancelBtn\"}")));
        step.Begin(1);
        game.Frames(2);
        GameObject area = GameObject.Find("dragColliderArea");
        EngineHost.RethrowExceptions = true;
        try
        {
            Assert.True(NGUIHost.Drag(area, new Vector2(10, 0)));
            Assert.True(NGUIHost.Press(area, false));
        }
        finally { EngineHost.RethrowExceptions = false; }
        Assert.False(step.IsDone);
        Assert.NotNull(GameObject.Find("hintGo"));
    }
}
